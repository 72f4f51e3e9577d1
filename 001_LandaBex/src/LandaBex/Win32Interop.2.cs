/*
 * Imports user32 ShowWindow, which takes a window handle and a show-state code.
 */
using System;
using System.Runtime.InteropServices;

namespace LandaBex
{
    internal static class Win32Interop
    {
        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}
