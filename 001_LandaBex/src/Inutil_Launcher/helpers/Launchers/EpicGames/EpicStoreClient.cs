/*
 * Downloads the Epic store's free-games promotions feed and turns it into a list of EpicFreeGame
 * entries, each marked as free now or free soon. The JSON is read by hand with JsonDocument,
 * walking data → Catalog → searchStore → elements. Each element is classified from its price and
 * promotion windows, filtered by the requested EpicFreeGameFilter, and then given an image and a
 * store link. Errors while reading one element skip only that element, and a wrong top-level shape
 * returns what was collected so far. Network and JSON parse errors are thrown before the try
 * block, so they reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Models;


namespace Inutil_Launcher.Helpers.Launchers.EpicGames
{
    public static class EpicStoreClient
    {
        /// <summary>
        /// One client shared by every call and never disposed, so repeated calls reuse the same
        /// instance.
        /// </summary>
        private static readonly HttpClient _http = new();
        private static readonly JsonSerializerOptions _jsonOpts = new()
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
        };

        public static async Task<List<EpicFreeGame>> ObtenerJuegosGratisAsync(EpicFreeGameFilter filtro = EpicFreeGameFilter.Todos)
        {
            var url = "https://store-site-backend-static.ak.epicgames.com/freeGamesPromotions";
            // Both the download and the parse sit outside the try/catch, so an HTTP failure or
            // malformed JSON throws to the caller instead of returning an empty list.
            var json = await _http.GetStringAsync(url);
            using var doc = JsonDocument.Parse(json);
            var juegos = new List<EpicFreeGame>();
            // The clock is read once, so every offer in this response is compared against the same
            // instant.
            var ahora = DateTimeOffset.UtcNow;

            try
            {
                var root = doc.RootElement;
                // A missing node at any level of the path returns an empty list rather than
                // throwing.
                if (!root.TryGetProperty("data", out var dataEl)) return juegos;
                if (!dataEl.TryGetProperty("Catalog", out var catalogEl)) return juegos;
                if (!catalogEl.TryGetProperty("searchStore", out var searchStoreEl)) return juegos;
                if (!searchStoreEl.TryGetProperty("elements", out var elements)) return juegos;

                foreach (var item in elements.EnumerateArray())
                {
                    try
                    {
                        bool esActivo = false, esProximo = false;
                        DateTimeOffset? fechaInicio = null;
                        DateTimeOffset? fechaFin = null;

                        // Precio final con descuento (-1 si no viene)
                        decimal precioFinal = -1;
                        // The discount price is accepted as either a JSON number or a numeric
                        // string: 0 and "0" both give 0, and an unparsable string leaves -1.
                        if (item.TryGetProperty("price", out var priceEl) &&
                            priceEl.TryGetProperty("totalPrice", out var totalPriceEl) &&
                            totalPriceEl.TryGetProperty("discountPrice", out var descuentoEl))
                        {
                            if (descuentoEl.ValueKind == JsonValueKind.Number)
                                precioFinal = descuentoEl.GetDecimal();
                            else if (descuentoEl.ValueKind == JsonValueKind.String &&
                                     decimal.TryParse(descuentoEl.GetString(), out var parsedDesc))
                                precioFinal = parsedDesc;
                        }

                        // Solo activos: si promoción en curso y precio final = 0
                        if (item.TryGetProperty("promotions", out var promoEl))
                        {
                            if (promoEl.TryGetProperty("promotionalOffers", out var promoArr))
                            {
                                foreach (var promo in promoArr.EnumerateArray())
                                {
                                    if (!promo.TryGetProperty("promotionalOffers", out var offersArr)) continue;
                                    foreach (var offer in offersArr.EnumerateArray())
                                    {
                                        // A missing or unparsable date throws here, and the catch
                                        // at the end of the element loop skips the whole element.
                                        var inicio = DateTimeOffset.Parse(offer.GetProperty("startDate").GetString()!);
                                        var fin = DateTimeOffset.Parse(offer.GetProperty("endDate").GetString()!);

                                        // Only the first offer whose window contains now is
                                        // considered, because the break below runs whether or not
                                        // it qualifies. It counts as free only if
                                        // discountPercentage is 0 and the final price is exactly
                                        // 0; a final price of -1 or 4.99 fails.
                                        if (inicio <= ahora && ahora <= fin)
                                        {
                                            if (offer.TryGetProperty("discountSetting", out var discountSetting) &&
                                                discountSetting.TryGetProperty("discountPercentage", out var discountPercentage) &&
                                                discountPercentage.GetInt32() == 0 &&
                                                precioFinal == 0m)
                                            {
                                                esActivo = true;
                                                fechaInicio = inicio;
                                                fechaFin = fin;
                                            }
                                            break;
                                        }
                                    }
                                    // Stops scanning the remaining promotion groups once one has
                                    // made the game active.
                                    if (esActivo) break;
                                }
                            }

                            // Próximamente
                            if (!esActivo && promoEl.TryGetProperty("upcomingPromotionalOffers", out var upcomingArr))
                            {
                                foreach (var up in upcomingArr.EnumerateArray())
                                {
                                    if (!up.TryGetProperty("promotionalOffers", out var offersArr)) continue;
                                    foreach (var offer in offersArr.EnumerateArray())
                                    {
                                        var inicio = DateTimeOffset.Parse(offer.GetProperty("startDate").GetString()!);
                                        var fin = DateTimeOffset.Parse(offer.GetProperty("endDate").GetString()!);

                                        // The first offer that starts after now decides the
                                        // result. Unlike the active check, this one needs only
                                        // discountPercentage 0 and does not look at the price.
                                        if (inicio > ahora)
                                        {
                                            if (offer.TryGetProperty("discountSetting", out var discountSetting) &&
                                                discountSetting.TryGetProperty("discountPercentage", out var discountPercentage) &&
                                                discountPercentage.GetInt32() == 0)
                                            {
                                                esProximo = true;
                                                fechaInicio = inicio;
                                                fechaFin = fin;
                                            }
                                            break;
                                        }
                                    }
                                    if (esProximo) break;
                                }
                            }
                        }

                        // Filtro según filtro sin cambiar la lógica de flags
                        if (filtro == EpicFreeGameFilter.Activos && !esActivo) continue;
                        if (filtro == EpicFreeGameFilter.Proximamente && !esProximo) continue;
                        // Elements that are neither active nor upcoming are always dropped,
                        // whatever the filter.
                        if (!esActivo && !esProximo) continue;

                        // Imagen y URL de tienda
                        var imgUrl = item.GetProperty("keyImages").EnumerateArray()
                            .Where(i => i.TryGetProperty("type", out var t) && t.GetString() == "OfferImageWide")
                            .Select(i => i.GetPropertyOrNull("url")?.GetString())
                            .FirstOrDefault()
                            ?? item.GetProperty("keyImages").EnumerateArray().First().GetProperty("url").GetString();

                        string? storeUrl = null;

                        // Link sources are tried in order: productSlug, then the first catalogNs
                        // mapping's pageSlug, then urlSlug. If mappings exist but pageSlug is
                        // blank, urlSlug is not tried and the link stays null.
                        if (item.TryGetProperty("productSlug", out var slugEl) && slugEl.ValueKind == JsonValueKind.String)
                        {
                            storeUrl = "https://store.epicgames.com/p/" + slugEl.GetString();
                        }
                        else if (item.TryGetProperty("catalogNs", out var catalogNs)
                              && catalogNs.TryGetProperty("mappings", out var mappings)
                              && mappings.ValueKind == JsonValueKind.Array
                              && mappings.GetArrayLength() > 0)
                        {
                            // GetProperty throws if the first mapping has no pageSlug, which skips
                            // the whole element.
                            var pageSlug = mappings[0].GetProperty("pageSlug").GetString();
                            if (!string.IsNullOrWhiteSpace(pageSlug))
                                storeUrl = "https://store.epicgames.com/p/" + pageSlug;
                        }
                        else if (item.TryGetProperty("urlSlug", out var urlSlugEl)
                              && urlSlugEl.ValueKind == JsonValueKind.String)
                        {
                            storeUrl = "https://store.epicgames.com/p/" + urlSlugEl.GetString();
                        }

                        // Title and description are required, and a missing one throws and skips
                        // the element. PrecioFinal can still be -1 here, for example for an
                        // upcoming game whose price was absent.
                        juegos.Add(new EpicFreeGame
                        {
                            Title = item.GetProperty("title").GetString()!,
                            Description = item.GetProperty("description").GetString()!,
                            ImageUrl = imgUrl,
                            StartDate = fechaInicio,
                            EndDate = fechaFin,
                            StoreUrl = storeUrl,
                            esProximamente = esProximo,
                            PrecioFinal = precioFinal
                        });
                    }
                    catch
                    {
                        // Any failure in one element drops only that element, and the loop moves
                        // on to the next one.
                        continue;
                    }
                }
            }
            catch (Exception)
            {
                // silencioso
            }

            return juegos;
        }
    }

    // Extensiones para JsonElement
    internal static class JsonExtensions
    {
        /// <summary>
        /// Returns null instead of throwing when the property is absent, which lets the image
        /// lookup chain with ?. above.
        /// </summary>
        public static JsonElement? GetPropertyOrNull(this JsonElement el, string name)
            => el.TryGetProperty(name, out var prop) ? prop : (JsonElement?)null;
        /// <summary>
        /// Returns null both when the property is absent and when it is present but not a JSON
        /// string.
        /// </summary>
        public static string? GetStringOrNull(this JsonElement el, string name)
            => el.TryGetProperty(name, out var prop) && prop.ValueKind == JsonValueKind.String ? prop.GetString() : null;
    }
}
