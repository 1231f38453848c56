/*
 * Stand-in for the JalteTroWinForm banner ad control, an outside ad service that is not rebuilt.
 * ShowAd sizes the control and shows a plain placeholder naming the ad key instead of an ad.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JalteTroWinForm
{
    public class BannerAds : UserControl
    {
        private readonly Label label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public BannerAds()
        {
            Controls.Add(label);
        }

        public void ShowAd(int width, int height, string applicationId)
        {
            Size = new Size(width, height);
            label.Text = "Ad " + applicationId;
        }
    }
}
