/*
 * Request for starting a game on a channel. Only ChannelName, RomUrl, System and Player1Identity
 * default to empty strings; Core, Title, ImageUrl and players 2–4 stay null unless set.
 */
namespace LandaBex.Models.Arcade;

public sealed class StartChannelGameRequest
{
    public string ChannelName { get; set; } = string.Empty;
    public string RomUrl { get; set; } = string.Empty;
    public string System { get; set; } = string.Empty;
    public string Core { get; set; }
    public string Title { get; set; }
    public string ImageUrl { get; set; }
    public string Player1Identity { get; set; } = string.Empty;
    public string Player2Identity { get; set; }
    public string Player3Identity { get; set; }
    public string Player4Identity { get; set; }
}
