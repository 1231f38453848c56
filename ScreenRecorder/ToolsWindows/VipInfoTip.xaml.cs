/*
 * A small tip window that shows the expiration text it is given and closes when its image is
 * clicked.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace ScreenRecorder.ToolsWindows
{
    

    /// <summary>
    /// VipInfoTip.xaml 的交互逻辑
    /// </summary>
    public partial class VipInfoTip : Window
    {
        public VipInfoTip(string expirationTime)
        {
            InitializeComponent();
            // The text is shown exactly as passed, with no formatting.
            run.Text = expirationTime;
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {          
            this.Close();
        }
    }
}
