using GalaSoft.MvvmLight;
using System.Windows;

namespace ScreenRecorder.ViewModels.Record
{
    /// <summary>
    /// One entry in the resolution list; IsVipFunction controls a members-only marker and starts
    /// hidden.
    /// </summary>
    public class ResolutionViewModel : ViewModelBase
    {
        private Visibility isVipFunction = Visibility.Collapsed;
        public Visibility IsVipFunction
        {
            get
            {
                return this.isVipFunction;
            }
            set
            {
                this.isVipFunction = value;
                RaisePropertyChanged(() => this.IsVipFunction);
            }
        }

        /// <summary>
        /// 显示的名称
        /// </summary>
        public string DisplayName { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public ResolutionViewModel(int width, int height, string name)
        {
            this.Width = width;
            this.Height = height;
            // E.g. 1920, 1080 and "HD" give "HD 1920x1080".
            this.DisplayName = $"{name} {width}x{height}";
        }
    }
}
