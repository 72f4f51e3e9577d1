/*
 * Imports WindowsAppRuntime_EnsureIsLoaded; because of PreserveSig, it returns the raw HRESULT as
 * an int instead of throwing.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    internal static class NativeMethods
    {
        [DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = true, SetLastError = false)]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}
