/*
 * A modal retention popup with a sale countdown. When loaded, and only while ShowDoubleEleven is
 * set, it fetches product info to fill in the price text. If the fetch fails, returns nothing, or
 * throws, the popup closes with false. It then shows the shared TimeRemaining and refreshes it on
 * an 80 ms timer, closing with false once the time runs out. The close image returns false and the
 * buy-now button returns true, and every exit path stops the timer and sets it to null. The
 * checkbox toggles ShowDoubleEleven. If that flag is false at load time, no price or countdown is
 * filled in and no timer starts.
 */
using NetPowAnalysis;
using NetPowAnalysis.MsgModels.OtherEventParamModel;
using ScreenRecorder.Classes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ScreenRecorder.TorlaVexWindows
{
    /// <summary>
    /// DoubleElevenRetentionPop_upWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DoubleElevenRetentionPop_upWindow : Window
    {
        /// <summary>
        /// Null whenever no countdown is running; the null check in Window_Loaded keeps a second
        /// load from starting another timer.
        /// </summary>
        private DispatcherTimer dispatcherTimer { get; set; }

        public DoubleElevenRetentionPop_upWindow()
        {
            InitializeComponent();
            // However the popup closes, its countdown stops with it.
            Closed += (sender, e) => dispatcherTimer?.Stop();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (SettingService.Instance.ShowDoubleEleven)
            {
                //在确定今天可以显示的情况下，需要预加载产品信息来确定价格，
                //如果读不到数据则默认会关闭该弹窗并继续关闭页面
                try
                {
                    TorlaVexProductResponse response = Utils.GetTorlaVexProductInfos();
                    if (response != null && response.data != null)
                    {
                        // The text uses the price of the product whose buyCount is 13, plus 15;
                        // any exception from the lookup reaches the catch below and closes the
                        // popup.
                        this.tbPrice.Text = string.Format("满{0}元可用",
                            (response.data.Find(p => p.buyCount == 13).price + 15).ToString());
                    }
                    else
                    {
                        dispatcherTimer?.Stop();
                        dispatcherTimer = null;
                        // Setting DialogResult from Loaded closes the modal popup immediately, so
                        // the user never sees a popup without a price.
                        DialogResult = false;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    dispatcherTimer?.Stop();
                    dispatcherTimer = null;
                    DialogResult = false;
                    return;
                }
                //倒计时读取共享的剩余时间，这样与其他窗口计算出的时间剩余是一样的
                this.tbDoubleElevenHour.Text = SettingService.Instance.TimeRemaining.Hours.ToString().PadLeft(2, '0');
                this.tbDoubleElevenMin.Text = SettingService.Instance.TimeRemaining.Minutes.ToString().PadLeft(2, '0');
                this.tbDoubleElevenSec.Text = SettingService.Instance.TimeRemaining.Seconds.ToString().PadLeft(2, '0');
                this.tbDoubleElevenMisec.Text = SettingService.Instance.TimeRemaining.Milliseconds.ToString().PadLeft(3, '0');
                if (dispatcherTimer == null)
                {
                    // The timer runs on the application dispatcher at Render priority, so each
                    // tick already runs on the UI thread.
                    dispatcherTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(80),
                        DispatcherPriority.Render, this.OnTickDoubleEleven, Application.Current.Dispatcher);
                    dispatcherTimer.Start();
                }
            }
        }

        /// <summary>
        /// vip双十一弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTickDoubleEleven(object sender, EventArgs e)
        {
            // The tick already runs on the UI thread, so this Invoke executes the update
            // synchronously.
            this.Dispatcher.Invoke(() =>
            {
                this.tbDoubleElevenHour.Text = SettingService.Instance.TimeRemaining.Hours.ToString().PadLeft(2, '0');
                this.tbDoubleElevenMin.Text = SettingService.Instance.TimeRemaining.Minutes.ToString().PadLeft(2, '0');
                this.tbDoubleElevenSec.Text = SettingService.Instance.TimeRemaining.Seconds.ToString().PadLeft(2, '0');
                this.tbDoubleElevenMisec.Text = SettingService.Instance.TimeRemaining.Milliseconds.ToString().PadLeft(3, '0');
            });
            // The display is refreshed first, then a negative remaining time stops the timer and
            // closes the popup with false.
            if (SettingService.Instance.TimeRemaining < TimeSpan.FromMilliseconds(0))
            {
                dispatcherTimer?.Stop();
                dispatcherTimer = null;
                DialogResult = false;
            }
        }

        private void DoubleElevenClose(object sender, MouseButtonEventArgs e)
        {
            dispatcherTimer?.Stop();
            dispatcherTimer = null;
            DialogResult = false;
        }

        /// <summary>
        /// A true result tells the VIP window that opened this popup to stay open instead of
        /// closing.
        /// </summary>
        private void BtnRightNow_Click(object sender, RoutedEventArgs e)
        {
            dispatcherTimer?.Stop();
            dispatcherTimer = null;
            DialogResult = true;
        }

        private void chkNeverDisplay_Checked(object sender, RoutedEventArgs e)
        {
            // This persists in the shared settings, so the VIP window's close check skips the
            // popup from then on.
            SettingService.Instance.ShowDoubleEleven = false;
        }

        private void chkNeverDisplay_Unchecked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.ShowDoubleEleven = true;
        }
    }
}
