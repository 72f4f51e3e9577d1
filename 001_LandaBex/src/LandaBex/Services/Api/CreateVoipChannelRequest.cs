/*
 * Request to create a channel. Type defaults to "Voice", Icon is optional, and SortOrder is 0
 * unless set.
 */
namespace LandaBex.Services.Api;

public sealed class CreateVoipChannelRequest
{
    public string Name { get; set; } = string.Empty;
    public string Type { get; set; } = "Voice";
    public string? Icon { get; set; }
    public bool IsPrivate { get; set; }
    public int SortOrder { get; set; }
}
