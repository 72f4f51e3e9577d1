/*
 * States of generating a torrent: in progress, failed, or completed.
 */
using MonoTorrent;
using System.Collections.Concurrent;
using System.Security.Cryptography;

public enum TorrentGenerationStatus
{
    Generando,
    Fallido,
    Completado
}
