/*
 * Content categories: PC and Oculus games, series, films, music, software, books, console.
 */
namespace WinIU3_Dalletro_Launcher.Services.Api;

public enum Categorias
{
    Juegos_PC,
    Juegos_Oculus,
    Series,
    Peliculas,
    Musica,
    Software,
    Libros,
    Consola
}
