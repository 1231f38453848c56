/*
 * Stand-in for AForge.Video, which no registry serves: the frame event types and
 * ScreenCaptureStream, which copies a screen region into a new Bitmap at a fixed interval on a
 * background thread and raises NewFrame with it until it is stopped.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;

namespace AForge.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; }
    }

    /// <summary>
    /// Runs a frame loop on a background thread; the loop body is given by the subclass.
    /// </summary>
    public abstract class FrameSource
    {
        private Thread thread;
        private volatile bool stopping;

        public event NewFrameEventHandler NewFrame;

        protected abstract int FrameInterval { get; }

        protected abstract Bitmap NextFrame();

        public void Start()
        {
            if (thread != null && thread.IsAlive)
                return;
            stopping = false;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void SignalToStop()
        {
            stopping = true;
        }

        public void Stop()
        {
            SignalToStop();
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        private void Run()
        {
            Stopwatch watch = new Stopwatch();
            while (!stopping)
            {
                watch.Restart();
                using (Bitmap frame = NextFrame())
                {
                    NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                }
                int rest = FrameInterval - (int)watch.ElapsedMilliseconds;
                if (rest > 0)
                    Thread.Sleep(rest);
            }
        }
    }

    public class ScreenCaptureStream : FrameSource
    {
        private readonly Rectangle region;
        private readonly int frameInterval;

        public ScreenCaptureStream(Rectangle region, int frameInterval)
        {
            this.region = region;
            this.frameInterval = frameInterval;
        }

        protected override int FrameInterval => frameInterval;

        protected override Bitmap NextFrame()
        {
            Bitmap frame = new Bitmap(region.Width, region.Height);
            using (Graphics graphics = Graphics.FromImage(frame))
            {
                graphics.CopyFromScreen(region.Location, Point.Empty, region.Size);
            }
            return frame;
        }
    }
}
