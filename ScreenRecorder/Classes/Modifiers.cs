/*
 * Keyboard modifier flags whose values equal Win32 MOD_ALT, MOD_CONTROL and MOD_SHIFT.
 */
using System;

namespace ScreenRecorder.Classes
{
    [Flags]
    public enum Modifiers
    {
        None = 0x0000,
        Alt = 0x0001,
        Ctrl = 0x0002,
        Shift = 0x0004
    }
}
