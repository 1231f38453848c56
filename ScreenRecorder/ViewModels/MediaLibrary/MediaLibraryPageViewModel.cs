/*
 * Lists the recordings kept under DefaultPath/ScreenRecorderFiles, newest first, and opens or
 * deletes one of them.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ScreenRecorder.Classes;
using ScreenRecorder.ToolsWindows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace ScreenRecorder.ViewModels.MediaLibrary
{
    /// <summary>
    /// One recording as the media library shows it.
    /// </summary>
    public class MediaFileModel
    {
        public string Name { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Size and CreateTime are display strings built in GetVideoFiles, not raw values.
        /// </summary>
        public string Size { get; set; }
        public string CreateTime { get; set; }
        public MediaFileType FileType { get; set; }
    }

    public class MediaLibraryPageViewModel : ViewModelBase
    {
        private const string SCREENRECORDERFILES_STR = "ScreenRecorderFiles";

        public ObservableCollection<MediaFileModel> VideoFiles { get; } = new ObservableCollection<MediaFileModel>();

        public RelayCommand<MediaFileModel> OpenCommand { get; private set; }

        public RelayCommand<MediaFileModel> DeleteCommand { get; private set; }

        public MediaLibraryPageViewModel()
        {
            // The false argument makes MvvmLight hold the handler weakly; the view model keeps the
            // command alive, so its own methods stay reachable.
            OpenCommand = new RelayCommand<MediaFileModel>(Open, false);
            DeleteCommand = new RelayCommand<MediaFileModel>(Delete, false);
        }

        /// <summary>
        /// Rebuilds the list from scratch each time: the collection is cleared, Utils.Director
        /// collects files under the recordings folder, they are ordered by creation time with the
        /// newest first, and only known media types are added.
        /// </summary>
        public void GetVideoFiles()
        {
            VideoFiles.Clear();
            List<FileInfo> files = new List<FileInfo>();
            Utils.Director(Path.Combine(SettingService.Instance.DefaultPath, SCREENRECORDERFILES_STR), files);
            foreach (FileInfo file in files.OrderByDescending(f => f.CreationTime))
            {
                MediaFileType type = GetFileType(file.Extension);
                if (type == MediaFileType.None)
                    continue;
                VideoFiles.Add(new MediaFileModel
                {
                    Name = file.Name,
                    FilePath = file.FullName,
                    Size = Utils.CountSize(file.Length),
                    CreateTime = file.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    FileType = type
                });
            }
        }

        private static MediaFileType GetFileType(string extension)
        {
            // The upper-case comparison makes ".mp4" and ".Mp4" both Video; a file without an
            // extension gives "" and so None.
            switch (extension.ToUpper())
            {
                case ".MP4":
                case ".AVI":
                case ".FLV":
                    return MediaFileType.Video;
                case ".GIF":
                case ".PNG":
                    return MediaFileType.Image;
                case ".WAV":
                    return MediaFileType.Audio;
                default:
                    return MediaFileType.None;
            }
        }

        private void Open(MediaFileModel file)
        {
            if (file != null && File.Exists(file.FilePath))
            {
                // UseShellExecute lets the shell open the file in its associated app; a path that
                // no longer exists does nothing.
                Process.Start(new ProcessStartInfo(file.FilePath) { UseShellExecute = true });
            }
        }

        private void Delete(MediaFileModel file)
        {
            if (file == null)
                return;
            AskDeleteWindow ask = new AskDeleteWindow();
            ask.Owner = Application.Current.MainWindow;
            ask.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog returns a bool?, so only an explicit confirm deletes; if File.Delete
            // throws, the entry stays in the list.
            if (ask.ShowDialog() == true)
            {
                File.Delete(file.FilePath);
                VideoFiles.Remove(file);
            }
        }
    }
}
