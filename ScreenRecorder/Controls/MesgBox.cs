/*
 * Builds a small modal message box entirely in code, with wrapping text capped at 360 pixels wide
 * and an OK button, sized to its content. Because the constructor is private, the static
 * ShowDialog is the only way to open one.
 */
using System.Windows;
using System.Windows.Controls;

namespace ScreenRecorder.Controls
{
    /// <summary>
    /// 消息提示框: a modal message centred over its owner, closed by its button.
    /// </summary>
    public class MesgBox : Window
    {
        private MesgBox(string text, Window owner)
        {
            Owner = owner;
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Button ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(0, 16, 0, 0), IsDefault = true };
            // Setting DialogResult closes the modal window, so ShowDialog returns true; Enter also
            // triggers this, because the button is the default.
            ok.Click += (s, e) => DialogResult = true;
            StackPanel panel = new StackPanel { Margin = new Thickness(24), MaxWidth = 360 };
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(ok);
            Content = panel;
        }

        public static bool? ShowDialog(string text, Window owner)
        {
            // A null or unloaded owner becomes null here, so the box centres on the screen.
            return new MesgBox(text, owner != null && owner.IsLoaded ? owner : null).ShowDialog();
        }
    }
}
