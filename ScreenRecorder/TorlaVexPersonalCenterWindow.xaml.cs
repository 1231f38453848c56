/*
 * Shows the signed-in user's account panel. On load it reads the shared
 * SettingService.Instance.NPUser to choose between the login grid and the user-info panel, and to
 * show VIP state. Each third-party login handler opens a modal login window, then posts a signed
 * request to the login URL, copies the returned user fields into NPUser and calls CheckVipState.
 * CheckVipState redraws the panel and saves the user id and access token to a temp file. LogOut
 * deletes that file and clears NPUser, and the buy and cancellation handlers open further modal
 * windows and refresh the panel from shared state afterward.
 */
using GoogleAnalysis.Shared;
using Newtonsoft.Json;
using ScreenRecorder.Classes;
using ScreenRecorder.Controls;
using ScreenRecorder.TorlaVexWindows;
using ScreenRecorder.ThirdPartyLogin;
using ScreenRecorder.ViewModels.VIP;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ScreenRecorder
{
    /// <summary>
    /// TorlaVexPersonalCenterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TorlaVexPersonalCenterWindow : Window
    {
        /// <summary>
        /// When true, a successful login sets DialogResult, which closes this window and returns
        /// true to the code that showed it with ShowDialog.
        /// </summary>
        private bool BuyWithoutLogin { get; set; }
        public TorlaVexPersonalCenterWindow(bool buyWithoutLogin)
        {
            BuyWithoutLogin = buyWithoutLogin;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-个人中心页面");
            // A user counts as signed in only when both fakeUserId and realUserId are non-blank; a
            // null NPUser makes both null, so the login grid is shown.
            if (string.IsNullOrWhiteSpace(SettingService.Instance.NPUser?.fakeUserId) || string.IsNullOrWhiteSpace(SettingService.Instance.NPUser?.realUserId))
            {
                gdLogin.Visibility = Visibility.Visible;
                spUserInfo.Visibility = Visibility.Collapsed;
            }
            else
            {
                gdLogin.Visibility = Visibility.Collapsed;
                spUserInfo.Visibility = Visibility.Visible;
                tbUserName.Text = SettingService.Instance.NPUser?.fakeUserId;

                // VIPState is only raised here, never lowered, so a non-VIP user leaves whatever
                // value it already held.
                if (SettingService.Instance.NPUser.isVip)
                {
                    SettingService.Instance.VIPState = true;
                    // timeExpire is parsed with Convert.ToDateTime and shown as yyyy.MM.dd,
                    // followed by a space and the localized Maturity text.
                    tbVipState.Text = Convert.ToDateTime(SettingService.Instance.NPUser.timeExpire).ToString("yyyy.MM.dd") + " " + LanguageHelper.GetValue("Maturity");
                    bdBuy.Visibility = Visibility.Collapsed;
                    imgCommon.Visibility = Visibility.Collapsed;
                    imgVip.Visibility = Visibility.Visible;
                }
                else
                {
                    tbVipState.Text = LanguageHelper.GetValue("CommonUser");
                    bdBuy.Visibility = Visibility.Visible;
                    imgCommon.Visibility = Visibility.Visible;
                    imgVip.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Fades the tooltip border in over one second, waits three seconds on a background task,
        /// then fades it out over one second and collapses it once the fade-out completes.
        /// </summary>
        private void ShowToolip(string toolip)
        {
            tbToolipInfo.Text = toolip;
            bdToolip.Visibility = Visibility.Visible;
            DoubleAnimation animation = new DoubleAnimation();
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(1000));
            animation.From = 0;
            animation.To = 1;
            bdToolip.BeginAnimation(OpacityProperty, animation);
            Task.Factory.StartNew(() =>
            {
                int second = 3;
                //程序睡眠3秒执行
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(second));
                // The wait runs off the UI thread, so the fade-out is sent back through
                // Dispatcher.Invoke before it touches bdToolip.
                Dispatcher.Invoke(new Action(() =>
                {
                    animation = new DoubleAnimation();
                    animation.Duration = new Duration(TimeSpan.FromMilliseconds(1000));
                    animation.Completed += (s, a) => {
                        bdToolip.Visibility = Visibility.Collapsed;
                    };
                    animation.From = 1;
                    animation.To = 0;
                    bdToolip.BeginAnimation(OpacityProperty, animation);
                }));
            });
        }

        private void WechatLogin(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-个人中心页面-微信");
            var window = new WechatLogin();
            window.Owner = this;
            window.ShowDialog();
            // Only a login window closed with DialogResult true goes on; cancelling leaves the
            // panel unchanged.
            if (window.DialogResult == true)
            {
                // Any exception from the request, the JSON parse or the UI refresh shows the
                // failure box and returns before the success tooltip and before BuyWithoutLogin is
                // checked.
                try
                {
                    GetWxUserInfo(SettingService.Instance.NPUser?.realUserId, SettingService.Instance.PACKAGE_NAME);
                }
                catch (Exception)
                {
                    MesgBox.ShowDialog(LanguageHelper.GetValue("LoginFail"), this);
                    return;
                }
                ShowToolip(LanguageHelper.GetValue("LoginSuccess"));
                if (BuyWithoutLogin) DialogResult = true;
            }
        }

        /// <summary>
        /// Builds a WX login request for openId and signs it with a nonce, a timestamp and
        /// SettingService.Instance.KEY. It posts the request as JSON, then copies the returned
        /// userId, accessToken, isR and timeExpire into NPUser before redrawing. An empty openId
        /// returns without a request or any change. A response without a data member makes the copy
        /// throw, which WechatLogin reports as a login failure.
        /// </summary>
        public void GetWxUserInfo(string openId, string packageName)
        {
            if (string.IsNullOrEmpty(openId))
                return;

            GetThirdPartyLoginInfoParameters parameters = new GetThirdPartyLoginInfoParameters();
            parameters.openId = openId;
            parameters.loginPlatform = "WX";
            parameters.platformType = "windows";
            parameters.packageName = packageName;
            // Guid.ToString() gives 36 characters including four hyphens; removing them leaves 32
            // hex digits, so Substring(0, 32) keeps the whole value.
            parameters.noncestr = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
            parameters.timestamp = Utils.GetTimeStamp();
            parameters.sign = Utils.GetSign(parameters.noncestr, parameters.timestamp, SettingService.Instance.KEY);
            parameters.head = new Head();
            parameters.head.flavorName = "windows";
            parameters.head.packagename = packageName;
            parameters.head.versioncode = SettingService.Instance.appVersion;
            string body = JsonConvert.SerializeObject(parameters);
            string resultJson = Utils.SendHttpRequest(SettingService.Instance.TORLAVEXLOGINURL, body, "application/json");
            // Only the data member of the response envelope is read.
            TorlaVexLoginInfo.TorlaVexUserInfo info = JsonConvert.DeserializeObject<TorlaVexLoginInfo>(resultJson).data;
            SettingService.Instance.NPUser.fakeUserId = info.userId;
            SettingService.Instance.NPUser.accessToken = info.accessToken;
            // The response field isR becomes the VIP flag that CheckVipState and Window_Loaded
            // branch on.
            SettingService.Instance.NPUser.isVip = info.isR;
            SettingService.Instance.NPUser.timeExpire = info.timeExpire;
            CheckVipState();
        }

        private void AliLogin(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-个人中心页面-支付宝");
            var window = new AliLogin();
            window.Owner = this;
            window.ShowDialog();
            if (window.DialogResult == true)
            {
                try
                {
                    GetAliUserInfo(SettingService.Instance.NPUser?.realUserId, SettingService.Instance.PACKAGE_NAME);
                }
                catch (Exception)
                {
                    MesgBox.ShowDialog(LanguageHelper.GetValue("LoginFail"), this);
                    return;
                }
                ShowToolip(LanguageHelper.GetValue("LoginSuccess"));
                if (BuyWithoutLogin) DialogResult = true;
            }
        }

        /// <summary>
        /// Follows the same flow as GetWxUserInfo, except that the id goes into aliUserId and
        /// loginPlatform is ALI; an empty aliUserId returns without a request.
        /// </summary>
        public void GetAliUserInfo(string aliUserId, string packageName)
        {
            if (string.IsNullOrEmpty(aliUserId))
                return;

            GetThirdPartyLoginInfoParameters parameters = new GetThirdPartyLoginInfoParameters();
            parameters.aliUserId = aliUserId;
            parameters.loginPlatform = "ALI";
            parameters.platformType = "windows";
            parameters.packageName = packageName;
            parameters.noncestr = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
            parameters.timestamp = Utils.GetTimeStamp();
            parameters.sign = Utils.GetSign(parameters.noncestr, parameters.timestamp, SettingService.Instance.KEY);
            parameters.head = new Head();
            parameters.head.flavorName = "windows";
            parameters.head.packagename = packageName;
            parameters.head.versioncode = SettingService.Instance.appVersion;
            string body = JsonConvert.SerializeObject(parameters);
            string resultJson = Utils.SendHttpRequest(SettingService.Instance.TORLAVEXLOGINURL, body, "application/json");
            TorlaVexLoginInfo.TorlaVexUserInfo info = JsonConvert.DeserializeObject<TorlaVexLoginInfo>(resultJson).data;
            SettingService.Instance.NPUser.fakeUserId = info.userId;
            SettingService.Instance.NPUser.accessToken = info.accessToken;
            SettingService.Instance.NPUser.isVip = info.isR;
            SettingService.Instance.NPUser.timeExpire = info.timeExpire;
            CheckVipState();
        }

        /// <summary>
        /// Redraws the user panel from NPUser after a login, then saves fakeUserId and accessToken
        /// as a JSON dictionary to recorderLoginInfo.xml in the temp folder. LogOut deletes that
        /// same path.
        /// </summary>
        private void CheckVipState()
        {
            gdLogin.Visibility = Visibility.Collapsed;
            spUserInfo.Visibility = Visibility.Visible;
            tbUserName.Text = SettingService.Instance.NPUser.fakeUserId;

            // As in Window_Loaded, VIPState is set only when the user is a VIP and is left
            // untouched otherwise.
            if (SettingService.Instance.NPUser.isVip)
            {
                SettingService.Instance.VIPState = true;
                tbVipState.Text = Convert.ToDateTime(SettingService.Instance.NPUser.timeExpire).ToString("yyyy.MM.dd") + " " + LanguageHelper.GetValue("Maturity");
                bdBuy.Visibility = Visibility.Collapsed;
                imgCommon.Visibility = Visibility.Collapsed;
                imgVip.Visibility = Visibility.Visible;
            }
            else
            {
                tbVipState.Text = LanguageHelper.GetValue("CommonUser");
                bdBuy.Visibility = Visibility.Visible;
                imgCommon.Visibility = Visibility.Visible;
                imgVip.Visibility = Visibility.Collapsed;
            }

            //登录记录
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("fakeUserId", SettingService.Instance.NPUser.fakeUserId);
            dic.Add("accessToken", SettingService.Instance.NPUser.accessToken);
            string filePath = Path.Combine(Path.GetTempPath(), "recorderLoginInfo.xml");
            // File.WriteAllText replaces any earlier file, so only the latest login is kept.
            File.WriteAllText(filePath, JsonConvert.SerializeObject(dic));
        }

        private void Close(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens one of two purchase windows, chosen by a fixed cutoff date, and gives it a view
        /// model built around that window. The main window's gdMark overlay is visible only while
        /// the modal purchase dialog is open.
        /// </summary>
        private void Buy(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-个人中心页面-购买");
            Window vipoWindow = null;
            // On or after the cutoff the regular VIP window is used; before it, the alternate
            // window is used.
            if (DateTime.Today >= new DateTime(2021, 11, 11))
            {
                vipoWindow = new TorlaVexVIPWindow();
            }
            else
            {
                vipoWindow = new TorlaVexWindows.TorlaVexVIPDoubleElevenWindow();
            }
            vipoWindow.DataContext = new TorlaVexVipWindowViewModel(vipoWindow);
            vipoWindow.Owner = this;
            vipoWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SettingService.Instance.Main.gdMark.Visibility = Visibility.Visible;
            vipoWindow.ShowDialog();
            SettingService.Instance.Main.gdMark.Visibility = Visibility.Collapsed;
            // This method never sets SettingService.Instance.VIPState, so the success tooltip
            // appears only if the purchase flow raised it before closing with DialogResult true.
            if (vipoWindow.DialogResult == true)
            {
                if (SettingService.Instance.VIPState)
                {
                    ShowToolip(LanguageHelper.GetValue("BuySuccess"));
                    tbVipState.Text = Convert.ToDateTime(SettingService.Instance.NPUser.timeExpire).ToString("yyyy.MM.dd") + " " + LanguageHelper.GetValue("Maturity");
                    bdBuy.Visibility = Visibility.Collapsed;
                    imgCommon.Visibility = Visibility.Collapsed;
                    imgVip.Visibility = Visibility.Visible;
                }
                else
                {
                    tbVipState.Text = LanguageHelper.GetValue("CommonUser");
                    bdBuy.Visibility = Visibility.Visible;
                    imgCommon.Visibility = Visibility.Visible;
                    imgVip.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Signing out removes the saved login file, clears NPUser and VIPState, and switches back
        /// to the login grid. The sender and event arguments are never read, which lets
        /// AccountCancellation call it with nulls.
        /// </summary>
        private void LogOut(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-个人中心页面-退出登录");
            string filePath = Path.Combine(Path.GetTempPath(), "recorderLoginInfo.xml");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            SettingService.Instance.NPUser = null;
            SettingService.Instance.VIPState = false;
            gdLogin.Visibility = Visibility.Visible;
            spUserInfo.Visibility = Visibility.Collapsed;

            // The owner must be a MainWindow; any other owner gives null here and the ShowAd call
            // throws.
            MainWindow mainWindow = Owner as MainWindow;
            mainWindow.ShowAd();
        }

        private void AccountCancellation(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-个人中心页面-账号注销");
            AccountCancellationWindow window = new AccountCancellationWindow();
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
            // Only a confirmed cancellation (DialogResult true) signs the user out, reusing
            // LogOut.
            if (window.DialogResult == true)
            {
                LogOut(null, null);
            }
                
        }
    }
}
