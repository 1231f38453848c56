/*
 * Shows the user's personal center window for the Microsoft Store build. On load it sets the
 * non-VIP labels and images, then asks the Store for the subscription status and switches the
 * display to VIP when a license comes back. Clicking the buy border opens the VIP purchase dialog
 * modally, with the main window's gdMark shown while it is open. If that dialog returns true, the
 * subscription check runs again.
 */
using MicrosoftStoreServices.Shared;
using ScreenRecorder.Classes;
using ScreenRecorder.MSWindows;
using ScreenRecorder.ViewModels.VIP;
using System;
using System.Windows;
using System.Windows.Input;




namespace ScreenRecorder
{
    /// <summary>
    /// MSPersonalCenterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MSPersonalCenterWindow : Window
    {
        public MSPersonalCenterWindow()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-个人中心页面");

            // These defaults are shown first because the Store check below is asynchronous and
            // only changes the display when a license is found.
            this.tbPayBtn.Text = LanguageHelper.GetValue("Key96");
            this.tbVipState.Text = LanguageHelper.GetValue("CommonUser");
            this.imgCommon.Visibility = Visibility.Visible;
            this.imgVip.Visibility = Visibility.Hidden;
            this.CheckMircoSoftVipState();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RevisonNewMSVipWindow window = new RevisonNewMSVipWindow();
            window.DataContext = new MSVipWindowViewModel(window);
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // gdMark on the main window is shown only while the modal dialog is open. ShowDialog
            // blocks until the dialog closes, and then gdMark is hidden again.
            SettingService.Instance.Main.gdMark.Visibility = Visibility.Visible;
            window.ShowDialog();
            SettingService.Instance.Main.gdMark.Visibility = Visibility.Hidden;
            if (window.DialogResult == true) {
                this.CheckMircoSoftVipState();
            }
        }

        /// <summary>
        /// The method is async void, so callers do not wait for it. The await resumes on the UI
        /// thread, which lets it set controls afterwards.
        /// </summary>
        private async void CheckMircoSoftVipState() {

            this.tbUserName.Text = SettingService.Instance.msUserInfo.UserName;
            // A blank or whitespace user name is shown as "User".
            if (string.IsNullOrWhiteSpace(SettingService.Instance.msUserInfo.UserName)) {
                this.tbUserName.Text = "User";
            }
            SettingService.Instance.storeLicense = await StoreHelper.CheckUserSubscribesStatus();
            // A null license leaves the display as it is and does not set VIPState back to false,
            // so it cannot undo an earlier VIP result.
            if (SettingService.Instance.storeLicense != null) {
                this.bdBuy.Visibility = Visibility.Hidden;
                this.imgCommon.Visibility = Visibility.Hidden;
                this.imgVip.Visibility = Visibility.Visible;
                SettingService.Instance.VIPState = true;
                // Shows the expiration date as a four-digit year, month and day joined by dots.
                this.tbVipState.Text = SettingService.Instance.storeLicense?.ExpirationDate.DateTime.ToString("yyyy.MM.dd");
            }
        }
    }
}
