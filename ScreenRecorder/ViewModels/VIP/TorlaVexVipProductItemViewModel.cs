using GalaSoft.MvvmLight;
using ScreenRecorder.Classes;
using System.Windows;

namespace ScreenRecorder.ViewModels.VIP
{
    /// <summary>
    /// One plan in the membership list: the server's product, its shown price, and the badge that
    /// marks the highlighted plan.
    /// </summary>
    public class TorlaVexVipProductItemViewModel : ViewModelBase
    {
        private TorlaVexProductInfo thisProduct;
        public TorlaVexProductInfo ThisProduct
        {
            get => thisProduct;
            set
            {
                this.thisProduct = value;
                this.RaisePropertyChanged(() => this.ThisProduct);
            }
        }

        private string price;
        public string Price
        {
            get => price;
            set
            {
                this.price = value;
                this.RaisePropertyChanged(() => this.Price);
            }
        }

        private Visibility isYearVip = Visibility.Collapsed;
        public Visibility IsYearVip
        {
            get => isYearVip;
            set
            {
                this.isYearVip = value;
                this.RaisePropertyChanged(() => this.IsYearVip);
            }
        }
    }
}
