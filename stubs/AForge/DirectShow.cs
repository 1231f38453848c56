/*
 * Stand-in for AForge.Video.DirectShow, which no registry serves. A camera is a device, so this
 * lists one stand-in video input device whose VideoCaptureDevice yields generated frames (a
 * moving bar and the time) at its frame rate, so the camera window and camera recording run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string monikerString)
        {
            MonikerString = monikerString;
        }

        public string MonikerString { get; }
    }

    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice)
                Add(new FilterInfo("stand-in-camera"));
        }
    }

    public class VideoCapabilities
    {
        public Size FrameSize { get; set; }

        public int AverageFrameRate { get; set; }
    }

    public class VideoCaptureDevice : FrameSource
    {
        private readonly DateTime started = DateTime.Now;

        /// <summary>
        /// The moniker is ignored and the capabilities are fixed at one 640x480 mode at 30 fps,
        /// whereas AForge opens the named device and reads its real capabilities.
        /// </summary>
        public VideoCaptureDevice(string monikerString)
        {
            VideoCapabilities = new[] { new VideoCapabilities { FrameSize = new Size(640, 480), AverageFrameRate = 30 } };
            VideoResolution = VideoCapabilities[0];
        }

        public VideoCapabilities[] VideoCapabilities { get; }

        public VideoCapabilities VideoResolution { get; set; }

        protected override int FrameInterval => 1000 / VideoResolution.AverageFrameRate;

        protected override Bitmap NextFrame()
        {
            Size size = VideoResolution.FrameSize;
            Bitmap frame = new Bitmap(size.Width, size.Height);
            using (Graphics graphics = Graphics.FromImage(frame))
            {
                graphics.Clear(Color.DimGray);
                int x = (int)((DateTime.Now - started).TotalMilliseconds / 10) % size.Width;
                graphics.FillRectangle(Brushes.SteelBlue, x, 0, size.Width / 8, size.Height);
                graphics.DrawString(DateTime.Now.ToString("HH:mm:ss.fff"), SystemFonts.DefaultFont, Brushes.White, 10, 10);
            }
            return frame;
        }
    }
}
