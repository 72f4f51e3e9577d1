/*
 * Content categories starting at Juegos_PC = 0 and counting up, so Consola is 7.
 */
namespace WinIU3_Dalletro_Launcher.Services.Api
{
    public enum Categorias
    {
        Juegos_PC = 0,
        Juegos_Oculus,
        Series,
        Peliculas,
        Musica,
        Software,
        Libros,
        Consola
    }
}
