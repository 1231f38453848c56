/*
 * Offers the permanent store product once the non-member recording limit is hit, and closes with
 * DialogResult true when the user ends up a member or false when they choose to end recording. The
 * constructor shows the cached store price on the Buy button. Button_Click follows one of two
 * paths, chosen by IsTorlavexService. The first opens a modal membership window and then reads
 * VIPState. The second buys through the Microsoft Store and acts on the purchase status.
 */
using GoogleAnalysis.Shared;
using MicrosoftStoreServices.Shared;
using NetPowAnalysis;
using NetPowAnalysis.MsgModels;
using ScreenRecorder.Classes;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using Windows.Services.Store;

namespace ScreenRecorder.ToolsWindows
{
	public partial class RevisionTimeLimitPromptWindow : Window
	{
        public RevisionTimeLimitPromptWindow()
        {
            this.InitializeComponent();
            AnalysisServices.SendNewDataBuriedPoint("录屏-非会员10分钟弹窗页面");
            // products stays null until the store list has been loaded
            // (MSVipWindowViewModel.Loaded fills it), so the button keeps its plain text until
            // then.
            if (SettingService.Instance.products != null)
            {
                StoreProduct storeProduct;
                SettingService.Instance.products.TryGetValue(SettingService.Instance.PermanentProductId, out storeProduct);
                if (storeProduct != null)
                {
                    // The price is appended after two spaces, so "Buy" with a FormattedPrice of
                    // "$9.99" shows "Buy  $9.99"; a product id missing from the dictionary leaves
                    // storeProduct null and the text unchanged.
                    btnBuy.Content = btnBuy.Content?.ToString() + "  " + storeProduct.Price.FormattedPrice;
                }
            }
        }

        private void BtnEnd_Click(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-非会员10分钟弹窗页面-结束录制");
            // Setting DialogResult closes the dialog, and the caller's ShowDialog returns false.
            base.DialogResult = false;
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-非会员10分钟弹窗页面-立即抢购");
            if (SettingService.Instance.IsTorlavexService)
            {
                Window window = null;
                // A fixed date decides which membership window opens; from that day on it is
                // always TorlaVexVIPWindow.
                if (DateTime.Today < new DateTime(2021, 11, 11))
                {
                    window = new TorlaVexWindows.TorlaVexVIPDoubleElevenWindow();
                }
                else
                {
                    window = new TorlaVexVIPWindow();
                }
                window.DataContext = new ViewModels.VIP.TorlaVexVipWindowViewModel(window);
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = this;
                // The main window's mask is shown only while the modal membership window is open,
                // and it is collapsed again whatever that window returns.
                SettingService.Instance.Main.gdMark.Visibility = Visibility.Visible;
                window.ShowDialog();
                SettingService.Instance.Main.gdMark.Visibility = Visibility.Collapsed;
                // That window's own DialogResult is ignored; only VIPState decides, and when it
                // stays false this prompt remains open.
                if (SettingService.Instance.VIPState)
                {
                    base.DialogResult = true;
                }
            }
            else
            {
                // The purchase calls below run only after this window's handle has been passed to
                // StoreHelper.
                StoreHelper.InitOwernWindow(new WindowInteropHelper(this).Handle);
                StorePurchaseResult result = null;
                StoreProduct storeProduct = null;
                if (SettingService.Instance.products != null)
                {
                    SettingService.Instance.products.TryGetValue(SettingService.Instance.PermanentProductId, out storeProduct);
                }
                // A cached product is bought directly; otherwise the store context is asked to buy
                // by id, and then there is no product to report from.
                if (storeProduct != null)
                {
                    result = await storeProduct.RequestPurchaseAsync();
                }
                else
                {
                    result = await SettingService.Instance.storeContext.RequestPurchaseAsync(SettingService.Instance.PermanentProductId);
                }
                // The extended error is only shown; the status switch below still runs.
                if (result.ExtendedError != null)
                {
                    MessageBox.Show(result.ExtendedError.Message);
                }
                switch (result.Status)
                {
                    case StorePurchaseStatus.Succeeded:
                        if (storeProduct != null)
                        {
                            // The purchase is reported only when the product object is at hand,
                            // because kind, amount and currency are read from it; the amount is
                            // multiplied by 100 and cast to int.
                            NetPowAnalysisManager.ReportPurchase((PurchaseEventParamModel.PurchaseCategory)Utils.GetMicroSoftStoreProductKind(storeProduct), (int)(Utils.GetStoreProductAmount(storeProduct) * 100.0), storeProduct.Price.CurrencyCode, "microsoft", null, true);
                        }
                        base.DialogResult = true;
                        break;
                    case StorePurchaseStatus.NetworkError:
                        MessageBox.Show("NetworkError");
                        break;
                    case StorePurchaseStatus.ServerError:
                        MessageBox.Show("ServerError");
                        break;
                    // An already-owned product counts as success without a report; any status not
                    // listed leaves the prompt open.
                    case StorePurchaseStatus.AlreadyPurchased:
                        base.DialogResult = true;
                        break;
                }
            }
        }
	}
}
