/*
 * Starts one Jaltetro.Core host process per ad, places each host inside the caller's main window
 * as the ad says, and drives it with the six-field WM_COPYDATA message that the host's MainWindow
 * parses: width, height, key, reply handle, delay and token. The host answers with the token on
 * the main window after the delay. Close ends the hosts with WM_CLOSE.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace Jaltetro.Core
{
    /// <summary>
    /// One ad: the key it is shown for, its size, and its place in the owner window in pixels.
    /// </summary>
    public class JaltetroCore
    {
        public string ApplicationId { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
    }

    public class JaltetroHelper
    {
        private const int WM_CLOSE = 0x0010;
        private const int WM_COPYDATA = 0x004A;

        private readonly List<Process> hosts = new List<Process>();

        public JaltetroHelper(int seconds, JaltetroCore[] ads)
        {
            IntPtr owner = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            foreach (JaltetroCore ad in ads)
            {
                Process host = Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Jaltetro.Core.exe"));
                hosts.Add(host);
                Task.Run(() =>
                {
                    // The host hooks its messages once its window has loaded.
                    while (!host.HasExited && host.MainWindowHandle == IntPtr.Zero)
                    {
                        Thread.Sleep(100);
                        host.Refresh();
                    }
                    Thread.Sleep(500);
                    Win32API.SetParent(host.MainWindowHandle, owner);
                    Win32API.MoveWindow(host.MainWindowHandle, ad.Left, ad.Top, ad.Width, ad.Height, true);
                    Win32API.COPYDATASTRUCT data = new Win32API.COPYDATASTRUCT();
                    data.lpData = string.Format("{0} {1} {2} {3} {4} {5}", ad.Width, ad.Height, ad.ApplicationId, owner.ToInt32(), seconds, Guid.NewGuid().ToString("N"));
                    data.cbData = Encoding.UTF8.GetBytes(data.lpData).Length + 1;
                    Win32API.SendMessage(host.MainWindowHandle, WM_COPYDATA, 0, ref data);
                });
            }
        }

        public void Close()
        {
            foreach (Process host in hosts)
            {
                if (!host.HasExited)
                    Win32API.PostMessage(host.MainWindowHandle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
            hosts.Clear();
        }
    }
}
