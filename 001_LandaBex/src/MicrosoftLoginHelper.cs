/*
 * Signs a user in with a Microsoft account in the system browser and returns their email, display
 * name and photo. LoginAsync opens the authorize page asking for a token in the redirect, runs a
 * local HTTP listener to catch it, and checks the returned state. ObtenerUsuarioDesdeGraphAsync
 * then reads the profile from Microsoft Graph. A static listener field lets a new login close any
 * listener left over from an earlier call, which frees the port.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Helpers.Auth;
using LandaBex.Models;
using System.Diagnostics;

public class MicrosoftLoginHelper
{
    public static string MicrosoftClientID = "YOUR_MICROSOFT_CLIENT_ID";
    private const string RedirectUri = "http://localhost:7414/microsoft/return";
    private const string Scope = "openid profile email User.Read";
    private const string AuthUrl = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";

    private static HttpListener? _listener;

    public async Task<(string? Email, string? Nombre, byte[]? Imagen)> LoginAsync()
    {
        // Generates 32 random bytes as 64 hex characters. The callback must echo this exact value,
        // so a response that this call did not start is rejected below.
        string state = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

        string url =
            $"{AuthUrl}?" +
            $"client_id={MicrosoftClientID}&response_type=token" +
            $"&redirect_uri={HttpUtility.UrlEncode(RedirectUri)}&scope={HttpUtility.UrlEncode(Scope)}" +
            $"&state={state}";

        // A previous listener is closed first so that the same prefix can be registered again,
        // since it cannot be held twice at once.
        _listener?.Close();
        var listener = new HttpListener();
        _listener = listener;
        _listener.Prefixes.Add("http://localhost:7414/microsoft/");
        string? accessToken;
        string? returnedState;
        try
        {
        _listener.Start();

        // Abrimos navegador del sistema en vez de WebView2
        Process.Start(new ProcessStartInfo
        {
            FileName = url,
            UseShellExecute = true
        });

        // Esperamos la respuesta (primer GET, sin token)
        var firstContext = await _listener.GetContextAsync();

        // With response_type=token, the token arrives in the URL fragment, which browsers never
        // send to a server. The first request therefore only serves this page, whose script reads
        // the fragment and calls back with the token and state in the query string.
        string html = @"<!DOCTYPE html>
<html>
<head>
  <title>Dalletro Auth Microsoft</title>
  <script>
    window.onload = function () {
      const fragment = window.location.hash.substring(1);
      const params = new URLSearchParams(fragment);
      const token = params.get('access_token');
      const state = params.get('state') || '';

      if (token) {
        fetch('http://localhost:7414/microsoft/return?token=' + encodeURIComponent(token) + '&state=' + encodeURIComponent(state))
          .then(() => {
            document.body.innerHTML = '✅ Login completado. Cerrando...';
            setTimeout(() => window.close(), 1000);
          })
          .catch(() => {
            document.body.innerHTML = '❌ Error al enviar token.';
          });
      } else {
        document.body.innerHTML = '❌ No se recibió token.';
      }
    };
  </script>
</head>
<body>Cargando...</body>
</html>";

        var buffer = Encoding.UTF8.GetBytes(html);
        firstContext.Response.ContentLength64 = buffer.Length;
        firstContext.Response.OutputStream.Write(buffer, 0, buffer.Length);
        firstContext.Response.OutputStream.Close();

        // Esperamos el segundo GET (con ?token=...)
        var tokenContext = await _listener.GetContextAsync();
        // The second request carries the values; a missing token or state reads as null.
        accessToken = tokenContext.Request.QueryString["token"];
        returnedState = tokenContext.Request.QueryString["state"];

        tokenContext.Response.Close();
        }
        finally
        {
            // The listener is closed even if starting the browser or handling a request throws, so
            // the port is not held.
            listener.Close();
        }

        if (string.IsNullOrEmpty(accessToken))
            return (null, null, null);

        // The comparison is ordinal. A null or differing state ends the login with all three
        // values null, as a missing token does.
        if (!string.Equals(returnedState, state, StringComparison.Ordinal))
            return (null, null, null);

        var (email, nombre, imagen) = await ObtenerUsuarioDesdeGraphAsync(accessToken);

        // The session is stored only when Graph yielded an email, but the tuple is returned either
        // way.
        if (!string.IsNullOrEmpty(email))
        {
            LoginSessionManager.GuardarSesion(new SessionData
            {
                Provider = "Microsoft",
                Email = email,
                Nombre = nombre ?? "",
                Token = accessToken
            });
        }
        return (email, nombre, imagen);
    }

    /// <summary>
    /// Lee el correo, el nombre y la foto de la cuenta de Microsoft Graph con el token de acceso.
    /// </summary>
    public async Task<(string? Email, string? Nombre, byte[]? Imagen)> ObtenerUsuarioDesdeGraphAsync(string accessToken)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("Bearer", accessToken);

        using var infoResponse = await client.GetAsync("https://graph.microsoft.com/v1.0/me");
        if (!infoResponse.IsSuccessStatusCode)
            return (null, null, null);

        var json = await infoResponse.Content.ReadAsStringAsync();
        using var doc = JsonDocument.Parse(json);
        var data = doc.RootElement;

        string? email = null;
        // The email falls back from mail to userPrincipalName when mail is absent, null or empty.
        if (data.TryGetProperty("mail", out var mailProp))
            email = mailProp.GetString();
        if (string.IsNullOrEmpty(email) && data.TryGetProperty("userPrincipalName", out var upnProp))
            email = upnProp.GetString();

        string? nombre = data.TryGetProperty("displayName", out var nameProp) ? nameProp.GetString() : null;

        byte[]? imagen = null;
        // The photo is optional: a non-success status or any exception leaves it null without
        // failing the lookup.
        try
        {
            using var photoResponse = await client.GetAsync("https://graph.microsoft.com/v1.0/me/photo/$value");
            if (photoResponse.IsSuccessStatusCode)
            {
                imagen = await photoResponse.Content.ReadAsByteArrayAsync();
            }
        }
        catch (Exception)
        {
        }

        return (email, nombre, imagen);
    }
}
