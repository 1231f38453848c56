/*
 * P/Invoke bindings to user32.dll for registering global hotkeys on a window handle and releasing
 * them by the same Id.
 */
using System;
using System.Runtime.InteropServices;

namespace ScreenRecorder.Classes
{
    internal static class User32
    {
        private const string DllName = "user32.dll";

        [DllImport(DllName)]
        public static extern bool UnregisterHotKey(IntPtr Hwnd, int Id);

        [DllImport(DllName)]
        public static extern bool RegisterHotKey(IntPtr Hwnd, int Id, int Modifiers, uint VirtualKey);
    }
}
