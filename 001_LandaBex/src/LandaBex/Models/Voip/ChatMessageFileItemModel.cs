/*
 * Extends a chat message item with the state of a file transfer. It records the direction,
 * acceptance, status text, byte counts, transfer id, saved path and action flags. Progress,
 * completion and the percent text are computed from CurrentBytes and TotalBytes.
 */
using LandaBex.Models.ChatMessages;
using System;


namespace LandaBex.Models.Voip
{
    public class ChatMessageFileItemModel : ChatMessageItemModel
    {

        public bool IsIncoming { get; set; }
        public bool IsAccepted { get; set; }
                

        public string Estado { get; set; }

        public long TotalBytes { get; set; }
        public bool CanCancel { get; set; }

        public long CurrentBytes { get; set; }
        public string TransferId { get; set; }
        public string SavedPath { get; set; }
        public bool CanOpenActions { get; set; }



        

       

        public string FileName { get; set; } = string.Empty;
        public bool ShowProgress { get; set; } = true;
        /// <summary>
        /// Guards against dividing by zero. For example, 512 of 2048 bytes gives 25, and a
        /// TotalBytes of 0 gives 0.
        /// </summary>
        public double Progress => TotalBytes > 0 ? (double)CurrentBytes / TotalBytes * 100 : 0;

        /// <summary>
        /// When both byte counts are 0 this reads true, even though Progress reports 0.
        /// </summary>
        public bool IsCompleted => CurrentBytes >= TotalBytes;

        public string ProgressText => $"{Progress:0}%";
    }


}
