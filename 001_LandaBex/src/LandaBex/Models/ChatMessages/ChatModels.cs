/*
 * Chat data shapes: private messages, channel descriptors, channel messages with attached media
 * items, and a per-channel cache mapping message ids to messages.
 */
using System;
using System.Collections.Generic;
using LandaBex.Views.Panels;
using WinIU3_Dalletro_Launcher.Services.Info;


namespace LandaBex.Models.ChatMessages
{
    public class PrivateChatMessage
    {
        public string? From { get; set; }
        public string? Text { get; set; }
        public DateTime Time { get; set; }
    }
    /// <summary>
    /// Every property is get-only, so a CanalInfo cannot change after construction; key and id are
    /// optional and default to null.
    /// </summary>
    public class CanalInfo
    {
        public string Nombre { get; }
        public CanalTipo Tipo { get; }

        // Identificador único (por ejemplo el Gamertag para privados)
        public string? Key { get; }

        // ID numérico si vuelve a existir la tabla de canales
        public long? Id { get; }



        public CanalInfo(string nombre, CanalTipo tipo, string? key = null, long? id = null)
        {
            Nombre = nombre;
            Tipo = tipo;
            Key = key;
            Id = id;
        }
    }

    public class ChatMessageModel
    {
        public long Id { get; set; }
        public long ChannelId { get; set; }

        public string AuthorGamertag { get; set; } = string.Empty;
        public string AvatarUrl => $"https://community.example/avatars/{AuthorGamertag}.png";

        public DateTimeOffset CreatedAt { get; set; }

        public string? Content { get; set; }
        public bool IsRead { get; set; }

        /// <summary>
        /// When Session.Usuario is null the comparison is against null, so IsMine is false for any
        /// non-null author.
        /// </summary>
        public bool IsMine =>
            AuthorGamertag == Session.Usuario?.Gamertag;

        // Imágenes / GIFs / GIPHY
        public List<ChatMessageItemModel> Items { get; set; } = new();
    }

    /// <summary>
    /// System.Text.Json writes and reads the "file" type discriminator so the derived file item
    /// round-trips through this base type.
    /// </summary>
    [System.Text.Json.Serialization.JsonDerivedType(typeof(LandaBex.Models.Voip.ChatMessageFileItemModel), "file")]
    public class ChatMessageItemModel
    {
        public long Id { get; set; }
        public int ItemType { get; set; }
        public int Position { get; set; }

        public string? Provider { get; set; }      // "giphy", "youtube", etc.
        public string? Url { get; set; }           // URL original
        public string? EmbedUrl { get; set; }      // Si existe embed
        public string? ThumbnailUrl { get; set; }  // Miniatura
        public string? Title { get; set; }         // Título opcional

        /// <summary>
        /// The first letter is upper-cased and the rest kept, so "giphy" gives "Ver en Giphy"; a
        /// null or blank provider gives an empty string.
        /// </summary>
        public string ProviderLabel =>
            string.IsNullOrWhiteSpace(Provider)
                ? string.Empty
                : $"Ver en {char.ToUpper(Provider[0])}{Provider.Substring(1)}";
    }
    // Modelo para caché local
    public class ChatChannelCache
    {
        /// <summary>
        /// ChannelId is init-only, fixing the channel once the cache is created, while
        /// LastMessageId and the contents of Messages stay mutable.
        /// </summary>
        public long ChannelId { get; init; }
        public long LastMessageId { get; set; }

        // Clave: MessageId, Valor: Mensaje
        public Dictionary<long, ChatMessageModel> Messages { get; } = new();

    }
}
