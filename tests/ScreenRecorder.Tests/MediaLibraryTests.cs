/*
 * Builds a day folder of recordings under a fresh DefaultPath and checks which files the library
 * lists and in what order.
 */
using System;
using System.IO;
using System.Linq;
using ScreenRecorder.Classes;
using ScreenRecorder.ViewModels.MediaLibrary;
using Xunit;

namespace ScreenRecorder.Tests
{
    public class MediaLibraryTests
    {
        [Fact]
        public void GetVideoFiles_ListsTheRecordingsNewestFirst()
        {
            // A fresh temp folder keeps recordings left by other tests out of the list.
            SettingService.Instance.DefaultPath = Directory.CreateTempSubdirectory().FullName;
            string day = Directory.CreateDirectory(Path.Combine(SettingService.Instance.DefaultPath, "ScreenRecorderFiles", "20261218")).FullName;
            File.WriteAllBytes(Path.Combine(day, "10-00-00.mp4"), new byte[2048]);
            // Backdating the mp4 by an hour makes it older than the gif, so newest-first puts the
            // gif first, and notes.txt must not appear.
            File.SetCreationTime(Path.Combine(day, "10-00-00.mp4"), DateTime.Now.AddHours(-1));
            File.WriteAllBytes(Path.Combine(day, "11-00-00.gif"), new byte[10]);
            File.WriteAllText(Path.Combine(day, "notes.txt"), "");
            MediaLibraryPageViewModel library = new MediaLibraryPageViewModel();

            library.GetVideoFiles();

            Assert.Equal(new[] { "11-00-00.gif", "10-00-00.mp4" }, library.VideoFiles.Select(f => f.Name));
            Assert.Equal(MediaFileType.Video, library.VideoFiles[1].FileType);
        }
    }
}
