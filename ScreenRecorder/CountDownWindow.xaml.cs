/*
 * Shows a countdown of 3, 2 and 1, one number per second, and restarts the circular stroke
 * animation with each number before the window closes itself. The timer starts once the window has
 * loaded, and its first tick comes one second later, so the window stays open for about four
 * seconds.
 */
using ScreenRecorder.Classes;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace ScreenRecorder
{
    /// <summary>
    /// CountDownWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CountDownWindow : Window
    {
        private int countSecond = 3;
        private DispatcherTimer disTimer = new DispatcherTimer();
        public CountDownWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            disTimer.Tick += disTimer_Tick;
            disTimer.Interval = new TimeSpan(0, 0, 1);
            disTimer.Start();
        }

        private void disTimer_Tick(object sender, EventArgs e)
        {
            // Zero is never shown, because the tick after 1 closes the window.
            if (0 == countSecond)
            {
                this.disTimer.Stop();
                this.Close();
            }
            else
            {
                // Timer ticks already run on the UI thread, so Invoke runs the update at once.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    hc.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FDECEA"));
                    hc.IsPlaying = true;
                    tbNum.Text = countSecond.ToString();
                }));
                countSecond--;
            }
        }
    }
}
