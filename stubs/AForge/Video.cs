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
        private readonly object gate = new object();
        private Thread thread;
        private bool stopping;

        public event NewFrameEventHandler NewFrame;

        protected abstract int FrameInterval { get; }

        protected abstract Bitmap NextFrame();

        /// <summary>
        /// Starts the loop, or keeps a loop that was only signalled to stop running.
        /// </summary>
        public void Start()
        {
            lock (gate)
            {
                stopping = false;
                if (thread == null)
                {
                    thread = new Thread(Run) { IsBackground = true };
                    thread.Start();
                }
            }
        }

        public void SignalToStop()
        {
            lock (gate)
            {
                stopping = true;
            }
        }

        public void Stop()
        {
            Thread running;
            lock (gate)
            {
                stopping = true;
                running = thread;
            }
            if (running != null && running != Thread.CurrentThread)
                running.Join();
        }

        private void Run()
        {
            Stopwatch watch = new Stopwatch();
            while (true)
            {
                lock (gate)
                {
                    if (stopping)
                    {
                        thread = null;
                        return;
                    }
                }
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
