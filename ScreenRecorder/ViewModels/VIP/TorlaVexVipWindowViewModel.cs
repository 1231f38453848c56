/*
 * Drives the VIP purchase window: it loads the product list from the server, shows a 24-hour
 * promotion countdown based on when a config file was created, and runs the purchase flow.
 * LoadedCommand starts the promotion check and a background thread that fetches products.
 * BuyCommand makes sure a user is logged in, opens the pay dialog, and then asks the server on
 * another thread for the user's refreshed VIP state. Background work hands UI-bound changes back
 * through DispatcherHelper, and user and VIP state are shared through SettingService.Instance. Two
 * DispatcherTimers cover the countdown and the period after it, and HidePromotion stops both.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using NetPowAnalysis;
using NetPowAnalysis.MsgModels;
using ScreenRecorder.Classes;
using ScreenRecorder.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace ScreenRecorder.ViewModels.VIP
{
    public class TorlaVexVipWindowViewModel : ViewModelBase
    {
        //显示窗口的visibility
        private Visibility loadingVisibility = Visibility.Collapsed;
        private Visibility promotionVisibility = Visibility.Collapsed;

        /// <summary>
        /// PromotionVisibility and NoPromotionVisibility are set independently in
        /// CheckPromotionStatus, so both can be visible at once; only HidePromotion and the expiry
        /// branch of OnTick set them as a pair.
        /// </summary>
        private Visibility noPromotionVisibility = Visibility.Collapsed;
        private string offerDescription = "";
        /// <summary>
        /// Holds the lifetime product's displayed price without the currency sign, filled by
        /// DoLoaded; while the promotion runs it includes the PREFERENTIALPRICE markup.
        /// </summary>
        private string priceBeforeDiscount;
        public string PriceBeforeDiscount
        {
            get => priceBeforeDiscount;
            set
            {
                this.priceBeforeDiscount = value;
                this.RaisePropertyChanged(() => this.PriceBeforeDiscount);
            }
        }
        /// <summary>
        /// Hour, Min, Sec and Misec are the zero-padded countdown parts (two digits each, three for
        /// milliseconds), written by CheckPromotionStatus and OnTick.
        /// </summary>
        private string hour;
        public string Hour
        {
            get => hour;
            set
            {
                this.hour = value;
                this.RaisePropertyChanged(() => this.Hour);
            }
        }

        private string min;

        public string Min
        {
            get => min;
            set
            {
                this.min = value;
                this.RaisePropertyChanged(() => this.Min);
            }
        }

        private string sec;

        public string Sec
        {
            get => sec;
            set
            {
                this.sec = value;
                this.RaisePropertyChanged(() => this.Sec);
            }
        }

        private string misec;

        public string Misec
        {
            get => misec;
            set
            {
                this.misec = value;
                this.RaisePropertyChanged(() => this.Misec);
            }
        }
        //促销
        public System.Windows.Threading.DispatcherTimer dispatcherTimer { get; set; }

        /// <summary>
        /// dispatcherTimer refreshes the countdown every 100 ms while the promotion runs, and
        /// dispatcherTimer1 rechecks once a minute after it has ended. Each is created only when
        /// its field is null, and HidePromotion stops and nulls both.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer dispatcherTimer1 { get; set; }

        public Visibility LoadingVisibility
        {
            get
            {
                return this.loadingVisibility;
            }
            set
            {
                this.loadingVisibility = value;
                RaisePropertyChanged(() => this.LoadingVisibility);
            }
        }

        public Visibility PromotionVisibility
        {
            get
            {
                return promotionVisibility;
            }
            set
            {
                promotionVisibility = value;
                RaisePropertyChanged(() => this.PromotionVisibility);
            }
        }

        public Visibility NoPromotionVisibility
        {
            get
            {
                return noPromotionVisibility;
            }
            set
            {
                noPromotionVisibility = value;
                RaisePropertyChanged(() => this.NoPromotionVisibility);
            }
        }

        public ObservableCollection<TorlaVexVipProductItemViewModel> VipProducts { get; set; }
        /// <summary>
        /// This amount is added to the server price of the buyCount 13 product while the promotion
        /// still has time left, so the view shows a higher figure before the discount.
        /// </summary>
        private const int PREFERENTIALPRICE = 15;

        public TorlaVexVipProductItemViewModel selectedProduct;
        public TorlaVexVipProductItemViewModel SelectedProduct
        {
            get => selectedProduct;
            set
            {
                this.selectedProduct = value;
                this.RaisePropertyChanged(() => this.SelectedProduct);
            }
        }
        /// <summary>
        /// Owner window for the dialogs opened here; CheckBuyState sets its DialogResult after a
        /// successful purchase.
        /// </summary>
        Window ThisWindow { get; set; }
        public RelayCommand LoadedCommand { get; private set; }

        public RelayCommand BuyCommand { get; private set; }

        public string OfferDescription
        {
            get => offerDescription;
            set
            {
                this.offerDescription = value;
                this.RaisePropertyChanged(() => this.OfferDescription);
            }
        }

        /// <summary>
        /// Only creates the empty product collection and binds the commands; nothing is fetched
        /// until LoadedCommand runs.
        /// </summary>
        public TorlaVexVipWindowViewModel(Window thisWindow)
        {
            this.ThisWindow = thisWindow;
            VipProducts = new ObservableCollection<TorlaVexVipProductItemViewModel>();
            this.LoadedCommand = new RelayCommand(this.Loaded);
            this.BuyCommand = new RelayCommand(this.Buy);
        }

        private void Buy()
        {
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-立即购买");
            // With no logged-in user, the personal-center dialog is shown modally, and the
            // purchase stops if there is still no user after it closes.
            if(SettingService.Instance.NPUser==null)
            {
                TorlaVexPersonalCenterWindow pw = new TorlaVexPersonalCenterWindow(true);
                pw.Owner = ThisWindow;
                pw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                pw.ShowDialog();

                if (SettingService.Instance.NPUser == null)
                    return;
            }

            // A user who is already VIP gets no payment window, only a "Bought" message; the
            // promotion is hidden first when VIPState is also set.
            if (SettingService.Instance.NPUser.isVip)
            {
                if(SettingService.Instance.VIPState)
                {
                    HidePromotion();
                }

                MesgBox.ShowDialog(LanguageHelper.GetValue("Bought"), ThisWindow);
                return;
            }

            // ShowDialog blocks until the pay window closes. Only then does the loading overlay
            // appear and a separate thread ask the server whether the payment took effect, which
            // keeps the network call off the UI thread.
            TorlaVexPayWindow payWindow = new TorlaVexPayWindow(SelectedProduct.ThisProduct);
            payWindow.Owner = ThisWindow;
            payWindow.ShowDialog();

            //桌面要等到支付返回才算完成
            LoadingVisibility = Visibility.Visible;
            Thread t = new Thread(CheckBuyState);
            t.Start();
        }

        private void CheckBuyState()
        {
            try
            {
                try
                {

                    // The request carries packageName, the current access token, a nonce, a
                    // timestamp and a signature that Utils.GetSign builds from the nonce,
                    // timestamp and KEY. It is serialized as one JSON object and posted to
                    // TOKEN_URL.
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("packageName", SettingService.Instance.PACKAGE_NAME);
                    param.Add("accessToken", SettingService.Instance.NPUser.accessToken);

                    var timeStamp = Utils.GetTimeStamp();

                    // A Guid string without dashes is exactly 32 hex characters, so Substring(0,
                    // 32) keeps all of it.
                    var nonceStr = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);

                    var sign = Utils.GetSign(nonceStr, timeStamp, SettingService.Instance.KEY);

                    param.Add("noncestr", nonceStr);
                    param.Add("timestamp", timeStamp);
                    param.Add("sign", sign);

                    string submitData = JsonConvert.SerializeObject(param);
                    string res = Utils.SendHttpRequest(SettingService.Instance.TOKEN_URL, submitData, "application/json");
                    // Only the data part of the response is used. A body that cannot be parsed, or
                    // a missing data object, throws here or just below and ends in the
                    // network-error message.
                    var responseInfo = JsonConvert.DeserializeObject<TorlaVexLoginInfo>(res).data;

                    // The refreshed id, token, VIP flag and expiry overwrite the shared user in
                    // SettingService, so every later read sees the new state.
                    SettingService.Instance.NPUser.realUserId = responseInfo.userId;
                    SettingService.Instance.NPUser.accessToken = responseInfo.accessToken;
                    SettingService.Instance.NPUser.isVip = responseInfo.isR;

                    SettingService.Instance.NPUser.timeExpire = responseInfo.timeExpire;

                    const string recorderLoginDataFileName = "recorderLoginInfo.xml";
                    // The fake user id and the new token are saved as JSON to a fixed file in the
                    // temp folder, replacing any earlier content; the content is JSON despite the
                    // .xml name.
                    string filePath = Path.Combine(Path.GetTempPath(), recorderLoginDataFileName);
                    Dictionary<string, string> saveDataDic = new Dictionary<string, string>();
                    saveDataDic.Add("fakeUserId", SettingService.Instance.NPUser.fakeUserId);
                    saveDataDic.Add("accessToken", SettingService.Instance.NPUser.accessToken);
                    string saveData = JsonConvert.SerializeObject(saveDataDic);
                    File.WriteAllText(filePath, saveData);

                    // The block below runs only when the server reports the user as VIP; otherwise
                    // the method just updates the stored user. Inside, the purchase is reported
                    // with buyCount cast to the category and the price times 100 truncated to int,
                    // so 99.9 CNY is sent as 9990.
                    if (responseInfo.isR)
                    {
                        //上报支付 NetPowAnalysis
                        NetPowAnalysisManager.ReportPurchase((PurchaseEventParamModel.PurchaseCategory)SelectedProduct.ThisProduct.buyCount, (int)(SelectedProduct.ThisProduct.price * 100), "CNY"
                        , DataBuriedPointSingleton.GetInstance.SelectedPayment, DataBuriedPointSingleton.GetInstance.OrderNumber, true);

                        //计算购买成功
                        GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-购买成功");

                        //根据购买年限计算哪个类型的购买成功
                        switch (SelectedProduct.ThisProduct.buyCount)
                        {
                            // buyCount values 1, 3, 12 and 13 select the month, quarter, year and
                            // lifetime success events; any other count sends only the general
                            // success event above.
                            case 1:
                                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-月购买成功");
                                break;
                            case 3:
                                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-季购买成功");
                                break;

                            case 12:
                                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-年购买成功");
                                break;
                            case 13:
                                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-永久购买成功");
                                break;
                        }

                        // The chosen payment is cleared here and again in the finally block.
                        DataBuriedPointSingleton.GetInstance.SelectedPayment = null;

                        // VIPState is set before HidePromotion, so any later CheckPromotionStatus
                        // call keeps the promotion hidden.
                        SettingService.Instance.VIPState = true;
                        HidePromotion();
                        // This is marshalled to the UI thread because DialogResult belongs to the
                        // window; for a window opened with ShowDialog, setting it closes the
                        // window.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ThisWindow.DialogResult = true;
                        });
                    }
                }
                catch (Exception)
                {
                    // Any failure in the request, the parsing or the file write ends here, and the
                    // message is shown on the UI thread.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        MesgBox.ShowDialog(LanguageHelper.GetValue("NetWorkError"), ThisWindow);
                    });
                }
            }
            finally
            {
                // This runs after success, a non-VIP reply or an error alike, so the loading
                // overlay shown by Buy is removed in every case.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    DataBuriedPointSingleton.GetInstance.SelectedPayment = null;
                    LoadingVisibility = Visibility.Collapsed;
                });
            }
        }

        /// <summary>
        /// Switches the view to the no-promotion state and stops both timers; nulling them lets
        /// CheckPromotionStatus create fresh ones if it runs again.
        /// </summary>
        private void HidePromotion()
        {

            NoPromotionVisibility = Visibility.Visible;
            PromotionVisibility = Visibility.Collapsed;
            dispatcherTimer?.Stop();
            dispatcherTimer1?.Stop();
            dispatcherTimer = null;
            dispatcherTimer1 = null;

        }
        /// <summary>
        /// VIPState takes precedence over everything else. Otherwise the promotion lasts one day
        /// from the creation time of the file at newConfigPath, and when that file is absent
        /// nothing is changed.
        /// </summary>
        private void CheckPromotionStatus()
        {
            if (SettingService.Instance.VIPState)
            {
                this.HidePromotion();
            }
            else if (File.Exists(SettingService.Instance.newConfigPath))
            {
                // For example, a file created 20 h 30 min ago gives 24 h − 20 h 30 min = 3 h 30
                // min remaining, shown as 03:30:00.000. DoLoaded reads the same shared
                // TimeRemaining to decide on the price markup.
                SettingService.Instance.TimeRemaining = TimeSpan.FromDays(1) - (DateTime.Now - File.GetCreationTime(SettingService.Instance.newConfigPath));
                if (SettingService.Instance.TimeRemaining > new TimeSpan(0))
                {
                    PromotionVisibility = Visibility.Visible;
                    // The 100 ms countdown timer is created only while the field is null, so
                    // repeated calls do not stack timers.
                    if (dispatcherTimer == null)
                    {
                        dispatcherTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), System.Windows.Threading.DispatcherPriority.Render, OnTick, System.Windows.Application.Current.Dispatcher);
                        dispatcherTimer.Start();
                    }
                    Hour = SettingService.Instance.TimeRemaining.Hours.ToString().PadLeft(2, '0');
                    Min = SettingService.Instance.TimeRemaining.Minutes.ToString().PadLeft(2, '0');
                    Sec = SettingService.Instance.TimeRemaining.Seconds.ToString().PadLeft(2, '0');
                    Misec = SettingService.Instance.TimeRemaining.Milliseconds.ToString().PadLeft(3, '0');
                }
                else
                {
                    // After the day has passed, a one-minute timer is started instead, to watch
                    // for the later cut-off in OnTick1.
                    NoPromotionVisibility = Visibility.Visible;
                    if (dispatcherTimer1 == null)
                    {
                        dispatcherTimer1 = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 1, 0), System.Windows.Threading.DispatcherPriority.Render, OnTick1, System.Windows.Application.Current.Dispatcher);
                        dispatcherTimer1.Start();
                    }

                }
            }
        }

        /// <summary>
        /// OnTick only formats the shared TimeRemaining and never recomputes it, so the digits
        /// change only when something updates that value.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            Hour = SettingService.Instance.TimeRemaining.Hours.ToString().PadLeft(2, '0');
            Min = SettingService.Instance.TimeRemaining.Minutes.ToString().PadLeft(2, '0');
            Sec = SettingService.Instance.TimeRemaining.Seconds.ToString().PadLeft(2, '0');
            Misec = SettingService.Instance.TimeRemaining.Milliseconds.ToString().PadLeft(3, '0');
            // Once the remaining time is negative, the countdown timer is stopped and detached,
            // and Loaded reruns the promotion check and reloads the products without the markup.
            // The field stays set, so CheckPromotionStatus will not start another countdown timer.
            if (SettingService.Instance.TimeRemaining < new TimeSpan(0))
            {
                PromotionVisibility = Visibility.Collapsed;
                NoPromotionVisibility = Visibility.Visible;
                dispatcherTimer.Stop();
                dispatcherTimer.Tick -= OnTick;
                Loaded();
            }

        }
        private void OnTick1(object sender, EventArgs e)
        {
            // The remaining time is recomputed every minute, and the reload fires once it is below
            // minus two days, that is, more than three days after the file was created. For
            // example, a file created 3 days 1 minute ago gives 1 d − 3 d 1 min = −2 d 1 min;
            // adding 2 d leaves −1 min, so Loaded runs and this timer stops.
            SettingService.Instance.TimeRemaining = TimeSpan.FromDays(1) - (DateTime.Now - File.GetCreationTime(SettingService.Instance.newConfigPath));
            if (SettingService.Instance.TimeRemaining + TimeSpan.FromDays(2) < new TimeSpan(0))
            {
                Loaded();
                dispatcherTimer1.Stop();
                dispatcherTimer1.Tick -= OnTick1;
            }
        }

        /// <summary>
        /// Entry point for LoadedCommand, also rerun by both timers. It sends the page-view event
        /// and refreshes the promotion state on the calling thread, then shows the loading overlay
        /// and fetches products on a new thread.
        /// </summary>
        private void Loaded()
        {

            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-VIP页面");
            CheckPromotionStatus();
            LoadingVisibility = Visibility.Visible;
            Thread t = new Thread(DoLoaded);
            t.Start();
        }

        /// <summary>
        /// The Clear is queued to the UI thread first and each Add after it, so the dispatcher runs
        /// them in order and old items are gone before new ones arrive.
        /// </summary>
        private void DoLoaded()
        {
            try
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    VipProducts.Clear();
                });
                //从服务器获取商品列表
                TorlaVexProductResponse productList = Utils.GetTorlaVexProductInfos();
                // A null response or a null data list leaves the collection empty and shows no
                // error message.
                if (productList != null && productList.data != null)
                {
                    // Sorting by buyCount in descending order puts the product with the largest
                    // count first, which decides what the finally block selects.
                    productList.data = productList.data.OrderByDescending(d => d.buyCount).ToList();
                    foreach (var product in productList.data)
                    {
                        TorlaVexVipProductItemViewModel itemViewModel = new TorlaVexVipProductItemViewModel();
                        itemViewModel.ThisProduct = product;
                        itemViewModel.Price = "￥" + itemViewModel.ThisProduct.price.ToString();
                        // For the buyCount 13 product, the displayed price gets PREFERENTIALPRICE
                        // added while the promotion has time left; a server price of 99 shows
                        // ￥114, and PriceBeforeDiscount gets 114. After the promotion ends, both
                        // show the server price.
                        if (itemViewModel.ThisProduct.buyCount == 13)
                        {
                            if (SettingService.Instance.TimeRemaining > new TimeSpan(0))
                            {
                                itemViewModel.Price = "￥" + (itemViewModel.ThisProduct.price+PREFERENTIALPRICE).ToString();
                            }
                            PriceBeforeDiscount= itemViewModel.Price.Replace("￥", "");

                        }
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            VipProducts.Add(itemViewModel);
                        });
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions from the fetch or from building items show the network error, and any
                // items already queued stay in the list.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    MesgBox.ShowDialog(LanguageHelper.GetValue("NetWorkError"), ThisWindow);
                });
            }
            finally
            {
                // This is queued after all the Add calls, so by the time it runs the list is
                // complete. The first item, the one with the largest buyCount, becomes the default
                // selection and has IsYearVip shown.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    LoadingVisibility = Visibility.Collapsed;
                    if (VipProducts.Count > 0)
                    {
                        SelectedProduct = VipProducts[0];
                        VipProducts[0].IsYearVip = Visibility.Visible;
                    }
                });
            }
        }



    }

}
