/*
 * Builds one list of target device IDs from the settings, then plays the file on each one
 * independently. Each device gets its own reader and WASAPI player. The pair is kept in the locked
 * session list from before playback starts until its PlaybackStopped handler disposes it and
 * removes it.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LandaBex.Services.Calmezo
{
    public sealed class CalmezoAudioService
    {
        private readonly object _sessionsLock = new();
        private readonly List<(IWavePlayer Player, AudioFileReader Reader)> _sessions = new();

        public void PlaySound(string filePath)
        {
            if (!System.IO.File.Exists(filePath)) return;

            var settings = SettingsManager.Settings;
            var devices = new List<string> { settings.CalmezoSoundOutputDeviceId };
            if (settings.CalmezoSoundMonitorEnabled) devices.Add(settings.CalmezoSoundMonitorDeviceId);

            // Blank IDs are skipped and duplicates are compared case-insensitively, so an output
            // of "ABC" with a monitor of "abc" plays only once.
            foreach (var deviceId in devices.Where(id => !string.IsNullOrWhiteSpace(id)).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                TryPlayOnDevice(filePath, deviceId);
            }
        }

        private void TryPlayOnDevice(string filePath, string deviceId)
        {
            try
            {
                var mmDevice = GetRenderDevice(deviceId);
                var reader = new AudioFileReader(filePath);
                WasapiOut? player = null;
                try
                {
                    // A null device, which comes from "default" or an unmatched ID, falls back to the
                    // system default output. Both branches use shared mode, no event sync and 80 ms
                    // latency.
                    player = mmDevice == null
                        ? new WasapiOut(AudioClientShareMode.Shared, false, 80)
                        : new WasapiOut(mmDevice, AudioClientShareMode.Shared, false, 80);

                    player.Init(reader);
                }
                catch
                {
                    player?.Dispose();
                    reader.Dispose();
                    throw;
                }
                player.PlaybackStopped += (_, _) =>
                {
                    player.Dispose();
                    reader.Dispose();

                    lock (_sessionsLock)
                    {
                        // Tuple equality compares the same player and reader references, so only
                        // this session is removed.
                        _sessions.Remove((player, reader));
                    }
                };

                lock (_sessionsLock)
                {
                    _sessions.Add((player, reader));
                }

                player.Play();
            }
            catch (Exception ex)
            {
                // Catching here keeps a failure on one device from stopping playback on the
                // others.
                System.Diagnostics.Debug.WriteLine($"[CalmezoAudio] No se pudo reproducir {filePath}: {ex.Message}");
            }
        }

        private static MMDevice? GetRenderDevice(string deviceId)
        {
            if (string.Equals(deviceId, "default", StringComparison.OrdinalIgnoreCase)) return null;

            using var enumerator = new MMDeviceEnumerator();
            // Only active render endpoints are searched; the ID match ignores case and yields null
            // when nothing matches.
            return enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active)
                .FirstOrDefault(device => string.Equals(device.ID, deviceId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
