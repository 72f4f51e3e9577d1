/*
 * TV platform link within a section. EsValida requires a non-blank absolute URL, so a relative
 * path like "/live" is invalid.
 */
using System;

namespace LandaBex.Models;

public class TvPlataforma
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Nombre { get; set; }
    public string Url { get; set; }
    public string? IconPath { get; set; }
    public string Seccion { get; set; }        
    public DateTime FechaAñadido { get; set; } = DateTime.Now;

    public bool EsValida => !string.IsNullOrWhiteSpace(Url) && Uri.IsWellFormedUriString(Url, UriKind.Absolute);

}
