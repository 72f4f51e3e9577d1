namespace LandaBex.Services.Api;

public sealed class VoipCommunityMemberDto
{
    public long UserId { get; set; }
    public string? Gamertag { get; set; }
    public string? Nombre { get; set; }
    public string? Role { get; set; }
}
