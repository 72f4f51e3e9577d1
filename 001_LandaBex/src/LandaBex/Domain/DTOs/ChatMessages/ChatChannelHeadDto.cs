/*
 * Latest message id and optional timestamp for one chat channel; LastMessageAt stays null when
 * unset.
 */
using System;

namespace LandaBex.Domain.DTOs.ChatMessages
{
    public class ChatChannelHeadDto
    {
        public long ChannelId { get; set; }
        public long LastMessageId { get; set; }
        public DateTimeOffset? LastMessageAt { get; set; }
    }
}
