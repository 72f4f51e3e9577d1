/*
 * Represents a community comment and turns its text into XAML inlines, with each http or https URL
 * becoming a Hyperlink and the text around it becoming Runs.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.RegularExpressions;
using Windows.Foundation;
using Windows.Foundation.Collections;
namespace LandaBex.Models.Comunidad
{
    public class ComentarioViewModel
    {
        public long Id { get; set; }
        public long PostId { get; set; }
        public long AutorId { get; set; }
        public string AutorGamertag { get; set; } = null!;
        public DateTime CreadoEn { get; set; }
        /// <summary>
        /// The custom format keeps day, month and time but drops the year; 5 March at 14:07 gives
        /// "05/03 14:07".
        /// </summary>
        public string FechaFormateada => CreadoEn.ToString("dd/MM HH:mm");
        public string AutorRol { get; set; } = null!;
        public string AvatarUrl { get; set; } = null!;
        public string Contenido { get; set; } = null!;
        /// <summary>
        /// Each read re-parses Contenido and builds new inline objects, since Parse is a lazy
        /// iterator.
        /// </summary>
        public IEnumerable<Microsoft.UI.Xaml.Documents.Inline> ContenidoInlines
            => InlineParser.Parse(Contenido);

    }

    public static class InlineParser
    {
        private static readonly Regex UrlRegex =
            new(@"(https?:\/\/[^\s]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static IEnumerable<Microsoft.UI.Xaml.Documents.Inline> Parse(string text)
        {
            // Null, empty or whitespace text yields no inlines; nothing runs until the result is
            // enumerated.
            if (string.IsNullOrWhiteSpace(text))
                yield break;

            int lastIndex = 0;

            foreach (Match match in UrlRegex.Matches(text))
            {
                if (match.Index > lastIndex)
                {
                    yield return new Run
                    {
                        Text = text.Substring(lastIndex, match.Index - lastIndex)
                    };
                }

                var link = new Hyperlink
                {
                    NavigateUri = Uri.TryCreate(match.Value, UriKind.Absolute, out var uri) ? uri : null
                };

                link.Inlines.Add(new Run { Text = match.Value });

                yield return link;

                lastIndex = match.Index + match.Length;
            }

            if (lastIndex < text.Length)
            {
                yield return new Run
                {
                    Text = text.Substring(lastIndex)
                };
            }
        }
    }
}
