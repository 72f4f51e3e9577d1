/*
 * Forwards a sound file path to every SoundRequested subscriber, awaiting them one after another.
 * An exception from one is swallowed so the rest still run.
 */
using System;
using System.Threading.Tasks;

namespace LandaBex.Services.Calmezo;

public static class CalmezoVoipSoundBridge
{
    public static event Func<string, Task>? SoundRequested;

    public static async Task TrySendSoundAsync(string filePath)
    {
        var handler = SoundRequested;
        if (handler == null) return;

        foreach (Func<string, Task> subscriber in handler.GetInvocationList())
        {
            try
            {
                await subscriber(filePath);
            }
            catch
            {
            }
        }
    }
}
