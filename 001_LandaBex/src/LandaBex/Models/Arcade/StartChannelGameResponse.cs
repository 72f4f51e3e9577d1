/*
 * Session id, game title and state returned once a channel game starts.
 */
namespace LandaBex.Models.Arcade;

public sealed class StartChannelGameResponse
{
    public string SessionId { get; set; }
    public string GameTitle { get; set; }
    public string State { get; set; }
}
