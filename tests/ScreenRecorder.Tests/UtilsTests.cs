/*
 * Pins Utils' sign, URL encoding, size text and folder walk, and checks that Compound and
 * InitResolution leave the video usable when the audio input or ffmpeg is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ScreenRecorder.Classes;
using Xunit;

namespace ScreenRecorder.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void GetSign_IsTheUpperCaseMd5OfNonceTimestampAndKey()
        {
            // This must agree with the pay server's CheckSign, which rebuilds the same hash from
            // noncestr, timestamp and key.
            Assert.Equal("5C4A3FA2F5D0A6A3E78FA0F9B9D34F9D", Utils.GetSign("abc", "1600000000", "k"));
        }

        [Fact]
        public void UrlEncode_EscapesEveryUtf8ByteInLowerCaseHex()
        {
            // Even letters and / are escaped: A gives %41, / gives %2f, and é becomes its two
            // UTF-8 bytes, c3 and a9.
            Assert.Equal("%41%2f%c3%a9", Utils.UrlEncode("A/é"));
        }

        [Fact]
        public void CountSize_ChangesUnitAtEachPowerOf1024()
        {
            // Invariant culture fixes the decimal point as a dot; 1023 stays in bytes, and each
            // exact power of 1024 shows 1.00 of the next unit.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("1023.00 Byte", Utils.CountSize(1023));
            Assert.Equal("1.00 K", Utils.CountSize(1024));
            Assert.Equal("1.00 M", Utils.CountSize(1048576));
            Assert.Equal("1.00 G", Utils.CountSize(1073741824));
        }

        [Fact]
        public void Director_ListsAFoldersOwnFilesBeforeItsSubfolders()
        {
            DirectoryInfo root = Directory.CreateTempSubdirectory();
            File.WriteAllText(Path.Combine(root.FullName, "z.mp4"), "");
            File.WriteAllText(Path.Combine(root.CreateSubdirectory("a").FullName, "a.mp4"), "");
            List<FileInfo> files = new List<FileInfo>();

            Utils.Director(root.FullName, files);
            // A missing folder adds nothing and throws nothing, and z.mp4 coming before a.mp4
            // shows that a folder's own files come first, not alphabetical order.
            Utils.Director(Path.Combine(root.FullName, "missing"), files);

            Assert.Equal(new[] { "z.mp4", "a.mp4" }, files.Select(f => f.Name));
        }

        [Fact]
        public void Compound_WithoutAudio_MovesTheVideoToTheOutput()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string video = Path.Combine(folder, "Screen.mp4");
            string output = Path.Combine(folder, "out.mp4");
            File.WriteAllText(video, "frames");

            // none.wav does not exist, so the video is moved to the output rather than copied.
            Utils.Compound(video, Path.Combine(folder, "none.wav"), output);

            Assert.Equal("frames", File.ReadAllText(output));
            Assert.False(File.Exists(video));
        }

        [Fact]
        public void InitResolution_WithoutFfmpeg_LeavesTheVideoAsItWas()
        {
            string video = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Screen.mp4");
            File.WriteAllText(video, "frames");

            Utils.InitResolution(video, "640", "480");

            Assert.Equal(new[] { video }, Directory.GetFiles(Path.GetDirectoryName(video)));
            Assert.Equal("frames", File.ReadAllText(video));
        }
    }
}
