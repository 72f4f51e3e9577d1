/*
 * Request naming, by gamertag, the member to add to a VoIP community.
 */
namespace LandaBex.Services.Api;

public sealed class AddVoipCommunityMemberRequest
{
    public string Gamertag { get; set; } = string.Empty;
}
