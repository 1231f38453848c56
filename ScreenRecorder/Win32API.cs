/*
 * Declares P/Invoke entry points for Windows region handling: CreateRectRgn builds rectangular
 * regions, CombineRgn merges two regions into a destination, SetWindowRgn clips a window to a
 * region and DeleteObject releases GDI handles.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace ScreenRecorder
{
    /// <summary>
    /// API函数相关类
    /// </summary>
    public class Win32API
    {
        [DllImport("user32.dll", EntryPoint = "SetWindowRgn")]
        public static extern bool SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw);

        [DllImport("gdi32.dll", EntryPoint = "CreateRectRgn")]
        public static extern IntPtr CreateRectRgn(int Left, int Top, int RectRightBottom_X, int RectRightBottom_Y);

        /// <summary>
        /// A region from CreateRectRgn needs releasing here unless it has been handed to
        /// SetWindowRgn.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(IntPtr objectHandle);

        [DllImport("gdi32.dll", EntryPoint = "CombineRgn")]
        public static extern Int32 CombineRgn(IntPtr hrgnDst, IntPtr hrgnSrc1, IntPtr hrgnSrc2, Int32 iMode);
    }
}
