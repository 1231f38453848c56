/*
 * Wraps one audio capture choice as a bindable item: the constructor stores the numeric option and
 * looks up a localized label for it, which DisplayName exposes to the view with change
 * notification.
 */
using GalaSoft.MvvmLight;
using ScreenRecorder.Classes;

namespace ScreenRecorder.ViewModels.Record
{
    public class AudioOptionViewModel:ViewModelBase
    {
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
                RaisePropertyChanged(() => DisplayName);
            }
        }

        /// <summary>
        /// 音频选项.
        /// </summary>
        public int AudioOption { get; set; }

        /// <summary>
        /// The option is compared against the integer values of Utils.AudioOption. A value that
        /// matches none of the four cases keeps DisplayName as the empty string it starts with,
        /// while AudioOption still holds the raw number.
        /// </summary>
        public AudioOptionViewModel(int option)
        {
            AudioOption = option;
            switch (AudioOption)
            {
                case (int)Utils.AudioOption.NoAudio:
                    DisplayName = LanguageHelper.GetValue("NoAudio");
                    break;
                case (int)Utils.AudioOption.OnlySpeaker:
                    DisplayName = LanguageHelper.GetValue("OnlySpeaker");
                    break;
                case (int)Utils.AudioOption.OnlyMicrophone:
                    DisplayName = LanguageHelper.GetValue("OnlyMicrophone");
                    break;
                case (int)Utils.AudioOption.AllAudio:
                    DisplayName = LanguageHelper.GetValue("AllAudio");
                    break;
            }

        }
    }
}
