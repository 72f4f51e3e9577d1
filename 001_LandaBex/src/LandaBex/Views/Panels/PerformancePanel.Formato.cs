/*
 * Turns raw readings into short display text for the performance page and writes diagnostic lines
 * to a file. These helpers are static apart from the refresh label, and share no state.
 * Temperature formatting is built on the lenient parser below. Failures in memory reading, logging
 * and parsing become fallback text or silent skips, so the page never throws.
 */
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Shapes;
using NvAPIWrapper.GPU;
using System.Diagnostics;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Pickers;
using System.Net.Http;
using HtmlAgilityPack;
using WinRT.Interop;
using LibreHardwareMonitor.Hardware;
using NAudio.CoreAudioApi;
using System;
using System.IO;
using System.Linq; 
using Path = System.IO.Path;

namespace LandaBex.Views.Panels
{
    public sealed partial class PerformancePanel : Page
    {
        private static string ShortenHardwareName(string? value, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(value) || value.Length <= maxLength)
            {
                return value!;
            }

            // Trim drops a trailing space before the ellipsis, so a maxLength of 10 turns "NVIDIA
            // GeForce RTX" into "NVIDIA GeF...", at most maxLength + 3 characters.
            return value.Substring(0, maxLength).Trim() + "...";
        }

        private static string GetLauncherMemoryText()
        {
            try
            {
                using var process = System.Diagnostics.Process.GetCurrentProcess();
                // Working set is physical RAM in use and private bytes is committed memory;
                // 157286400 bytes shows as 150 MB.
                double workingSetMb = process.WorkingSet64 / 1024d / 1024d;
                double privateMb = process.PrivateMemorySize64 / 1024d / 1024d;
                return $"{workingSetMb:0} MB RAM / {privateMb:0} MB privados";
            }
            catch
            {
                return "N/D";
            }
        }

        /// <summary>
        /// Gives "1 s" when the combo box is missing, has no selection or holds a non-ComboBoxItem.
        /// </summary>
        private string GetCurrentRefreshLabel() => ((CB_RefreshRate?.SelectedItem as ComboBoxItem)?.Content?.ToString()) ?? "1 s";

        private static void LogPerformancePanelDebug(string message)
        {
            try
            {
                string logRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inutil_Launcher");
                Directory.CreateDirectory(logRoot);
                File.AppendAllText(
                    Path.Combine(logRoot, "performance_panel_debug.log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
            }
            catch
            {
                // Ignorar errores de logging para no romper la UI.
            }
        }

        private static string FormatBigTemperature(string text)
        {
            double value = ParseTemperatureOrDefault(text, -1);
            // -1 cannot come from a successful parse because the minus sign is stripped, so it
            // only marks failure; "45.6 °C" shows as 46ºC.
            return value < 0 ? "N/D" : $"{value:0}ºC";
        }

        private static double ParseTemperatureOrDefault(string text, double fallback)
        {
            // Only digits and separators survive, so "45,5 ºC" becomes "45.5" and "-5" reads as 5;
            // two separators, as in "1.2.3", fail to parse and return the fallback.
            string normalized = new string(text.Where(character => char.IsDigit(character) || character == ',' || character == '.').ToArray())
                .Replace(',', '.');

            return double.TryParse(normalized, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double value)
                ? value
                : fallback;
        }

    }
}
