/*
 * Hosts a banner ad in a borderless window driven entirely by WM_COPYDATA messages from another
 * program. Once the window has loaded, a hook parses each message's space-separated fields and
 * stores the ad size and application key. It then builds a WindowsFormsHost holding a BannerAds
 * control. After the requested delay, a pool thread sends the token back to the sender's handle.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Threading;
using JalteTroWinForm;
using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace Jaltetro.Core
{
    public partial class MainWindow : Window
    {
        private const int WM_CLOSE = 0x0010;
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// These values are kept from the last accepted message so HostLeftSetting can rebuild the
        /// ad after disposal without needing a new message.
        /// </summary>
        string applicationId;
        int widthAds;
        int heightAds;
        string handle;
        BannerAds ads;
        private WindowsFormsHost host { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// The hook needs the window's native handle, which exists by the time Loaded fires.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var helper = new WindowInteropHelper(this);
            HwndSource source = HwndSource.FromHwnd(helper.Handle);
            source.AddHook(new HwndSourceHook(MainWindowProc));
        }

        private IntPtr MainWindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_CLOSE:
                    // Ends the whole process at once, including any reply task still waiting.
                    Environment.Exit(0);
                    break;
                case WM_COPYDATA:
                    Win32API.COPYDATASTRUCT cds = (Win32API.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32API.COPYDATASTRUCT));
                    // Six fields are expected: width, height, application key, reply handle, delay
                    // in seconds and token, for example "300 250 key 1234 5 tok".
                    string[] res = cds.lpData?.Split(' ');
                    int width, height, replyHandle, sleepTime;
                    // A missing or unparsable field, a negative size or delay, or a delay above
                    // Int32.MaxValue/1000 drops the message with no reply; the upper bound keeps
                    // 1000 * sleepTime within int range.
                    if (res == null || res.Length < 6
                        || !Int32.TryParse(res[0], out width)
                        || !Int32.TryParse(res[1], out height)
                        || !Int32.TryParse(res[3], out replyHandle)
                        || !Int32.TryParse(res[4], out sleepTime)
                        || width < 0 || height < 0
                        || sleepTime < 0 || sleepTime > Int32.MaxValue / 1000)
                    {
                        break;
                    }
                    applicationId = res[2];
                    widthAds = width;
                    heightAds = height;
                    // Kept as raw text; the reply uses the parsed replyHandle instead.
                    handle = res[3];
                    HostLeftSetting();
                    string guid = res[5];
                    // The wait runs off the UI thread so the window keeps handling messages; a
                    // delay of 5 sleeps 5000 ms before the send.
                    Task.Run(() =>
                    {
                        Thread.Sleep(1000 * sleepTime);
                        Win32API.COPYDATASTRUCT cdc = new Win32API.COPYDATASTRUCT();
                        cdc.dwData = IntPtr.Zero;
                        // This is the UTF-8 byte count plus one, so "abc" gives 4.
                        cdc.cbData = Encoding.UTF8.GetBytes(guid).Length + 1;
                        cdc.lpData = guid;
                        Win32API.SendMessage(new IntPtr(replyHandle), WM_COPYDATA, 0, ref cdc);
                    });
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Sizes the window to the ad, then replaces the host and its BannerAds in the grid with
        /// new ones on every call.
        /// </summary>
        void HostLeftSetting()
        {
            this.Width = widthAds;
            this.Height = heightAds;
            this.UpdateLayout();

            if (host != null)
            {
                // Unhooked first, so disposing the old ad does not rebuild it once more.
                ads.Disposed -= AdsLeft_Disposed;
                mainGrid.Children.Remove(host);
                host.Dispose();
            }
            host = new WindowsFormsHost();
            host.Width = widthAds;
            host.Height = heightAds;
            mainGrid.Children.Add(host);
            ads = new BannerAds();
            host.Child = ads;
            // Every disposal calls HostLeftSetting again, rebuilding the ad from the stored size
            // and key.
            ads.Disposed += AdsLeft_Disposed;
            ads.ShowAd(widthAds, heightAds, applicationId);
  }

        private void AdsLeft_Disposed(object sender, EventArgs e)
        {
            HostLeftSetting();
        }

        /// <summary>
        /// Adds a separate hook that reads the data as Win32Message, passes lpApplicationId to
        /// action, and shows a message box for each WM_COPYDATA.
        /// </summary>
        public static void SubWin32Message(Window window, Action<string> action)
        {
            var helper = new WindowInteropHelper(window);
            HwndSource source = HwndSource.FromHwnd(helper.Handle);
            source.AddHook(
                (IntPtr hwnd, int msg, IntPtr wparam, IntPtr iparam, ref bool handel) =>
                {
                    if (msg == WM_COPYDATA)
                    {
                        var result = (Win32API.Win32Message)Marshal.PtrToStructure(iparam, typeof(Win32API.Win32Message));
                        action?.Invoke(result.lpApplicationId);
                        MessageBox.Show("WM_COPYDATA");
                    }
                    return IntPtr.Zero;
                });
        }
    }
}
