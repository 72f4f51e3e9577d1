/*
 * Pagina de juegos a la que lleva el boton de juegos de la barra lateral: un selector cambia entre
 * las paginas de Steam, Epic Games y juegos de PC, que se muestran en su propio Frame.
 */
using System;
using Microsoft.UI.Xaml.Controls;

namespace LandaBex.Views.Panels
{
    public sealed partial class GamesPlatformPanel : Page
    {
        public GamesPlatformPanel()
        {
            InitializeComponent();
            SB_Plataforma.SelectedItem = SBI_Steam;
            MostrarPlataforma();
        }

        private void SB_Plataforma_SelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
        {
            MostrarPlataforma();
        }

        private void MostrarPlataforma()
        {
            Type pagina = SB_Plataforma.SelectedItem == SBI_Epic ? typeof(EpicGamesPanel)
                : SB_Plataforma.SelectedItem == SBI_PCGames ? typeof(PCGamePanel)
                : typeof(SteamPanel);

            if (PlataformaFrame.CurrentSourcePageType != pagina)
                PlataformaFrame.Navigate(pagina);
        }
    }
}
