/*
 * Stand-in for AForge.Video.FFMPEG, which no registry serves. VideoFileWriter really writes the
 * video file: it starts the ffmpeg.exe in the application folder and pipes each frame to it as raw
 * BGR24 at a constant frame rate, repeating or dropping frames so that each lands at its
 * timestamp.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace AForge.Video.FFMPEG
{
    public enum VideoCodec
    {
        MPEG4
    }

    public class VideoFileWriter : IDisposable
    {
        private Process ffmpeg;
        private Stream input;
        private int width;
        private int height;
        private int frameRate;
        private long written;

        public void Open(string fileName, int width, int height, int frameRate, VideoCodec codec, int bitRate)
        {
            this.width = width;
            this.height = height;
            this.frameRate = frameRate;
            written = 0;
            // The codec argument is ignored and output is always mpeg4, unlike AForge, which
            // encodes with the requested codec.
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe"))
            {
                Arguments = string.Format("-f rawvideo -pix_fmt bgr24 -s {0}x{1} -r {2} -i - -c:v mpeg4 -b:v {3} -pix_fmt yuv420p -y \"{4}\"", width, height, frameRate, bitRate, fileName),
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardError = true
            };
            ffmpeg = Process.Start(start);
            ffmpeg.ErrorDataReceived += (s, e) => { };
            ffmpeg.BeginErrorReadLine();
            input = ffmpeg.StandardInput.BaseStream;
        }

        public void WriteVideoFrame(Bitmap frame, TimeSpan timestamp)
        {
            // A writer that was never opened drops frames silently, whereas AForge throws.
            if (input == null)
                return;
            long target = (long)Math.Round(timestamp.TotalSeconds * frameRate);
            if (target < written)
                return;
            byte[] data = ToBgr24(frame);
            while (written <= target)
            {
                input.Write(data, 0, data.Length);
                written++;
            }
        }

        private byte[] ToBgr24(Bitmap frame)
        {
            // Frames of another size are rescaled to fit, whereas AForge rejects a frame whose
            // size differs from the video's.
            using (Bitmap sized = new Bitmap(frame, width, height))
            {
                BitmapData bits = sized.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                byte[] data = new byte[width * height * 3];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(bits.Scan0 + y * bits.Stride, data, y * width * 3, width * 3);
                }
                sized.UnlockBits(bits);
                return data;
            }
        }

        public void Close()
        {
            if (ffmpeg == null)
                return;
            input.Close();
            input = null;
            ffmpeg.WaitForExit();
            ffmpeg.Dispose();
            ffmpeg = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
