using Newtonsoft.Json;
using ScreenRecorder.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;

namespace ScreenRecorder.ThirdPartyLogin
{
    /// <summary>
    /// Interaction logic for AliLogin.xaml: the Alipay counterpart of WechatLogin. The Alipay
    /// authorize page redirects to ALIREDIRECTURL with an auth_code, and that callback answers
    /// with the Alipay user id.
    /// </summary>
    public partial class AliLogin : Window
    {
        /// <summary>
        /// Random per window instance; the redirect is only accepted when it echoes this exact
        /// value back.
        /// </summary>
        private readonly string _state = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));

        public AliLogin()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _webBrowser.Navigate(SettingService.ServiceUrl(string.Format("https://openauth.alipay.com/oauth2/publicAppAuthorize.htm?app_id={0}&scope=auth_user&redirect_uri={1}&state={2}", SettingService.Instance.ALIAPPID, Utils.UrlEncode(SettingService.Instance.ALIREDIRECTURL), _state)));
        }

        private void _webBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            Utils.SuppressScriptErrors(_webBrowser, true);
        }

        private void _webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.IsAbsoluteUri && e.Uri.AbsoluteUri.StartsWith(SettingService.Instance.ALIREDIRECTURL, StringComparison.OrdinalIgnoreCase))
            {
                var elements = e.Uri.Query.TrimStart('?').Split('&');
                if (!elements.Contains("state=" + _state))
                {
                    return;
                }
                var code = elements.FirstOrDefault(element => element.StartsWith("auth_code="));
                if (code != null)
                {
                    // The callback is fetched here instead of in the page, so its answer can be read.
                    e.Cancel = true;
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("app_id", SettingService.Instance.ALIAPPID);
                    parameters.Add("auth_code", code.Substring("auth_code=".Length));
                    var response = JsonConvert.DeserializeObject<Dictionary<string, string>>(Utils.Get(SettingService.Instance.ALIREDIRECTURL, parameters));
                    string userId = response?.GetValueOrDefault("user_id");
                    if (string.IsNullOrEmpty(userId))
                    {
                        Controls.MesgBox.ShowDialog(LanguageHelper.GetValue("LoginFail"), this);
                        this.DialogResult = false;
                        return;
                    }
                    SettingService.Instance.NPUser = new TorlaVexUser();
                    SettingService.Instance.NPUser.realUserId = userId;
                    this.DialogResult = true;
                }
            }
        }
    }
}
