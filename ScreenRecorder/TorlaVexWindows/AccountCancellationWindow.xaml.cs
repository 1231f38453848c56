/*
 * Handles account deletion in two steps. Clicking the cancellation area reveals a confirmation
 * panel, and the confirm button is enabled only while the typed text matches a localized phrase.
 * The button handler checks the text again and then calls the private DoCancellation. That method
 * builds a signed JSON request from the shared settings and user token and posts it. Only a
 * successful call closes the window with DialogResult true.
 */
using ScreenRecorder.Classes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using GoogleAnalysis.Shared;

namespace ScreenRecorder.TorlaVexWindows
{
    /// <summary>
    /// AccountCancellationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AccountCancellationWindow : Window
    {
        public AccountCancellationWindow()
        {
            InitializeComponent();
            AnalysisServices.SendNewDataBuriedPoint("录屏-个人中心页面-注销账号");
        }

        private void Close(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void AccountCancellation(object sender, MouseButtonEventArgs e)
        {
            gdConfirm.Visibility = Visibility.Visible;
            AnalysisServices.SendNewDataBuriedPoint("录屏-账号注销页面-注销账号弹窗-确认注销");
        }

        private void DoCancellation(object sender, RoutedEventArgs e)
        {
            // The phrase is checked again here even though the button is disabled otherwise; the
            // comparison is exact and case-sensitive.
            if (tbConfirm.Text == LanguageHelper.GetValue("AccountCancellationContent14"))
            {
                // A failed or refused request is reported and the dialog stays open; only a
                // request the server accepts reports true and closes.
                try
                {
                    DoCancellation();
                }
                catch (Exception ex)
                {
                    Controls.MesgBox.ShowDialog(LanguageHelper.GetValue("NetWorkError"), this);
                    return;
                }

                this.DialogResult = true;
                Close();
            }
        }

        private void DoCancellation()
        {
            AccountCancellationParameters parameters = new AccountCancellationParameters();
            parameters.accessToken = SettingService.Instance.NPUser.accessToken;
            parameters.packageName = SettingService.Instance.PACKAGE_NAME;
            // A GUID without dashes is exactly 32 hex characters, so the Substring keeps all of
            // them as the nonce.
            parameters.noncestr = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
            parameters.timestamp = Utils.GetTimeStamp();
            // The signature covers the nonce, the timestamp and the key, so both fields must be
            // set before this call.
            parameters.sign = Utils.GetSign(parameters.noncestr,
                parameters.timestamp, SettingService.Instance.KEY);
            // The head repeats the package name set above, along with the platform name and the
            // app version.
            parameters.head = new Head();
            parameters.head.flavorName = "windows";
            parameters.head.packagename = parameters.packageName;
            parameters.head.versioncode = SettingService.Instance.appVersion;
            string body = JsonConvert.SerializeObject(parameters);
            // A failed request, or a reply whose succ is not true, throws to the caller.
            string responseText = Utils.SendHttpRequest(SettingService.Instance.ACCOUNT_CANCELLATIONURL, body, "application/json");
            // If the reply deserializes to null, the null-conditional yields null, which is not
            // true, so it throws as well.
            if (JsonConvert.DeserializeObject<TorlaVexLoginInfo>(responseText)?.succ != true) throw new Exception(responseText);
        }

        private void tbConfirm_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-evaluated on every keystroke, so the button turns off again as soon as the text
            // stops matching.
            if (tbConfirm.Text == LanguageHelper.GetValue("AccountCancellationContent14"))
            {
                btnDoCancellation.IsEnabled = true;
            }
            else
            {
                btnDoCancellation.IsEnabled = false;
            }
        }

        private void CloseConfirm(object sender, MouseButtonEventArgs e)
        {
            // Only the panel is hidden; the typed text stays, so the button keeps its state if the
            // panel is reopened.
            gdConfirm.Visibility = Visibility.Hidden;
        }
    }
}
