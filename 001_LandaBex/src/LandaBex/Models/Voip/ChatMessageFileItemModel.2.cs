/*
 * Chat message for a file transfer, tracking direction, acceptance, state, byte counters and saved
 * path. None of the properties declared here raise change events.
 */
using LandaBex.Models.ChatMessages;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using Windows.UI;

namespace LandaBex.Models.Voip;

public class ChatMessageFileItemModel : ChatMessageItemModel
{
    public string FileName { get; set; } = string.Empty;

    public bool IsIncoming { get; set; }
    public bool IsAccepted { get; set; }

    public string Estado { get; set; }

    public long TotalBytes { get; set; }

    public bool ShowProgress { get; set; } = true;

    /// <summary>
    /// A zero TotalBytes gives 0 instead of dividing by zero. For example, 256 of 1024 bytes gives
    /// 25.
    /// </summary>
    public double Progress => TotalBytes > 0
        ? (double)CurrentBytes / TotalBytes * 100.0
        : 0.0;

    public bool CanCancel { get; set; }

    public long CurrentBytes { get; set; } // Bytes transferidos actualmente

    /// <summary>
    /// When both counters are 0 this is true, so a transfer of unknown size reads as complete.
    /// </summary>
    public bool IsCompleted => CurrentBytes >= TotalBytes;

    public string? TransferId { get; set; } // ID para rastrear la transferencia

    public string? SavedPath { get; set; }
    public bool CanOpenActions { get; set; }


   

    /// <summary>
    /// The "0" format rounds to a whole number, so 66.67 shows as "67%".
    /// </summary>
    public string ProgressText => $"{Progress:0}%";
}
