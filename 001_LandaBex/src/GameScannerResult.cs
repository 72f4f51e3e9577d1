/*
 * Holds the output of a folder scan, split into detected games, doubtful entries and applications.
 * Each candidate records its name, executable path, folder, folder size in bytes and category
 * label.
 */
using System.Collections.Generic;
using System.Net.Http;

public class GameScannerResult
{
    public List<GameCandidate> JuegosDetectados { get; set; } = new();
    public List<GameCandidate> Dudosos { get; set; } = new();
    public List<GameCandidate> Aplicaciones { get; set; } = new();
}

public class GameCandidate
{
    public string Nombre { get; set; }
    public string Executable { get; set; }
    public string RutaCarpeta { get; set; }
    public long TamanoCarpeta { get; set; }
    public string TipoDeteccion { get; set; }
}
