/*
 * Converts colors to and from ARGB hex strings, and refills a TextBlock with text Runs and
 * clickable Hyperlinks whenever its attached Text value changes, splitting the text at each http
 * or https match. A plain data holder for a community user also lives here.
 */
using System.Text.RegularExpressions;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using System;

namespace LandaBex.Helpers
{
    public static class ColorHelper
    {
        public static string ToHex(Windows.UI.Color color)
        {
            // Alpha comes first, so opaque red gives "#FFFF0000".
            return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        public static Windows.UI.Color FromHex(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex))
                throw new ArgumentException("Hex color cannot be null or empty.", nameof(hex));

            hex = hex.TrimStart('#');

            // Si solo tiene RGB, asumimos Alpha = FF
            if (hex.Length == 6)
                hex = "FF" + hex;

            // Lengths other than six or eight, such as three-digit shorthand, are rejected here;
            // non-hex characters make Convert.ToByte throw a FormatException.
            if (hex.Length != 8)
                throw new ArgumentException("Hex color must be in the format ARGB or RGB.", nameof(hex));

            byte a = Convert.ToByte(hex.Substring(0, 2), 16);
            byte r = Convert.ToByte(hex.Substring(2, 2), 16);
            byte g = Convert.ToByte(hex.Substring(4, 2), 16);
            byte b = Convert.ToByte(hex.Substring(6, 2), 16);

            return Windows.UI.Color.FromArgb(a, r, g, b);
        }
    }
    
    public static class Linkify
    {

        /// <summary>
        /// The callback fires only when the value changes, so the empty default never triggers it.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached(
                "Text",
                typeof(string),
                typeof(Linkify),
                new PropertyMetadata(string.Empty, OnTextChanged));

        // Aquí sí va el método getter
        public static string GetText(DependencyObject obj) => (string)obj.GetValue(TextProperty);

        // Aquí el setter
        public static void SetText(DependencyObject obj, string value) => obj.SetValue(TextProperty, value);
        /// <summary>
        /// A match runs to the next whitespace, so punctuation written right after a URL becomes
        /// part of the link.
        /// </summary>
        private static readonly Regex UrlRegex =
            new(@"(https?:\/\/[^\s]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBlock tb) return;

            // Clearing first makes each new value replace the old inlines instead of appending to
            // them.
            tb.Inlines.Clear();

            var text = e.NewValue as string;
            if (string.IsNullOrWhiteSpace(text)) return;

            int lastIndex = 0;

            foreach (Match match in UrlRegex.Matches(text))
            {
                if (match.Index > lastIndex)
                {
                    tb.Inlines.Add(new Run
                    {
                        Text = text.Substring(lastIndex, match.Index - lastIndex)
                    });
                }

                var url = match.Value;

                var link = new Hyperlink
                {
                    NavigateUri = SafeUri(url)
                };

                link.Inlines.Add(new Run { Text = url });

                tb.Inlines.Add(link);

                // Moving past the match lets the next Run start right after this URL; "see URL
                // now" yields Run "see ", the Hyperlink, then Run " now".
                lastIndex = match.Index + match.Length;
            }

            if (lastIndex < text.Length)
            {
                tb.Inlines.Add(new Run
                {
                    Text = text.Substring(lastIndex)
                });
            }
        }
        private static Uri? SafeUri(string url)
        {
            // Strings the Uri constructor rejects give null, so the link still shows its text but
            // has no target.
            try { return new Uri(url); }
            catch { return null; }
        }
    }
}

namespace LandaBex.Models.Comunidad
{
    public class UsuarioComunidadViewModel
    {
        public string Gamertag { get; set; } = null!;
        public string ComunidadAutonoma { get; set; } = null!;
        public string BanderaUri { get; set; } = null!;
    }
}
