/*
 * Imports the Win32 global atom functions. An atom must be deleted as often as it was added.
 */
using System;
using System.Runtime.InteropServices;

namespace ScreenRecorder.Classes
{
    internal static class Kernel32
    {
        private const string DllName = "kernel32";

        [DllImport(DllName)]
        public static extern UInt16 GlobalAddAtom(String Text);

        [DllImport(DllName)]
        public static extern UInt16 GlobalDeleteAtom(UInt16 Atom);
    }
}
