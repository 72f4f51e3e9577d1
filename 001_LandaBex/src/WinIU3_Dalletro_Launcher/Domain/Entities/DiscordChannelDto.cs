/*
 * Immutable record for one Discord channel, its flags and its users.
 */
using System.Collections.Generic;

namespace WinIU3_Dalletro_Launcher.Domain.Entities
{
    public record DiscordChannelDto(
    ulong Id,
    string Name,
    bool IsStage,
    bool IsOpenToEveryone,
    List<DiscordUserInChannelDto> Users
);
}
