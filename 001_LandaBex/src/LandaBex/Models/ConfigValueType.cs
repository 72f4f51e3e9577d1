/*
 * Value kinds for configuration entries, with fixed numbers 0 to 2.
 */
namespace LandaBex.Models
{
  public enum ConfigValueType
    {
        String = 0,
        Number = 1,
        Boolean = 2,
    }
}
