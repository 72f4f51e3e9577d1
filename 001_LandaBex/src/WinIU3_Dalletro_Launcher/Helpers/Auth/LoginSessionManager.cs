/*
 * Stores the signed-in user's session on disk as indented JSON, encrypted with DPAPI for the
 * current Windows user. Saving stamps the data with the Windows account, the CPU and GPU ids and a
 * UTC time. It keeps a previously stored avatar when the new one is blank and the email is the
 * same. Loading decrypts the file and checks all of those; a failed check, a decryption error or
 * bad JSON deletes the file through BorrarSesion and returns null, so an invalid session never
 * survives a load.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using LandaBex.Models;
using LandaBex.Domain.Users;
using System.Security.Principal;

namespace WinIU3_Dalletro_Launcher.Helpers.Auth
{
    public static class LoginSessionManager
    {
        // Archivo en LocalApplicationData
        private static readonly string SessionPath =
    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                 "Inutil_Launcher", "auth_session.dat");


        /// <summary>
        /// Builds SessionData from a user DTO and hands it to the other overload. Nombre falls back
        /// to Gamertag, then to Usuario; Email and Gamertag become empty strings when null. Reading
        /// the current session first is what lets a blank new avatar reuse the stored one.
        /// </summary>
        public static void GuardarSesion(UserInfoDto user, string token, string provider = "Google")
        {
            // CargarSesion may delete the file here if it fails its checks, and then no avatar is
            // reused.
            var sesionActual = CargarSesion();

            var sesion = new SessionData
            {
                Provider = provider,
                Email = user.Email ?? string.Empty,
                Nombre = user.Nombre ?? user.Gamertag ?? "Usuario",
                Gamertag = user.Gamertag ?? string.Empty,
                ImagenBase64 = !string.IsNullOrWhiteSpace(user.ImagenBase64)
                                ? user.ImagenBase64
                                : GetAvatarExistente(sesionActual, user.Email),
                Token = token
            };

            GuardarSesion(sesion);
        }

        // Si donde se guarda la sesion no se le pasa una imagen se ejecuta la funcion GetAvatarExistente. comprueba en el archivo si ya existe una imagen previa para ese usuario
        public static void GuardarSesion(SessionData data)
        {
            try
            {
                // 🧩 Función auxiliar para evitar sobreescribir con NULL
                // Si la imagen llega vacía -> conserva la anterior.
                if (string.IsNullOrWhiteSpace(data.ImagenBase64))
                    data.ImagenBase64 = GetAvatarExistente(CargarSesion(), data.Email);

                // 🔒 Enlaza la sesión al usuario de Windows actual
                data.WindowsUser = $"{Environment.UserDomainName}\\{Environment.UserName}";

                // 🔒 Huella de hardware (CPU + GPU)
                data.Cpuid = Hardware.GetCpuId();
                data.Gpuid = Hardware.GetGpuId();

                // 📅 Fecha de guardado
                data.Fecha = DateTime.UtcNow;

                // Aseguramos carpeta destino
                Directory.CreateDirectory(Path.GetDirectoryName(SessionPath)!);

                // Serializamos el objeto a JSON con formato legible
                var json = System.Text.Json.JsonSerializer.Serialize(data, new JsonSerializerOptions
                {
                    WriteIndented = true
                });

                // Convertimos el JSON a bytes UTF-8
                byte[] jsonBytes = Encoding.UTF8.GetBytes(json);

                // Ciframos usando DPAPI — solo el mismo usuario Windows puede descifrar
                byte[] encryptedBytes = ProtectedData.Protect(jsonBytes, null, DataProtectionScope.CurrentUser);

                // Guardamos en disco como dat
                File.WriteAllBytes(SessionPath, encryptedBytes);

                Console.WriteLine($"✅ Sesión guardada ({data.Provider} - {data.Email})");
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error guardando sesión: " + ex.Message);
                // On any failure the old file is deleted too, so a failed save leaves no session
                // at all rather than the previous one.
                BorrarSesion();
            }
        }


        /// <summary>
        /// Returns the stored avatar only when the stored email equals the new one, ignoring case.
        /// A blank email, no stored session or a different account gives an empty string.
        /// </summary>
        private static string GetAvatarExistente(SessionData? sesionActual, string email)
        {
            if (sesionActual is not null &&
                !string.IsNullOrWhiteSpace(email) &&
                string.Equals(sesionActual.Email, email, StringComparison.OrdinalIgnoreCase))
            {
                return sesionActual.ImagenBase64 ?? string.Empty;
            }

            return string.Empty;
        }
        /// <summary>
        /// Returns a session only when every check passes, in this order: decrypt, parse, Windows
        /// account, hardware ids, then non-empty Token and Email.
        /// </summary>
        public static SessionData? CargarSesion()
        {
            try
            {
                if (!File.Exists(SessionPath))
                    return null;

                // 1️⃣ Leer bytes cifrados
                byte[] encryptedBytes = File.ReadAllBytes(SessionPath);

                // 2️⃣ Descifrar usando DPAPI (CurrentUser)
                byte[] decryptedBytes = ProtectedData.Unprotect(encryptedBytes, null, DataProtectionScope.CurrentUser);

                // 3️⃣ Convertir bytes → JSON texto
                string json = Encoding.UTF8.GetString(decryptedBytes);

                // 4️⃣ Deserializar JSON a SessionData
                var data = System.Text.Json.JsonSerializer.Deserialize<SessionData>(json);
                if (data is null)
                {
                    Console.WriteLine("⚠️ Error: sesión inválida o corrupta.");
                    BorrarSesion();
                    return null;
                }

                // 5️⃣ Validación de usuario Windows
                string currentUser = $"{Environment.UserDomainName}\\{Environment.UserName}";
                if (!string.Equals(data.WindowsUser, currentUser, StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("⚠️ Sesión inválida: usuario de Windows diferente.");
                    BorrarSesion();
                    return null;
                }

                // 6️⃣ Validación de CPU y GPU
                string currentCpu = Hardware.GetCpuId();
                string currentGpu = Hardware.GetGpuId();
                // The comparison is exact and ordinal. If WMI worked when the session was saved
                // but fails now, the fallback id differs from the stored one and the session is
                // dropped.
                if (data.Cpuid != currentCpu || data.Gpuid != currentGpu)
                {
                    Console.WriteLine("⚠️ Sesión inválida: hardware diferente (CPU/GPU).");
                    BorrarSesion();
                    return null;
                }

                // 7️⃣ Validar que tenga campos esenciales
                if (string.IsNullOrEmpty(data.Token) || string.IsNullOrEmpty(data.Email))
                {
                    Console.WriteLine("⚠️ Sesión incompleta o corrupta.");
                    BorrarSesion();
                    return null;
                }

                // ✅ Sesión válida
                return data;
            }
            catch (CryptographicException)
            {
                // Error al descifrar → archivo dañado o puesto por otro usuario
                Console.WriteLine("⚠️ No se puede descifrar la sesión (usuario distinto o archivo manipulado).");
                BorrarSesion();
                return null;
            }
            catch (JsonException)
            {
                // Error al deserializar → archivo corrupto
                Console.WriteLine("⚠️ Error JSON: archivo de sesión corrupto.");
                BorrarSesion();
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error cargando sesión: " + ex.Message);
                BorrarSesion();
                return null;
            }
        }

        /// <summary>
        /// Borra el archivo de sesión local.
        /// </summary>
        public static void BorrarSesion()
        {
            try
            {
                if (File.Exists(SessionPath))
                {
                    File.Delete(SessionPath);
                    Console.WriteLine("🗑️ Archivo de sesión eliminado.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("⚠️ No se pudo eliminar la sesión: " + ex.Message);
            }
        }
    }
}
