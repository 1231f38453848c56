/*
 * Shows a live camera picture in a borderless, always-on-top window and can write the same frames
 * to a video file. The constructor opens the device named by the moniker, starts capture, and
 * sizes the window from the screen's working area and the camera's aspect ratio before placing it
 * near the bottom-right corner. Every frame is drawn on the UI thread and, while the shared
 * recorder state is Recording, written to the open writer. StartRecord opens the file and
 * StopRecord closes it, and closing the window stops the camera from a background task.
 */
using AForge.Video;
using AForge.Video.FFMPEG;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ScreenRecorder.Classes;
using Screen = System.Windows.Forms.Screen;

namespace ScreenRecorder
{
    /// <summary>
    /// CameraShowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CameraShowWindow : Window
    {
        /// <summary>
        /// Static, so every instance shares this lock; it guards opening, writing and closing the
        /// writer.
        /// </summary>
        private static readonly object obj = new object();
        private AForge.Video.DirectShow.VideoCaptureDevice Camera;
        DateTime beginTime;
        /// <summary>
        /// Subtracted from every frame timestamp; public, and reset to zero by StartRecord.
        /// </summary>
        public TimeSpan pauseSpan;
        private string MonikerString { get; set; }
        private VideoFileWriter VideoWriter { get; set; }
        public CameraShowWindow(Screen thisScreen, string monikerString)
        {
            InitializeComponent();

            MonikerString = monikerString;
            Camera = new AForge.Video.DirectShow.VideoCaptureDevice(MonikerString);
            // Takes the first capability the device reports as the capture format.
            if (Camera.VideoCapabilities.Count() > 0)
            {
                Camera.VideoResolution = Camera.VideoCapabilities[0];
            }
            Camera.NewFrame += NewFrameHandle;
            Camera.Start();

            //宽高比
            var wRatio = thisScreen.WorkingArea.Width * 0.2;
            var hRatio = thisScreen.WorkingArea.Height * 0.2;
            // The screen side nearer to the camera's own size is kept and the other is scaled.
            // Example: a 1920x1040 working area gives 384x208, and a 640x480 camera gives
            // differences of 256 and 272, so the width stays 384 and the height becomes
            // 480*384/640 = 288.
            if (Math.Abs(wRatio - Camera.VideoResolution.FrameSize.Width) <= Math.Abs(hRatio - Camera.VideoResolution.FrameSize.Height))
            {
                hRatio = (Camera.VideoResolution.FrameSize.Height * wRatio) / Camera.VideoResolution.FrameSize.Width;
            }
            else
            {
                wRatio = (Camera.VideoResolution.FrameSize.Width * hRatio) / Camera.VideoResolution.FrameSize.Height;
            }

            imgCamera.Width = wRatio;
            imgCamera.Height = hRatio;

            this.Width = wRatio;
            this.Height = hRatio;

            // The position is computed from the working area's right and bottom edges, so it lands
            // on that screen, and leaves a 10-pixel margin.
            this.Left = thisScreen.WorkingArea.Right - this.Width - 10;
            this.Top = thisScreen.WorkingArea.Bottom - this.Height - 10;
        }

        #region 摄像头相关方法

        private void NewFrameHandle(object sender, NewFrameEventArgs eventArgs)
        {
            // Invoke blocks the capture thread until the UI thread has drawn the frame, so the
            // frame is shown before it is written below.
            Dispatcher.Invoke(new Action(() =>
            {
                using (var ms = new MemoryStream())
                {
                    eventArgs.Frame.Save(ms, ImageFormat.Bmp);
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // Wraps the encoded bytes in a separate stream that stays open after the using
                    // block disposes ms.
                    bitmapImage.StreamSource = new MemoryStream(ms.GetBuffer());
                    bitmapImage.EndInit();
                    imgCamera.Source = bitmapImage;
                    ms.Close();
                    ms.Dispose();
                }
            }));
            //录制
            if (SettingService.Instance.State == RecorderState.Recording)
            {
                try
                {
                    // Example: recording started 10 s ago and pauseSpan is 2 s, so the frame is
                    // stamped at 8 s.
                    TimeSpan span = DateTime.Now - beginTime - pauseSpan;
                    // The writer is null before StartRecord and after StopRecord, so frames in
                    // those periods are skipped, and write errors are caught and dropped. The lock
                    // keeps StopRecord from closing the writer during a write.
                    lock (obj)
                    {
                        VideoWriter?.WriteVideoFrame(eventArgs.Frame, span);
                    }
                    try
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    catch (Exception) { }
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            imgCamera.Width = this.ActualWidth;
            imgCamera.Height = this.ActualHeight;
        }

        private void MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    // DragMove throws when the left button is no longer held, and the exception
                    // just ends the handler.
                    this.DragMove();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        public void StartRecord(string filePath, int w, int h)
        {
            beginTime = DateTime.Now;
            pauseSpan = new TimeSpan();
            VideoWriter = new VideoFileWriter();
            //压缩倍率8
            lock (obj)
            {
                // Size and frame rate come from the camera's capability; w and h set only the bit
                // rate, for example 1280x720 gives 1280*720*8 = 7,372,800.
                VideoWriter.Open(filePath, Camera.VideoResolution.FrameSize.Width, Camera.VideoResolution.FrameSize.Height, Camera.VideoResolution.AverageFrameRate, VideoCodec.MPEG4, w * h * 8);
            }
        }

        public void StopRecord()
        {
            if (VideoWriter != null)
            {
                lock (obj)
                {
                    // Clearing the field makes later frames skip writing.
                    VideoWriter.Close();
                    VideoWriter = null;
                }
            }
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            try
            {
                if (Camera != null)
                {
                    //直接stop有可能出现卡死的情况，所以就加上直接关掉！
                    Task.Factory.StartNew(() =>
                    {
                        // SignalToStop only requests the stop and does not wait for the capture
                        // thread.
                        Camera.SignalToStop();
                        this.Camera = null;
                    });
                }
            }
            catch
            {
            }
        }
    }
}
