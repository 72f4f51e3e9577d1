/*
 * Shows a progress dialog for creating a server and polls its status until creation ends. Loaded
 * starts a loop that fetches the status for the given id every five seconds and applies updates
 * through the DispatcherQueue. The dialog is its own DataContext, so each property setter raises
 * PropertyChanged for the bindings. A READY or FAILED status, or any error, stops the loop, ends
 * the indeterminate progress and enables the primary button, and the dialog stays open until the
 * user closes it. Closed cancels the token to end the wait between polls.
 */
using LandaBex.Domain;
using LandaBex.Services.Api;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.WinUI;

namespace LandaBex.Views.Popups
{
    public sealed partial class CreandoServidorPopup : ContentDialog, INotifyPropertyChanged
    {
        private readonly Guid _serverId;
        private readonly CrearServerApiClient _api;
        /// <summary>
        /// Created in OnLoaded and cancelled in OnClosed. It only interrupts the delay between
        /// polls, because the status request is made without the token.
        /// </summary>
        private CancellationTokenSource _cts;

        private string _estadoTexto = "Iniciando...";
        private string _estadoMensaje = string.Empty;
        private Brush _estadoColor = new SolidColorBrush(Colors.Goldenrod);

        public bool IsProgresoIndeterminado
        {
            get => _isProgresoIndeterminado;
            set { _isProgresoIndeterminado = value; OnPropertyChanged(); }
        }
        public double Progreso
        {
            get => _progreso;
            set { _progreso = value; OnPropertyChanged(); }
        }
        public string EstadoTexto
        {
            get => _estadoTexto;
            set { _estadoTexto = value; OnPropertyChanged(); }
        }
        public string EstadoMensaje
        {
            get => _estadoMensaje;
            set { _estadoMensaje = value; OnPropertyChanged(); }
        }
        public Brush EstadoColor
        {
            get => _estadoColor;
            set { _estadoColor = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Starts as indeterminate. The loop switches it off and sets Progreso to 100 once creation
        /// ends.
        /// </summary>
        private bool _isProgresoIndeterminado = true;
        private double _progreso = 100.0;

        public event PropertyChangedEventHandler? PropertyChanged;

        public CreandoServidorPopup(
            Guid serverId,
            CrearServerApiClient api,
            XamlRoot xamlRoot)
        {
            InitializeComponent();

            _serverId = serverId;
            _api = api;

            XamlRoot = xamlRoot;
            DataContext = this;

            // Iniciar polling cuando el popup esté visible
            Loaded += OnLoaded;
            Closed += OnClosed;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _cts = new CancellationTokenSource();
            // Not awaited; the loop catches its own exceptions.
            _ = IniciarPollingAsync(_cts.Token);
        }

        private void OnClosed(ContentDialog sender, ContentDialogClosedEventArgs args)
        {
            _cts?.Cancel();
        }

        private async Task IniciarPollingAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    ServerCreationStatusDto? status = await _api.ObtenerEstadoServidorAsync(_serverId);

                    // Upper-casing lets the switch and the terminal check match whatever case the
                    // API returns. A missing status becomes empty and maps to gray.
                    string estado = status.status?.ToUpperInvariant() ?? string.Empty;

                    // Updates are queued to the dialog's DispatcherQueue so the bound properties
                    // change on the UI thread.
                    await this.DispatcherQueue.EnqueueAsync(() =>
                    {
                        EstadoMensaje = status.message;
                        EstadoTexto = estado;
                        EstadoColor = estado switch
                        {
                            "CREATING" => new SolidColorBrush(Colors.Goldenrod),
                            "DOWNLOADING" => new SolidColorBrush(Colors.DeepSkyBlue),
                            "VERIFYING" => new SolidColorBrush(Colors.Orange),
                            "READY" => new SolidColorBrush(Colors.LightGreen),
                            "FAILED" => new SolidColorBrush(Colors.IndianRed),
                            _ => new SolidColorBrush(Colors.Gray)
                        };
                    });

                    // Estados terminales
                    if (estado == "READY" || estado == "FAILED")
                    {
                        await this.DispatcherQueue.EnqueueAsync(() =>
                        {
                            IsProgresoIndeterminado = false;
                            Progreso = 100.0;

                            // Habilitar el botón Cerrar
                            IsPrimaryButtonEnabled = true;

                            // Overwrites the raw status text set just above with a final message,
                            // while EstadoMensaje keeps the server's message.
                            EstadoTexto = estado == "READY"
                                ? "SERVIDOR CREADO CORRECTAMENTE"
                                : "ERROR AL CREAR EL SERVIDOR";
                        });
                        break;  // ← no cierra, el usuario cierra manualmente
                    }
                    // Cancelling during this wait throws TaskCanceledException, which the first
                    // catch swallows. In-progress and unknown states keep looping.
                    await Task.Delay(TimeSpan.FromSeconds(5), token);
                }
            }
            catch (TaskCanceledException)
            {
                // Cancelado al cerrar — no es un error
            }
            catch (Exception ex)
            {
                // Any other failure, such as one from the API call, ends polling and shows ERROR
                // with the exception message in red.
                await this.DispatcherQueue.EnqueueAsync(() =>
                {
                    IsProgresoIndeterminado = false;
                    Progreso = 100.0;
                    EstadoTexto = "ERROR";
                    EstadoMensaje = ex.Message;
                    EstadoColor = new SolidColorBrush(Colors.IndianRed);

                    // Habilitar el botón Cerrar
                    IsPrimaryButtonEnabled = true;
                });
            }
        }

        private void OnPropertyChanged([CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
