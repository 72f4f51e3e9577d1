using System.Collections.Generic;

namespace LandaBex.Services.Api;

public sealed class VoipCommunityDetailDto : VoipCommunityListDto
{
    public List<VoipChannelDto> Channels { get; set; } = new();
}
