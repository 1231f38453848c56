/*
 * Lets the user pay for one product by scanning an Alipay or WeChat Pay QR code. Picking a payment
 * option shows that option's QR image and hides the other one. The first time each option is
 * picked, a background thread builds a signed JSON request, posts it to the matching QR endpoint,
 * renders the returned URL as a QR bitmap, and records the order number. Every UI change made from
 * that thread is queued back onto the UI thread through DispatcherHelper. The selected payment
 * method and the order number are written to the shared DataBuriedPointSingleton, and later
 * requests overwrite them.
 */
using GalaSoft.MvvmLight.Threading;
using ScreenRecorder.Classes;
using ScreenRecorder.Controls;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ScreenRecorder
{
    /// <summary>
    /// TorlaVexPayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TorlaVexPayWindow : Window
    {
        /// <summary>
        /// Supplies the price, buyCount and subject that go into both QR requests.
        /// </summary>
        public TorlaVexProductInfo ProductInfo { get; set; }
        public TorlaVexPayWindow(TorlaVexProductInfo thisProduct)
        {
            ProductInfo = thisProduct;
            InitializeComponent();
        }

        private void Close(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void AliPayCheck(object sender, RoutedEventArgs e)
        {
            // The payment choice is recorded before the request, so it is set even if fetching the
            // QR code fails.
            DataBuriedPointSingleton.GetInstance.SelectedPayment = "alipay";
            imgAliQR.Visibility = Visibility.Visible;
            imgWechatQR.Visibility = Visibility.Hidden;
            // The QR code is requested only while the image has no source yet; once it loads,
            // switching back just shows it again.
            if (imgAliQR.Source == null) //第一次，先使用支付宝支付
            {//申请二维码
                loadingGd.Visibility = Visibility.Visible;
                // The HTTP call is synchronous, so it runs on a separate thread to keep the window
                // responsive while the loading overlay is shown.
                Thread thread = new Thread(() => {
                    try
                    {
                        GetALiPayQRInfo info = new GetALiPayQRInfo();
                        info.app_id = SettingService.Instance.ALIAPPID;
                        // A Guid without dashes is exactly 32 hex characters, so Substring(0, 32)
                        // keeps the whole string.
                        info.noncestr = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
                        info.vipType = ProductInfo.buyCount.ToString();
                        info.userId = SettingService.Instance.NPUser.realUserId;
                        info.packageName = SettingService.Instance.PACKAGE_NAME;
                        info.total_amount = ProductInfo.price.ToString();
                        // Install and update times, each formatted as yyyy-MM-dd HH:mm:ss, joined
                        // with "-" and sent as the order body.
                        string installDateTimeString = Utils.GetInstallDateTime().ToString("yyyy-MM-dd HH:mm:ss") + "-" + Utils.GetUpdateDateTime().ToString("yyyy-MM-dd HH:mm:ss");
                        info.body = installDateTimeString;
                        info.subject = ProductInfo.subject + "-" + Utils.GetDescription(SettingService.Instance.ServicesPlatform);
                        info.timestamp = Utils.GetTimeStamp();
                        info.head = new Head();
                        info.head.flavorName = "windows";
                        info.head.packagename = SettingService.Instance.PACKAGE_NAME;
                        info.head.versioncode = SettingService.Instance.appVersion;
                        // The signature covers only the nonce, the timestamp and the key, not the
                        // amount or the other fields.
                        info.sign = Utils.GetSign(info.noncestr, info.timestamp, SettingService.Instance.KEY);
                        string parameter = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                        string getQRResult = Utils.SendHttpRequest(SettingService.Instance.ALIPAYQRURL, parameter, "application/json");
                        ALiPayQRInfo RRData = Newtonsoft.Json.JsonConvert.DeserializeObject<ALiPayQRInfo>(getQRResult);
                        // The QR bitmap is built on the worker thread and only converted to an
                        // ImageSource on the UI thread.
                        var QR = Utils.Code(RRData.data.qr_code, 5, 10);
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => {//匿名逆向binding给imgQR.Source一个来自String的ImageSource
                            imgAliQR.Source = Utils.BitmapToBitmapImage(QR);
                        });
                        // Taken from the response once the image update has been queued, so a
                        // later WeChat request overwrites it.
                        Classes.DataBuriedPointSingleton.GetInstance.OrderNumber = RRData.data.out_trade_no;
                    }
                    catch (Exception)
                    {
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => {
                            MesgBox.ShowDialog(LanguageHelper.GetValue("NetWorkError"), this);
                        });
                        return;
                    }
                    finally {
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => {
                            loadingGd.Visibility = Visibility.Hidden;
                        });
                    }
                });
                thread.Start();
            }
        }

        /// <summary>
        /// Mirrors AliPayCheck for WeChat Pay, using its own app id, endpoint and image, with the
        /// same run-once check on the image source.
        /// </summary>
        private void WechatPayCheck(object sender, RoutedEventArgs e)
        {
            DataBuriedPointSingleton.GetInstance.SelectedPayment = "wechat";
            imgAliQR.Visibility = Visibility.Hidden;
            imgWechatQR.Visibility = Visibility.Visible;
            if (imgWechatQR.Source == null)
            {//申请二维码
                loadingGd.Visibility = Visibility.Visible;
                Thread thread = new Thread(() => {
                    try
                    {
                        GetWechatPayQRInfo info = new GetWechatPayQRInfo();
                        info.appid = SettingService.Instance.WECHATPAYAPPID;
                        info.noncestr = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
                        // Sent as the raw buyCount value here, whereas the Alipay request sends it
                        // as a string.
                        info.vipType = ProductInfo.buyCount;
                        info.userId = SettingService.Instance.NPUser.realUserId;
                        info.packageName = SettingService.Instance.PACKAGE_NAME;
                        info.total_fee = ProductInfo.price.ToString();
                        string installDateTimeString = Utils.GetInstallDateTime().ToString("yyyy-MM-dd HH:mm:ss") + "-" + Utils.GetUpdateDateTime().ToString("yyyy-MM-dd HH:mm:ss");
                        info.attach = installDateTimeString;
                        info.head = new Head();
                        info.head.flavorName = "windows";
                        info.head.packagename = SettingService.Instance.PACKAGE_NAME;
                        info.head.versioncode = SettingService.Instance.appVersion;
                        info.subject = ProductInfo.subject + "-" + Utils.GetDescription(SettingService.Instance.ServicesPlatform);
                        info.body = ProductInfo.subject + "-" + Utils.GetDescription(SettingService.Instance.ServicesPlatform);
                        info.timestamp = Utils.GetTimeStamp();
                        // The null-conditional operator leaves the IP field null when no internal
                        // address is returned, instead of throwing.
                        info.spbill_create_ip = Utils.GetInternalIP()?.ToString();
                        info.sign = Utils.GetSign(info.noncestr, info.timestamp, SettingService.Instance.KEY);
                        string parameter = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                        string getQRResult = Utils.SendHttpRequest(SettingService.Instance.WECHATQRURL, parameter, "application/json");
                        WechatPayQRInfo RRData = Newtonsoft.Json.JsonConvert.DeserializeObject<WechatPayQRInfo>(getQRResult);
                        var QR = Utils.Code(RRData.data.code_url, 5, 10);
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => {//匿名逆向binding给imgQR.Source一个来自String的ImageSource
                            imgWechatQR.Source = Utils.BitmapToBitmapImage(QR);
                        });
                        // WeChat responses name the order field outTradeId, where Alipay uses
                        // out_trade_no.
                        Classes.DataBuriedPointSingleton.GetInstance.OrderNumber = RRData.data.outTradeId;
                    }
                    catch (Exception)
                    {
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => {
                            MesgBox.ShowDialog(LanguageHelper.GetValue("NetWorkError"), this);
                        });
                        return;
                    }
                    finally
                    {
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => {
                            loadingGd.Visibility = Visibility.Hidden;
                        });
                    }
                });
                thread.Start();
            }
        }

        /// <summary>
        /// Checks the Alipay option when the window opens, so a payment method is selected from the
        /// start.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            rbAliPay.IsChecked = true;
        }
    }
}
