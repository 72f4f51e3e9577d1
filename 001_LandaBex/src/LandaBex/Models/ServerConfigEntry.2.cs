/*
 * One server configuration key with an optional value, a value type (String by default), section,
 * description and read-only flag.
 */
namespace LandaBex.Models;

public class ServerConfigEntry
{
    public string Key { get; set; } = "";
    public string? Value { get; set; } = "";
    public ConfigValueType ValueType { get; set; } = ConfigValueType.String;
    public string? Section { get; set; }
    public string? Description { get; set; }
    public bool IsReadOnly { get; set; }
}
