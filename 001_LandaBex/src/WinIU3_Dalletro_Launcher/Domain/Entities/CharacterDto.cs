/*
 * Immutable character record holding an id, name, race, class, level and oro.
 */
using System;

namespace WinIU3_Dalletro_Launcher.Domain.Entities
{
        public sealed record CharacterDto(
            ulong Guid,
            string Name,
            string Race,
            string Class,
            int Level,
            string oro
        );
}
