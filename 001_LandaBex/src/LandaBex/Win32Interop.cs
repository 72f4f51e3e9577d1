/*
 * Imports ShowWindow, so a native window handle can be shown, hidden or restored by a command
 * value.
 */
using System;
using System.Runtime.InteropServices;

namespace LandaBex;

internal static class Win32Interop
{
    [DllImport("user32.dll")]
    internal static extern bool ShowWindow(nint hWnd, int nCmdShow);
}
