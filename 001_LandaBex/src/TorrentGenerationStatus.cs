/// <summary>
/// States of torrent generation; declared outside any namespace, so it needs no using directive.
/// </summary>
public enum TorrentGenerationStatus
{
    Generando,
    Fallido,
    Completado,      // todo OK
}
