/*
 * Keeps each private chat's messages as a JSON array in a file of its own, named after the escaped
 * identity, so the set of files also serves as the contact list. Load turns a missing file,
 * unreadable JSON or a null result into an empty list, and Save creates the folder and overwrites
 * the whole file. AddMessage is a read-modify-write of both, so every append rewrites all earlier
 * messages. ClearMessages keeps the file with an empty array, while DeleteChat removes it and
 * drops the user from GetAllChatUsers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using LandaBex.Models.ChatMessages;

namespace LandaBex.Helpers.Voip
{
    // Chats privados de VoIP en disco: un archivo JSON por usuario (identity) bajo
    // %LocalAppData%\Inutil_Launcher\privatechats.
    public static class PrivateChatStorageHelper
    {
        private static readonly string BasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inutil_Launcher", "privatechats");

        /// <summary>
        /// Uri.EscapeDataString percent-encodes separators and colons, so "a/b" becomes
        /// "a%2Fb.json" rather than a subfolder; GetAllChatUsers unescapes the name back to "a/b".
        /// </summary>
        private static string GetPath(string identity) =>
            Path.Combine(BasePath, Uri.EscapeDataString(identity) + ".json");

        public static List<ChatMessageModel> Load(string identity)
        {
            // Any failure, including corrupt JSON, reads as an empty chat, and the next Save then
            // replaces the broken file.
            try
            {
                string path = GetPath(identity);
                if (!File.Exists(path))
                    return new List<ChatMessageModel>();

                return JsonSerializer.Deserialize<List<ChatMessageModel>>(File.ReadAllText(path)) ?? new List<ChatMessageModel>();
            }
            catch (Exception)
            {
                return new List<ChatMessageModel>();
            }
        }

        public static void Save(string identity, List<ChatMessageModel> messages)
        {
            Directory.CreateDirectory(BasePath);
            // A null list is written as an empty array "[]".
            File.WriteAllText(GetPath(identity), JsonSerializer.Serialize(messages ?? new List<ChatMessageModel>()));
        }

        public static void AddMessage(string identity, ChatMessageModel message, bool isRead)
        {
            var messages = Load(identity);
            // The caller's message object itself is changed before it is stored.
            message.IsRead = isRead;
            messages.Add(message);
            Save(identity, messages);
        }

        // Vacía los mensajes pero el chat sigue en la lista de contactos.
        public static void ClearMessages(string identity)
        {
            // Writing an empty list keeps the .json file, which is why the user still appears in
            // GetAllChatUsers.
            Save(identity, new List<ChatMessageModel>());
        }

        public static void DeleteChat(string identity)
        {
            string path = GetPath(identity);
            if (File.Exists(path))
                File.Delete(path);
        }

        public static List<string> GetAllChatUsers()
        {
            if (!Directory.Exists(BasePath))
                return new List<string>();

            // Only .json files count, and the order is whatever Directory.GetFiles returns; no
            // sorting is applied.
            return Directory.GetFiles(BasePath, "*.json")
                .Select(f => Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(f)))
                .ToList();
        }
    }
}
