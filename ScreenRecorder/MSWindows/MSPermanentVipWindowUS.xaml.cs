/*
 * A purchase dialog offering one Microsoft Store product, passed in by the caller. The constructor
 * stores the product, sends an analytics event, and shows one of two panels depending on whether
 * today is before a fixed cutoff day. The buy button parents the Store purchase UI to this window
 * and awaits the purchase. It shows any extended error text, then acts on the returned status. A
 * success or an existing purchase closes the dialog with true, and every other status leaves it
 * open. The checkbox writes the shared noLongerDisplay setting, and the corner button closes the
 * dialog with false.
 */
using ScreenRecorder.Classes;
using ScreenRecorder.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ScreenRecorder.MSWindows
{
    /// <summary>
    /// MSPermanentVipWindowUS.xaml 的交互逻辑
    /// </summary>
    public partial class MSPermanentVipWindowUS : Window
    {
        /// <summary>
        /// The product to sell; Button_Click dereferences it, so it must be non-null before the buy
        /// button is pressed.
        /// </summary>
        public Windows.Services.Store.StoreProduct PermanentProduct { get; set; }

        public MSPermanentVipWindowUS(Windows.Services.Store.StoreProduct permanent)
        {
            InitializeComponent();
            this.PermanentProduct = permanent;
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip挽留弹窗页面");
            // DateTime.Today is midnight, so the switch happens at the very start of the cutoff
            // day; exactly one of the two panels is visible either way.
            if (DateTime.Today < new DateTime(2021, 11, 2))
            {
                gdHalloweenSale.Visibility = Visibility.Visible;
                this.gdUs.Visibility = Visibility.Hidden;
            }
            else
            {
                gdHalloweenSale.Visibility = Visibility.Hidden;
                this.gdUs.Visibility = Visibility.Visible;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.noLongerDisplay = true;
        }

        private void chkNeverDisplay_Unchecked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.noLongerDisplay = false;
        }

        private void RadiumCornerHoverImageButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip挽留弹窗页面-立即购买");

            // This window's handle goes to the store helper before the request, so the Store
            // purchase dialog gets this window as its owner.
            MicrosoftStoreServices.Shared.StoreHelper.InitOwernWindow((new System.Windows.Interop.WindowInteropHelper(this)).Handle);
            Windows.Services.Store.StorePurchaseResult result = await this.PermanentProduct.RequestPurchaseAsync();
            string extendedError = String.Empty;
            // The extended error is shown before the status switch, so a ServerError or
            // NetworkError result can raise two message boxes in a row.
            if (result.ExtendedError != null)
            {
                extendedError = result.ExtendedError.Message;
                MesgBox.ShowDialog(extendedError, this);
            }
            switch (result.Status)
            {
                case Windows.Services.Store.StorePurchaseStatus.Succeeded:
                    // The price is multiplied by 100 and cast to int, which truncates; an amount
                    // of 19.5 is reported as 1950.
                    NetPowAnalysis.NetPowAnalysisManager.ReportPurchase(
                        (NetPowAnalysis.MsgModels.PurchaseEventParamModel.PurchaseCategory)Utils.GetMicroSoftStoreProductKind(PermanentProduct),
                        (int)(Utils.GetStoreProductAmount(PermanentProduct) * 100), this.PermanentProduct.Price.CurrencyCode,
                        "microsoft", null, true);
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip挽留弹窗页面-购买成功");
                    // Setting DialogResult closes this dialog and returns true from ShowDialog.
                    this.DialogResult = true;
                    break;
                // A cancelled purchase leaves the dialog open so the user can retry or close it.
                case Windows.Services.Store.StorePurchaseStatus.NotPurchased:
                    break;
                case Windows.Services.Store.StorePurchaseStatus.ServerError:
                    MesgBox.ShowDialog("ServerError", this);
                    break;
                case Windows.Services.Store.StorePurchaseStatus.NetworkError:
                    MesgBox.ShowDialog("NetworkError", this);
                    break;
                case Windows.Services.Store.StorePurchaseStatus.AlreadyPurchased:
                    this.DialogResult = true;
                    break;
                default:
                    break;
            }
        }
    }
}
