/*
 * Describes a voice room by name and the identities of the participants in it.
 */
using System.Collections.Generic;

namespace LandaBex.Models.Voip
{

    public class RoomDto
    {
        public string Room { get; set; } = string.Empty;
        public List<ParticipantDto> Participants { get; set; } = new();
    }

    public class ParticipantDto
    {
        public string Identity { get; set; } = string.Empty;
    }
}
