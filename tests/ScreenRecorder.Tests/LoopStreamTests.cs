/*
 * Checks that LoopStream wraps reads back to its source's start, and that it stops on an empty
 * source or when looping is off.
 */
using System.IO;
using NAudio.Wave;
using ScreenRecorder.Classes;
using Xunit;

namespace ScreenRecorder.Tests
{
    public class LoopStreamTests
    {
        private static LoopStream Loop(params byte[] data)
        {
            // At 8 kHz, 8-bit mono, each byte is one sample, so the bytes come through unchanged.
            return new LoopStream(new RawSourceWaveStream(new MemoryStream(data), new WaveFormat(8000, 8, 1)));
        }

        [Fact]
        public void Read_PastTheEnd_WrapsToTheStart()
        {
            byte[] buffer = new byte[10];

            Assert.Equal(10, Loop(1, 2, 3, 4).Read(buffer, 0, 10));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 1, 2, 3, 4, 1, 2 }, buffer);
        }

        [Fact]
        public void Read_EndsForAnEmptySourceOrWithLoopingOff()
        {
            LoopStream once = Loop(1, 2, 3, 4);
            once.EnableLooping = false;

            // An empty source must return 0 rather than loop forever, and with looping off a
            // single read yields just the 4 source bytes.
            Assert.Equal(0, Loop().Read(new byte[10], 0, 10));
            Assert.Equal(4, once.Read(new byte[10], 0, 10));
        }
    }
}
