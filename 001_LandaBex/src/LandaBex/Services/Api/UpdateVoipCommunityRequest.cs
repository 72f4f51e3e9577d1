namespace LandaBex.Services.Api;

public sealed class UpdateVoipCommunityRequest : CreateVoipCommunityRequest
{
}
