/*
 * Classifies the newly selected tab by its header text, then updates the memory and startup flags,
 * switches the refresh timer and loads that tab's data, in that order.
 */
using System;
using Microsoft.UI.Xaml.Controls;

namespace LandaBex.Views.Panels
{
    public sealed partial class PerformancePanel : global::Microsoft.UI.Xaml.Controls.Page
    {
        private async void TV_Performance_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedTab = TV_Performance.SelectedItem as TabViewItem;
            // A missing tab or header becomes an empty string, which matches neither name, so both
            // flags end up false.
            var header = selectedTab?.Header?.ToString() ?? "";
            var isMemoryTab = header.Equals("Memoria", StringComparison.OrdinalIgnoreCase);
            var isStartupTab = header.Equals("Inicio", StringComparison.OrdinalIgnoreCase);
            // This still reads the previous selection's flag, so the lists are cleared only when
            // actually leaving Memoria.
            if (_isMemoryTabActive && !isMemoryTab)
            {
                _lastMemoryProcesses.Clear();
                _visibleMemoryProcesses.Clear();
                TB_MemoryProcessStatus.Text = "Lista de procesos detenida al salir de Memoria.";
            }

            _isMemoryTabActive = isMemoryTab;
            _isStartupTabActive = isStartupTab;

            if (_isStartupTabActive)
            {
                _timer.Stop();
            }
            else if (TS_AutoRefresh?.IsOn == true)
            {
                _timer.Start();
            }

            if (_isMemoryTabActive)
            {
                await RefreshSnapshotAsync(true);
            }

            // An empty list means it was never loaded, so it is fetched once and kept for later
            // visits.
            if (_isStartupTabActive && _startupPrograms.Count == 0)
            {
                await RefreshStartupProgramsAsync();
            }
        }
    }
}
