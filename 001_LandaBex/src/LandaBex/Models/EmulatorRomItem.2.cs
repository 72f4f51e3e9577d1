/*
 * Plain nullable data for one emulator ROM: title, system, description, file and image URLs.
 */
namespace LandaBex.Models;

public class EmulatorRomItem
{
    public string? Title { get; set; }

    public string? System { get; set; }

    public string? Description { get; set; }

    public string? FileUrl { get; set; }

    public string? ImageUrl { get; set; }

}
