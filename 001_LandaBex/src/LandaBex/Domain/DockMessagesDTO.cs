/*
 * Shapes for chat messages: each message carries optional text plus ordered attachment items. A
 * page of messages carries a cursor for loading older ones.
 */
namespace LandaBex.Domain
{
    public sealed class ChatMessageDto
    {
        public long Id { get; set; }
        public long ChannelId { get; set; }
        public string AuthorGamertag { get; set; } = string.Empty;
        public DateTimeOffset CreatedAt { get; set; }
        public string? Content { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<ChatMessageItemDto> Items { get; set; } = new();
    }

    public class ChatMessageItemDto
    {
        public short ItemType { get; set; }
        public int Position { get; set; }
        public string? Provider { get; set; }
        public string? Url { get; set; }
        public string? EmbedUrl { get; set; }
        public string? ThumbnailUrl { get; set; }
        public string? Title { get; set; }
    }

    public class PagedChatMessagesDto
    {
        public List<ChatMessageDto> Items { get; set; } = new();
        public long? NextBeforeId { get; set; }        // null si no hay más páginas
        public bool HasMore { get; set; }              // azúcar
    }
}
