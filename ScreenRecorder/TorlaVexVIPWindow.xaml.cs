/*
 * Handles the VIP purchase window's events. Its close image stops and releases the view model's
 * two dispatcher timers before closing, and two handlers show and hide the subscription note grid.
 * Choosing a product sends one analytics event for each known plan length.
 */
using GoogleAnalysis.Shared;
using ScreenRecorder.Classes;
using ScreenRecorder.ViewModels.VIP;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ScreenRecorder
{
    /// <summary>
    /// TorlaVexVIPWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TorlaVexVIPWindow : Window
    {
        public TorlaVexVIPWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must be a TorlaVexVipWindowViewModel, as Buy in the personal center sets it.
        /// Both timers are stopped and set to null so they no longer tick after the window closes.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var datacontext = DataContext as TorlaVexVipWindowViewModel;
            datacontext.dispatcherTimer?.Stop();
            datacontext.dispatcherTimer1?.Stop();
            datacontext.dispatcherTimer = null;
            datacontext.dispatcherTimer1 = null;
            this.Close();
        }

        private void OpenSubscribeToIllustrate(object sender, MouseButtonEventArgs e)
        {
            gdSubIl.Visibility = Visibility.Visible;
        }

        private void CloseSubscribeToIllustrate(object sender, MouseButtonEventArgs e)
        {
            gdSubIl.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clearing the selection sends nothing. A buyCount of 1, 3, 12 or 13 sends that plan's own
        /// event, and any other value sends none.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listbox = sender as ListBox;
            if (listbox.SelectedItem != null)
            {
                var product = listbox.SelectedItem as TorlaVexVipProductItemViewModel;
                switch (product.ThisProduct.buyCount)
                {
                    case 1:
                        AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-月");
                        break;
                    case 3:
                        AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-季");
                        break;
                    case 12:
                        AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-年");
                        break;
                    case 13:
                        AnalysisServices.SendNewDataBuriedPoint("录屏-Vip页面-永久");
                        break;
                }
            }
        }
    }
}
