/*
 * Data record of a user's active game session: user id, gamertag, game id and name, and time
 * played.
 */
using Microsoft.Windows.ApplicationModel.Resources;
using System;

public class UserGameActiveDto
{
    public ulong UsuarioId { get; set; }
    public string GamerTag { get; set; } = "";
    public string JuegoId { get; set; }
    public string Juego { get; set; } = "";
    public TimeSpan TiempoJugando { get; set; }
}
