/*
 * Tests the static Session and UsuarioApiClient. Session keeps the token, the current user and the
 * admin flag read from the token's rol claim, and it raises events on role, avatar and name
 * changes. Because that state is static and shared, every test ends with CerrarSesion, inside a
 * finally where events were attached. The client tests reuse HandlerGrabador and import its Json
 * helper statically to build canned replies.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Domain.Users;
using LandaBex.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;
using Xunit;
using static LandaBex.Tests.HandlerGrabador;

namespace LandaBex.Tests
{
    public class SessionTests
    {
        /// <summary>
        /// Builds a three-part token where only the middle part is real: the payload JSON in
        /// base64url, with '=' padding dropped and '+' and '/' swapped for '-' and '_'. The outer
        /// parts are fixed letters.
        /// </summary>
        private static string Jwt(string payloadJson) =>
            "h." + Convert.ToBase64String(Encoding.UTF8.GetBytes(payloadJson)).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".f";

        [Fact]
        public void Sesion_SeIniciaComoAdminYSeCierra()
        {
            var cambios = new List<bool>();
            Action<bool> h = cambios.Add;
            Session.OnRoleChanged += h;
            try
            {
                Session.Token = Jwt("{\"rol\":\"Admin\"}");
                // A token alone is not a login; a user must also be set.
                Assert.False(Session.EstaLogueado);
                Session.Usuario = new UserInfoDto { Nombre = "Ana" };
                Assert.True(Session.EstaLogueado);
                Assert.True(Session.EsAdmin);

                Session.CerrarSesion();
                Assert.False(Session.EstaLogueado);
                Assert.Null(Session.Usuario);
                Assert.False(Session.EsAdmin);
                // Exactly one true (admin session set) followed by one false (closed) proves no
                // extra role events fire.
                Assert.Equal(new[] { true, false }, cambios);
            }
            finally { Session.OnRoleChanged -= h; Session.CerrarSesion(); }
        }

        /// <summary>
        /// A lower-case role, a numeric role, a missing claim and a string with no dots all leave
        /// EsAdmin false.
        /// </summary>
        [Theory]
        [InlineData("{\"rol\":\"user\"}")]
        [InlineData("{\"rol\":1}")]
        [InlineData("{}")]
        [InlineData(null)]
        public void Rol_NoAdminOTokenMalFormado_NoEsAdmin(string payload)
        {
            // The null row sets a token with no dots at all.
            Session.Token = payload == null ? "no-es-un-jwt" : Jwt(payload);
            Assert.False(Session.EsAdmin);
            Session.CerrarSesion();
        }

        [Fact]
        public void NotificarAvatarYNombre_ActualizanElUsuario()
        {
            // A fresh user is needed because both notifications write into Session.Usuario.
            Session.Usuario = new UserInfoDto();
            string avatar = null;
            Action<string> h = a => avatar = a;
            Session.OnAvatarChanged += h;
            Session.NotificarAvatarCambiado("QUJD");
            Session.NotificarNombreCambiado("Nuevo");
            Session.OnAvatarChanged -= h;
            Assert.Equal("QUJD", avatar);
            // The avatar notification both raises OnAvatarChanged and stores the value on the
            // user.
            Assert.Equal(("QUJD", "Nuevo"), (Session.Usuario.ImagenBase64, Session.Usuario.Nombre));
            Session.CerrarSesion();
        }
    }

    public class UsuarioApiClientTests
    {


        [Fact]
        public async Task ObtenerUsuarioPorEmail_PideLaUrlYLeeLosAlias()
        {
            var h = new HandlerGrabador(_ => Json("{\"nombre\":\"Ana\",\"gamertag\":\"ana1\",\"imagenPerfil\":\"QUJD\",\"steamPerfilPublico\":true}"));
            var api = new UsuarioApiClient(new HttpClient(h));

            // The plus sign and the at sign are percent-encoded in the path segment, as the next
            // assertions check.
            var u = await api.ObtenerUsuarioPorEmailAsync("ana+1@x.es");

            var req = Assert.Single(h.Peticiones).Peticion;
            Assert.Equal(HttpMethod.Get, req.Method);
            Assert.EndsWith("/api/usuario/email/ana%2B1%40x.es", req.RequestUri.AbsoluteUri);
            Assert.Equal("Bearer", req.Headers.Authorization.Scheme);
            // JSON names gamertag and imagenPerfil land in GamerTag and ImagenBase64.
            Assert.Equal(("Ana", "ana1", "QUJD", true), (u.Nombre, u.GamerTag, u.ImagenBase64, u.SteamPerfilPublico));
        }

        [Fact]
        public async Task Errores_DanNullOGamertagOcupado()
        {
            // With a 500, email lookups give null, the gamertag check reports the tag as taken,
            // the community list is empty and the update returns false.
            var api = new UsuarioApiClient(new HttpClient(new HandlerGrabador(_ => Json("", HttpStatusCode.InternalServerError))));
            Assert.Null(await api.ObtenerUsuarioPorEmailAsync("a@b.c"));
            // A blank email also gives null.
            Assert.Null(await api.ObtenerUsuarioPorEmailAsync(" "));
            Assert.True(await api.ExisteGamertagAsync("ana1"));
            Assert.Empty(await api.ObtenerGamertagComunidadAsync());
            Assert.False(await api.ActualizarDatosUsuarioAsync(new UsuarioUpdateDto()));

            // A body of false is read as the tag being free.
            var libre = new UsuarioApiClient(new HttpClient(new HandlerGrabador(_ => Json("false"))));
            Assert.False(await libre.ExisteGamertagAsync("ana1"));
        }

        [Fact]
        public async Task ActualizarDatosYComunidad_EnvianYLeenJson()
        {
            // PUT gets a bare 200; anything else gets a one-item community list.
            var h = new HandlerGrabador(r => r.Method == HttpMethod.Put
                ? new HttpResponseMessage(HttpStatusCode.OK)
                : Json("[{\"gamertag\":\"ana1\",\"ComunidadAutonoma\":\"Galicia\"}]"));
            var api = new UsuarioApiClient(new HttpClient(h));

            Assert.True(await api.ActualizarDatosUsuarioAsync(new UsuarioUpdateDto { nombre = "Ana", MachineName = "PC1" }));
            var lista = await api.ObtenerGamertagComunidadAsync();
            Assert.True(await api.ActualizarUsuarioAsync(new UsuarioDto { GamerTag = "ana1" }));

            var put = h.Peticiones[0];
            Assert.Equal(HttpMethod.Put, put.Peticion.Method);
            Assert.EndsWith("/api/usuario", put.Peticion.RequestUri.AbsoluteUri);
            Assert.Contains("\"nombre\":\"Ana\"", put.Cuerpo);
            // MachineName goes out camelCased as machineName.
            Assert.Contains("\"machineName\":\"PC1\"", put.Cuerpo);
            Assert.EndsWith("/api/usuario/gamertag-comunidad", h.Peticiones[1].Peticion.RequestUri.AbsoluteUri);
            // The PascalCase JSON key ComunidadAutonoma still binds.
            Assert.Equal(("ana1", "Galicia"), (lista[0].gamertag, lista[0].ComunidadAutonoma));
            // The third request is ActualizarUsuarioAsync, whose body carries the gamertag.
            Assert.Contains("\"gamertag\":\"ana1\"", h.Peticiones[2].Cuerpo);
        }
    }
}
