/*
 * Checks the chat link parser, the LiveKit and voice-community API clients, and private chat
 * storage. Each API client gets an HttpClient over a HandlerGrabador, which answers every request
 * through the lambda it is given and records the request and its body in Peticiones. Tests can
 * therefore script server replies by path or method and inspect what the clients sent. The failure
 * tests pin down how each call reports errors: null, empty, false or an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Helpers.ChatMessages;
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using LandaBex.Services.Api;
using Xunit;
using static LandaBex.Tests.HandlerGrabador;

namespace LandaBex.Tests
{
    public class VoipTests
    {
        [Fact]
        public void ChatLinkParser_ExtraeCadaEnlaceComoItemDeTipoLinkEnOrden()
        {
            // The comma right after the second URL stays part of it, only http and https links
            // count, so the ftp link and a blank string give no items, and Position is the 0-based
            // order of the links found.
            var items = ChatLinkParser.Extract("mira https://a.example/x?y=1 y http://b.example/z, adios");

            Assert.Equal(new[] { "https://a.example/x?y=1", "http://b.example/z," }, items.Select(i => i.Url));
            Assert.Equal(new[] { 0, 1 }, items.Select(i => i.Position));
            Assert.All(items, i => Assert.Equal(1, i.ItemType));
            Assert.Empty(ChatLinkParser.Extract("sin enlaces ni ftp://c.example"));
            Assert.Empty(ChatLinkParser.Extract("  "));
        }

        [Fact]
        public async Task Livekit_TokenSalasYParticipantesSinRepetir()
        {
            // Replies with a token only for paths ending in /token; every other request gets two
            // rooms, with u1 in both.
            var handler = new HandlerGrabador(req => req.RequestUri!.AbsolutePath.EndsWith("/token")
                ? Json("{\"token\":\"abc\"}")
                : Json("[{\"room\":\"A\",\"participants\":[{\"identity\":\"u1\"},{\"identity\":\"u2\"}]},{\"room\":\"B\",\"participants\":[{\"identity\":\"u1\"}]}]"));
            var api = new LivekitApiClient(new HttpClient(handler));

            Assert.Equal("abc", await api.ObtenerTokenAsync("ana luz", "sala 1"));
            // Spaces in the nick and room are percent-encoded as %20 in the query, and the request
            // carries a Bearer authorization header.
            Assert.Contains("nick=ana%20luz&room=sala%201", handler.Peticiones[0].Peticion.RequestUri!.Query);
            Assert.Equal("Bearer", handler.Peticiones[0].Peticion.Headers.Authorization!.Scheme);

            var participantes = await api.GetActiveParticipantsAsync();
            // u1 is in rooms A and B but is returned once, in first-seen order.
            Assert.Equal(new[] { "u1", "u2" }, participantes.Select(p => p.Identity));
        }

        [Fact]
        public async Task Livekit_FallosDevuelvenNuloVacioOFalse()
        {
            // Every request fails with 500, so each call below shows its own failure value.
            var handler = new HandlerGrabador(_ => new HttpResponseMessage(HttpStatusCode.InternalServerError));
            var api = new LivekitApiClient(new HttpClient(handler));

            Assert.Null(await api.ObtenerTokenAsync("n", "r"));
            Assert.Empty(await api.GetRoomsAsync());
            Assert.Null(await api.CrearInvitacionAsync("n", "r", false, 30));
            Assert.False(await api.ExpulsarParticipanteAsync("r", "u"));
            // sin sala o identidad no se llama al servidor
            int llamadas = handler.Peticiones.Count;
            // A blank room is rejected before any request is sent, so the recorded count stays the
            // same.
            Assert.False(await api.ExpulsarParticipanteAsync(" ", "u"));
            Assert.Equal(llamadas, handler.Peticiones.Count);
        }

        [Fact]
        public async Task Livekit_InvitacionPermanenteNoEnviaDuracion()
        {
            var handler = new HandlerGrabador(_ => Json("{\"url\":\"https://x.example/i\",\"room\":\"r\",\"nick\":\"n\",\"expiresAt\":null}"));
            var api = new LivekitApiClient(new HttpClient(handler));

            var invite = await api.CrearInvitacionAsync("n", "r", true, 30);
            await api.CrearInvitacionAsync("n", "r", false, 30);

            Assert.Equal("https://x.example/i", invite!.Url);
            Assert.Null(invite.ExpiresAt);
            // A permanent invitation sends ttlMinutes as null even though 30 was passed, while a
            // timed one sends the 30.
            Assert.Contains("\"ttlMinutes\":null", handler.Peticiones[0].Cuerpo);
            Assert.Contains("\"ttlMinutes\":30", handler.Peticiones[1].Cuerpo);
        }

        [Fact]
        public async Task Comunidades_ListaDetalleYCanales()
        {
            // Routes by path: the list endpoint, a 404 for community 8, and the detail of
            // community 7 for anything else, including the channel creation POST.
            var handler = new HandlerGrabador(req => req.RequestUri!.AbsolutePath.EndsWith("/communities")
                ? Json("[{\"id\":7,\"name\":\"Clan\",\"isPrivate\":true,\"canManage\":true}]")
                : req.RequestUri.AbsolutePath.EndsWith("/8")
                    ? new HttpResponseMessage(HttpStatusCode.NotFound)
                    : Json("{\"id\":7,\"name\":\"Clan\",\"channels\":[{\"id\":3,\"name\":\"General\",\"type\":\"Text\",\"roomKey\":\"c7-3\"}]}"));
            var api = new VoipCommunitiesApiClient(new HttpClient(handler));

            var lista = await api.ObtenerComunidadesAsync();
            Assert.Equal(7, Assert.Single(lista).Id);
            Assert.True(lista[0].IsPrivate && lista[0].CanManage);

            var detalle = await api.ObtenerComunidadAsync(7);
            Assert.Equal("c7-3", Assert.Single(detalle!.Channels).RoomKey);
            // A 404 on the detail call yields null rather than an exception.
            Assert.Null(await api.ObtenerComunidadAsync(8));

            await api.CrearCanalAsync(7, new CreateVoipChannelRequest { Name = "Voz", Type = "Voice" });
            // The channel POST is the last recorded request, after the list and both detail calls.
            var crear = handler.Peticiones.Last();
            Assert.Equal(HttpMethod.Post, crear.Peticion.Method);
            Assert.EndsWith("/communities/7/channels", crear.Peticion.RequestUri!.AbsolutePath);
            Assert.Contains("\"name\":\"Voz\"", crear.Cuerpo);
        }

        [Fact]
        public async Task Comunidades_ErrorLlevaElTextoDelServidorOElCodigo()
        {
            // POST gets 409 with a text body; any other method gets 403 with no body.
            var handler = new HandlerGrabador(req => req.Method == HttpMethod.Post
                ? new HttpResponseMessage(HttpStatusCode.Conflict) { Content = new StringContent("El gamertag ya es miembro") }
                : new HttpResponseMessage(HttpStatusCode.Forbidden));
            var api = new VoipCommunitiesApiClient(new HttpClient(handler));

            var conTexto = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                api.AgregarMiembroComunidadAsync(7, new AddVoipCommunityMemberRequest { Gamertag = "ana" }));
            // With a body, the exception message is exactly the server's text.
            Assert.Equal("El gamertag ya es miembro", conTexto.Message);

            var sinTexto = await Assert.ThrowsAsync<InvalidOperationException>(() => api.ObtenerMiembrosComunidadAsync(7));
            // With no body, the message falls back to one containing the status code 403, while
            // the delete call reports the same 403 as false instead of throwing.
            Assert.Contains("403", sinTexto.Message);
            Assert.False(await api.BorrarComunidadAsync(7));
        }

        [Fact]
        public void ChatPrivado_UnArchivoVuelveConSusCamposTrasGuardarYCargar()
        {
            // A file item saved under the gamertag ana must load back as the exact file subtype
            // with all four fields intact.
            var archivo = new ChatMessageFileItemModel { FileName = "a.zip", SavedPath = "/t/a.zip", TransferId = "t1", Estado = "Completado" };
            PrivateChatStorageHelper.Save("ana", new List<ChatMessageModel> { new() { AuthorGamertag = "ana", Items = { archivo } } });

            var item = Assert.IsType<ChatMessageFileItemModel>(Assert.Single(Assert.Single(PrivateChatStorageHelper.Load("ana")).Items));
            Assert.Equal(("a.zip", "/t/a.zip", "t1", "Completado"), (item.FileName, item.SavedPath, item.TransferId, item.Estado));
        }


    }
}
