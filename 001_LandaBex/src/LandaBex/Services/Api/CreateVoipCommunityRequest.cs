/*
 * Request to create a community. The description, image URL and icon are optional; the icon is
 * sent as Base64 text together with its content type.
 */
namespace LandaBex.Services.Api;

public class CreateVoipCommunityRequest
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? ImageUrl { get; set; }
    public string? IconBase64 { get; set; }
    public string? IconContentType { get; set; }
    public bool IsPrivate { get; set; }
}
