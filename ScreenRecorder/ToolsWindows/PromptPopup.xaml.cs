/*
 * Popup that shows the given text and closes itself. On Loaded, a one-second DispatcherTimer
 * starts. Because countSecond starts at 1, the first tick lowers it to 0, and the second tick
 * stops the timer and closes the window, about two seconds after loading.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace ScreenRecorder.ToolsWindows
{
    /// <summary>
    /// PromptPopup.xaml 的交互逻辑
    /// </summary>
    public partial class PromptPopup : Window
    {
        /// <summary>
        /// The number of ticks before the closing tick; raising it keeps the popup open one second
        /// longer for each extra tick.
        /// </summary>
        private int countSecond = 1;
        private DispatcherTimer disTimer = new DispatcherTimer();

        public PromptPopup(string hintContent)
        {
            InitializeComponent();
            tbHint.Text = hintContent;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            disTimer.Tick += new EventHandler(disTimer_Tick);
            disTimer.Interval = new TimeSpan(0, 0, 1);
            disTimer.Start();
        }

        private void disTimer_Tick(object sender, EventArgs e)
        {
            if (countSecond == 0)
            {
                disTimer.Stop();
                this.Close();
            }
            else
            {
                countSecond = countSecond - 1;
            }
        }
    }
}
