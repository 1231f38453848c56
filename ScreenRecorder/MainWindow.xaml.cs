/*
 * Hosts the record, media library and settings pages and switches between them through radio
 * buttons whose Tag is "record", "media" or "setting". On load it creates the floating window and
 * chooses one of two membership back ends by SettingService.Instance.IsTorlavexService. It then
 * checks VIP state and promotions, subscribes to global hotkeys and hooks window messages so that
 * a system shutdown stops an active recording. Shared state lives on SettingService.Instance
 * (VIPState, State, NPUser, Floating, jaltetroHelper, TimeRemaining): the VIP checks write it, and
 * the ad, promotion and exit logic read it. On the store path ShowAd widens the window to 1128 and
 * CloseAd narrows it to 808, while promotion banners raise the height to 650 and HidePromotion
 * returns it to 610.
 */
using GoogleAnalysis.Shared;
using MicrosoftStoreServices.Shared;
using Newtonsoft.Json;
using QRCoder;
using ScreenRecorder.Classes;
using ScreenRecorder.Controls;
using ScreenRecorder.MSWindows;
using ScreenRecorder.Pages;
using ScreenRecorder.ToolsWindows;
using ScreenRecorder.ViewModels.MediaLibrary;
using ScreenRecorder.ViewModels.Record;
using ScreenRecorder.ViewModels.VIP;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Color=System.Windows.Media.Color;
using Image=System.Windows.Controls.Image;
using Rectangle=System.Windows.Shapes.Rectangle;

