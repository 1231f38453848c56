using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ScreenRecorder.Controls
{
    /// <summary>
    /// A popup that moves with the window it is placed against.
    /// </summary>
    public class PopupEx : Popup
    {
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            Window window = Window.GetWindow(PlacementTarget);
            if (window != null)
            {
                window.LocationChanged -= Follow;
                window.LocationChanged += Follow;
            }
        }

        private void Follow(object sender, EventArgs e)
        {
            // A change of offset makes the popup compute its place again.
            HorizontalOffset += 1;
            HorizontalOffset -= 1;
        }
    }
}
