/*
 * Models TV sections that group platform entries. SeccionTv holds a named, observable list of
 * TvPlataforma and reports whether it is empty. Each TvPlataforma carries a generated Guid, the
 * time it was added, a name, a URL, an icon, the name of its section, and a check of whether its
 * URL is usable.
 */
using Microsoft.UI.Xaml.Media;
using System;

namespace LandaBex.Models
{
    public class SeccionTv 
    {
        public string Nombre { get; set; }
        /// <summary>
        /// A null collection also counts as empty, so this does not throw if Plataformas was
        /// replaced with null.
        /// </summary>
        public bool EstaVacia => Plataformas == null || Plataformas.Count == 0;

        public System.Collections.ObjectModel.ObservableCollection<TvPlataforma> Plataformas { get; set; }
        = new();
    }

    public class TvPlataforma
    {
        /// <summary>
        /// The Guid and the timestamp are set when the object is constructed. Deserialization then
        /// overwrites them through the setters when the data includes them.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public DateTime FechaAñadido { get; set; } = DateTime.Now;
        public string Nombre { get; set; }
        public string Url { get; set; }
        public string IconPath { get; set; }

        /// <summary>
        /// Valid only when Url is non-blank and parses as a well-formed absolute URI. A relative
        /// path such as "tv/list" fails.
        /// </summary>
        public bool EsValida =>
    !string.IsNullOrWhiteSpace(Url) &&
    Uri.IsWellFormedUriString(Url, UriKind.Absolute);

        public string Seccion { get; set; }
    }
}
