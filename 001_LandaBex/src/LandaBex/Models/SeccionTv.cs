/*
 * Named group of TV platforms. EstaVacia is computed on read and raises no change event.
 */
using System.Collections.ObjectModel;

namespace LandaBex.Models;

public class SeccionTv
{
    public string Nombre { get; set; }
    public ObservableCollection<TvPlataforma> Plataformas { get; set; } = new();
    public bool EstaVacia => Plataformas == null || Plataformas.Count == 0;
}
