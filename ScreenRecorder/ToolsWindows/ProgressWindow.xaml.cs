/*
 * Window whose code-behind only loads its XAML layout and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace ScreenRecorder.ToolsWindows
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
