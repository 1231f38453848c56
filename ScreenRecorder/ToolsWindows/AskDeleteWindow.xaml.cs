/*
 * Yes/no dialog: Button_Click makes ShowDialog return true, and both Button_Click_1 and the close
 * image return false. Setting DialogResult also closes the window when it is shown modally.
 */
using System.Windows;
using System.Windows.Input;

namespace ScreenRecorder.ToolsWindows
{
    /// <summary>
    /// AskDeleteWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AskDeleteWindow : Window
    {
        public AskDeleteWindow()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
