/*
 * Two-choice dialog: Exit_Click makes ShowDialog return true and Minimum_Click makes it return
 * false, and setting DialogResult closes the modal window.
 */
using System.Windows;

namespace ScreenRecorder.ToolsWindows
{
    /// <summary>
    /// AskWhenExit.xaml 的交互逻辑
    /// </summary>
    public partial class AskWhenExit : Window
    {
        public AskWhenExit()
        {
            InitializeComponent();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Minimum_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
