/*
 * Provides an overlay window where the user draws freehand strokes or types text on a canvas, with
 * color and font size read from the selections of comboBox1 and comboBox2. The window is its own
 * DataContext, and Window_Loaded fills ColorList and FontSizeList and selects index 0 in both
 * combo boxes before any input arrives. A left press on the canvas starts either a Polyline, which
 * later mouse moves extend until the button is released, or a TextBox, which turns into a
 * TextBlock when it loses focus. The side panels collapse and expand by animating the width of bd,
 * and several actions send an analytics event.
 */
using GoogleAnalysis.Shared;
using GalaSoft.MvvmLight;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Collections.ObjectModel;

namespace ScreenRecorder
{
    /// <summary>
    /// DrawingBoard.xaml 的交互逻辑
    /// </summary>
    public partial class DrawingBoard : Window
    {
        /// <summary>
        /// Stroke being drawn right now: set by a press in pen mode and reset to null on button up,
        /// so mouse moves between strokes add nothing.
        /// </summary>
        private Polyline polyline { get; set; }
        /// <summary>
        /// Canvas position of the last left press; it seeds each new stroke and places each new
        /// text box.
        /// </summary>
        private Point _clickPoint { get; set; }
        public ObservableCollection<ColorItem> ColorList { get; set; }
        public ObservableCollection<FontSizeItem> FontSizeList { get; set; }

        public DrawingBoard()
        {
            // Both collections exist before InitializeComponent and keep the same instances;
            // Window_Loaded adds their entries later, and being observable they announce each
            // addition.
            ColorList = new ObservableCollection<ColorItem>();
            FontSizeList = new ObservableCollection<FontSizeItem>();
            InitializeComponent();
            DataContext = this;
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The "as" casts give null when a combo box has no selection; color is read with ?.
            // below.
            ColorItem color = comboBox1.SelectedItem as ColorItem;
            FontSizeItem fontSize = comboBox2.SelectedItem as FontSizeItem;
            // Empty leftovers from earlier text entry are removed before a new element is added.
            ClearCanvasChild();
            _clickPoint = e.GetPosition(sender as Canvas);
            // The pen and text checks are separate ifs, so each press starts at most one element
            // of each kind.
            if (rbPen.IsChecked == true)
            {
                AnalysisServices.SendNewDataBuriedPoint("录屏-画线");
                polyline = new Polyline();
                polyline.Stroke = color?.RBackground;
                // Stroke width is fixed at 3 and does not follow the size selection.
                polyline.StrokeThickness = 3;
                canvas.Children.Add(polyline);
            }
            if (rbText.IsChecked == true)
            {
                AnalysisServices.SendNewDataBuriedPoint("录屏-写字");
                TextBox box = new TextBox
                {
                    Foreground = color?.RBackground,
                    FontSize = fontSize.FontSize,
                    Background = new SolidColorBrush(Colors.Transparent),
                };
                // On focus loss the box is swapped for a TextBlock with the same text, brush, size
                // and canvas position, so finished text can no longer be edited. Empty text still
                // becomes an empty TextBlock, which ClearCanvasChild removes on the next press.
                box.LostFocus += (s, te) =>
                {
                    TextBox textBox = s as TextBox;
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = textBox.Text;
                    textBlock.Foreground = textBox.Foreground;
                    textBlock.FontSize = textBox.FontSize;
                    Canvas.SetLeft(textBlock, Canvas.GetLeft(textBox));
                    Canvas.SetTop(textBlock, Canvas.GetTop(textBox));
                    canvas.Children.Add(textBlock);
                    canvas.Children.Remove(textBox);
                };
                canvas.Children.Add(box);
                // Focus moves keyboard focus to the new box, so an earlier box that still had
                // focus loses it here and is committed; Canvas.SetLeft and SetTop are attached
                // properties and apply even though they are set after the box is added.
                box.Focus();
                Canvas.SetLeft(box, _clickPoint.X);
                Canvas.SetTop(box, _clickPoint.Y);
            }
        }

        /// <summary>
        /// Walks the children from the end so that removing index i cannot shift entries not yet
        /// visited. Only TextBlocks and TextBoxes whose text is null, empty or whitespace are
        /// removed; polylines stay. Example: [Polyline, TextBlock "", TextBox "hi"] loses only the
        /// TextBlock.
        /// </summary>
        private void ClearCanvasChild()
        {
            for (int i = canvas.Children.Count - 1; i >= 0; i--)
            {
                UIElement element = canvas.Children[i];
                if (element is TextBlock)
                {
                    TextBlock textBlock = element as TextBlock;
                    if (string.IsNullOrWhiteSpace(textBlock.Text))
                    {
                        canvas.Children.Remove(textBlock);
                    }
                }
                if (element is TextBox)
                {
                    TextBox textBlock = element as TextBox;
                    if (string.IsNullOrWhiteSpace(textBlock.Text))
                    {
                        canvas.Children.Remove(textBlock);
                    }
                }
            }
        }