namespace ScreenRecorder
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Properties
        /// <summary>
        /// Windows message ids that WndProc compares against; either one stops an active recording.
        /// </summary>
        private const int WM_QUERYENDSESSION = 0x0011;
        private const int WM_ENDSESSION = 0x0016;
        /// <summary>
        /// Show command passed to Utils.ShowWindowAsync when the window is restored from the tray
        /// icon.
        /// </summary>
        public const int SW_SHOWNORMAL = 1;
        /// <summary>
        /// Countdown timer shared by both promotion banners. Null means no countdown is running, so
        /// the Check methods start at most one, and HidePromotion stops and clears it on the
        /// IsTorlavexService path.
        /// </summary>
        private DispatcherTimer dispatcherTimer { get; set; }
        /// <summary>
        /// Menu radio button most recently handled by Checked.
        /// </summary>
        private RadioButton LastSeletedRb { get; set; }
        /// <summary>
        /// Update badge captured by bdUpdate_Loaded. It stays null until that Loaded event fires,
        /// which is why ShowBdUpdate checks it.
        /// </summary>
        public Border bdUpdate { get; set; } 
        /// <summary>
        /// Raises hotkey ids that Listener_HotkeyReceived matches against the hotkey models stored
        /// in settings.
        /// </summary>
        private HotkeyListener Listener { get; set; }
        #endregion

        #region Constructor
        public MainWindow()
        {
            InitializeComponent();
            // Only created here; its HotkeyReceived handler is attached later in Window_Loaded.
            Listener=new HotkeyListener();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Store path only. For a non-VIP user whose region name is "US", and only before a fixed
        /// cutoff day, it shows the sale banner, hides the VIP image and button and raises the
        /// height to 650. No timer is involved, and HidePromotion undoes the layout.
        /// </summary>
        private void CheckMicrosoftPromotionStatus()
        {
            if (SettingService.Instance.VIPState)
                return;
            // Upper-casing makes the region comparison independent of letter case.
            if (RegionInfo.CurrentRegion.Name.ToUpper()=="US")
            {
                if (DateTime.Today<new DateTime(2021,11,2))
                {
                    imgHalloweenSale.Visibility = Visibility.Visible;
                    imgVip.Visibility = Visibility.Hidden;
                    bdVip.Visibility = Visibility.Hidden;
                    Height = 650;
                    bdMSPromotion.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Runs a 24-hour offer window measured from the creation time of the file at
        /// newConfigPath. For example, a file created 10 hours ago leaves a TimeRemaining of 14
        /// hours. While that span is positive, it shows the banner in place of the VIP image and
        /// button, raises the height to 650 and starts an 80 ms countdown timer.
        /// </summary>
        private void CheckDoubleElevenPromotionStatus()
        {
            if (SettingService.Instance.VIPState)
                return;
            SettingService.Instance.TimeRemaining = TimeSpan.FromDays(1) - (DateTime.Now -File.GetCreationTime(SettingService.Instance.newConfigPath));
            if (File.Exists(SettingService.Instance.newConfigPath))
            {
                if (SettingService.Instance.TimeRemaining>new TimeSpan(0))
                {
                    Height = 650;
                    imgDoubleEleven.Visibility = Visibility.Visible;
                    imgVip.Visibility = Visibility.Hidden;
                    bdVip.Visibility = Visibility.Hidden;
                    bdDoubleElevenPromotion.Visibility = Visibility.Visible;
                    if (dispatcherTimer == null)
                    {
                        // The 80 ms interval keeps the millisecond field moving visibly. Because
                        // the timer runs on the application dispatcher, OnTickDoubleEleven runs on
                        // the UI thread.
                        dispatcherTimer = new DispatcherTimer(new TimeSpan(0, 0, 0,0,80), DispatcherPriority.Render, OnTickDoubleEleven, Application.Current.Dispatcher);
                        dispatcherTimer.Start();
                    }

                    // Fills the display at once instead of waiting for the first tick. Fields are
                    // zero-padded, so 5 hours shows "05" and 7 milliseconds shows "007".
                    tbDoubleEleven1Hour.Text = SettingService.Instance.TimeRemaining.Hours.ToString().PadLeft(2, '0');
                    tbDoubleEleven1Min.Text = SettingService.Instance.TimeRemaining.Minutes.ToString().PadLeft(2, '0');
                    tbDoubleEleven1Sec.Text = SettingService.Instance.TimeRemaining.Seconds.ToString().PadLeft(2, '0');
                    tbDoubleEleven1Misec.Text = SettingService.Instance.TimeRemaining.Milliseconds.ToString().PadLeft(3, '0');
                }
                else
                {

                }
            }

        }

        /// <summary>
        /// Recomputes the remaining time from the file creation time on every tick instead of
        /// decrementing a counter, so the display follows the clock even when ticks arrive late.
        /// Once the span drops below zero, HidePromotion stops the timer and restores the layout.
        /// </summary>
        private void OnTickDoubleEleven(object sender, EventArgs e)
        {
            SettingService.Instance.TimeRemaining = TimeSpan.FromDays(1) - (DateTime.Now - File.GetCreationTime(SettingService.Instance.newConfigPath));
            Dispatcher.Invoke(() =>
            {
                tbDoubleEleven1Hour.Text = SettingService.Instance.TimeRemaining.Hours.ToString().PadLeft(2, '0');
                tbDoubleEleven1Min.Text = SettingService.Instance.TimeRemaining.Minutes.ToString().PadLeft(2, '0');
                tbDoubleEleven1Sec.Text = SettingService.Instance.TimeRemaining.Seconds.ToString().PadLeft(2, '0');
                tbDoubleEleven1Misec.Text = SettingService.Instance.TimeRemaining.Milliseconds.ToString().PadLeft(3, '0');
            });
            if (SettingService.Instance.TimeRemaining<TimeSpan.FromMilliseconds(0))
            {
                HidePromotion();
            }
        }
        /// <summary>
        /// Applies the same 24-hour window as the double eleven variant, but uses the regular
        /// bdPromotion banner, a one-second timer and an hours/minutes/seconds display. The VIP
        /// image and button stay visible.
        /// </summary>
        private void CheckPromotionStatus()
        {
            if (SettingService.Instance.VIPState)
                return;
            SettingService.Instance.TimeRemaining =TimeSpan.FromDays(1)- (DateTime.Now- File.GetCreationTime(SettingService.Instance.newConfigPath));
            if (File.Exists(SettingService.Instance.newConfigPath))
            {
                if (SettingService.Instance.TimeRemaining > new TimeSpan(0))
                {
                    Height = 650;
                    bdPromotion.Visibility = Visibility.Visible;
                    if (dispatcherTimer == null)
                    {
                        // A one-second interval matches the display, which has no milliseconds
                        // field.
                        dispatcherTimer = new DispatcherTimer(new TimeSpan(0,0,1), DispatcherPriority.Render, OnTick, Application.Current.Dispatcher);
                        dispatcherTimer.Start();
                    }

                    tbHour.Text = SettingService.Instance.TimeRemaining.Hours.ToString().PadLeft(2,'0');
                    tbMin.Text = SettingService.Instance.TimeRemaining.Minutes.ToString().PadLeft(2,'0');
                    tbSec.Text = SettingService.Instance.TimeRemaining.Seconds.ToString().PadLeft(2,'0');
                }
                else
                {

                }
            }
            
        }

        /// <summary>
        /// Tick handler for the regular banner. Like OnTickDoubleEleven, it recomputes from the
        /// file creation time and hides the promotion once the span turns negative.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            SettingService.Instance.TimeRemaining = TimeSpan.FromDays(1) - (DateTime.Now - File.GetCreationTime(SettingService.Instance.newConfigPath));
            Dispatcher.Invoke(() =>
            {
                tbHour.Text = SettingService.Instance.TimeRemaining.Hours.ToString().PadLeft(2, '0');
                tbMin.Text = SettingService.Instance.TimeRemaining.Minutes.ToString().PadLeft(2, '0');
                tbSec.Text = SettingService.Instance.TimeRemaining.Seconds.ToString().PadLeft(2, '0');
    });
            if (SettingService.Instance.TimeRemaining<TimeSpan.FromMilliseconds(0))
            {
                HidePromotion();
            }
        }

        /// <summary>
        /// The order matters here. The floating window is created first so that ShowF and CloseF
        /// have an instance. Checking rbRecord then selects the first page, and the loading overlay
        /// is shown until a VIP check's finally block collapses it. Any exception is swallowed, so
        /// the window still appears.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowFloat();
                if (SettingService.Instance.ShowFloatingWindow)
                {
                    // ShowF and CloseF both assume Floating is set, which ShowFloat has just
                    // ensured.
                    ShowF();
                }
                else
                {
                    CloseF();
                }
                // Setting IsChecked raises Checked, which shows the record page and reloads its
                // view model.
                rbRecord.IsChecked = true;
                loadingGd.Visibility = Visibility.Visible;
                if (SettingService.Instance.IsTorlavexService)
                {
                    bdEvaluate.Visibility = Visibility.Collapsed;
                    // The network check runs on a separate thread, and that method marshals its UI
                    // work back through Dispatcher.Invoke.
                    ThreadStart fetchFromServer = new ThreadStart(CheckTorlaVexVipState);
                    new Thread(fetchFromServer).Start();
                    // A fixed calendar cutoff decides which of the two countdown banners is
                    // offered.
                    if (DateTime.Today<new DateTime(2021,11,11))
                    {
                        CheckDoubleElevenPromotionStatus();
                    }
                    else
                    {
                        CheckPromotionStatus();
                    }
                    
                }
                else
                {
                    // Being async void, this call returns at its first incomplete await. The
                    // promotion check below can therefore run before the licence result has set
                    // VIPState.
                    CheckMircoSoftVipState();
                    CheckMicrosoftPromotionStatus();
                }
                //// 增加回调函数
                Listener.HotkeyReceived += Listener_HotkeyReceived;
                ///全局拦截关机消息（功能：程序在录屏过程中，关机可以正常保存录屏文件）
                InterceptShutdown();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// obj is the id of the pressed hotkey. It is compared with three configured ids in
        /// separate ifs, so two models sharing an id would trigger both actions. The record hotkey
        /// toggles: it starts a recording when idle, and otherwise brings the window forward and
        /// stops. A failed start is reported and the view model's record state is reset.
        /// </summary>
        private void Listener_HotkeyReceived(int obj)
        {
            var vm = pageRecord.DataContext as RecordPageViewModel;
            if (obj == SettingService.Instance.HotkeyModel.Id)
            {
                if (SettingService.Instance.State == RecorderState.NotRecording)
                {
                    try
                    {
                        vm.DoRecord("快捷键");
                    }
                    catch (Exception e)
                    {
                        GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(e.ToString());
                        vm.InitRecordState();
                        return;
                    }
                    
                }
                else
                {
                    // Setting Topmost true and then false brings the window to the front without
                    // leaving it pinned above other windows.
                    WindowState = System.Windows.WindowState.Normal;
                    Topmost= true;
                    Topmost = false;
                    vm.DoStopRecord("快捷键");	
                }

            }
            if (obj==SettingService.Instance.ScreenshotsHotkeyModel.Id)
            {
                vm.DoScreenShots();
            }
            //暂停、继续快捷键
            if (obj== SettingService.Instance.PauseResumeRecord.Id)
            {
                // Only the Paused and Recording states respond; while not recording, this hotkey
                // does nothing.
                if (SettingService.Instance.State== RecorderState.Paused)
                {
                    //继续
                    vm.ContinueRecord("快捷键", false);
                }
                else if (SettingService.Instance.State == RecorderState.Recording)
                {
                    //暂停
                    vm.PauseRecord("快捷键", false);
                }
            }
        }

        /// <summary>
        /// 检查是否是VIP
        /// </summary>
        private void CheckTorlaVexVipState()
        {
            // Reads the saved login dictionary, parsed as JSON, from the temp folder. It then
            // sends the package name, the stored access token, a 32-character nonce, a timestamp
            // and a signature made by Utils.GetSign with KEY to TOKEN_URL, and fills NPUser and
            // VIPState from the response data. When the file is missing, NPUser is cleared,
            // meaning logged out. Any failure, such as a missing key, bad JSON or a network error,
            // shows the re-login prompt.
            try
            {
                string loginFilePath = Path.Combine(Path.GetTempPath(), "recorderLoginInfo.xml");
                if (File.Exists(loginFilePath))
                {
                    Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(loginFilePath));
                    Dictionary<string, string> dicVipInfo = new Dictionary<string, string>();
                    dicVipInfo.Add("packageName", SettingService.Instance.PACKAGE_NAME);
                    dicVipInfo.Add("accessToken", dic["accessToken"]);
                    // With the dashes removed, a Guid is exactly 32 hex digits, so Substring keeps
                    // all of them.
                    string nonceString = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32); //32位随机数
                    string time = Utils.GetTimeStamp();
                    string sign = Utils.GetSign(nonceString, time, SettingService.Instance.KEY);
                    dicVipInfo.Add("noncestr", nonceString);
                    dicVipInfo.Add("timestamp", time);
                    dicVipInfo.Add("sign", sign);
                    var jsonUserInfo = JsonConvert.SerializeObject(dicVipInfo);
                    var userInfo= JsonConvert.DeserializeObject<TorlaVexLoginInfo>(Utils.SendHttpRequest(SettingService.Instance.TOKEN_URL, jsonUserInfo, "application/json")).data;
                    // This method only raises VIPState; a non-VIP response leaves it as it was.
                    if (userInfo.isR)
                    {
                        SettingService.Instance.VIPState = true;
                    }
                    SettingService.Instance.NPUser = new TorlaVexUser();
                    SettingService.Instance.NPUser.realUserId = userInfo.userId;
                    SettingService.Instance.NPUser.fakeUserId = dic["fakeUserId"];
                    SettingService.Instance.NPUser.accessToken = userInfo.accessToken;
                    SettingService.Instance.NPUser.isVip = userInfo.isR;
                    SettingService.Instance.NPUser.timeExpire = userInfo.timeExpire;
                    // Only accessToken is replaced, and fakeUserId and the other entries are
                    // written back unchanged, so the next launch sends the refreshed token.
                    dic["accessToken"] = userInfo.accessToken;
                    File.WriteAllText(loginFilePath, JsonConvert.SerializeObject(dic));
                }
                else
                {
                    SettingService.Instance.NPUser = null;
                }
            }
            catch (Exception)
            {
                // This runs on the worker thread, so the dialog is marshalled onto the window's
                // dispatcher.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MesgBox.ShowDialog(LanguageHelper.GetValue("ReLogin"), this);
                }));
            }
            finally
            {
                // Runs on success and on failure alike, so the ads are always settled and the
                // loading overlay always cleared.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (SettingService.Instance.VIPState)
                    {
                        CloseAd();
                    }
                    else
                    {
                        ShowAd();
                    }
                    loadingGd.Visibility = Visibility.Collapsed;
                }));
            }
        }

        /// <summary>
        /// Restores the normal layout at height 610 with the VIP image and button visible. On the
        /// IsTorlavexService path it also collapses both countdown banners and stops and clears the
        /// timer so a later check can start a fresh one. On the store path it collapses the sale
        /// banner instead.
        /// </summary>
        private void HidePromotion()
        {
            if (SettingService.Instance.IsTorlavexService)
            {
                Height = 610;
                bdPromotion.Visibility = Visibility.Collapsed;
                bdDoubleElevenPromotion.Visibility = Visibility.Collapsed;
                imgDoubleEleven.Visibility = Visibility.Collapsed;
                imgVip.Visibility = Visibility.Visible;
                bdVip.Visibility = Visibility.Visible;
                dispatcherTimer?.Stop();
                dispatcherTimer = null;
            }
            else
            {
                Height = 610;
                bdMSPromotion.Visibility = Visibility.Collapsed;
                imgHalloweenSale.Visibility = Visibility.Collapsed;
                imgVip.Visibility = Visibility.Visible;
                bdVip.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// 检查微软是否是VIP
        /// </summary>
        private async void CheckMircoSoftVipState()
        {
            // Loads the store user, builds the store context and queries the subscription. A
            // non-null licence marks the user as VIP, and OpenVip later reads storeLicense for the
            // expiry date. Errors are swallowed, and the finally block toggles ads and hides the
            // overlay; since it is started from Window_Loaded, its continuations resume on the UI
            // thread.
            try
            {
                SettingService.Instance.msUserInfo = await StoreHelper.InitializeUserInfoAsync();
                SettingService.Instance.storeContext = StoreHelper.InitStoreServices(SettingService.Instance.msUserInfo);
                SettingService.Instance.storeLicense = await StoreHelper.CheckUserSubscribesStatus();
                if (SettingService.Instance.storeLicense != null)
                {
                    SettingService.Instance.VIPState = true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {

                if (SettingService.Instance.VIPState)
                {
                    CloseAd();
                }
                else
                {
                    ShowAd();
                }
                loadingGd.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 设置界面状态
        /// </summary>
        public void SetDisplay()
        {
            // Marshalled through the application dispatcher so it can be called from any thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (!SettingService.Instance.VIPState)
                {
                    spNotOpen.Visibility = Visibility.Visible;
                    spOpened.Visibility = Visibility.Collapsed;
                }
                else
                {
                    spNotOpen.Visibility = Visibility.Collapsed;
                    spOpened.Visibility = Visibility.Visible;
                }
            }));
        }
        /// <summary>
        /// 设置登录状态显示
        /// </summary>
        public void SetLoginDisplay()
        {
            // NPUser being null is what counts as logged out; any non-null user shows the
            // logged-in text and icon.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (SettingService.Instance.NPUser == null)
                {
                    tbLoginState.Text = LanguageHelper.GetValue("NotLogIn");
                    imgUser.Source = new BitmapImage(new Uri("Resource/Images/logoutuser.png", UriKind.Relative));
                }
                else
                {
                    tbLoginState.Text = LanguageHelper.GetValue("AlreadyLoggedIn");
                    imgUser.Source = new BitmapImage(new Uri("Resource/Images/loginuser.png", UriKind.Relative));
                }
            }));
        }
        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // PreviewMouseDown fires for every mouse button, and DragMove throws when the left
                // button is not down. The empty catch absorbs that case.
                DragMove();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 拦截关机消息，监听Windows消息面板
        /// </summary>
        public void InterceptShutdown()
        {
            // Needs a valid window handle, which exists by the time Window_Loaded calls this.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            HwndSource hwndSource = HwndSource.FromHwnd(hwnd);
            hwndSource.AddHook(this.WndProc);
        }
        /// <summary>
        /// Acts only while State is not NotRecording. Both end-session messages stop the recording
        /// so the file is saved before the session ends. handled is left false and zero is
        /// returned, so default processing continues and shutdown is not blocked.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (SettingService.Instance.State != RecorderState.NotRecording)
            {
                var vm = pageRecord.DataContext as RecordPageViewModel;
                switch (msg)
                {
                    case WM_QUERYENDSESSION://WM_QUERYENDSESSION为WINDOWS即将关闭的消息
                        vm.DoStopRecord("关机");
                        break;
                    case WM_ENDSESSION://WM_ENDSESSION为WINDOWS会话结束的消息
                        vm.DoStopRecord("关机");
                        break;
                    default:
                        break;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 显示悬浮窗
        /// </summary>
        private void ShowFloat()
        {
            // Creates the floating window only once per process; later calls keep the existing
            // one.
            if (SettingService.Instance.Floating != null)
                return;
            var vm = pageRecord.DataContext as RecordPageViewModel;
            // The floating window receives the record page's view model, so its controls drive the
            // same recorder.
            SettingService.Instance.Floating = new ScreenRecorder.FloatingWindow(vm);
            SettingService.Instance.Floating.ShowHomePage();
        }
        public void ShowF()
        {
            SettingService.Instance.Floating.Show();
        }
        public void CloseF()
        {
            SettingService.Instance.Floating.Hide();
        }
        /// <summary>
        /// 菜单按钮选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Checked(object sender, RoutedEventArgs e)
        {
            // The Tag string picks the page, and a button with a null or other Tag changes
            // nothing. The record page reloads its view model, the media page refreshes its video
            // list, and the settings page hides the update badge and saves the config.
            RadioButton rb = (RadioButton)sender;
            if (rb.Tag!=null && rb.Tag.ToString() == "record")
            {
                pageRecord.Visibility = Visibility.Visible;
                pageMediaLibrary.Visibility = Visibility.Hidden;
                pageSetting.Visibility = Visibility.Hidden;
                var vm = pageRecord.DataContext as RecordPageViewModel;
                vm.ReLoad();
                LastSeletedRb = rb;
            }
            else if (rb.Tag != null && rb.Tag.ToString() == "media")
            {
                AnalysisServices.SendNewDataBuriedPoint("录屏-首页-媒体库");
                pageRecord.Visibility = Visibility.Hidden;
                pageMediaLibrary.Visibility = Visibility.Visible;
                pageSetting.Visibility = Visibility.Hidden;
                LastSeletedRb = rb;
                var vm = pageMediaLibrary.DataContext as MediaLibraryPageViewModel;
                vm.GetVideoFiles();
            }
            else if (rb.Tag != null && rb.Tag.ToString() == "setting")
            {
                AnalysisServices.SendNewDataBuriedPoint("录屏-首页-设置");
                pageRecord.Visibility = Visibility.Hidden;
                pageMediaLibrary.Visibility = Visibility.Hidden;
                pageSetting.Visibility = Visibility.Visible;
                LastSeletedRb=rb;
                // HideBdUpdate dereferences bdUpdate, so this relies on bdUpdate_Loaded having
                // captured the badge.
                HideBdUpdate();
            } 
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }
        /// <summary>
        /// 关闭软件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only an explicit true result exits the app. Cancelling or closing the dialog hides
            // the window instead, and the tray icon double-click can bring it back.
            AskWhenExit ae = new AskWhenExit();
            ae.Owner = this;
            ae.ShowDialog();
            if (ae.DialogResult==true)
            {
                ExitApp();
            }
            else
            {
                Hide();
            }
            
        }
        private void ExitApp()
        {
            // Refuses to exit while recording or paused. It first makes the window visible so the
            // message box has a visible owner.
            if (SettingService.Instance.State != RecorderState.NotRecording)
            {
                if (this.Visibility != Visibility.Visible)
                {
                    this.Visibility = Visibility.Visible;
                }
                MesgBox.ShowDialog(LanguageHelper.GetValue("Hint1"), this);
                return;
            }
            // Closes the ad helper and disposes the tray icon so it does not linger, then closes
            // the window. Environment.Exit ends the whole process, including the floating window
            // and any background threads.
            SettingService.Instance.jaltetroHelper?.Close();
            nIcon.Dispose();
            Close();
            Environment.Exit(0);
        }
        /// <summary>
        /// 隐藏到任务栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Minimizing raises Window_StateChanged, which closes the ads.
            WindowState= WindowState.Minimized;
        }
        /// <summary>
        /// 个人中心
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void User_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The same IsTorlavexService flag used at load time picks which personal center window
            // opens.
            if (SettingService.Instance.IsTorlavexService)
            {
                OpenTorlaVexPersonalCenter();
            }
            else
            {
                OpenMSPersonalCenterWindow();
            }
           
        
        }

        private void OpenTorlaVexPersonalCenter()
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-个人中心");
            TorlaVexPersonalCenterWindow personalCenter = new TorlaVexPersonalCenterWindow(false);
            personalCenter.Owner = this;
            personalCenter.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            personalCenter.ShowDialog();
            // The modal dialog may have changed the membership; only a change to VIP is acted on
            // here, by closing the ads.
            if (SettingService.Instance.VIPState)
            {
                CloseAd();
            }
        }

        private void OpenMSPersonalCenterWindow()
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-个人中心");
            MSPersonalCenterWindow personalCenter = new MSPersonalCenterWindow();
            personalCenter.Owner = this;
            personalCenter.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            personalCenter.ShowDialog();
            if (SettingService.Instance.VIPState)
            {
                CloseAd();
            }
        }

        /// <summary>
        /// 四星好评
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the store review page through its URI protocol; any failure to launch is
                // ignored.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ms-windows-store://review/?ProductId=YOUR_STORE_PRODUCT_ID"));
            }
            catch (Exception)
            {
            }
        }
        private void Back_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes whichever of the about and help overlays is open.
            aboutGd.Visibility = Visibility.Collapsed;
            faqGd.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 关于我们
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            aboutGd.Visibility = Visibility.Visible;
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-更多");
            AnalysisServices.SendNewDataBuriedPoint("录屏-更多页面");
        }

        /// <summary>
        /// 打开关于页面的链接
        /// </summary>
        private void Link_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's Tag holds the link target passed to LinkService.
            new LinkService().Link((sender as FrameworkElement).Tag as string);
        }

        private void imgFAQ_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            faqGd.Visibility = Visibility.Visible;
            AnalysisServices.SendNewDataBuriedPoint("录屏-帮助页面");
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-帮助");
        }

        /// <summary>
        /// Any state other than Minimized tries to show ads, and ShowAd itself applies the
        /// back-end, VIP and recording checks.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                CloseAd();
            }
            else
            {
                ShowAd();
            }
        }

        /// <summary>
        /// Store path only. An existing ad helper is closed first, so repeated calls such as
        /// restoring the window do not stack helpers. New ads appear only for non-VIP users who are
        /// not recording.
        /// </summary>
        public void ShowAd()
        {
            if (SettingService.Instance.IsTorlavexService)
                return;
            SettingService.Instance.jaltetroHelper?.Close();
            if (!SettingService.Instance.VIPState && SettingService.Instance.State == RecorderState.NotRecording)
            {
                // The layout work is queued at Loaded priority. The right ad's Left is computed
                // from the Width just set, as layout has not yet run for it. Example: at 1128
                // width and 1.0 DPI ratio, Left is 968.
                Task.Run(() =>
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Width = 1128;
                        rightGd.IsOpen = true;
                        // Two 160 by 600 slots, one at the left edge and one against the right
                        // edge of the widened window.
                        SettingService.Instance.jaltetroHelper = new Jaltetro.Core.JaltetroHelper(120, new Jaltetro.Core.JaltetroCore[]
                        {
                            new Jaltetro.Core.JaltetroCore()
                            {
                                ApplicationId = "YOUR_JALTETRO_APP_ID",
                                Width = 160,
                                Height = 600,
                                Left = 0,
                                Top = 0
                            },
                            new Jaltetro.Core.JaltetroCore()
                            {
                                ApplicationId = "YOUR_JALTETRO_APP_ID",
                                Width = 160,
                                Height = 600,
                                Left = (int)(this.Width * Utils.DpiRatio()) - 160,
                                Top = 0
                            },
                        });
                    }), DispatcherPriority.Loaded);
                });
            }
        }
        /// <summary>
        /// Narrows the window back to 808 and closes the ad popup and helper. When the user is VIP
        /// it also calls HidePromotion, so any path that grants VIP and calls this removes the
        /// banners too.
        /// </summary>
        public void CloseAd()
        {
            Width = 808;
            if (SettingService.Instance.VIPState)
            {
                HidePromotion();
            }
            rightGd.IsOpen = false;
            SettingService.Instance.jaltetroHelper?.Close();
        }

        /// <summary>
        /// 打开会员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenVip(object sender, MouseButtonEventArgs e)
        {
            // VIP users see an expiry tip dated yyyy.MM.dd, taken from NPUser.timeExpire or from
            // the store licence. A null timeExpire makes Convert.ToDateTime return
            // DateTime.MinValue, shown as 0001.01.01. Non-VIP users get the purchase window, with
            // the gdMark overlay dimming the main window while it is open.
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-vip");
            if (SettingService.Instance.VIPState)
            {
                VipInfoTip vipInfo=null;
                if (SettingService.Instance.IsTorlavexService)
                {
                    vipInfo = new VipInfoTip(Convert.ToDateTime(SettingService.Instance.NPUser?.timeExpire).ToString("yyyy.MM.dd"));   
                }
                else
                {
                    vipInfo = new VipInfoTip(SettingService.Instance.storeLicense?.ExpirationDate.DateTime.ToString("yyyy.MM.dd"));
                }
                vipInfo.Owner = this;
                vipInfo.ShowDialog();
            }
            else if (SettingService.Instance.IsTorlavexService)
            {
                Window window = null;
                // A fixed calendar cutoff picks the sale variant of the purchase window.
                if (DateTime.Today<new DateTime(2021,11,11))
                {
                    window = new ScreenRecorder.TorlaVexWindows.TorlaVexVIPDoubleElevenWindow();
                }
                else
                {
                    window = new TorlaVexVIPWindow();
                }
                window.DataContext = new TorlaVexVipWindowViewModel(window);
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = this;
                gdMark.Visibility = Visibility.Visible;
                window.ShowDialog();
                gdMark.Visibility = Visibility.Collapsed;
                // On this path the view model is expected to set VIPState, whereas the store path
                // below sets it from DialogResult itself.
                if (SettingService.Instance.VIPState)
                {
                    CloseAd();
                }
            }
            else
            {
                var vipWindow = new RevisonNewMSVipWindow();
                vipWindow.DataContext = new MSVipWindowViewModel(vipWindow);
                vipWindow.Owner = this;
                vipWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                gdMark.Visibility = Visibility.Visible;
                vipWindow.ShowDialog();
                gdMark.Visibility = Visibility.Collapsed;
                if (vipWindow.DialogResult == true)
                {
                    SettingService.Instance.VIPState= true;
                    CloseAd();
                }
            }
        }
        private void BorderMouseEnter(object sender, MouseEventArgs e)
        {
            var bd = sender as Border;
            // Hover highlight; BorderMouseLeave resets the background to transparent.
            bd.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#E0E0E0"));
        }
        private void BorderMouseLeave(object sender, MouseEventArgs e)
        {
            var bd = sender as Border;
            bd.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        }

        private void bdUpdate_Loaded(object sender, RoutedEventArgs e)
        {
            // The badge is captured from its own Loaded event rather than by name.
            bdUpdate = sender as Border;
            ShowBdUpdate();
        }
        private void ShowBdUpdate()
        {
            if (bdUpdate!=null)
            {
                // Shown only when IsFirst is set; HideBdUpdate collapses the badge when the
                // settings page is opened.
                if (SettingService.Instance.IsFirst)
                {
                    bdUpdate.Visibility = Visibility.Visible;
                }
            }
        }
        private void HideBdUpdate()
        {
            bdUpdate.Visibility = Visibility.Collapsed;

            SettingService.Instance.SaveConfig();
        }        
        private void AdvertisingImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passing nulls works because OpenVip does not read its sender or event arguments.
            OpenVip(null, null);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ExitApp();
        }

        private void nIcon_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Show restores a hidden window, ShowWindowAsync with SW_SHOWNORMAL un-minimizes it,
            // and SetForegroundWindow brings it to the front.
            Show();
            var h = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            Utils.ShowWindowAsync(h, SW_SHOWNORMAL);
            Utils.SetForegroundWindow(h);
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the window background removes keyboard focus from any focused input.
            Keyboard.ClearFocus();
        }

        private void BtnRightNow_Click(object sender, RoutedEventArgs e)
        {
            OpenVip(null, null);
        }
        #endregion
    }
}
