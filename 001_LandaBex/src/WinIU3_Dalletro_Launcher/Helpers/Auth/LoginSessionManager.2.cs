/*
 * Saves a login session to a file under local app data and restores it on later runs.
 * GuardarSesion stamps the data with the Windows account, the CPU and GPU identifiers from
 * Hardware and the UTC time. It then serializes the data to JSON and encrypts it with DPAPI for
 * the current Windows user. CargarSesion decrypts and deserializes the file and accepts it only if
 * the account and both hardware identifiers match the current machine and the token and email are
 * non-empty. Every rejection and every caught failure calls BorrarSesion to delete the file and
 * returns null.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Security.Cryptography;

namespace WinIU3_Dalletro_Launcher.Helpers.Auth
{
    public static class LoginSessionManager
    {
        /// <summary>
        /// Single file used by save, load and delete; its folder is created on save if missing.
        /// </summary>
        private static readonly string SessionPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Bribedex_Launcher", "auth_session.dat"
        );

        // === GUARDAR SESIÓN CIFRADA ===
        public static void GuardarSesion(LandaBex.Domain.Users.UserInfoDto user, string token, string provider = "Google")
        {
            // Missing profile fields fall back to empty strings; Nombre tries Nombre, then
            // Gamertag, then the literal Usuario.
            var s = new LandaBex.Models.SessionData
            {
                Provider = provider,
                Email = user.Email ?? string.Empty,
                Nombre = user.Nombre ?? user.Gamertag ?? "Usuario",
                Gamertag = user.Gamertag ?? string.Empty,
                ImagenBase64 = user.ImagenBase64 ?? string.Empty,
                Token = token
            };
            // Machine binding and encryption happen in the other overload, so both entry points
            // produce the same file format.
            GuardarSesion(s);
        }

        public static void GuardarSesion(LandaBex.Models.SessionData data)
        {
            try
            {
                // These four fields are overwritten whatever the caller set, so a later load
                // compares against values taken on this machine at save time.
                data.WindowsUser = Environment.UserDomainName + @"\" + Environment.UserName;
                data.Cpuid = Hardware.GetCpuId();
                data.Gpuid = Hardware.GetGpuId();
                data.Fecha = DateTime.UtcNow;

                // SessionPath always has a parent folder, so the null-forgiving operator holds;
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(SessionPath)!);

                string json = JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true });
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                // With user scope, only the same Windows account can decrypt these bytes; another
                // account's Unprotect call fails.
                byte[] encrypted = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);

                // Replaces any earlier session file in one call.
                File.WriteAllBytes(SessionPath, encrypted);
                Console.WriteLine($"✅ Sesión guardada ({data.Provider} - {data.Email})");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error guardando sesión: {ex.Message}");
                // A failed save also removes any earlier session file, so the next load finds
                // nothing and returns null.
                BorrarSesion();
            }
        }

        // === CARGAR SESIÓN ===
        public static LandaBex.Models.SessionData? CargarSesion()
        {
            try
            {
                // No file means no saved login; this path returns null without deleting or
                // logging.
                if (!File.Exists(SessionPath)) return null;

                byte[] encrypted = File.ReadAllBytes(SessionPath);
                // Throws CryptographicException when the file was written under another Windows
                // account or its bytes were altered; the first catch below handles that.
                byte[] bytes = ProtectedData.Unprotect(encrypted, null, DataProtectionScope.CurrentUser);
                string json = Encoding.UTF8.GetString(bytes);

                var data = JsonSerializer.Deserialize<LandaBex.Models.SessionData>(json);
                // Deserialize returns null when the decrypted JSON text is the literal null.
                if (data == null)
                {
                    Console.WriteLine("⚠️ Error: sesión inválida o corrupta.");
                    BorrarSesion();
                    return null;
                }

                // --- Validar usuario de Windows ---
                string currentUser = Environment.UserDomainName + @"\" + Environment.UserName;
                if (!string.Equals(data.WindowsUser, currentUser, StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("⚠️ Sesión inválida: usuario de Windows diferente.");
                    BorrarSesion();
                    return null;
                }

                // --- Validar CPU y GPU ---
                string currentCpu = Hardware.GetCpuId();
                string currentGpu = Hardware.GetGpuId();

                // Hardware ids use ordinal, case-sensitive equality, so the stored strings must
                // match the fresh WMI readings exactly.
                if (data.Cpuid != currentCpu || data.Gpuid != currentGpu)
                {
                    Console.WriteLine("⚠️ Sesión inválida: hardware diferente (CPU/GPU).");
                    BorrarSesion();
                    return null;
                }

                // --- Validar campos mínimos ---
                if (string.IsNullOrEmpty(data.Token) || string.IsNullOrEmpty(data.Email))
                {
                    Console.WriteLine("⚠️ Sesión incompleta o corrupta.");
                    BorrarSesion();
                    return null;
                }



                return data;
            }
            catch (CryptographicException)
            {
                // Reached when DPAPI rejects the bytes; this clause precedes the generic one
                // because catch clauses are tried in order.
                Console.WriteLine("⚠️ No se puede descifrar la sesión (usuario distinto o archivo manipulado).");
                BorrarSesion();
                return null;
            }
            catch (JsonException)
            {
                // Malformed JSON from a file that decrypted correctly lands here.
                Console.WriteLine("⚠️ Error JSON: archivo de sesión corrupto.");
                BorrarSesion();
                return null;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a file read error, also discards the session.
                Console.WriteLine($"❌ Error cargando sesión: {ex.Message}");
                BorrarSesion();
                return null;
            }
        }

        // === BORRAR SESIÓN ===
        public static void BorrarSesion()
        {
            // Never throws: a missing file is ignored and a failed delete is only logged, so the
            // save and load error paths can call it freely.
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
                Console.WriteLine($"⚠️ No se pudo eliminar la sesión: {ex.Message}");
            }
        }
    }
}
