namespace LandaBex.Helpers.Voip
{
    // Sala de voz a la que está conectado este usuario y si es el único en ella (anfitrión).
    public static class VoipActiveState
    {
        public static string? ConnectedRoom { get; set; }
        public static bool IsHost { get; set; }
    }
}
