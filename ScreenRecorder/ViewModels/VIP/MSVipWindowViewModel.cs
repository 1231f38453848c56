/*
 * View model for the store channel's membership window: loads the store add-ons, keeps them in
 * SettingService.products for the other windows, and buys the chosen one through the store. A
 * purchase, or an add-on already owned, ends the window with DialogResult true.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MicrosoftStoreServices.Shared;
using NetPowAnalysis;
using NetPowAnalysis.MsgModels.PurchaseEventParamModel;
using ScreenRecorder.Classes;
using ScreenRecorder.Controls;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interop;
using Windows.Services.Store;

namespace ScreenRecorder.ViewModels.VIP
{
    public class MSVipWindowViewModel : ViewModelBase
    {
        private Visibility loadingVisibility = Visibility.Collapsed;
        public Visibility LoadingVisibility
        {
            get => loadingVisibility;
            set
            {
                this.loadingVisibility = value;
                this.RaisePropertyChanged(() => this.LoadingVisibility);
            }
        }

        /// <summary>
        /// Filled by Loaded in the dictionary's enumeration order.
        /// </summary>
        public ObservableCollection<StoreProduct> VipProducts { get; set; }

        private StoreProduct selectedProduct;
        public StoreProduct SelectedProduct
        {
            get => selectedProduct;
            set
            {
                this.selectedProduct = value;
                this.RaisePropertyChanged(() => this.SelectedProduct);
            }
        }

        /// <summary>
        /// Held so that the view model can parent message boxes, pass the window handle to the
        /// store, and close the window through DialogResult.
        /// </summary>
        Window ThisWindow { get; set; }
        public RelayCommand LoadedCommand { get; private set; }
        public RelayCommand BuyCommand { get; private set; }

        public MSVipWindowViewModel(Window thisWindow)
        {
            this.ThisWindow = thisWindow;
            VipProducts = new ObservableCollection<StoreProduct>();
            this.LoadedCommand = new RelayCommand(this.Loaded);
            this.BuyCommand = new RelayCommand(this.Buy);
        }

        private async void Loaded()
        {
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-VIP页面");
            LoadingVisibility = Visibility.Visible;
            try
            {
                // The dictionary is stored in SettingService before the list is built, so other
                // windows such as the time-limit prompt can show prices from it.
                SettingService.Instance.products = await StoreHelper.GetAppSubscribes();
                // Clearing happens only after the await succeeds, so a failed load keeps the
                // earlier list on screen.
                VipProducts.Clear();
                foreach (StoreProduct product in SettingService.Instance.products.Values)
                {
                    VipProducts.Add(product);
                }
                if (VipProducts.Count > 0)
                {
                    // The first product is preselected so that Buy works without a click; an empty
                    // result leaves the previous selection.
                    SelectedProduct = VipProducts[0];
                }
            }
            catch (Exception)
            {
                MesgBox.ShowDialog(LanguageHelper.GetValue("NetWorkError"), ThisWindow);
            }
            finally
            {
                // The loading overlay is hidden on both the success path and the error path.
                LoadingVisibility = Visibility.Collapsed;
            }
        }

        private async void Buy()
        {
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-立即购买");
            // With nothing selected the click is still counted but nothing else happens.
            if (SelectedProduct == null)
                return;
            // A local copy is taken so that a selection change during the await cannot change what
            // is bought or reported.
            StoreProduct product = SelectedProduct;
            StoreHelper.InitOwernWindow(new WindowInteropHelper(ThisWindow).Handle);
            StorePurchaseResult result = await product.RequestPurchaseAsync();
            // The extended error is only shown; the status is still handled below.
            if (result.ExtendedError != null)
            {
                MesgBox.ShowDialog(result.ExtendedError.Message, ThisWindow);
            }
            switch (result.Status)
            {
                case StorePurchaseStatus.Succeeded:
                    // The amount is reported multiplied by 100 and cast to int, with the product's
                    // kind and currency.
                    NetPowAnalysisManager.ReportPurchase((PurchaseCategory)Utils.GetMicroSoftStoreProductKind(product), (int)(Utils.GetStoreProductAmount(product) * 100), product.Price.CurrencyCode, "microsoft", null, true);
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-购买成功");
                    ThisWindow.DialogResult = true;
                    break;
                case StorePurchaseStatus.ServerError:
                    MesgBox.ShowDialog("ServerError", ThisWindow);
                    break;
                case StorePurchaseStatus.NetworkError:
                    MesgBox.ShowDialog("NetworkError", ThisWindow);
                    break;
                // An add-on already owned closes the window as a success without reporting a
                // purchase; any other status leaves the window open.
                case StorePurchaseStatus.AlreadyPurchased:
                    ThisWindow.DialogResult = true;
                    break;
            }
        }
    }
}
