/*
 * Checks the file SettingService saves and the fallbacks of its setters; Instance is shared and
 * the tests run one at a time, so each test sets every value it reads.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ScreenRecorder.Classes;
using Xunit;

namespace ScreenRecorder.Tests
{
    public class SettingServiceTests
    {
        private static SettingService Settings => SettingService.Instance;

        [Fact]
        public void SaveConfig_WritesTheCurrentValuesForReadConfig()
        {
            Settings.DefaultPath = Path.Combine(TestSetup.Home, "Videos");
            Settings.VideoFormat = "AVI";
            Settings.RecordCountDown = true;
            Settings.ShowFloatingWindow = false;
            Settings.Hotkey = "{\"Key\":120,\"Modifiers\":2,\"Enabled\":true}";

            Settings.SaveConfig();

            // Reading the file back raw checks what SaveConfig wrote rather than a cached value,
            // and newConfigPath lying under Home shows that HOME, which TestSetup points at a temp
            // folder, decides where the file goes.
            AppConfig saved = JsonConvert.DeserializeObject<AppConfig>(File.ReadAllText(Settings.newConfigPath));
            Assert.StartsWith(TestSetup.Home, Settings.newConfigPath);
            Assert.False(saved.isFirst);
            Assert.Equal(Settings.DefaultPath, saved.defaultPath);
            Assert.Equal("AVI", saved.videoFormat);
            Assert.True(saved.recordCountDown);
            Assert.False(saved.showFloatingWindow);
            // The hotkey is saved as one JSON string equal to what Hotkey returns.
            Assert.Equal(Settings.Hotkey, saved.hotKeyJson);
        }

        [Theory]
        [InlineData(null, "MP4")]
        [InlineData("MKV", "MP4")]
        [InlineData("GIF", "GIF")]
        public void VideoFormat_KeepsAListedFormatAndOtherwiseFallsBackToMp4(string format, string expected)
        {
            // Null and an unlisted name such as MKV both become MP4, GIF stays, and the selected
            // list item follows the same value.
            Settings.VideoFormat = format;

            Assert.Equal(expected, Settings.VideoFormat);
            Assert.Equal(expected, ((VideoFormatModel)Settings.CurrentVideoFormatItem).FieldName);
        }

        [Fact]
        public void DefaultPath_FallsBackToTheVideosFolderWhenEmpty()
        {
            Settings.DefaultPath = "";

            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), Settings.DefaultPath);
        }

        [Fact]
        public void LanguageList_IsOrderedByFieldName()
        {
            Assert.Equal(new[] { "Chinese", "English", "French", "German", "Japanese", "Korean", "Portuguese", "Russian", "Spanish", "Thai", "Vietnamese" },
                Settings.LanguageList.Select(l => l.FieldName));
        }

        [Fact]
        public void EveryChannelName_ParsesIntoBothAnalyticsPlatforms()
        {
            // Enum.Parse throws for a name an enum lacks, so a channel missing from either
            // platform enum fails the test.
            foreach (string channel in Enum.GetNames(typeof(PayServicesPlatform)))
            {
                Enum.Parse(typeof(GoogleAnalysis.Shared.DataServicesPlatform), channel);
                Enum.Parse(typeof(NetPowAnalysis.DataServicesPlatform), channel);
            }
        }
    }
}
