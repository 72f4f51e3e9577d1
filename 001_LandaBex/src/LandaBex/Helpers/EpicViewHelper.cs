using System.Collections.Generic;
using System.Threading.Tasks;
using LandaBex.Models;

using Inutil_Launcher.Helpers.Launchers.EpicGames;

namespace LandaBex.Helpers
{
    public static class EpicViewHelper
    {
        public static async Task<List<EpicFreeGame>> ObtenerJuegosAsync()
        {
            var juegos = await EpicStoreClient.ObtenerJuegosGratisAsync(EpicFreeGameFilter.Todos);
            // A null reply becomes an empty list, so callers can iterate without a null check.
            return juegos ?? new List<EpicFreeGame>();
        }
    }
}
