/*
 * Timestamped channel list record whose Channels defaults to an empty list unless initialized.
 */
using System;
using System.Collections.Generic;

namespace WinIU3_Dalletro_Launcher.Domain.Entities
{
    public record DiscordChannelsSnapshotDto
    {
        public DateTime GeneratedAtUtc { get; init; }
        public List<DiscordChannelDto> Channels { get; init; } = new();
    }
}
