/*
 * Describes one setting from a server's stats.json: its full key, section, value kind, raw string
 * value, UI description and read-only flag. ConfigValueType tells a reader how to parse the string
 * held in Value.
 */
namespace LandaBex.Models
{
    /// <summary>
    /// Explicit numbers keep each member's integer value fixed even if members are reordered.
    /// </summary>
    public enum ConfigValueType
    {
        Bool = 0,
        String = 1,
        Int = 2,
        Enum = 3
    }

    public class ServerConfigEntry
    {
        // Clave completa en stats.json, p.ej. "ServerSettings.MessageToPlayersOnJoin"
        public string Key { get; set; } = "";

        // Sección interna: "ServerSettings" | "InutilPanel" | "BannedWords"
        public string Section { get; set; }

        /// <summary>
        /// Defaults to String, so an entry built without a type is treated as free text.
        /// </summary>
        public ConfigValueType ValueType { get; set; } = ConfigValueType.String;

        // Valor real del campo (bool | string | int)
        public string Value { get; set; } = "";

        // Descripción mostrada en la UI
        public string Description { get; set; }

        // Si es true no se permite editar (p.ej. BannWords en v1)
        public bool IsReadOnly { get; set; }
    }
}
