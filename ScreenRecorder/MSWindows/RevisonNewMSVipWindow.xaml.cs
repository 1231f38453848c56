using ScreenRecorder.Classes;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Windows.Services.Store;

namespace ScreenRecorder.MSWindows
{
    /// <summary>
    /// RevisonNewMSVipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RevisonNewMSVipWindow : Window
    {
        public RevisonNewMSVipWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing without a purchase offers the permanent product once more, in the US window
        /// where the region is US, unless the user asked not to see the offer again. A purchase
        /// there counts as one made here.
        /// </summary>
        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StoreProduct permanent = null;
            SettingService.Instance.products?.TryGetValue(SettingService.Instance.PermanentProductId, out permanent);
            if (permanent != null && !SettingService.Instance.noLongerDisplay)
            {
                Window offer = RegionInfo.CurrentRegion.Name.ToUpper() == "US" ? new MSPermanentVipWindowUS(permanent) : new MSPermanentVipWindow(permanent);
                offer.Owner = this;
                offer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (offer.ShowDialog() == true)
                {
                    DialogResult = true;
                    return;
                }
            }
            Close();
        }
    }
}
