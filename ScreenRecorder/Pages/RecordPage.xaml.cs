/*
 * Sets up the recording home page and binds it to a new RecordPageViewModel. Its radio-button
 * handlers recolour the chosen mode and slide a selection border under it. The duration box keeps
 * to digits, and users without VIP state are capped at 10. The remaining handlers each send one
 * fixed analytics event when a setting is picked.
 */
using GoogleAnalysis.Shared;
using ScreenRecorder.Classes;
using ScreenRecorder.ViewModels.Record;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ScreenRecorder.Pages
{
    /// <summary>
    /// Interaction logic for RecordPage.xaml
    /// </summary>
    public partial class RecordPage : UserControl
    {

        public RecordPage()
        {
            InitializeComponent();
            this.DataContext = new RecordPageViewModel();          
        }


        /// <summary>
        /// radiobutton选中 事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            radioButton.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
            // Deferred at Loaded priority so the position below is read after pending layout work
            // has run, rather than mid-check.
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Loaded,
                new Action(() =>
                    {
                        // The button's top-left corner relative to gd gives the horizontal offset.
                        // It becomes the border's left margin and is animated over 0.3 s, sliding
                        // the indicator under the chosen button.
                        Point textPoint = radioButton.TransformToAncestor(gd).Transform(new Point(0, 0));
                        Thickness selectedSourceTextBoxThickness = new Thickness(Math.Abs(textPoint.X), 0, 0, 0);
                        SelectedBorder.BeginAnimation(Border.MarginProperty, new ThicknessAnimation(selectedSourceTextBoxThickness, new Duration(TimeSpan.FromSeconds(0.3))));
                    }
                )
            );

            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-选择录制模式");
        }

        private void UnChecked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            // The lighter grey here, against #333333 when checked, marks which mode is not
            // selected.
            radioButton.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#666666"));
        }

        #region 限制“录制时长”长度，只允许输入数字
        // 文本框的PreviewTextInput事件，检查输入是否符合正则表达式
        private void tbTimeLimit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+"); // 正则表达式：[^0-9]+
            // Marking the event handled drops typed text containing any non-digit, so "a" or "-"
            // never reaches the box.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void tbTimeLimit_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!SettingService.Instance.VIPState)
            {
                int timeLimit;
                // Empty text is left alone. Text that fails to parse, for example an int overflow
                // such as "99999999999", is reset, and so is any value above 10: "15" becomes "10"
                // while "7" stays. Writing "10" raises this event again, but it then passes, so it
                // does not loop.
                if (!string.IsNullOrWhiteSpace(tbTimeLimit.Text) && (!int.TryParse(tbTimeLimit.Text, out timeLimit) || timeLimit > 10))
                {
                    tbTimeLimit.Text = "10";
                }
            }
        }
        #endregion

        /// <summary>
        /// Each of these handlers sends one fixed event name to AnalysisServices and changes
        /// nothing else.
        /// </summary>
        private void QualityBuriedPoint(object sender, EventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-选择画质");
        }

        private void FrameRateBuriedPoint(object sender, EventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-选择帧率");
        }

        private void AudioBuriedPoint(object sender, EventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-选择音频");
        }

        private void MouseBuriedPoint(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-选择鼠标");
        }

        private void TimeLimitBuriedPoint(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-选择时长");
        }

        private void CameraBuriedPoint(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-首页-选择摄像头");
        }
    }
}
