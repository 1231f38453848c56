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
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using Windows.Services.Store;

namespace ScreenRecorder.ToolsWindows
{
	public class TimeLimitPromptWindow : Window, IComponentConnector
	{
		internal Button btnEnd;

		internal Button btnBuy;

		private bool _contentLoaded;
        public TimeLimitPromptWindow()
        {
            InitializeComponent();
            StoreProduct storeProduct;
            SettingService.Instance.products.TryGetValue(SettingService.Instance.PermanentProductId, out storeProduct);
            if (storeProduct != null)
            {
                btnBuy.Content = btnBuy.Content?.ToString() + "  " + storeProduct.Price.FormattedPrice;
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private async void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (SettingService.Instance.IsTorlavexService)
            {
                Window window = null;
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
                SettingService.Instance.Main.gdMark.Visibility = Visibility.Visible;
                window.ShowDialog();
                SettingService.Instance.Main.gdMark.Visibility = Visibility.Collapsed;
                if (SettingService.Instance.VIPState)
                {
                    base.DialogResult = true;
                }
            }
            else
            {
                StoreHelper.InitOwernWindow(new WindowInteropHelper(this).Handle);
                StorePurchaseResult storePurchaseResult = null;
                StoreProduct storeProduct = null;
                SettingService.Instance.products.TryGetValue(SettingService.Instance.PermanentProductId, out storeProduct);
                if (storeProduct != null)
                {
                    storePurchaseResult = await storeProduct.RequestPurchaseAsync();
                    string extendMsg = string.Empty;
                    if (storePurchaseResult.ExtendedError != null)
                    {
                        extendMsg = storePurchaseResult.ExtendedError.Message;
                        MessageBox.Show(extendMsg);
                    }
                    switch (storePurchaseResult.Status)
                    {
                        case StorePurchaseStatus.Succeeded:
                            NetPowAnalysisManager.ReportPurchase((PurchaseEventParamModel.PurchaseCategory)Utils.GetMicroSoftStoreProductKind(storeProduct), (int)(Utils.GetStoreProductAmount(storeProduct) * 100.0), storeProduct.Price.CurrencyCode, "microsoft", null, true);
                            base.DialogResult = true;
                            break;
                        case StorePurchaseStatus.NetworkError:
                            MessageBox.Show("NetworkError");
                            break;
                        case StorePurchaseStatus.ServerError:
                            MessageBox.Show("ServerError");
                            break;
                        case StorePurchaseStatus.AlreadyPurchased:
                            base.DialogResult = true;
                            break;
                    }
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.TimeLimitWindowNoLongerDisplay = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.TimeLimitWindowNoLongerDisplay = false;
        }

        private void btnEnd_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private async void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            if (SettingService.Instance.IsTorlavexService)
            {
                Window window = null;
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
                SettingService.Instance.Main.gdMark.Visibility = Visibility.Visible;
                window.ShowDialog();
                SettingService.Instance.Main.gdMark.Visibility = Visibility.Collapsed;
                if (SettingService.Instance.VIPState)
                {
                    base.DialogResult = true;
                }
            }
            else
            {
                StoreHelper.InitOwernWindow(new WindowInteropHelper(this).Handle);
                StorePurchaseResult storePurchaseResult = null;
                StoreProduct storeProduct = null;
                SettingService.Instance.products.TryGetValue(SettingService.Instance.PermanentProductId, out storeProduct);
                if (storeProduct != null)
                {
                    storePurchaseResult = await storeProduct.RequestPurchaseAsync();
                    string extendMsg = string.Empty;
                    if (storePurchaseResult.ExtendedError != null)
                    {
                        extendMsg = storePurchaseResult.ExtendedError.Message;
                        MessageBox.Show(extendMsg);
                    }
                    switch (storePurchaseResult.Status)
                    {
                        case StorePurchaseStatus.Succeeded:
                            NetPowAnalysisManager.ReportPurchase((PurchaseEventParamModel.PurchaseCategory)Utils.GetMicroSoftStoreProductKind(storeProduct), (int)(Utils.GetStoreProductAmount(storeProduct) * 100.0), storeProduct.Price.CurrencyCode, "microsoft", null, true);
                            base.DialogResult = true;
                            break;
                        case StorePurchaseStatus.NetworkError:
                            MessageBox.Show("NetworkError");
                            break;
                        case StorePurchaseStatus.ServerError:
                            MessageBox.Show("ServerError");
                            break;
                        case StorePurchaseStatus.AlreadyPurchased:
                            base.DialogResult = true;
                            break;
                    }
                }
            }
        }

        [DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/ScreenRecorder+;component/toolswindows/timelimitpromptwindow.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				btnEnd = (Button)target;
				btnEnd.Click += btnEnd_Click;
				break;
			case 2:
				btnBuy = (Button)target;
				btnBuy.Click += btnBuy_Click;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}
	}
}
