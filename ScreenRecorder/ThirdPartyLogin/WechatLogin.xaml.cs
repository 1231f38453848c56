/*
 * Runs WeChat QR-code login inside an embedded browser window. On load it opens the authorize page
 * with a random per-window state. When the browser heads for the configured redirect URL, it
 * checks that the state came back unchanged. It then trades the returned code for an openid,
 * stores a new user, and sets DialogResult. Setting DialogResult only works while the window is
 * shown through ShowDialog.
 */
using Newtonsoft.Json;
using ScreenRecorder.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Navigation;

namespace ScreenRecorder.ThirdPartyLogin
{
    /// <summary>
    /// Interaction logic for WechatLogin.xaml
    /// </summary>
    public partial class WechatLogin : Window
    {
        /// <summary>
        /// Fixed when the window is created: 16 random bytes turned into 32 uppercase hex
        /// characters, which the redirect must echo back.
        /// </summary>
        private readonly string _state = CreateState();

        public WechatLogin()
        {
            InitializeComponent();
        }

        private static string CreateState()
        {
            var bytes = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            // BitConverter gives pairs like "3F-A0-…"; removing the dashes leaves plain hex.
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The redirect URL is URL-encoded because it sits inside this query string, and the
            // state is appended unencoded since it is only hex.
            _webBrowser.Navigate(SettingService.ServiceUrl(string.Format("https://open.weixin.qq.com/connect/qrconnect?appid={0}&redirect_uri={1}&response_type=code&scope=snsapi_login&state={2}#wechat_redirect", SettingService.Instance.WECHATAPPID, Utils.UrlEncode(SettingService.Instance.WECHATREDIRECTURL), _state)));
        }

        private void _webBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Applied after every navigation, because the browser loads new pages during the login
            // flow.
            Utils.SuppressScriptErrors(_webBrowser, true);
        }

        private void _webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Only navigations whose absolute URI starts with the configured redirect URL, in any
            // letter case, are handled; all others pass through untouched.
            if (e.Uri != null && e.Uri.IsAbsoluteUri && e.Uri.AbsoluteUri.StartsWith(SettingService.Instance.WECHATREDIRECTURL, StringComparison.OrdinalIgnoreCase))
            {
                // Uri.Query keeps its leading "?", which is removed before splitting into
                // name=value pairs.
                var queryString = e.Uri.Query.Replace("?", "");
                var elements = queryString.Split('&');
                // The exact pair "state=<value>" must be present, compared ordinally. Otherwise
                // the handler returns and the redirect is not processed.
                if (!elements.Any(element => string.Equals(element, "state=" + _state, StringComparison.Ordinal)))
                {
                    return;
                }
                foreach (var element in elements)
                {
                    var array = element.Split('=');
                    // Only pairs split into exactly two parts count, so an element with no "=" or
                    // with extra "=" signs is skipped.
                    if (array.Count() == 2)
                    {
                        if (array[0] == "code")
                        {
                            var code = array[1];
                            Dictionary<string, string> parameters = new Dictionary<string, string>();
                            parameters.Add("appid", SettingService.Instance.WECHATAPPID);
                            parameters.Add("secret", SettingService.Instance.WECHATSECRET);
                            parameters.Add("code", code);
                            parameters.Add("grant_type", "authorization_code");
                            // An empty or error reply gives no openid; the login then fails
                            // with a message and a false result.
                            WXLoginResponse wXLoginResponse =JsonConvert.DeserializeObject<WXLoginResponse>( Utils.Get(SettingService.Instance.WECHATLOGINURL, parameters));
                            if (string.IsNullOrEmpty(wXLoginResponse?.openid))
                            {
                                Controls.MesgBox.ShowDialog(LanguageHelper.GetValue("LoginFail"), this);
                                this.DialogResult = false;
                                return;
                            }
                            // A fresh user replaces any previous one, keyed by the openid. Setting
                            // DialogResult to true then closes the dialog and reports success to
                            // the caller.
                            SettingService.Instance.NPUser= new Classes.TorlaVexUser();
                            SettingService.Instance.NPUser.realUserId = wXLoginResponse.openid;
                            this.DialogResult = true;
                        }
                    }
                }
            }
        }
    }
}
