namespace LandaBex.Services.Api;

public sealed class VoipChannelDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Type { get; set; } = "Voice";
    public string? Icon { get; set; }
    public string? RoomKey { get; set; }
    public bool IsPrivate { get; set; }
    public int SortOrder { get; set; }
    public bool CanManage { get; set; }
}
