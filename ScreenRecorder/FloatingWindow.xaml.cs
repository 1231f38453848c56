/*
 * Runs a small always-on-top toolbar that shows either a home panel or recording controls and
 * docks as a narrow strip on the right edge of its screen. Moving over a panel widens the window
 * and pulls it back on screen; leaving narrows it, docks it if its right edge touches the screen
 * edge, and saves Left and Top through SettingService so the constructor can restore them. A press
 * sets isMouseDown and starts DragMove, the next leave then skips docking and saving, and
 * CurrentScreen is re-read after a drag because all edge math uses it. Buttons call
 * RecordPageViewModel to start, stop, pause and continue, and open a DrawingBoard that
 * Window_Closing closes.
 */
using GoogleAnalysis.Shared;
using ScreenRecorder.Classes;
using ScreenRecorder.ViewModels.Record;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace ScreenRecorder
{
    /// <summary>
    /// FloatingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FloatingWindow : Window
    {
        /// <summary>
        /// Set on each press and consumed by the next MouseLeave of either panel.
        /// </summary>
        private bool isMouseDown { get; set; }
        /// <summary>
        /// Screen.Bounds are in device pixels while Left and Width are in DIPs, which is why every
        /// comparison multiplies by Utils.DpiRatio().
        /// </summary>
        private System.Windows.Forms.Screen CurrentScreen { get; set; }
        private DrawingBoard drawingBoard { get; set; }
        public RecordPageViewModel RecordVM { get; set; }

        public FloatingWindow(RecordPageViewModel record)
        {
            this.RecordVM = record;
            InitializeComponent();
            BdControls.MouseMove += OnMouseMove;
            BdControls.MouseLeave += OnMouseLeave;
            BdHomePage.MouseMove += BdHomePage_MouseMove;
            BdHomePage.MouseLeave += BdHomePage_MouseLeave;
            MouseLeftButtonDown += OnMouseLeftButtonDown;
            Loaded += FloatingWindow_Loaded;

            // The window has not been shown yet, so the handle here is still zero and
            // Screen.FromHandle falls back to the primary screen; Loaded and each drag take the
            // screen the window is on.
            IntPtr handle = new WindowInteropHelper(this).Handle;
            CurrentScreen = System.Windows.Forms.Screen.FromHandle(handle);
            //调整位置时需要考虑dpi问题，如果不考虑则右侧有时会看不到
            Left = string.IsNullOrWhiteSpace(SettingService.Instance.FloatingWindowLeft) ? (CurrentScreen.Bounds.Width - Utils.DpiRatio() * Width - 10) / Utils.DpiRatio() : Convert.ToDouble(SettingService.Instance.FloatingWindowLeft);
            Top = string.IsNullOrWhiteSpace(SettingService.Instance.FloatingWindowTop) ? (CurrentScreen.Bounds.Height - Utils.DpiRatio() * 200) / Utils.DpiRatio() : Convert.ToDouble(SettingService.Instance.FloatingWindowTop);

            Topmost = true;
        }

        private void BdHomePage_MouseLeave(object sender, MouseEventArgs e)
        {
            if (isMouseDown)
            {
                isMouseDown = false;
                return;
            }
            bdHomeControl.Visibility = Visibility.Collapsed;
            // Docks when the right edge is within 1 pixel of the screen edge: Left steps right one
            // DIP at a time until ratio * Left passes Right - 30, then the window narrows to 30.
            // With ratio 1.5 and Right 1920 the loop stops once Left is past 1260.
            if (Utils.DpiRatio() * (Left + ActualWidth) + 1 >= CurrentScreen.Bounds.Right)
            {
                while (Utils.DpiRatio() * Left <= CurrentScreen.Bounds.Right - 30)
                {
                    Left += 1;
                }
                Width = 30;
            }
            else
            {
                Width = 76;
            }
            // Position is stored as current-culture strings and read back by the constructor.
            SettingService.Instance.FloatingWindowLeft = Left.ToString();
            SettingService.Instance.FloatingWindowTop = Top.ToString();
            SettingService.Instance.SaveConfig();
        }

        private void BdHomePage_MouseMove(object sender, MouseEventArgs e)
        {
            bdHomeControl.Visibility = Visibility.Visible;
            // Widening to 322 can push the window off screen, so Left steps left until the right
            // edge is at most 10 pixels past the screen edge; with ratio 1, Right 1920 and
            // ActualWidth 322 that ends at Left 1608 or less.
            Width = 322;
            while (Utils.DpiRatio() * Left > CurrentScreen.Bounds.Right - Utils.DpiRatio() * ActualWidth + 10)
            {
                Left += -1;
            }
        }

        public void ShowHomePage()
        {
            // Both modes clear the recording time label; the home panel uses a 76x76 window and
            // the controls a 334x76 one.
            lbRecordTime.Content = "";
            BdHomePage.Visibility = Visibility.Visible;
            BdControls.Visibility = Visibility.Collapsed;
            Width = 76;
            Height = 76;
            Show();
        }

        public void ShowControl()
        {
            lbRecordTime.Content = "";
            BdHomePage.Visibility = Visibility.Collapsed;
            BdControls.Visibility = Visibility.Visible;
            Width = 334;
            Height = 76;
            Show();
        }

        private void FloatingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            // The handle exists once the window is loaded, so this replaces the primary-screen
            // value taken in the constructor.
            CurrentScreen = System.Windows.Forms.Screen.FromHandle(windowInteropHelper.Handle);
            // WS_EX_TOOLWINDOW keeps the toolbar out of Alt+Tab.
            int exStyle = (int)Utils.GetWindowLong(windowInteropHelper.Handle, (int)Utils.GetWindowLongFields.GWL_EXSTYLE);
            exStyle |= (int)Utils.ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            Utils.SetWindowLong(windowInteropHelper.Handle, (int)Utils.GetWindowLongFields.GWL_EXSTYLE, (IntPtr)exStyle);
            //等待3秒后位置自动靠右
            Thread thread = new Thread(() =>
            {
                // Sleeping on a separate thread keeps the UI responsive; Dispatcher.Invoke runs
                // the docking on the UI thread that owns Left and Width.
                Thread.Sleep(3000);
                Dispatcher.Invoke(() =>
                {
                    // Uses an 11-pixel margin, looser than the 1 pixel of the leave handlers, so a
                    // window placed near the edge docks after the delay.
                    if (Utils.DpiRatio() * (Left + ActualWidth) + 11 >= CurrentScreen.Bounds.Right)
                    {
                        while (Utils.DpiRatio() * Left <= CurrentScreen.Bounds.Right - 30)
                        {
                            Left += 1;
                        }
                        Width = 30;
                    }
                });
            });
            thread.Start();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            bdControl.Visibility = Visibility.Visible;
            Width = 322;
            while (Utils.DpiRatio() * Left > CurrentScreen.Bounds.Right - Utils.DpiRatio() * ActualWidth + 10)
            {
                Left += -1;
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (isMouseDown)
            {
                isMouseDown = false;
                return;
            }
            bdControl.Visibility = Visibility.Collapsed;
            if (Utils.DpiRatio() * (Left + ActualWidth) + 1 >= CurrentScreen.Bounds.Right)
            {
                while (Utils.DpiRatio() * Left <= CurrentScreen.Bounds.Right - 30)
                {
                    Left += 1;
                }
                Width = 30;
            }
            else
            {
                Width = 76;
            }
            SettingService.Instance.FloatingWindowLeft = Left.ToString();
            SettingService.Instance.FloatingWindowTop = Top.ToString();
            SettingService.Instance.SaveConfig();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                isMouseDown = true;
                // DragMove returns once the button is released, so the screen read next is the one
                // the window was dropped on; any exception from the drag is swallowed.
                DragMove();
                CurrentScreen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
            }
            catch (Exception) { }
        }

        private void imgStop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //停止录制(悬浮窗)
            RecordVM.DoStopRecord("悬浮窗");
        }
        private void imgPause_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgPause.Visibility = Visibility.Collapsed;
            imgContinue.Visibility = Visibility.Visible;
            //暂停录制
            RecordVM.PauseRecord("悬浮窗", false);
        }
        private void imgContinue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgPause.Visibility = Visibility.Visible;
            imgContinue.Visibility = Visibility.Collapsed;
            //继续录制
            RecordVM.ContinueRecord("悬浮窗", false);
        }

        private void imgPen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-悬浮窗页面-画笔");
            // Each click creates a new board; the field keeps only the latest. Owning it by the
            // main window ties its lifetime to that window.
            drawingBoard = new DrawingBoard();
            drawingBoard.ShowInTaskbar = false;
            drawingBoard.Topmost = true;
            drawingBoard.Owner = Application.Current.MainWindow;
            drawingBoard.Show();
        }

        private void imgHome_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-悬浮窗页面-主页");
            SettingService.Instance.Main.Show();
            // Show alone does not restore a minimized main window, so its handle is restored with
            // SW_SHOWNORMAL and brought to the foreground.
            IntPtr handle = new WindowInteropHelper(SettingService.Instance.Main).Handle;
            Utils.ShowWindowAsync(handle, MainWindow.SW_SHOWNORMAL);
            Utils.SetForegroundWindow(handle);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The null check covers a toolbar whose pen button was never used.
            drawingBoard?.Close();
        }

        private void imgStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //开始录制
            RecordVM.DoRecord("悬浮窗");
        }
    }
}
