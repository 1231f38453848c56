/*
 * Code-behind for the VIP purchase window during the sale. Closing through the image first checks
 * the shared sale state. If time remains, the popup is enabled and the user is not VIP, a modal
 * retention popup owned by the main window is shown. When the user picks buy-now there, this
 * window stays open. Otherwise both view-model timers are stopped and set to null, and the window
 * closes. Two handlers show and hide an explanation panel, and changing the selected product sends
 * an analytics event based on its buyCount.
 */
using NetPowAnalysis;
using NetPowAnalysis.MsgModels.OtherEventParamModel;
using ScreenRecorder.Classes;
using ScreenRecorder.ViewModels;
using ScreenRecorder.ViewModels.VIP;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ScreenRecorder.TorlaVexWindows
{
    /// <summary>
    /// TorlaVexVIPDoubleElevenWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TorlaVexVIPDoubleElevenWindow : Window
    {
        public TorlaVexVIPDoubleElevenWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 关闭VIP弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //关闭窗口时，如果不是VIP且活动未结束，需要弹出双十一挽留弹窗
            if (SettingService.Instance.TimeRemaining > TimeSpan.FromMilliseconds(0) && SettingService.Instance.ShowDoubleEleven && !SettingService.Instance.VIPState)
            {
                DoubleElevenRetentionPop_upWindow doubleElevenRetentionPopupWindow = new DoubleElevenRetentionPop_upWindow();
                // The popup is owned by the main window rather than this one, and ShowDialog
                // blocks here until it closes.
                doubleElevenRetentionPopupWindow.Owner = SettingService.Instance.Main;
                doubleElevenRetentionPopupWindow.ShowDialog();
                // A true result means the user chose to buy from the popup, so this window stays
                // open for the purchase.
                if (doubleElevenRetentionPopupWindow.DialogResult == true)
                {
                    return;
                }
            }

            // Both view-model timers are stopped and dropped before closing so they do not keep
            // updating a closed window; this assumes the DataContext is a
            // TorlaVexVipWindowViewModel.
            TorlaVexVipWindowViewModel viewModel = this.DataContext as TorlaVexVipWindowViewModel;
            viewModel.dispatcherTimer?.Stop();
            viewModel.dispatcherTimer1?.Stop();
            viewModel.dispatcherTimer = null;
            viewModel.dispatcherTimer1 = null;

            this.Close();
        }

        private void OpenSubscribeToIllustrate(object sender,
            MouseButtonEventArgs e)
        {
            // Shown over the window until CloseSubscribeToIllustrate hides it again.
            gdSubIl.Visibility = Visibility.Visible;
        }

        private void CloseSubscribeToIllustrate(object sender,
            MouseButtonEventArgs e)
        {

            gdSubIl.Visibility = Visibility.Hidden;
        }

        private void ListBox_SelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            // A null selection, such as after the list is cleared, sends no event.
            if (listBox.SelectedItem != null)
            {
                TorlaVexVipProductItemViewModel itemViewModel =
                    listBox.SelectedItem as TorlaVexVipProductItemViewModel;
                // Only buyCount values 1, 3, 12 and 13 send an event; any other count falls
                // through to default and sends nothing.
                switch (itemViewModel.ThisProduct.buyCount)
                {
                    case 1:
                        GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint(
                            "录屏-Vip页面-月");
                        break;
                    case 3:
                        GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint(
                            "录屏-Vip页面-季");
                        break;
                    case 12:
                        GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint(
                            "录屏-Vip页面-年");
                        break;
                    case 13:
                        GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint(
                            "录屏-Vip页面-永久");
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
