/*
 * Lets the user drag a red rectangle on a canvas to pick a screen region. Mouse down records the
 * starting point. While the left button is held, mouse moves create the rectangle and then resize
 * it between that point and the pointer. Mouse up either discards a rectangle smaller than 10 in
 * width or height or accepts it, which removes the canvas background and the hints and stops
 * resizing. GetRectangle hands the result out as a System.Drawing.Rectangle. Pressing Escape
 * selects the main window's rbFull option and closes the window.
 */
using ScreenRecorder.Classes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;


namespace ScreenRecorder
{
    /// <summary>
    /// RegionPickerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegionPickerWindow : Window
    {
        /// <summary>
        /// Drag start point in canvas coordinates, set on every left mouse down.
        /// </summary>
        private Point location;
        /// <summary>
        /// Stays null until the pointer moves away from the start point with the button held, so a
        /// click without moving produces no rectangle.
        /// </summary>
        private Rectangle rect = null;
        public RegionPickerWindow()
        {
            InitializeComponent();
        }

        private void canvas_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            location = e.GetPosition(canvas);
        }

        private void canvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The null check comes first so a click with no drag is also rejected. For example, a
            // drag of 50 by 8 is discarded and the user can drag again.
            if (rect == null || rect.Width < 10 || rect.Height < 10)
            {
                canvas.Children.Clear();
                rect = null;

                return;
            }

            canvas.Background = Brushes.Transparent;
            lbHint.Visibility = Visibility.Hidden;
            lbHint2.Visibility = Visibility.Hidden;
            // Removing the MouseMove handler freezes the accepted rectangle, so later drags no
            // longer resize it.
            canvas.MouseMove -= canvas_MouseMove;
        }

        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point p = e.GetPosition(canvas);

                if (p != location && rect == null)
                {
                    rect = new Rectangle();
                    rect.Fill = Brushes.Transparent;
                    rect.RadiusX = rect.RadiusY = 0;
                    rect.Stroke = Brushes.Red;
                    rect.StrokeThickness = 2.0;
                    canvas.Children.Add(rect);
                }

                if (rect == null)
                {
                    return;
                }

                // Abs and Min normalize the drag so it works in any direction. Dragging from
                // (200,150) to (100,50) gives left 100, top 50, width 100 and height 100.
                rect.Width = Math.Abs(p.X - location.X);
                rect.Height = Math.Abs(p.Y - location.Y);

                Canvas.SetLeft(rect, Math.Min(p.X, location.X));
                Canvas.SetTop(rect, Math.Min(p.Y, location.Y));
            }
        }

        /// <summary>
        /// Returns an empty rectangle (all zeros) when none was drawn. Otherwise it truncates the
        /// canvas values to int and subtracts 4 from each one: left 100, top 50, width 200 and
        /// height 120 give X 96, Y 46, Width 196 and Height 116.
        /// </summary>
        public System.Drawing.Rectangle GetRectangle()
        {
            if (rect == null)
            {
                return new System.Drawing.Rectangle();
            }
            else {
                System.Drawing.Rectangle re = new System.Drawing.Rectangle()
                {
                    X = ((int)Canvas.GetLeft(rect)) - 4,
                    Y = ((int)Canvas.GetTop(rect)) - 4,
                    Width = (int)(rect.Width) - 4,
                    Height = (int)(rect.Height) - 4
                };

                return re;
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) {
                // Escape checks the main window's rbFull radio button before closing the picker.
                SettingService.Instance.Main.pageRecord.rbFull.IsChecked = true;
                Close();
            }
        }
    }
}
