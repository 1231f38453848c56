/*
 * Offers a single Microsoft Store product to the user as a modal dialog, showing its title and
 * formatted price and letting them buy it through the Store. Window_Loaded fills in the product
 * text, or closes the dialog with a false result when the settings file at newConfigPath is
 * absent. BuyNow runs the Store purchase, reports analytics, and sets DialogResult to true on
 * success or when the product is already owned. The checkbox handlers write the "no longer
 * display" choice straight into the shared SettingService instance.
 */
using GoogleAnalysis.Shared;
using MicrosoftStoreServices.Shared;
using ScreenRecorder.Classes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Windows.Data.Xml.Dom;
using ScreenRecorder.Controls;
using System.Windows.Input;
using System.IO;
using Windows.Services.Store;
using System.Drawing.Printing;
using NetPowAnalysis;
using NetPowAnalysis.MsgModels.PurchaseEventParamModel;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using System.Windows.Interop;

namespace ScreenRecorder
{
    /// <summary>
    /// MSPermanentVipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MSPermanentVipWindow : Window
    {
        /// <summary>
        /// Must be non-null before the window loads, because Window_Loaded and BuyNow read its
        /// title, price and currency without checks.
        /// </summary>
        public StoreProduct PermanentProduct { get; set; }
        public MSPermanentVipWindow(StoreProduct permanent)
        {
            PermanentProduct = permanent;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-Vip挽留弹窗页面");
            // Setting DialogResult closes a window opened with ShowDialog, so without the settings
            // file the dialog closes at once and the product fields are never filled.
            if (File.Exists(SettingService.Instance.newConfigPath) == false)
            {
                DialogResult = false;
                return;
            }

            tbProductTitle.Text = PermanentProduct.Title;
            tbPrice.Text = PermanentProduct.Price.FormattedPrice;
        }

        private void OnTick(object sender, EventArgs e)
        {
        }

        private void imgClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private async void BuyNow(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-Vip挽留弹窗页面-立即购买");

            // Hands this window's native handle to StoreHelper before the purchase request. The
            // handle only exists once the window has been shown, which is why this runs here and
            // not in the constructor.
            StoreHelper.InitOwernWindow(new WindowInteropHelper(this).Handle);
            StorePurchaseResult result = await PermanentProduct.RequestPurchaseAsync();
            string extendedError = string.Empty;
            // Any extended error is shown first, so a failed purchase can show this message and
            // then a second dialog for its status.
            if (result.ExtendedError != null)
            {
                extendedError = result.ExtendedError.Message;
                MesgBox.ShowDialog(extendedError, this);
            }
            switch (result.Status)
            {
                case StorePurchaseStatus.Succeeded:
                    // The amount is multiplied by 100 and cast to int, so a price of 12.5 is
                    // reported as 1250 with the product's currency code.
                    NetPowAnalysisManager.ReportPurchase((PurchaseCategory)Utils.GetMicroSoftStoreProductKind(PermanentProduct), (int)(Utils.GetStoreProductAmount(PermanentProduct) * 100), PermanentProduct.Price.CurrencyCode, "microsoft", null, true);
                    AnalysisServices.SendNewDataBuriedPoint("录屏-Vip挽留弹窗页面-购买成功");

                    DialogResult = true;
                    break;
                // The window stays open after a cancelled purchase, so the user can try again or
                // close it.
                case StorePurchaseStatus.NotPurchased:
                    break;
                case StorePurchaseStatus.ServerError:
                     MesgBox.ShowDialog("ServerError",this);
                    break;
                case StorePurchaseStatus.NetworkError:
                    MesgBox.ShowDialog("NetworkError", this);
                    break;
                // An already-owned product also closes the dialog with true, but no purchase is
                // reported to analytics.
                case StorePurchaseStatus.AlreadyPurchased:
                    DialogResult = true;
                    break;
            }
        }

        /// <summary>
        /// The setting changes as soon as the box is toggled, whether the dialog ends in a purchase
        /// or a close.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.noLongerDisplay = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.noLongerDisplay = false;
        }
    }
}
