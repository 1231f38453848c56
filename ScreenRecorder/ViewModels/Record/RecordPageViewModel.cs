/*
 * Records the screen, a picked screen region or a camera view into an MP4 file. It can also record
 * system sound and the microphone into separate WAV files, and after the stop it joins them into
 * one output file. DoRecord opens the video writer and starts frame capture and audio capture.
 * VideoNewFrameHandle writes each frame with a timestamp of wall-clock time minus paused time, and
 * the audio handlers write buffers only while the shared state is Recording. DoStopRecord shows a
 * modal progress window and runs GenerateVideo on a background thread. That thread stops every
 * source, waits for the audio completion flags, then mixes or copies the audio and hands the files
 * to Utils for resizing and muxing, or for GIF conversion. InitRecordState returns the controls
 * and the shared SettingService state to idle, and a one-second DispatcherTimer counts recorded
 * time and enforces the length limits.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using AForge.Video.FFMPEG;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using ScreenRecorder.Classes;
using ScreenRecorder.Controls;
using ScreenRecorder.ToolsWindows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using static ScreenRecorder.Classes.Utils;
using Application = System.Windows.Application;
using Point = System.Drawing.Point;

namespace ScreenRecorder.ViewModels.Record
{
    /// <summary>
    /// View model behind the record page. The Start, Stop, Pause and Continue buttons are driven by
    /// the Visibility properties below, which DoRecord, PauseRecord, ContinueRecord and
    /// InitRecordState switch as a group, so a new state change should set all five together.
    /// </summary>
    public class RecordPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Lock taken around VideoWriter.Open in DoRecord and around Close and Dispose in
        /// GenerateVideo and InitRecordState. Those calls can run on the UI thread and on the
        /// background generation thread.
        /// </summary>
        static readonly object obj = new object();
        /// <summary>
        /// Suffix appended directly to CurrentRecordPath, with no separator. A base path ending in
        /// "14-03-22" gives the file "14-03-22speaker.wav" next to the other outputs of the same
        /// recording.
        /// </summary>
        private const string SPEAKER_STR = "speaker.wav";
        private const string MICROPHONR_STR = "microphone.wav";
        /// <summary>
        /// Subfolder created under SettingService.Instance.DefaultPath. Each recording goes into a
        /// per-day folder below it.
        /// </summary>
        private const string SCREENRECORDERFILES_STR = "ScreenRecorderFiles";

        /// <summary>
        /// Set to true by the speaker capture's RecordingStopped handler, or by the catch block
        /// when the capture could not start. The busy-wait loops in GenerateVideo read it on
        /// another thread, so the volatile read lets them see the write. InitRecordState clears it
        /// again.
        /// </summary>
        private volatile bool speakerCompleted = false;
        /// <summary>
        /// Same handshake as speakerCompleted, for the microphone capture. If a capture was never
        /// started for the chosen option, nothing sets this flag, and the matching wait loop in
        /// GenerateVideo depends on it.
        /// </summary>
        private volatile bool microphoneCompleted = false;

        /// <summary>
        /// Captured area in physical pixels, with even width and height for screen recordings. It
        /// is also the cursor drawing offset in VideoNewFrameHandle and the size passed to
        /// Utils.InitResolution after the stop.
        /// </summary>
        Rectangle RecordRegion;
        /// <summary>
        /// Created anew by each DoRecord call. It is opened only on the screen path, because camera
        /// recordings are written by cameraShowWindow.
        /// </summary>
        VideoFileWriter VideoWriter;
        private ScreenCaptureStream VideoStreamer;
        /// <summary>
        /// Frame timestamps are DateTime.Now minus beginTime minus pauseSpan. beginTime is set just
        /// before the stream starts, and pauseSpan grows by each pause's length in ContinueRecord.
        /// </summary>
        DateTime beginTime;
        TimeSpan pauseSpan;
        DateTime pauseTime;
        /// <summary>
        /// Plays the looped mute.wav while speaker capture is active. The speaker RecordingStopped
        /// handler stops it, and VideoNewFrameHandle restarts it when it is not playing.
        /// </summary>
        private WaveOutEvent waveOut { get; set; }
        private Process FfmpegProcess { get; set; }
        private WasapiCapture SpeakerCapture { get; set; }
        public WaveInEvent MicrophoneCapture;
        /// <summary>
        /// Created lazily by DoRecord with a one-second interval. InitRecordState sets it back to
        /// null, so the next recording builds a fresh timer and attaches the Tick handler again.
        /// </summary>
        private DispatcherTimer RecordTimer { get; set; }
        /// <summary>
        /// Screen that holds the main window at the moment recording starts. It is used for the
        /// full-screen bounds.
        /// </summary>
        private System.Windows.Forms.Screen CurrentScreen;
        /// <summary>
        /// Base path without an extension, in the form
        /// DefaultPath\ScreenRecorderFiles\yyyyMMdd\HH-mm-ss. "Screen.mp4", "speaker.wav",
        /// "microphone.wav", ".wav", ".mp4" and ".gif" are appended to it to name every file of one
        /// recording.
        /// </summary>
        private string CurrentRecordPath { get; set; }

        private string expectedTime = "";
        public string ExpectedTime
        {
            get
            {
                return expectedTime;
            }
            set
            {
                expectedTime = value;
                RaisePropertyChanged(() => ExpectedTime);
            }
        }
        /// <summary>
        /// Elapsed time as text. RecordOnTick refreshes it every second, and InitRecordState clears
        /// it to null.
        /// </summary>
        private string recordTime;
        private Visibility recordTimeVisibility = Visibility.Collapsed;
        public Visibility RecordTimeVisibility
        {
            get
            {
                return recordTimeVisibility;
            }
            set
            {
                recordTimeVisibility = value;
                RaisePropertyChanged(() => RecordTimeVisibility);
            }
        }
        public string RecordTime
        {
            get
            {
                return recordTime;
            }
            set
            {
                recordTime = value;
                RaisePropertyChanged(() => RecordTime);
            }
        }
        /// <summary>
        /// False while a recording is running. InitRecordState sets it back to true.
        /// </summary>
        private bool recordEnabled = true;
        public bool RecordEnabled
        {
            get
            {
                return recordEnabled;
            }
            set
            {
                recordEnabled = value;
                RaisePropertyChanged(() => RecordEnabled);
            }
        }
        /// <summary>
        /// Time limit in minutes as typed text. RecordOnTick converts it with Convert.ToInt32 and
        /// enforces it only while HasTimeLimit is also true.
        /// </summary>
        private string timeLimit = "";
        public string TimeLimit
        {
            get
            {
                return timeLimit;
            }
            set
            {
                timeLimit = value;
                RaisePropertyChanged(() => TimeLimit);
            }
        }
        private bool hasTimeLimit = false;
        public bool HasTimeLimit
        {
            get
            {
                return hasTimeLimit;
            }
            set
            {
                hasTimeLimit = value;
                RaisePropertyChanged(() => HasTimeLimit);
            }
        }
        /// <summary>
        /// Shown at idle and hidden once recording starts. ContinueVisibility takes its place only
        /// while paused.
        /// </summary>
        private Visibility continueUnenableVisibility = Visibility.Visible;
        public Visibility ContinueUnenableVisibility
        {
            get
            {
                return continueUnenableVisibility;
            }
            set
            {
                continueUnenableVisibility = value;
                RaisePropertyChanged(() => ContinueUnenableVisibility);
            }
        }
        private Visibility continueVisibility = Visibility.Collapsed;
        public Visibility ContinueVisibility
        {
            get
            {
                return continueVisibility;
            }
            set
            {
                continueVisibility = value;
                RaisePropertyChanged(() => ContinueVisibility);
            }
        }
        private Visibility pauseVisibility = Visibility.Collapsed;
        public Visibility PauseVisibility
        {
            get
            {
                return pauseVisibility;
            }
            set
            {
                pauseVisibility = value;
                RaisePropertyChanged(() => PauseVisibility);
            }
        }
        private Visibility startVisibility = Visibility.Visible;
        public Visibility StartVisibility
        {
            get
            {
                return startVisibility;
            }
            set
            {
                startVisibility = value;
                RaisePropertyChanged(() => StartVisibility);
            }
        }
        private Visibility stopVisibility = Visibility.Collapsed;
        public Visibility StopVisibility
        {
            get
            {
                return stopVisibility;
            }
            set
            {
                stopVisibility = value;
                RaisePropertyChanged(() => StopVisibility);
            }
        }
        public ProgressWindow Progress { get; set; }
        /// <summary>
        /// Filled once by InitCommoboxItemSource. The selected entry's width and height set the
        /// bitrate in DoRecord and the camera recording size, and its width picks the quality label
        /// for analytics.
        /// </summary>
        public ObservableCollection<ResolutionViewModel> Resolutions { get; set; }
        private ResolutionViewModel selectedResolution;
        public ResolutionViewModel SelectedResolution
        {
            get
            {
                return selectedResolution;
            }
            set
            {
                selectedResolution = value;
                RaisePropertyChanged(() => SelectedResolution);
            }
        }
        /// <summary>
        /// The selected entry's FPS sets both the frame interval of ScreenCaptureStream and the
        /// frame rate given to VideoWriter.Open.
        /// </summary>
        public ObservableCollection<FrameRateViewModel> FrameRates { get; set; }
        private FrameRateViewModel selectedFrameRate;
        public FrameRateViewModel SelectedFrameRate
        {
            get
            {
                return selectedFrameRate;
            }
            set
            {
                selectedFrameRate = value;
                RaisePropertyChanged(() => SelectedFrameRate);
            }
        }
        /// <summary>
        /// Filled in a fixed order: NoAudio, OnlySpeaker, OnlyMicrophone, AllAudio.
        /// AudioOptionSelectedChanged relies on index 1 being OnlySpeaker.
        /// </summary>
        public ObservableCollection<AudioOptionViewModel> AudioOptions { get; set; }
        private AudioOptionViewModel selectedAudioOption;
        public AudioOptionViewModel SelectedAudioOption
        {
            get
            {
                return selectedAudioOption;
            }
            set
            {
                selectedAudioOption = value;
                RaisePropertyChanged(() => SelectedAudioOption);
            }
        }
        private string saveFolder;
        public string SaveFolder
        {
            get
            {
                return saveFolder;
            }
            set
            {
                saveFolder = value;
                RaisePropertyChanged(() => SaveFolder);
            }
        }
        /// <summary>
        /// Free space of the drive root of SaveFolder, as text with a "GB" suffix. It is set in
        /// Loaded.
        /// </summary>
        private string freeSpace;
        public string FreeSpace
        {
            get
            {
                return freeSpace;
            }
            set
            {
                freeSpace = value;
                RaisePropertyChanged(() => FreeSpace);
            }
        }
        private string estimatedTime;
        public string EstimatedTime
        {
            get
            {
                return estimatedTime;
            }
            set
            {
                estimatedTime = value;
                RaisePropertyChanged(() => EstimatedTime);
            }
        }
        /// <summary>
        /// When true, VideoNewFrameHandle draws the current cursor onto each captured frame.
        /// </summary>
        private bool isMouseEnable = false;
        public bool IsMouseEnable
        {
            get
            {
                return isMouseEnable;
            }
            set
            {
                isMouseEnable = value;
                RaisePropertyChanged(() => IsMouseEnable);
            }
        }
        /// <summary>
        /// Camera toggle state. OpenCamera sets it to false when no video device exists, and
        /// CloseCamera sets it back to true while camera mode is selected.
        /// </summary>
        private bool isCameraOpen = false;
        public bool IsCameraOpen
        {
            get
            {
                return isCameraOpen;
            }
            set
            {
                isCameraOpen = value;
                RaisePropertyChanged(() => IsCameraOpen);
            }
        }
        /// <summary>
        /// DoRecord checks the three mode flags in order: camera first, then full screen, then
        /// region. If none is set, the region stays empty and the recording is abandoned.
        /// </summary>
        private bool isFullRecord = true;
        public bool IsFullRecord
        {
            get
            {
                return isFullRecord;
            }
            set
            {
                isFullRecord = value;
                RaisePropertyChanged(() => IsFullRecord);
            }
        }
        private bool isRegionRecord = false;
        public bool IsRegionRecord
        {
            get
            {
                return isRegionRecord;
            }
            set
            {
                isRegionRecord = value;
                RaisePropertyChanged(() => IsRegionRecord);
            }
        }
        private bool isCameraRecord = false;
        public bool IsCameraRecord
        {
            get
            {
                return isCameraRecord;
            }
            set
            {
                isCameraRecord = value;
                RaisePropertyChanged(() => IsCameraRecord);
            }
        }
        /// <summary>
        /// Kept open while camera mode is used. When it is not null at the stop, GenerateVideo and
        /// InitRecordState call StopRecord on it, and analytics report a camera recording.
        /// </summary>
        public CameraShowWindow cameraShowWindow { get; set; }
        /// <summary>
        /// The picked area comes from GetRectangle in DoRecord. When this is not null at the end of
        /// a recording, analytics report a region recording rather than a full-screen one.
        /// </summary>
        public RegionPickerWindow regionPickerWindow { get; set; }

        public RelayCommand RecordPageLoadedCommand { get; private set; }
        public RelayCommand StartRecordCommand { get; private set; }
        public RelayCommand<bool> PauseRecordCommand { get; private set; }
        public RelayCommand StopRecordCommand { get; private set; }
        public RelayCommand<bool> ContinueRecordCommand { get; private set; }
        public RelayCommand CustomRecordCommand { get; private set; }
        public RelayCommand RecordFullScreenCommand { get; private set; }
        public RelayCommand AudioOptionSelectedChangedCommand { get; private set; }
        public RelayCommand OpenCameraCommand { get; private set; }
        public RelayCommand CloseCameraCommand { get; private set; }
        public RelayCommand CameraRecordCommand { get; private set; }

        /// <summary>
        /// Marks the shared recorder state as NotRecording, creates the empty option lists that
        /// Loaded later fills, and wires the commands. The pause and continue commands ignore their
        /// bool argument and always pass the home-page source label.
        /// </summary>
        public RecordPageViewModel()
        {
            SettingService.Instance.State = RecorderState.NotRecording;
            Resolutions = new ObservableCollection<ResolutionViewModel>();
            FrameRates = new ObservableCollection<FrameRateViewModel>();
            AudioOptions = new ObservableCollection<AudioOptionViewModel>();
            RecordPageLoadedCommand = new RelayCommand(Loaded, false);
            StartRecordCommand = new RelayCommand(StartRecord, false);
            StopRecordCommand = new RelayCommand(StopRecord, false);
            PauseRecordCommand = new RelayCommand<bool>(x => PauseRecord("首页"), false);
            ContinueRecordCommand = new RelayCommand<bool>(x => ContinueRecord("首页"), false);
            CustomRecordCommand = new RelayCommand(CustomRecord, false);
            RecordFullScreenCommand = new RelayCommand(RecordFullScreen, false);
            AudioOptionSelectedChangedCommand = new RelayCommand(AudioOptionSelectedChanged, false);
            OpenCameraCommand = new RelayCommand(OpenCamera, false);
            CloseCameraCommand = new RelayCommand(CloseCamera, false);
            CameraRecordCommand = new RelayCommand(CameraRecord, false);
        }
        /// <summary>
        /// Only turns the camera toggle on. Opening the camera window itself is done by OpenCamera.
        /// </summary>
        private void CameraRecord()
        {
            IsCameraOpen = true;
        }
        /// <summary>
        /// While camera mode is the selected recording mode, the camera cannot be closed, so the
        /// toggle is forced back to true and the window stays open.
        /// </summary>
        private void CloseCamera()
        {
            if (IsCameraRecord)
            {
                IsCameraOpen = true;
                return;
            }
            if (cameraShowWindow != null)
            {
                cameraShowWindow.Close();
                cameraShowWindow = null;
            }
        }
        private void CloseRegionPickerWindow()
        {
            if (regionPickerWindow != null)
            {
                regionPickerWindow.Close();
                regionPickerWindow = null;
            }
        }
        /// <summary>
        /// Does nothing if a camera window is already open. Otherwise it uses the first video input
        /// device found and places the window on the screen that holds the main window. With no
        /// device, it closes any region picker, shows the Hint5 message, falls back to full-screen
        /// mode if camera mode was selected, and clears the toggle.
        /// </summary>
        private void OpenCamera()
        {
            if (cameraShowWindow == null)
            {
                FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                if (videoDevices.Count > 0)
                {
                    IntPtr formHandle = new WindowInteropHelper(SettingService.Instance.Main).Handle;
                    System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(formHandle);
                    cameraShowWindow = new CameraShowWindow(currentScreen, videoDevices[0].MonikerString);
                    cameraShowWindow.Show();
                }
                else
                {
                    CloseRegionPickerWindow();
                    MesgBox.ShowDialog(LanguageHelper.GetValue("Hint5"), Application.Current.MainWindow);
                    if (IsCameraRecord)
                    {
                        IsFullRecord = true;
                    }
                    IsCameraOpen = false;
                }
            }
        }

        /// <summary>
        /// Clearing the three lists makes InitCommoboxItemSource rebuild them, because it only
        /// fills empty lists. This re-reads their labels through LanguageHelper and resets the
        /// selections to their defaults.
        /// </summary>
        public void ReLoad()
        {
            Resolutions.Clear();
            FrameRates.Clear();
            AudioOptions.Clear();
            Loaded();
        }
        /// <summary>
        /// Disk figures refer to the root of the save folder. A folder on D:\ reports the free
        /// space and expected hours for D:\.
        /// </summary>
        private void Loaded()
        {
            InitCommoboxItemSource();
            SaveFolder = SettingService.Instance.DefaultPath;
            FreeSpace = GetHardDiskSpace(Path.GetPathRoot(SaveFolder)).ToString() + "GB";
            ExpectedTime = GetExpectedTime(Path.GetPathRoot(SaveFolder)).ToString() + LanguageHelper.GetValue("Hour");
        }
        /// <summary>
        /// Runs when the audio choice changes. Any option that needs a microphone is refused when
        /// no wave-in device exists: a message is shown and the choice drops back to OnlySpeaker.
        /// </summary>
        private void AudioOptionSelectedChanged()
        {
            if (SelectedAudioOption == null) return;
            if (SelectedAudioOption.AudioOption == (int)Utils.AudioOption.OnlyMicrophone || SelectedAudioOption.AudioOption == (int)Utils.AudioOption.AllAudio)
            {
                if (WaveInEvent.DeviceCount == 0)
                {
                    MesgBox.ShowDialog(LanguageHelper.GetValue("Hint6"), SettingService.Instance.Main);
                    SelectedAudioOption = AudioOptions[1];
                }
            }
        }

        /// <summary>
        /// Any exception from DoRecord is reported to the analytics service, and InitRecordState
        /// then returns the page to idle, so a failed start leaves no half-started recording state.
        /// </summary>
        private void StartRecord()
        {
            try
            {
                DoRecord("首页");
            }
            catch (Exception ex)
            {
                GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(ex.ToString());
                InitRecordState();
            }
        }
        /// <summary>
        /// The countdown window is modal. DoRecord is blocked until it closes, so the video writer
        /// and the audio captures start only after the countdown ends.
        /// </summary>
        private void ShowFloatAndCountdown()
        {
            SettingService.Instance.Floating.ShowControl();
            if (SettingService.Instance.RecordCountDown)
            {
                CountDownWindow countDownWindow = new CountDownWindow();
                countDownWindow.Owner = SettingService.Instance.Main;
                countDownWindow.ShowDialog(); 
            }
        }
        /// <summary>
        /// Copies the first screen in Screen.AllScreens, from origin (0, 0) at that screen's size,
        /// and saves it as a PNG on the desktop, named with the local date and time to the second.
        /// Any failure only shows the ScreenshotFail message.
        /// </summary>
        public void DoScreenShots()
        {
            try
            {
                using (Bitmap bitmap = new Bitmap(System.Windows.Forms.Screen.AllScreens[0].Bounds.Width, System.Windows.Forms.Screen.AllScreens[0].Bounds.Height))
                {
                    using (Graphics memoryGraphics = Graphics.FromImage(bitmap))
                    {
                        memoryGraphics.CopyFromScreen(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), System.Windows.Forms.Screen.AllScreens[0].Bounds.Size);
                    }
                    bitmap.Save(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".png"), ImageFormat.Png);
                }
            }
            catch (Exception ex)
            {
                MesgBox.ShowDialog(LanguageHelper.GetValue("ScreenshotFail"), SettingService.Instance.Main);
            }
        }
        /// <summary>
        /// Starts a recording. It moves the UI to the recording state, builds the output path, and
        /// starts either camera recording or screen capture. Unless the format is GIF, it then
        /// starts the audio captures for the selected option, and it finally starts the
        /// elapsed-time timer. The early returns call InitRecordState so the page goes back to
        /// idle.
        /// </summary>
        public void DoRecord(string starSource)
        {
            //发送埋点信息
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-开始录制");
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-{starSource}-开始录制");

            // A new writer is created for every recording, because GenerateVideo and
            // InitRecordState dispose the previous one.
            VideoWriter = new VideoFileWriter();
            // The timer is created only when InitRecordState has cleared it, so the Tick handler
            // is attached once per timer. Render priority on the application dispatcher runs the
            // ticks on the UI thread.
            if (RecordTimer == null)
            {
                RecordTimer = new DispatcherTimer(DispatcherPriority.Render, Application.Current.Dispatcher);
                RecordTimer.Interval = new TimeSpan(0, 0, 1);
                RecordTimer.Tick += RecordOnTick;
            }
            // The control states are switched before any device work. A failure further down is
            // undone through InitRecordState.
            RecordEnabled = false;
            SettingService.Instance.State = RecorderState.Recording;
            ContinueUnenableVisibility = Visibility.Collapsed;
            ContinueVisibility = Visibility.Collapsed;
            PauseVisibility = Visibility.Visible;
            StartVisibility = Visibility.Collapsed;
            StopVisibility = Visibility.Visible;
            // The per-day folder is created on first use, for example ScreenRecorderFiles\20240101
            // for a format of yyyyMMdd.
            if (!System.IO.Directory.Exists(Path.Combine(SettingService.Instance.DefaultPath, SCREENRECORDERFILES_STR, DateTime.Now.ToString("yyyyMMdd"))))
            {
                System.IO.Directory.CreateDirectory(Path.Combine(SettingService.Instance.DefaultPath, SCREENRECORDERFILES_STR, DateTime.Now.ToString("yyyyMMdd")));
            }
            CurrentRecordPath = Path.Combine(SettingService.Instance.DefaultPath, SCREENRECORDERFILES_STR, DateTime.Now.ToString("yyyyMMdd"), DateTime.Now.ToString("HH-mm-ss"));
            IntPtr formHandle = new WindowInteropHelper(SettingService.Instance.Main).Handle;
            // The recorded screen is the one the main window is on; a full-screen recording takes
            // its bounds as the region.
            CurrentScreen = System.Windows.Forms.Screen.FromHandle(formHandle);
            // Camera mode needs an open camera window. The window writes Screen.mp4 itself at the
            // selected resolution, so no screen stream is started and VideoWriter is never opened.
            if (IsCameraRecord)
            {
                if (cameraShowWindow != null)
                {
                    ShowFloatAndCountdown();
                    // An empty region makes the resolution pass keep the camera's own frame
                    // size (ffmpeg's scale=0:0 means the input size), not one left by a screen
                    // recording.
                    RecordRegion = new Rectangle();
                    cameraShowWindow.StartRecord(CurrentRecordPath + "Screen.mp4", SelectedResolution.Width, SelectedResolution.Height);
                }
                else
                {
                    // Without a camera window, the mode falls back to full screen and the
                    // recording is abandoned before any capture starts.
                    MesgBox.ShowDialog(LanguageHelper.GetValue("Hint5"), SettingService.Instance.Main);
                    IsFullRecord = true;
                    InitRecordState();
                    return;
                }
            }
            else
            {
                // Starts empty, so a mode that sets no region ends at the zero-size check below.
                RecordRegion = new Rectangle();
                if (IsFullRecord)
                {
                    // Full-screen bounds are rounded down to even sizes. A 1366x767 screen records
                    // as 1366x766.
                    RecordRegion = new Rectangle(CurrentScreen.Bounds.X, CurrentScreen.Bounds.Y, CurrentScreen.Bounds.Width, CurrentScreen.Bounds.Height);
                    RecordRegion.Height -= RecordRegion.Height % 2;
                    RecordRegion.Width -= RecordRegion.Width % 2;
                }
                else if (IsRegionRecord)
                {
                    // The picker's rectangle is scaled by DpiRatio into pixels and then rounded
                    // down to even sizes. At a ratio of 1.5, a 401x301 region at (10, 10) becomes
                    // 601x451 at (15, 15), and then 600x450.
                    RecordRegion = regionPickerWindow.GetRectangle();
                    RecordRegion.X = (int)(RecordRegion.X * DpiRatio());
                    RecordRegion.Y = (int)(RecordRegion.Y * DpiRatio());
                    RecordRegion.Height = (int)(RecordRegion.Height * DpiRatio());
                    RecordRegion.Width = (int)(RecordRegion.Width * DpiRatio());
                    RecordRegion.Height -= RecordRegion.Height % 2;
                    RecordRegion.Width -= RecordRegion.Width % 2;
                }
                // A zero width or height means there is nothing to capture, so the state is reset
                // and no writer or stream is opened.
                if (RecordRegion.Width == 0 || RecordRegion.Height == 0)
                {
                    InitRecordState();
                    return;
                }
                // The main window is minimized before the countdown and before the writer opens,
                // so the captured frames start after it has been minimized.
                RecordTimeVisibility = Visibility.Visible;
                SettingService.Instance.Main.WindowState = WindowState.Minimized;
                ShowFloatAndCountdown();
                lock (obj)
                {
                    // The frame size is the captured region, and the selected resolution only sets
                    // the bitrate: 1920x1080 gives 1920*1080*5 = 10,368,000.
                    VideoWriter.Open(CurrentRecordPath + "Screen.mp4", RecordRegion.Width, RecordRegion.Height, SelectedFrameRate.FPS, VideoCodec.MPEG4, SelectedResolution.Width * SelectedResolution.Height * 5);
                }
                // The second argument is the frame interval in milliseconds, from integer
                // division. 30 FPS gives 33 ms, and 120 FPS gives 8 ms.
                VideoStreamer = new ScreenCaptureStream(RecordRegion, 1000 / SelectedFrameRate.FPS);
                // pauseSpan is cleared and beginTime is set before the handler is attached and the
                // stream started, so the first frame's timestamp is close to zero.
                pauseSpan = new TimeSpan();
                beginTime = DateTime.Now;
                VideoStreamer.NewFrame += new AForge.Video.NewFrameEventHandler(VideoNewFrameHandle);
                VideoStreamer.Start();
            }
            // GIF output has no sound, so no audio capture is started for it.
            if (SettingService.Instance.VideoFormat != "GIF")
            {
                // Speaker capture starts only for OnlySpeaker or AllAudio, and only when no
                // capture is already running.
                if (SelectedAudioOption.AudioOption == (int)Utils.AudioOption.OnlySpeaker || SelectedAudioOption.AudioOption == (int)Utils.AudioOption.AllAudio)
                {
                    if (SpeakerCapture == null)
                    {
                        try
                        {
                            // mute.wav is read from the application folder and wrapped in
                            // LoopStream, so the silent track keeps playing until RecordingStopped
                            // stops it.
                            var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mute.wav");
                            //创建流
                            var reader = new WaveFileReader(fileName);
                            //创建循环流
                            var loopReader = new LoopStream(reader);
                            //创建播放器
                            waveOut = new WaveOutEvent();
                            waveOut.Init(loopReader);
                            //播放
                            waveOut.Play();
                            // Can throw when no channel count works. The catch below then tears
                            // down the silent player and marks the speaker side as completed.
                            SpeakerCapture = FindAppropriateSoundCapturer();
                            // The WAV file takes the capture's own format. The microphone capture
                            // later copies this format.
                            WaveFileWriter writer = new WaveFileWriter(CurrentRecordPath + SPEAKER_STR, SpeakerCapture.WaveFormat);
                            // Buffers that arrive while the state is Paused or NotRecording are
                            // dropped, so the audio file leaves out the paused spans in the same
                            // way the video timestamps do.
                            SpeakerCapture.DataAvailable += (s, a) =>
                            {
                                if (SettingService.Instance.State == RecorderState.Recording)
                                {
                                    writer.Write(a.Buffer, 0, a.BytesRecorded);
                                }
                            };
                            // Runs when capture stops. It closes the silent player, the WAV writer
                            // and the capture, then sets speakerCompleted last, so GenerateVideo
                            // reads the file only after the writer has been disposed.
                            SpeakerCapture.RecordingStopped += (s, a) =>
                            {
                                waveOut.Stop();
                                waveOut.Dispose();
                                waveOut = null;
                                writer.Dispose();
                                writer = null;
                                SpeakerCapture.Dispose();
                                SpeakerCapture = null;
                                speakerCompleted = true;
                            };
                            SpeakerCapture.StartRecording();
                        }
                        catch (Exception ex)
                        {
                            // The silent loop stops with the failed capture.
                            waveOut?.Dispose();
                            waveOut = null;
                            SpeakerCapture = null;
                            speakerCompleted = true;
                        }
                    }
                }
                if (SelectedAudioOption.AudioOption == (int)Utils.AudioOption.OnlyMicrophone || SelectedAudioOption.AudioOption == (int)Utils.AudioOption.AllAudio)
                {
                    try
                    {
                        if (MicrophoneCapture == null)
                        {
                            MicrophoneCapture = new WaveInEvent();
                            // The microphone uses the speaker capture's format when one exists, so
                            // both WAV files share sample rate and channels for mixing. Without a
                            // speaker capture it uses NAudio's default WaveFormat, which is 44.1
                            // kHz, 16-bit stereo.
                            MicrophoneCapture.WaveFormat = SpeakerCapture == null ? new WaveFormat() : SpeakerCapture.WaveFormat;
                            WaveFileWriter writer = new WaveFileWriter(CurrentRecordPath + MICROPHONR_STR, MicrophoneCapture.WaveFormat);
                            // As with the speaker, buffers are written only while the state is
                            // Recording.
                            MicrophoneCapture.DataAvailable += (s, a) =>
                            {
                                if (SettingService.Instance.State == RecorderState.Recording)
                                {
                                    writer.Write(a.Buffer, 0, a.BytesRecorded);
                                }
                            };
                            // Disposes the writer before setting microphoneCompleted, so the WAV
                            // header is complete before GenerateVideo opens the file.
                            MicrophoneCapture.RecordingStopped += (s, a) =>
                            {
                                writer.Dispose();
                                writer = null;
                                MicrophoneCapture.Dispose();
                                MicrophoneCapture = null;
                                microphoneCompleted = true;
                            };
                            MicrophoneCapture.StartRecording();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed microphone start is marked as completed, so the wait in
                        // GenerateVideo can finish.
                        MicrophoneCapture = null;
                        microphoneCompleted = true;
                    }
                }
            }
            // The timer starts last. For screen recordings, RecordTime begins counting after the
            // countdown and after the captures have started.
            RecordTimer.Start();
        }
        /// <summary>
        /// Called by ScreenCaptureStream for each frame. Frames that arrive while the state is not
        /// Recording are dropped. Each written frame gets the optional cursor overlay and a
        /// timestamp that leaves out paused time.
        /// </summary>
        private void VideoNewFrameHandle(object sender, NewFrameEventArgs e)
        {
            if (SettingService.Instance.State == RecorderState.Recording)
            {
                try
                {
                    //开启绘制鼠标
                    if (IsMouseEnable)
                    {
                        Utils.CURSORINFO ci;
                        // GetCursorInfo requires cbSize to be set to the structure size before the
                        // call.
                        ci.cbSize = Marshal.SizeOf(typeof(Utils.CURSORINFO));
                        Utils.GetCursorInfo(out ci);
                        // A hidden cursor has no handle, and the frame is then written without it.
                        if (ci.hCursor != IntPtr.Zero)
                        {
                            System.Windows.Forms.Cursor cur = new System.Windows.Forms.Cursor(ci.hCursor);
                            // The cursor position is in virtual-screen coordinates, so the recorded
                            // region's origin is subtracted to place it in the frame. Full-screen
                            // regions start at the screen origin.
                            using Graphics graphics = Graphics.FromImage(e.Frame);
                            cur.Draw(graphics, new System.Drawing.Rectangle(System.Windows.Forms.Cursor.Position.X - RecordRegion.X, System.Windows.Forms.Cursor.Position.Y - RecordRegion.Y, cur.Size.Width, cur.Size.Height));
                        }
                    }
                    // waveOut is null when there is no speaker capture, and the null-conditional
                    // calls then do nothing. Otherwise the silent loop is restarted whenever it
                    // has stopped playing.
                    if (waveOut?.PlaybackState != PlaybackState.Playing)
                    {
                        waveOut?.Play();
                    }
                    // A recording started 100 s ago with 15 s of pauses writes this frame at 85 s.
                    TimeSpan ts = DateTime.Now - beginTime - pauseSpan;
                    VideoWriter.WriteVideoFrame(e.Frame, ts);
                    try
                    {
                        // A full collection and a finalizer wait run after every written frame.
                        // Any error they raise is ignored.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
        private void StopRecord()
        {
            DoStopRecord("首页");
        }

        /// <summary>
        /// Ends a recording. It shows a modal progress window while GenerateVideo runs on a
        /// background thread, then offers the satisfaction survey. The analytics events at the top
        /// are sent even when nothing is recording. The state check follows them.
        /// </summary>
        public void DoStopRecord(string stopSource)
        {

            //发送埋点信息
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-结束录制");
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-{stopSource}-结束录制");

            // Nothing else happens when no recording is active.
            if (SettingService.Instance.State == RecorderState.NotRecording) return;
            if (SettingService.Instance.Floating != null)
            {
                SettingService.Instance.Floating.ShowHomePage();
                SettingService.Instance.Main.WindowState = WindowState.Normal;
            }
            // A new progress window is built for each stop. InitRecordState closes it through the
            // dispatcher when generation ends.
            Progress = new ProgressWindow();
            Progress.pb.Value = 0;
            Progress.Owner = SettingService.Instance.Main;
            try
            {
                // The total is captured before generation starts, because InitRecordState later
                // resets RecordTimeSpan to zero. A stop before the first one-second tick counts as
                // one second, so the progress division never divides by zero.
                double TotalSeconds = Math.Max(SettingService.Instance.RecordTimeSpan.TotalSeconds, 1);

                if (SettingService.Instance.VideoFormat != "GIF")
                {
                    //配置进度事件
                    Utils.InitResolutionProgress = (TimeSpan e) =>
                    {
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            Progress.pb.Value = Math.Round(e.TotalSeconds / TotalSeconds * 100, 2);
                        });
                    };

                   

                    Utils.CompoundProgress = (TimeSpan e) =>
                    {
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            Progress.pb.Value = Math.Round(100 + (e.TotalSeconds / TotalSeconds * 100), 2);
                        });
                    };
                }else{
                    // GIF conversion is a single phase scaled to 0–200. A report of 30 s out of
                    // 120 s shows 50.
                    Utils.Convert2GifProgress = (TimeSpan e) =>
                    {
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            Progress.pb.Value = Math.Round((e.TotalSeconds / TotalSeconds) * 200, 2);
                        });
                    };
                }

                // Generation runs off the UI thread so the modal ShowDialog below can keep its
                // progress bar updated. As a background thread, it does not keep the process alive
                // on exit.
                Thread thread = new Thread(() => { GenerateVideo(); });
                thread.IsBackground = true;
                thread.Start();

                // Blocks until InitRecordState, at the end of GenerateVideo, closes the progress
                // window.
                Progress.ShowDialog();

                if (SettingService.Instance.ShowSatisfactionSurveyWindow)
                {
                    SatisfactionSurveyWindow satisfactionSurveyWindow = new SatisfactionSurveyWindow();
                    satisfactionSurveyWindow.Topmost = true;
                    satisfactionSurveyWindow.Show();
                }

                //发送埋点信息
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-录制完成");
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-{stopSource}-录制完成");
            }
            catch (Exception ex)
            {
                GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(ex.ToString());
                InitRecordState();
            }
        }
        /// <summary>
        /// Runs on the background thread from DoStopRecord. It stops the timer, the screen stream
        /// and the camera, closes the writer under the lock, and then stops the audio captures. It
        /// waits for each started capture to report completion, builds one WAV file, and produces
        /// the final file. The finally block sends the analytics summary and resets the state
        /// whether or not this succeeded.
        /// </summary>
        private bool GenerateVideo()
        {
            AudioFileReader speaker = null;
            AudioFileReader microphone = null;
            try
            {
                if (RecordTimer != null && RecordTimer.IsEnabled)
                {
                    RecordTimer.Stop();
                }
                if (VideoStreamer != null)
                {
                    VideoStreamer.Stop();
                }
                if (cameraShowWindow != null)
                {
                    cameraShowWindow.StopRecord();
                }
                // The writer is closed before the audio is stopped, so Screen.mp4 is complete
                // before any post-processing.
                if (VideoWriter != null)
                {
                    lock (obj)
                    {
                        VideoWriter.Close();
                        VideoWriter.Dispose();
                    }
                }
                // StopRecording makes NAudio raise RecordingStopped, and the handlers attached in
                // DoRecord set the completion flags that the waits below depend on.
                if (SpeakerCapture != null)
                {
                    SpeakerCapture.StopRecording();
                }
                if (MicrophoneCapture != null)
                {
                    MicrophoneCapture.StopRecording();
                }
                if (SettingService.Instance.VideoFormat != "GIF")
                {
                    if (SelectedAudioOption.AudioOption == (int)Utils.AudioOption.AllAudio)
                    {
                        while (!microphoneCompleted || !speakerCompleted) { };
                        // When both files exist, they are mixed as float samples through
                        // MixingWaveProvider32 into CurrentRecordPath + ".wav", and the two source
                        // files are then deleted.
                        if (File.Exists(CurrentRecordPath + SPEAKER_STR) && File.Exists(CurrentRecordPath + MICROPHONR_STR))
                        {
                            using (speaker = new AudioFileReader(CurrentRecordPath + SPEAKER_STR))
                            {
                                using (microphone = new AudioFileReader(CurrentRecordPath + MICROPHONR_STR))
                                {
                                    List<IWaveProvider> streams = new List<IWaveProvider>();
                                    streams.Add(speaker.ToWaveProvider());
                                    streams.Add(microphone.ToWaveProvider());
                                    IWaveProvider source = new MixingWaveProvider32(streams).ToSampleProvider().ToWaveProvider();
                                    WaveFileWriter.CreateWaveFile(CurrentRecordPath + ".wav", source);
                                }
                            }
                            File.Delete(CurrentRecordPath + SPEAKER_STR);
                            File.Delete(CurrentRecordPath + MICROPHONR_STR);
                        }
                        else
                        {
                            // Only one of the two files exists at this point, so at most one copy
                            // runs and it becomes the single ".wav" file.
                            if (File.Exists(CurrentRecordPath + SPEAKER_STR))
                            {
                                File.Copy(CurrentRecordPath + SPEAKER_STR, CurrentRecordPath + ".wav", true);
                                File.Delete(CurrentRecordPath + SPEAKER_STR);
                            }
                            if (File.Exists(CurrentRecordPath + MICROPHONR_STR))
                            {
                                File.Copy(CurrentRecordPath + MICROPHONR_STR, CurrentRecordPath + ".wav", true);
                                File.Delete(CurrentRecordPath + MICROPHONR_STR);
                            }
                        }
                    }
                    else if (SelectedAudioOption.AudioOption == (int)Utils.AudioOption.OnlySpeaker)
                    {
                        while (!speakerCompleted) { };
                        if (File.Exists(CurrentRecordPath + SPEAKER_STR))
                        {
                            File.Copy(CurrentRecordPath + SPEAKER_STR, CurrentRecordPath + ".wav", true);
                            File.Delete(CurrentRecordPath + SPEAKER_STR);
                        }
                    }
                    else if (SelectedAudioOption.AudioOption == (int)Utils.AudioOption.OnlyMicrophone)
                    {
                        while (!microphoneCompleted) { };
                        if (File.Exists(CurrentRecordPath + MICROPHONR_STR))
                        {
                            File.Copy(CurrentRecordPath + MICROPHONR_STR, CurrentRecordPath + ".wav", true);
                            File.Delete(CurrentRecordPath + MICROPHONR_STR);
                        }
                    }
                    // Fixed names for this recording: the raw video, the joined audio, and the
                    // muxed result.
                    string videoPath = CurrentRecordPath + "Screen.mp4";
                    string audioPath = CurrentRecordPath + ".wav";
                    string outputPath = CurrentRecordPath + ".mp4";

                    //设置分辨率
                    Utils.InitResolution(videoPath, RecordRegion.Width.ToString(), RecordRegion.Height.ToString());

                    //更改设置分辨率进度条
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Marks the end of the first progress phase, whatever the last reported
                        // value was.
                        Progress.pb.Value = 100;
                    });

                    Utils.Compound(videoPath, audioPath, outputPath);

                    //合成进度条
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        Progress.pb.Value = 200;
                    });

                    // The muxed file is renamed to the configured format's extension in lower
                    // case, so "MP4" gives ".mp4", and Explorer then opens with the file selected.
                    if (File.Exists(outputPath))
                    {
                        string fileName = System.IO.Path.ChangeExtension(outputPath, SettingService.Instance.VideoFormat.ToLower());
                        File.Move(outputPath, fileName);
                        Process.Start("Explorer.exe", $" /select, \"{fileName}\"");
                    }

                }
                else
                {
                    string videoPath = CurrentRecordPath + "Screen.mp4";
                    string outputPath = CurrentRecordPath + ".gif";

                    // Produces CurrentRecordPath + ".gif" from the raw Screen.mp4.
                    Utils.ConvertGif(videoPath, outputPath);

                   
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        Progress.pb.Value = 200;
                    });
                }
                
                
                // The thread in DoStopRecord ignores this result. Failures are reported only
                // through the analytics exception track.
                return true;
            }
            catch (Exception ex)
            {
                GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(ex.ToString());
                return false;
            }
            finally
            {
                // The readers are already disposed by their using blocks. These calls act on the
                // same instances again.
                if (speaker != null)
                {
                    speaker.Close();
                    speaker.Dispose();
                }
                if (microphone != null)
                {
                    microphone.Close();
                    microphone.Dispose();
                }
                // Sent before InitRecordState so the duration buckets still see RecordTimeSpan
                // before it is set back to zero.
                SendVedioInfoDataBuriedPoint();
                InitRecordState();
            }
        }
        /// <summary>
        /// Returns everything to idle after success, failure or an early exit. It stops whatever
        /// sources exist, clears the completion flags and the timer, restores the button states,
        /// and zeroes RecordTimeSpan. It can run on the background generation thread, so the
        /// progress window is closed through the UI dispatcher.
        /// </summary>
        public void InitRecordState()
        {
            if (RecordTimer != null)
            {
                RecordTimer.Stop();
                // Nulling the timer makes DoRecord build a new one next time.
                RecordTimer = null;
            }
            if (VideoStreamer != null)
            {
                VideoStreamer.Stop();
            }
            if (cameraShowWindow != null)
            {
                cameraShowWindow.StopRecord();
            }
            if (VideoWriter != null)
            {
                lock (obj)
                {
                    VideoWriter.Close();
                    VideoWriter.Dispose();
                }
            }
            if (SpeakerCapture != null)
            {
                SpeakerCapture.StopRecording();
            }
            if (MicrophoneCapture != null)
            {
                MicrophoneCapture.StopRecording();
            }
            // The flags are cleared here so the next recording's waits depend only on its own
            // captures.
            speakerCompleted = false;
            microphoneCompleted = false;
            RecordEnabled = true;
            StartVisibility = Visibility.Visible;
            StopVisibility = Visibility.Collapsed;
            ContinueUnenableVisibility = Visibility.Visible;
            ContinueVisibility = Visibility.Collapsed;
            PauseVisibility = Visibility.Collapsed;
            SettingService.Instance.State = RecorderState.NotRecording;
            TimeSpan empty = new TimeSpan();
            // RecordTime is first set to "00:00:00" and then to null, and each assignment raises
            // its own change notification.
            RecordTime = empty.ToString();
            SettingService.Instance.RecordTimeSpan = TimeSpan.Zero;
            RecordTime = null;
            RecordTimeVisibility = Visibility.Collapsed;
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Progress?.Close();
            });
           SettingService.Instance.Main.ShowAd();
        }
        /// <summary>
        /// Replaces any open region picker with a new one and turns off the camera toggle.
        /// </summary>
        private void CustomRecord()
        {
            if (regionPickerWindow != null)
            {
                regionPickerWindow.Close();
                regionPickerWindow = null;
            }
            regionPickerWindow = new RegionPickerWindow();
            regionPickerWindow.Show();
            IsCameraOpen = false;
        }
        /// <summary>
        /// Full-screen mode closes the region picker. With regionPickerWindow null, analytics
        /// report a full-screen recording.
        /// </summary>
        private void RecordFullScreen()
        {
            if (regionPickerWindow != null)
            {
                regionPickerWindow.Close();
                regionPickerWindow = null;
            }
            IsCameraOpen = false;
        }
        /// <summary>
        /// Stops the timer and marks the state as Paused, so frame and audio handlers drop their
        /// data, and records pauseTime. The time-limit path passes hidePrompt as true to skip the
        /// popup. Any exception ends the recording through StopRecord.
        /// </summary>
        public void PauseRecord(string pauseSource, bool hidePrompt = false)
        {
            try
            {
                if (RecordTimer != null)
                {
                    RecordTimer.Stop();
                }

                if (SettingService.Instance.Floating != null)
                {
                    SettingService.Instance.Floating.imgPause.Visibility = Visibility.Collapsed;
                    SettingService.Instance.Floating.imgContinue.Visibility = Visibility.Visible;
                }
                PauseVisibility = Visibility.Collapsed;
                ContinueUnenableVisibility = Visibility.Collapsed;
                ContinueVisibility = Visibility.Visible;

                // pauseTime marks the start of this pause. ContinueRecord subtracts it from the
                // current time to get the pause length.
                SettingService.Instance.State = RecorderState.Paused;
                pauseTime = DateTime.Now;
                if (!IsCameraRecord)
                {
                    // Screen capture is signalled to stop and started again on resume. Camera
                    // recording keeps running and relies on State and pauseSpan instead.
                    VideoStreamer.SignalToStop();
                }
                if (!hidePrompt)
                {
                    PromptPopup promptPopup = new PromptPopup(LanguageHelper.GetValue("Pause"));
                    promptPopup.Owner = SettingService.Instance.Main;
                    promptPopup.ShowDialog();
                }

                //发送埋点信息
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-暂停录制");
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-{pauseSource}-暂停录制");
            }
            catch (System.Exception ex)
            {
                StopRecord();
            }
        }
        /// <summary>
        /// Acts only when the state is Paused, and a call in any other state is ignored. The paused
        /// time is added to pauseSpan before the state becomes Recording, so the next frame's
        /// timestamp already leaves out the pause.
        /// </summary>
        public void ContinueRecord(string continueSource, bool hidePrompt = false)
        {
            if (SettingService.Instance.State == RecorderState.Paused)
            {
                if (!hidePrompt)
                {
                    PromptPopup promptPopup = new PromptPopup(LanguageHelper.GetValue("Continue"));
                    promptPopup.Owner = SettingService.Instance.Main;
                    promptPopup.ShowDialog();
                }
                if (RecordTimer != null)
                {
                    RecordTimer.Start();
                }
                if (SettingService.Instance.Floating != null)
                {
                    SettingService.Instance.Floating.imgPause.Visibility = Visibility.Visible;
                    SettingService.Instance.Floating.imgContinue.Visibility = Visibility.Collapsed;
                }
                // The length of this pause is added to the running total that VideoNewFrameHandle
                // subtracts. A recording with pauses of 10 s and 5 s has a pauseSpan of 15 s after
                // the second resume.
                pauseSpan = pauseSpan.Add(DateTime.Now - pauseTime);
                PauseVisibility = Visibility.Visible;
                ContinueUnenableVisibility = Visibility.Collapsed;
                ContinueVisibility = Visibility.Collapsed;
                SettingService.Instance.State = RecorderState.Recording;
                if (!IsCameraRecord)
                {
                    // Screen capture was signalled to stop in PauseRecord and is started again
                    // here on the same stream.
                    VideoStreamer.Start();
                }
                else
                {
                    if (cameraShowWindow != null)
                    {
                        // The camera window keeps its own copy of the total paused time, which is
                        // refreshed on every resume.
                        cameraShowWindow.pauseSpan = pauseSpan;
                    }
                }

                //发送埋点信息
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-继续录制");
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-{continueSource}-继续录制");
            }
        }

        /// <summary>
        /// Runs once a second on the UI thread while recording. It adds one second to
        /// RecordTimeSpan and shows it on the page and on the floating window. It also enforces the
        /// 600 s limit for non-VIP users and the user's own limit in minutes.
        /// </summary>
        private void RecordOnTick(object sender, EventArgs e)
        {
            SettingService.Instance.RecordTimeSpan += TimeSpan.FromSeconds(1);
            RecordTime = SettingService.Instance.RecordTimeSpan.ToString();
            if (SettingService.Instance.Floating != null)
            {
                SettingService.Instance.Floating.lbRecordTime.Content = SettingService.Instance.RecordTimeSpan.ToString();
            }
            if (!SettingService.Instance.VIPState)
            {
                // Once 600 s is reached, the recording pauses silently. If the limit window is
                // suppressed, it stays paused. Otherwise the main window is brought forward and
                // the dialog's answer decides: false stops the recording, and any other result
                // resumes it.
                if (SettingService.Instance.RecordTimeSpan.TotalSeconds >= 600)
                {
                    PauseRecord("首页", true);
                    if (!SettingService.Instance.TimeLimitWindowNoLongerDisplay)
                    {
                        IntPtr hWnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                        ShowWindowAsync(hWnd, MainWindow.SW_SHOWNORMAL);
                        SetForegroundWindow(hWnd);
                        RevisionTimeLimitPromptWindow revisionTimeLimitPromptWindow = new RevisionTimeLimitPromptWindow();
                        revisionTimeLimitPromptWindow.Owner = SettingService.Instance.Main;
                        revisionTimeLimitPromptWindow.ShowDialog();
                        if(revisionTimeLimitPromptWindow.DialogResult == false)
                        {
                            StopRecord();
                        }
                        else
                        {
                            ContinueRecord("首页", true);
                        }
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(TimeLimit) && HasTimeLimit)
            {
                // The limit is in minutes. "5" gives 300 s, and the recording stops on the first
                // tick where the total passes 300, which is 301 s.
                int timeLimit = Convert.ToInt32(TimeLimit) * 60;
                if (SettingService.Instance.RecordTimeSpan.TotalSeconds > timeLimit)
                {
                    StopRecord();
                }
            }
        }
        /// <summary>
        /// Fills each empty list and picks its default: 1920x1080, 30 FPS and OnlySpeaker. The
        /// default indexes depend on the insertion order here, and the first two resolutions and
        /// frame rates are marked as VIP entries.
        /// </summary>
        public void InitCommoboxItemSource()
        {
            if (Resolutions.Count == 0)
            {
                Resolutions.Add(new ResolutionViewModel(4096, 2160, LanguageHelper.GetValue("OriginalPainting")) { IsVipFunction = Visibility.Visible });
                Resolutions.Add(new ResolutionViewModel(2560, 1440, LanguageHelper.GetValue("SuperDefinition")) { IsVipFunction = Visibility.Visible });
                Resolutions.Add(new ResolutionViewModel(1920, 1080, LanguageHelper.GetValue("HighDefinition")));
                Resolutions.Add(new ResolutionViewModel(1280, 720, LanguageHelper.GetValue("LowDefinition")));
                Resolutions.Add(new ResolutionViewModel(640, 480, LanguageHelper.GetValue("ordinary")));
                SelectedResolution = Resolutions[2];
            }
            if (FrameRates.Count == 0)
            {
                FrameRates.Add(new FrameRateViewModel(120, "") { IsVipFunction = Visibility.Visible });
                FrameRates.Add(new FrameRateViewModel(60, "") { IsVipFunction = Visibility.Visible });
                FrameRates.Add(new FrameRateViewModel(30, $"({LanguageHelper.GetValue("Recommend")})"));
                FrameRates.Add(new FrameRateViewModel(25, ""));
                FrameRates.Add(new FrameRateViewModel(15, ""));
                SelectedFrameRate = FrameRates[2];
            }
            if (AudioOptions.Count == 0)
            {
                AudioOptions.Add(new AudioOptionViewModel((int)Utils.AudioOption.NoAudio));
                AudioOptions.Add(new AudioOptionViewModel((int)Utils.AudioOption.OnlySpeaker));
                AudioOptions.Add(new AudioOptionViewModel((int)Utils.AudioOption.OnlyMicrophone));
                AudioOptions.Add(new AudioOptionViewModel((int)Utils.AudioOption.AllAudio));
                SelectedAudioOption = AudioOptions[1];
            }
        }

        /// <summary>
        /// Sends one summary per finished recording. The duration bucket uses the limits 5, 10 and
        /// 60 minutes, then the format, the countdown, frame rate, cursor, time-limit and
        /// floating-window settings, the audio option and the quality by width. It then reports the
        /// mode from which windows are still open. A width outside the five list values sends no
        /// quality event.
        /// </summary>
        private void SendVedioInfoDataBuriedPoint()
        {
            if (SettingService.Instance.RecordTimeSpan < TimeSpan.FromMinutes(5))
            {
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-5分钟内视频");
            }
            else if (SettingService.Instance.RecordTimeSpan < TimeSpan.FromMinutes(10))
            {
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-10分钟内视频");
            }
            else if (SettingService.Instance.RecordTimeSpan < TimeSpan.FromMinutes(60))
            {
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-1小时内视频");
            }
            else
            {
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-1小时以上视频");
            }
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-录制格式-" + SettingService.Instance.VideoFormat);
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-倒计时-{(SettingService.Instance.RecordCountDown ? "开" : "关")}");
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-帧率-{SelectedFrameRate.FPS}");
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-鼠标-{(IsMouseEnable ? "开" : "关")}");
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-时长-{((HasTimeLimit && !string.IsNullOrWhiteSpace(TimeLimit)) ? "自定义" : "关")}");
            GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint($"录屏-悬浮窗-{(SettingService.Instance.ShowFloatingWindow ? "开" : "关")}");
            switch (SelectedAudioOption.AudioOption)
            {
                case (int)Utils.AudioOption.NoAudio:
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-音频-超清");
                    break;
                case (int)Utils.AudioOption.OnlySpeaker:
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-音频-仅电脑声音");
                    break;
                case (int)Utils.AudioOption.OnlyMicrophone:
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-音频-仅麦克风声音");
                    break;
                case (int)Utils.AudioOption.AllAudio:
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-音频-电脑和麦克风声音");
                    break;
                default:
                    break;
            }
            switch (SelectedResolution.Width)
            {
                case 4096:
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-画质-原画");
                    break;
                case 2560:
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-画质-超清");
                    break;
                case 1920:
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-画质-高清");
                    break;
                case 1280:
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-画质-标清");
                    break;
                case 640:
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-画质-一般");
                    break;
                default:
                    break;
            }
            // The mode is inferred from the windows: no region picker counts as full screen, and
            // an open camera window adds the camera events.
            if (regionPickerWindow == null)
            {
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-全屏录制");
                if (cameraShowWindow != null)
                {
                    GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-全屏+摄像头录制");
                }
            }
            else
            {
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-区域录制");
            }
            if (cameraShowWindow != null)
            {
                GoogleAnalysis.Shared.AnalysisServices.SendNewDataBuriedPoint("录屏-摄像头录制");
            }
        }
        /// <summary>
        /// Probes the default loopback device for a channel count that can actually start. It
        /// starts from the mix format's count and steps down one at a time. With a mix format of 8
        /// channels, where 8 and 7 fail and 6 starts, the capturer is built with 6.
        /// </summary>
        private WasapiSystemSoundCapturer FindAppropriateSoundCapturer()//Get the right capturer
        {
            var selectedCatpureDevice = WasapiLoopbackCapture.GetDefaultLoopbackCaptureDevice();
            int channelCount = selectedCatpureDevice.AudioClient.MixFormat.Channels; //get the number of channels because there is a BUG about it while creating the waveFormat

            // Each candidate is started, stopped and disposed once as a probe. The first count that
            // starts without throwing is kept. If every count down to 1 fails, channelCount reaches 0.
            while (channelCount > 0) //Try to find the right number of channels of the device, the entire/right number of channels can't be determined by API. 
            {
                try
                {
                    using WasapiSystemSoundCapturer tempCapturer = new WasapiSystemSoundCapturer(selectedCatpureDevice, true, channelCount);

                    tempCapturer.StartRecording(); //if this pass, it will be the capturer, if it don't, the catch will try another channelCount
                    tempCapturer.StopRecording();

                    break;
                }
                catch
                {
                    channelCount--; //try another number of channel
                }
            }

            // The exception reaches the catch around speaker setup in DoRecord, so the recording
            // goes on without system sound.
            if (channelCount == 0) throw new Exception("Unable to record the operating system sound."); //Well, it can be a problem with some audio device, driver, etc... Nothing that we can do.
            // A fresh capturer is built with the working channel count. The probe instance has
            // already been started, stopped and disposed.
            return new WasapiSystemSoundCapturer(selectedCatpureDevice, true, channelCount);
        }
    }
}
