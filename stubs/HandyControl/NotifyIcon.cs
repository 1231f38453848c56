/*
 * Stand-in for HandyControl's NotifyIcon (XAML namespace https://handyorg.github.io/handycontrol),
 * which no registry serves. It shows a real tray icon through Windows Forms: Text is the tooltip,
 * a right click opens the element's ContextMenu and a double click raises MouseDoubleClick.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Forms = System.Windows.Forms;

namespace HandyControl.Controls
{
    public class NotifyIcon : FrameworkElement, IDisposable
    {
        public static readonly RoutedEvent MouseDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "MouseDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NotifyIcon));

        private readonly Forms.NotifyIcon icon = new Forms.NotifyIcon();

        public NotifyIcon()
        {
            Visibility = Visibility.Collapsed;
            icon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath) ?? System.Drawing.SystemIcons.Application;
            icon.Visible = true;
            icon.MouseDoubleClick += (s, e) => RaiseEvent(new RoutedEventArgs(MouseDoubleClickEvent, this));
            icon.MouseUp += (s, e) =>
            {
                if (e.Button == Forms.MouseButtons.Right && ContextMenu != null)
                {
                    ContextMenu.Placement = PlacementMode.MousePoint;
                    ContextMenu.IsOpen = true;
                }
            };
        }

        public event RoutedEventHandler MouseDoubleClick
        {
            add { AddHandler(MouseDoubleClickEvent, value); }
            remove { RemoveHandler(MouseDoubleClickEvent, value); }
        }

        public string Text
        {
            get { return icon.Text; }
            set { icon.Text = value; }
        }

        public void Dispose()
        {
            icon.Visible = false;
            icon.Dispose();
        }
    }
}
