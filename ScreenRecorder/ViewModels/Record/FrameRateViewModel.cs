/*
 * Wraps one frame-rate choice as a bindable item, holding the numeric FPS, a label built from it,
 * and a visibility flag that starts collapsed and can be switched by whoever owns the item.
 */
using GalaSoft.MvvmLight;
using System.Windows;

namespace ScreenRecorder.ViewModels.Record
{
    public class FrameRateViewModel:ViewModelBase
    {
        //显示窗口的visibility
        private Visibility isVipFunction = Visibility.Collapsed;
        //绑定的属性
        public Visibility IsVipFunction
        {
            get
            {
                return this.isVipFunction;
            }
            set
            {
                this.isVipFunction = value;
                RaisePropertyChanged(()=>this.IsVipFunction);
            }
        }

        /// <summary>
        /// 显示的内容.
        /// </summary>
        private string dispalyName = string.Empty;
        /// <summary>
        /// 显示的名称
        /// 绑定的属性
        /// </summary> 
        public string DisplayName
        {
            get
            {
                return dispalyName;
            }
            set
            {
                dispalyName = value;
                RaisePropertyChanged(()=>DisplayName);
            }
        }

        /// <summary>
        /// 帧率.
        /// </summary>
        public int FPS {
            get;
            private set;
        }

        public FrameRateViewModel(int fps, string recommend = "")
        {
            this.FPS = fps;
            // The recommend text is appended after a space, so 30 with "HD" gives "30 fps/s HD".
            // The default empty string leaves a trailing space, giving "30 fps/s ".
            this.DisplayName = $"{fps.ToString()} fps/s {recommend}";
        }
    }
}