        /// <summary>
        /// Adds points only in pen mode, with the left button held and an active polyline. The
        /// first move stores _clickPoint instead of its own position: press at (10,10), moves to
        /// (12,11) and (15,13) give points (10,10) and (15,13).
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (rbPen.IsChecked == true)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    System.Windows.Controls.Canvas canvas = (System.Windows.Controls.Canvas)sender;
                    Point newPoint = e.MouseDevice.GetPosition(canvas);
                    if (polyline != null)
                    {
                        if (polyline.Points.Count == 0)
                        {
                            polyline.Points.Add(new Point(_clickPoint.X, _clickPoint.Y));
                        }
                        else
                        {
                            polyline.Points.Add(newPoint);
                        }
                    }
                }
            }
        }
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the stroke; the polyline stays on the canvas and later moves are ignored until
            // the next press.
            polyline = null;
        }

        private void PenChecked(object sender, RoutedEventArgs e)
        {
            canvas.Cursor = Cursors.Pen;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-悬浮窗页面-画笔页面");
            // Pen mode is the starting tool.
            rbPen.IsChecked = true;
            // Eight colors and, below, eight font sizes; index 0 of each is the default.
            ColorList.Add(new ColorItem()
            {
                RBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#171717"))
            }); ColorList.Add(new ColorItem()
            {
                RBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"))
            }); ColorList.Add(new ColorItem()
            {
                RBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AA00FF"))
            }); ColorList.Add(new ColorItem()
            {
                RBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2979FF"))
            }); ColorList.Add(new ColorItem()
            {
                RBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00C853"))
            }); ColorList.Add(new ColorItem()
            {
                RBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFAB00"))
            }); ColorList.Add(new ColorItem()
            {
                RBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6D00"))
            }); ColorList.Add(new ColorItem()
            {
                RBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3D00"))
            });
            FontSizeList.Add(new FontSizeItem() { FontSize = 12 });
            FontSizeList.Add(new FontSizeItem() { FontSize = 14 });
            FontSizeList.Add(new FontSizeItem() { FontSize = 16 });
            FontSizeList.Add(new FontSizeItem() { FontSize = 20 });
            FontSizeList.Add(new FontSizeItem() { FontSize = 24 });
            FontSizeList.Add(new FontSizeItem() { FontSize = 28 });
            FontSizeList.Add(new FontSizeItem() { FontSize = 32 });
            FontSizeList.Add(new FontSizeItem() { FontSize = 40 });
            // Gives both combo boxes a selection before the first press reads SelectedItem.
            comboBox1.SelectedIndex = 0;
            comboBox2.SelectedIndex = 0;
        }

        private void TextChecked(object sender, RoutedEventArgs e)
        {
            canvas.Cursor = Cursors.IBeam;
            AnalysisServices.SendNewDataBuriedPoint("录屏-悬浮窗页面-字");
        }

        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Removes everything, including strokes and any text box still being edited.
            canvas.Children.Clear();
        }

        private void gdLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // gd is hidden at once, while gdLeft is swapped for gdRight only after the 500 ms
            // shrink of bd from 96 to 10 finishes.
            gd.Visibility = Visibility.Collapsed;
            DoubleAnimation animation = new DoubleAnimation();
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            animation.From = 96;
            animation.Completed += (s, a) =>
            {
                gdLeft.Visibility = Visibility.Collapsed;
                gdRight.Visibility = Visibility.Visible;
            };
            animation.To = 10;
            // The animation holds its end value afterwards, so a Width set locally on bd stays
            // masked until another animation replaces this one.
            bd.BeginAnimation(WidthProperty, animation);
        }

        private void gdRight_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reverse of the collapse: bd grows from 10 to 96, and gd reappears only when the
            // animation completes.
            DoubleAnimation animation = new DoubleAnimation();
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            animation.From = 10;
            animation.To = 96;
            animation.Completed += (s, a) =>
            {
                gd.Visibility = Visibility.Visible;
                gdLeft.Visibility = Visibility.Visible;
                gdRight.Visibility = Visibility.Collapsed;
            };
            bd.BeginAnimation(WidthProperty, animation);
        }

        private void comboBox1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-悬浮窗页面-颜色");
        }

        private void comboBox2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-悬浮窗页面-大小");
        }
    }

    /// <summary>
    /// Brush used as stroke and text foreground; the setter raises the change notification even
    /// when the value is unchanged.
    /// </summary>
    public class ColorItem : ViewModelBase
    {
        private SolidColorBrush rBackground;

        public SolidColorBrush RBackground
        {
            get => rBackground;
            set
            {
                rBackground = value;
                RaisePropertyChanged(() => RBackground);
            }
        }
    }
    /// <summary>
    /// Font size in device-independent units given to new text boxes; the setter raises the change
    /// notification on every set.
    /// </summary>
    public class FontSizeItem : ViewModelBase
    {
        private int fontSize;

        public int FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                RaisePropertyChanged(() => FontSize);
            }
        }
    }
}
