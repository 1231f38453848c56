/*
 * Boots the application: the constructor wires three global exception handlers that report
 * failures to AnalysisServices and NetPowAnalysisManager, and Application_Startup does the rest of
 * start-up in a fixed order. It exits at once if another process with the same name is running. It
 * then reads the package channel, configures analytics, reports the launch and calls
 * SettingService.ReadConfig. After that it picks the language dictionary, registers the hotkeys
 * and creates the main window. SettingService.Instance is the shared state every step reads from
 * and writes to, and other windows reach the main window through SettingService.Instance.Main.
 */
using GalaSoft.MvvmLight.Threading;
using GoogleAnalysis.Shared;
using Newtonsoft.Json;
using NetPowAnalysis;
using ScreenRecorder.Classes;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;



namespace ScreenRecorder
{


    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App() {
            try
            {
                // MVVM Light's DispatcherHelper captures the dispatcher of the calling thread, and
                // the constructor runs on the UI thread, so code elsewhere can marshal work back
                // to it.
                DispatcherHelper.Initialize();
                // Three sources are hooked: UI-thread exceptions, faulted tasks whose exceptions
                // nobody read, and exceptions on any other thread of the AppDomain.
                DispatcherUnhandledException += this.App_DispatcherUnhandledException;
                TaskScheduler.UnobservedTaskException += this.TaskScheduler_UnobservedTaskException;
                AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
            }
            catch (Exception)
            {
            }
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Setting Handled keeps the application running after an exception on the UI
                // thread instead of letting it terminate the process.
                e.Handled = true;
                AnalysisServices.SendExceptionTrack(e.Exception.ToString());
                NetPowAnalysisManager.ReportException(e.Exception);
            }
            catch (Exception exp)
            {
                // If reporting the original exception throws, only the reporting failure is sent,
                // and the original exception is not retried.
                AnalysisServices.SendExceptionTrack(exp.ToString());
                NetPowAnalysisManager.ReportException(exp);
            }
        }

        /// <summary>
        /// Handles exceptions on non-UI threads; unlike the dispatcher handler it always ends the
        /// process.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {

            try
            {
                StringBuilder sb = new StringBuilder();
                // The fatal-error prefix is added only when the runtime reports that it is
                // terminating, and the general non-UI prefix follows in both cases.
                if (e.IsTerminating)
                {
                    sb.Append($"非UI线程发生致命错误");
                }
                sb.Append($"非UI线程异常：");
                // ExceptionObject can be any object. Only a real Exception goes to
                // NetPowAnalysisManager; any other object is appended to the text by its string
                // form.
                if (e.ExceptionObject is Exception)
                {
                    sb.Append(((Exception)e.ExceptionObject).ToString());
                    NetPowAnalysisManager.ReportException(((Exception)e.ExceptionObject));
                }
                else
                {
                    sb.Append(e.ExceptionObject);
                }

                AnalysisServices.SendExceptionTrack(sb.ToString());
            }
            catch (Exception exp)
            {
                AnalysisServices.SendExceptionTrack(exp.ToString());
            }
            finally
            {
                // Runs even if reporting failed, so the process exits with code 0 after every
                // non-UI exception, whether or not IsTerminating was set.
                System.Environment.Exit(0);
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marking the exception observed stops the runtime from escalating it when the faulted
            // task is finalized; it is then only reported.
            e.SetObserved();
            AnalysisServices.SendExceptionTrack(e.Exception.ToString());
            NetPowAnalysisManager.ReportException(e.Exception);
        }
        private void Application_Startup(object sender, StartupEventArgs e)
        {

            // Counts processes with this name other than the current one, so a second launch sees
            // the first one and quits before any setup runs.
            var instanceCount = Process.GetProcessesByName("ScreenRecorder+")
                .Where(o => o.Id != Process.GetCurrentProcess().Id)
                .Count();
            if (instanceCount > 0)
                System.Environment.Exit(0);// 如果存在一个以上运行的实例，则退出

            try
            {
                // The same channel string is parsed into three separate enums below, so it must be
                // a member name of each of them; otherwise Enum.Parse throws and the rest of this
                // block is skipped.
                string channel = ConfigurationManager.AppSettings["PackageChannel"].ToString();
                SettingService.Instance.ServicesPlatform = (PayServicesPlatform)Enum.Parse(typeof(PayServicesPlatform), channel);
                GoogleAnalysis.Shared.DataServicesPlatform dataServicesPlatform = (GoogleAnalysis.Shared.DataServicesPlatform)Enum.Parse(typeof(GoogleAnalysis.Shared.DataServicesPlatform), channel);
                // Every channel other than MicrosoftStore is treated as the Torlavex service and
                // gets the other tracking ID.
                SettingService.Instance.IsTorlavexService = dataServicesPlatform == GoogleAnalysis.Shared.DataServicesPlatform.MicrosoftStore ? false : true;
                AnalysisServices.Init(SettingService.Instance.IsTorlavexService ? "UA-000000000-3" : "UA-000000000-5", "录屏软件", SettingService.Instance.appVersion, dataServicesPlatform);
                AnalysisServices.Start();
                AnalysisServices.SendNewDataBuriedPoint("录屏-启动");
                long installTime = Utils.GetInstallTime();
                long updateTime = Utils.GetUpdateTime();
                NetPowAnalysisManager.ReportAppLaunch(SettingService.Instance.PACKAGE_NAME, SettingService.Instance.appVersion, (NetPowAnalysis.DataServicesPlatform)Enum.Parse(typeof(NetPowAnalysis.DataServicesPlatform), channel), installTime, updateTime);
                // ReadConfig is the last step of this block, so a failure in any earlier step here
                // means it is not called before the language and hotkey setup below.
                SettingService.Instance.ReadConfig();
            }
            catch (Exception exp)
            {

            }


            // Copies the merged dictionaries into a separate list so the collection can be
            // searched here and then modified afterwards.
            var dictionaryList = new System.Collections.Generic.List<ResourceDictionary>();
            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries) {
                dictionaryList.Add(dictionary);
            }
            // Matches on the dictionary's Source string. For example, a Language value of en-US
            // looks for "Resource/Languages/en-US.xaml", and a value with no matching dictionary
            // falls back to that same en-US file.
            string requestedCulture = string.Format(@"Resource/Languages/{0}.xaml", SettingService.Instance.Language);
            var resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            if (resourceDictionary == null) {
                requestedCulture = @"Resource/Languages/en-US.xaml";
                resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            }
            // Removing the dictionary and adding it again moves it to the end of
            // MergedDictionaries. WPF searches merged dictionaries from last to first, so its keys
            // override the same keys in the other language files.
            Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);

            // Hotkeys are set up before the main window is created, and all three SettingService
            // hotkey properties hold a Hotkey object once this returns.
            this.InitHotkey();
            SettingService.Instance.Main = new MainWindow();
            SettingService.Instance.Main.Show();
        }

        /// <summary>
        /// Builds the same thing for three settings (recording, screenshot and pause/resume). A
        /// saved JSON string is deserialized into a HotkeyModel, wrapped in a Hotkey and
        /// registered.
        /// </summary>
        private void InitHotkey() {
            if (!string.IsNullOrWhiteSpace(SettingService.Instance.Hotkey))
            {
                try
                {
                    SettingService.Instance.HotkeyModel = new Hotkey(JsonConvert.DeserializeObject<HotkeyModel>(SettingService.Instance.Hotkey));
                    SettingService.Instance.HotkeyModel.Register();
                }
                catch (Exception exp)
                {
                    // Any exception, whether from bad JSON or from Register, replaces the hotkey
                    // with an unregistered placeholder of Keys.None, Modifiers.None and false, so
                    // a failed registration leaves no half-set hotkey behind.
                    SettingService.Instance.HotkeyModel = new Hotkey(new HotkeyModel(System.Windows.Forms.Keys.None, Modifiers.None, false));
                }

            }
            else
            {
                SettingService.Instance.HotkeyModel = new Hotkey(new HotkeyModel(System.Windows.Forms.Keys.None, Modifiers.None, false));//未做过保存，则初始化
            }
            if (!string.IsNullOrWhiteSpace(SettingService.Instance.ScreenshotHotkey))
            {
                try
                {
                    // Same pattern as the recording hotkey, with its own fallback, so a failure
                    // here does not affect the hotkey already registered.
                    SettingService.Instance.ScreenshotsHotkeyModel = new Hotkey(JsonConvert.DeserializeObject<HotkeyModel>(SettingService.Instance.ScreenshotHotkey));
                    SettingService.Instance.ScreenshotsHotkeyModel.Register();
                }
                catch (Exception exp)
                {
                    SettingService.Instance.ScreenshotsHotkeyModel = new Hotkey(new HotkeyModel(System.Windows.Forms.Keys.None, Modifiers.None, false));
                }

            }
            else
            {
                SettingService.Instance.ScreenshotsHotkeyModel = new Hotkey(new HotkeyModel(System.Windows.Forms.Keys.None, Modifiers.None, false));//未做过保存，则初始化
            }
            if (!string.IsNullOrWhiteSpace(SettingService.Instance.PauseResumeRecordHotkey))
            {
                try
                {
                    // The pause/resume hotkey is stored in PauseResumeRecord, while its saved JSON
                    // comes from PauseResumeRecordHotkey.
                    SettingService.Instance.PauseResumeRecord = new Hotkey(JsonConvert.DeserializeObject<HotkeyModel>(SettingService.Instance.PauseResumeRecordHotkey));
                    SettingService.Instance.PauseResumeRecord.Register();
                }
                catch (Exception exp)
                {
                    SettingService.Instance.PauseResumeRecord = new Hotkey(new HotkeyModel(System.Windows.Forms.Keys.None, Modifiers.None, false));
                }

            }
            else
            {
                SettingService.Instance.PauseResumeRecord = new Hotkey(new HotkeyModel(System.Windows.Forms.Keys.None, Modifiers.None, false));//未做过保存，则初始化
            }
        }
    }



}
