/*
 * Holds the recorder's user settings in one shared instance and moves them to and from a JSON file
 * in the user's Documents folder. ReadConfig loads the file, or rewrites it with defaults, then
 * pushes each value through the property setters. The Language setter therefore swaps the merged
 * WPF language dictionary and raises LanguageChangedHandler, and the VideoFormat setter normalizes
 * the format. SaveConfig writes the current values back and marks the first run as done.
 * LanguageList and VideoFormatList are built once from enums and back the CurrentItem and
 * CurrentVideoFormatItem selections, which stay in step with Language and VideoFormat through each
 * other's setters.
 */
using Jaltetro.Core;
using MicrosoftStoreServices.Shared;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Windows.Services.Store;

namespace ScreenRecorder.Classes
{
    public class SettingService : BaseService
    {
        /// <summary>
        /// Backing field for Instance; it is filled on the first read of Instance and never reset.
        /// </summary>
        private static SettingService _instance;

        public JaltetroHelper jaltetroHelper;

        /// <summary>
        /// Created on first read, with no locking. The constructor is public, so an object made
        /// with new is a separate settings holder. ReadConfig and SaveConfig always read and write
        /// Instance, whatever object they are called on.
        /// </summary>
        public static SettingService Instance
        {
            get
            {
                if (_instance == null) { _instance = new SettingService(); }

                return _instance;
            }
        }

        public SettingService()
        {
            
        }

        public TimeSpan RecordTimeSpan
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as NotRecording, and nothing in this class changes it.
        /// </summary>
        public RecorderState State = RecorderState.NotRecording;

        /// <summary>
        /// 获取应用版本信息
        /// </summary>
        public string appVersion
        {
            // A fixed value that ReadConfig and SaveConfig copy into the file's appVersion field,
            // and that ProductService shows with a leading v.
            get
            {
                return "3.5.2";
            }
        }

        /// <summary>
        /// 是否录制鼠标
        /// </summary>
        public bool RecordCursor
        {
            get;
            set;
        }

        /// <summary>
        /// 第一次使用本应用
        /// </summary>
        public bool IsFirst
        {
            get;
            set;
        }

        /// <summary>
        /// 是否录制鼠标点击和滚动效果
        /// </summary>
        public bool RecordCursorClickAndScroll
        {
            get;
            set;
        }

        /// <summary>
        /// 是否显示倒计时
        /// </summary>
        public bool RecordCountDown
        {
            get;
            set;
        }

        /// <summary>
        /// 是否显示悬浮窗
        /// </summary>
        public bool ShowFloatingWindow
        {
            get;
            set;
        }

        /// <summary>
        /// Raised by the Language setter with the corrected code, the one whose dictionary was
        /// loaded, not the value that was requested.
        /// </summary>
        public event LanguageChangedEvent LanguageChangedHandler;
        public delegate void LanguageChangedEvent(string region);
        /// <summary>
        /// Caches filled on the first read of LanguageList and VideoFormatList and kept for the
        /// life of the object.
        /// </summary>
        private List<LanguageModel> _languageList = null;
        private List<VideoFormatModel> _videoFormatList = null;

        public string oldConfigPath
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), "recordconfig.xml");
            }
        }

        /// <summary>
        /// Resolves to a ScreenRecorder folder inside the user's Documents folder and creates that
        /// folder on any read where it is missing, so callers can write the file without checking
        /// the directory. The file holds JSON despite its ini extension.
        /// </summary>
        public string newConfigPath
        {
            get
            {
                string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ScreenRecorder");
                DirectoryInfo info = new DirectoryInfo(appDataPath);

                if (info is { Exists: false })
                {
                    info.Create();
                }

                return Path.Combine(appDataPath, "recordconfig.ini");
            }
        }

        public MainWindow Main { get; set; }

        public FloatingWindow Floating { get; set; }

        public string FloatingWindowLeft { get; set; }

        public string FloatingWindowTop { get; set; }
        
        /// <summary>
        /// With the ServiceHost setting of App.config, an address keeps its path and query but goes
        /// to that host, e.g. the stand-in server on this machine; without it the address stays.
        /// </summary>
        public static string ServiceUrl(string url)
        {
            string host = System.Configuration.ConfigurationManager.AppSettings["ServiceHost"];
            int path = url.IndexOf('/', url.IndexOf("://") + 3);
            return string.IsNullOrWhiteSpace(host) ? url : host.TrimEnd('/') + (path < 0 ? "" : url.Substring(path));
        }

        public readonly string WECHATLOGINURL = ServiceUrl(@"https://api.weixin.qq.com/sns/oauth2/access_token");
        public readonly string TORLAVEXLOGINURL = ServiceUrl(@"https://pay.app-vendor.example/appPay/api/user/info/threePartiesLogin");
        public readonly string ACCOUNT_CANCELLATIONURL = ServiceUrl(@"https://pay.app-vendor.example/appPay/api/user/info/theCancellation");
        public readonly string ALIPAYQRURL = ServiceUrl(@"https://pay.app-vendor.example/appPay/api/alipay/order/getQrCode");
        public readonly string WECHATQRURL = ServiceUrl(@"https://pay.app-vendor.example/appPay/api/weixin/order/getQrCode");
        public readonly string TOKEN_URL = ServiceUrl(@"https://pay.app-vendor.example/appPay/api/user/info/tokenLogin");
        public readonly string GETPRICEURL = ServiceUrl(@"https://pay.app-vendor.example/appPay/api/pay/price/getPrice");
        public readonly string ALIREDIRECTURL = ServiceUrl(@"https://pay.app-vendor.example/appPay/api/authorize/callback/alipay");
        public readonly string WECHATREDIRECTURL = @"https://www.app-vendor.example";

        public readonly string PACKAGE_NAME = @"windows.torlavex.screenrecorder";
        public readonly string KEY = @"YOUR_PAY_SERVICE_KEY";
        public readonly string ALIAPPID = "YOUR_ALIPAY_APP_ID";
        public readonly string WECHATAPPID = "YOUR_WECHAT_APP_ID";
        public readonly string WECHATPAYAPPID = "YOUR_WECHAT_PAY_APP_ID";
        public readonly string WECHATSECRET = "YOUR_WECHAT_SECRET";

        public bool ShowSatisfactionSurveyWindow { get; set; }

        public bool ShowDoubleEleven { get; set; }

        private bool vIPState;

        public StoreContext storeContext { get; set; }

        /// <summary>
        /// Setting this calls Main.SetDisplay, so Main must be assigned before the first set or the
        /// setter throws a NullReferenceException.
        /// </summary>
        public bool VIPState 
        {
            get { return vIPState; }
            set
            {
                vIPState = value; 
                Main.SetDisplay();
            }

        }
       
        public string PermanentProductId { get { return "YOUR_STORE_PRODUCT_ID"; } }

        public bool noLongerDisplay { get; set; }

        public bool TimeLimitWindowNoLongerDisplay { get; set; }

        public MicrosoftUserInfo msUserInfo { get; set; }

        public Dictionary<string, StoreProduct> products { get; set; }

        public StoreLicense storeLicense { get; set; }

        public PayServicesPlatform ServicesPlatform { get; set; }

        public TimeSpan TimeRemaining { get; set; }

        private TorlaVexUser npUser;

        /// <summary>
        /// Like VIPState, this needs Main assigned first, because every set refreshes the login
        /// display.
        /// </summary>
        public TorlaVexUser NPUser
        {
            get => npUser;
            set
            {
                npUser = value;
                Main.SetLoginDisplay();
            }
        }

        public bool IsTorlavexService { get; set; }

        /// <summary>
        /// Built once by reflection over LanguageType: each enum field carrying a LanguageAttribute
        /// becomes a LanguageModel with its numeric value, name, display name and region code, and
        /// fields without the attribute are left out. The list is then sorted through
        /// LanguageModel.CompareTo, so its order follows field names, not enum values.
        /// </summary>
        public IEnumerable<LanguageModel> LanguageList
        {
            get
            {
                if (_languageList == null)
                {
                    _languageList = new List<LanguageModel>();
                    Type type = typeof(LanguageType);
                    Array arr = Enum.GetValues(type);

                    foreach (var item in arr)
                    {
                        // GetCustomAttributes returns an empty array, not null, for a field
                        // without the attribute, so the length test is what filters such fields.
                        // The attribute allows one use per field, so index 0 is the only entry.
                        object[] matchsObject = type.GetField(item.ToString()).GetCustomAttributes(typeof(LanguageAttribute), false);

                        var length = matchsObject?.Length;
                        if (matchsObject != null && length is > 0)
                        {
                            var result = (LanguageAttribute)matchsObject[0];

                            _languageList.Add(new LanguageModel
                            {
                                Val = (int) item,
                                FieldName = item.ToString(),
                                DisplayName = result.DisplayName,
                                RegionCode = result.RegionCode
                            });
                        }
                    }

                    _languageList.Sort();
                }

                return _languageList;
            }
        }

        private string _language;

        public string Language
        {
            get { return _language; }
            set
            {
                _language = value;
                // Only the part before the first hyphen is matched, and by substring. For fr-CA
                // the region fr selects the first listed language whose RegionCode contains fr,
                // and _language becomes that language's fr-FR. It becomes en-US only when no
                // RegionCode contains the region at all.
                var region = value.Split('-')[0];
                var newItem =
                    LanguageList.FirstOrDefault(item => item.RegionCode.Contains(region));
                _language = newItem?.RegionCode ?? _language;
                if (newItem == null)
                {
                    _language = "en-US";
                    // CurrentItem receives a string here, which its setter looks up by exact
                    // RegionCode without writing Language again, so this call cannot recurse back
                    // into this setter.
                    CurrentItem = _language;
                }
                else if (newItem != CurrentItem)
                {
                    // Reached when the matched model is not the cached selection by reference. The
                    // string form again avoids recursion when this setter was entered from
                    // CurrentItem's own setter with a LanguageModel.
                    CurrentItem = _language;
                }

                // The merged dictionaries are copied to a list first, so the search runs over a
                // snapshot and not over the live collection that is changed below.
                List<ResourceDictionary> dictionaries = new List<ResourceDictionary>();
                foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
                {
                    dictionaries.Add(dictionary);
                }

                // The language dictionaries must already be merged into the application resources,
                // matched by their Source path; this setter only reorders them and never loads a
                // file. For de-DE the path searched is Resource/Languages/de-DE.xaml, and when no
                // merged dictionary has that exact source the en-US one is used instead.
                string requestedCulture = @"Resource/Languages/" + _language + ".xaml";
                var resourceDictionary =
                    dictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
                if (resourceDictionary == null)
                {
                    requestedCulture = @"Resource/Languages/" + @"en-US" + ".xaml";
                    resourceDictionary =
                        dictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
                }
                // Removing and adding again moves the dictionary to the end of MergedDictionaries.
                // WPF resolves a key from the last merged dictionary that defines it, so the
                // chosen language's strings override those of the others.
                Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);

                // Listeners such as ProductService are notified after the resources are switched,
                // so anything they read from resources already sees the new language.
                LanguageChangedHandler?.Invoke(_language);

                OnPropertyChanged("Language");
            }
        }

        /// <summary>
        /// 视频格式，默认为MP4格式
        /// </summary>
        private string _videoFormat;

        public string VideoFormat
        {
            get
            {
              return  _videoFormat;
            }
            set
            {
                // A null format becomes MP4. Otherwise the first VideoFormatList entry whose
                // FieldName contains the value is matched, and the stored text keeps the caller's
                // value. A value that no name contains is replaced by MP4.
                _videoFormat = value;
                if (value == null)
                {
                    _videoFormat = "MP4";
                }

                var newItem =
                   VideoFormatList.FirstOrDefault(item => item.FieldName.Contains(_videoFormat));
                if (newItem == null)
                {
                    _videoFormat = "MP4";
                    // As with Language, the string form is looked up by exact FieldName and does
                    // not call this setter again.
                    CurrentVideoFormatItem = _videoFormat;
                }
                else if (newItem != CurrentVideoFormatItem)
                {
                    CurrentVideoFormatItem = _videoFormat;
                }
            }
        }

        /// <summary>
        /// 视频格式列表
        /// </summary>
        public IEnumerable<VideoFormatModel> VideoFormatList
        {
            // Built once, with one entry per VedioType value in declaration order and the enum
            // name used for both FieldName and DisplayName; unlike LanguageList it is not sorted.
            get
            {
                if (_videoFormatList == null)
                {
                    _videoFormatList = new List<VideoFormatModel>();
                    Type type = typeof(VedioType);
                    Array arr = Enum.GetValues(type);
                    foreach (var item in arr)
                    {
                        _videoFormatList.Add(new VideoFormatModel
                        {
                            DisplayName = item.ToString(),
                            FieldName = item.ToString()
                        });
                    }
                }
                return _videoFormatList;
            }
        }

        /// <summary>
        /// 默认保存路径
        /// </summary>
        private string _defaultPath;

        public string DefaultPath
        {
            // The Videos folder fallback is computed on each read and never stored in
            // _defaultPath. SaveConfig therefore writes that folder's path into the file when no
            // folder was set.
            get
            {
                //有可能没有配置文本,这种情况下_defaultPath为空
                if (String.IsNullOrEmpty(_defaultPath))
                {
                    //默认指定为[视频]路径
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos, Environment.SpecialFolderOption.None);
                }
                else
                    return _defaultPath;
            }
            // Stored as given; an empty value later reads back as the Videos folder.
            set { _defaultPath = value; }
        }

        private string _hotkey;

        /// <summary>
        /// Holds the text of the file's hotKeyJson field, which this class keeps as raw text and
        /// never parses; the two hotkey strings below work the same way.
        /// </summary>
        public string Hotkey
        {
            get
            {
                return _hotkey;
            }
            set
            {
                _hotkey = value;
            }
        }

        private string _screenshotHotkey;

        public string ScreenshotHotkey
        {
            get
            {
                return _screenshotHotkey;
            }
            set
            {
                _screenshotHotkey = value;
            }
        }

        private string _pauseResumeRecordHotkey;

        public string PauseResumeRecordHotkey
        {
            get
            {
                return _pauseResumeRecordHotkey;
            }
            set
            {
                _pauseResumeRecordHotkey = value;
            }
        }

        /// <summary>
        /// These hotkey objects are separate from the stored text, and ReadConfig and SaveConfig
        /// neither build nor save them.
        /// </summary>
        public Hotkey HotkeyModel { get; set; }

        public Hotkey PauseResumeRecord { get; set; }

        public Hotkey ScreenshotsHotkeyModel { get; set; }

        private LanguageModel _currentItem = null;

        /// <summary>
        /// The selected language for binding. While nothing is cached, the getter looks up the
        /// model whose RegionCode equals Language exactly. The setter takes a region code string,
        /// which only changes the selection, or a LanguageModel, which also sets Language and so
        /// switches resources. Other types leave the selection alone but still raise the change
        /// notification.
        /// </summary>
        public object CurrentItem
        {
            get
            {
                if (_currentItem == null)
                {
                    _currentItem = LanguageList.FirstOrDefault(item => item.RegionCode.Equals(Language));
                }

                return _currentItem;
            }
            set
            {
                var currentItem = value as string;
                if (currentItem != null)
                {
                    _currentItem = LanguageList.FirstOrDefault(item => item.RegionCode.Equals(currentItem));
                }
                else
                {
                    var languageItem = value as LanguageModel;
                    if (languageItem != null)
                    {
                        // Language is set first because its setter may replace _currentItem
                        // through the string path; assigning languageItem afterwards makes the
                        // model that was picked win.
                        Language = languageItem.RegionCode;
                        _currentItem = languageItem;
                    }
                }
                OnPropertyChanged("CurrentItem");
            }
        }

        private VideoFormatModel _currentVideoFormatItem = null;

        /// <summary>
        /// Mirrors CurrentItem for video formats: a string selects by exact FieldName, and a
        /// VideoFormatModel also sets VideoFormat.
        /// </summary>
        public object CurrentVideoFormatItem
        {
            get
            {
                if (_currentVideoFormatItem == null)
                {
                    _currentVideoFormatItem = VideoFormatList.FirstOrDefault(item => item.FieldName.Equals(VideoFormat));
                }

                return _currentVideoFormatItem;
            }
            set
            {
                var currentVideoFormatItem = value as string;
                if (currentVideoFormatItem != null)
                {
                    _currentVideoFormatItem = VideoFormatList.FirstOrDefault(item => item.FieldName.Equals(currentVideoFormatItem));
                }
                else
                {
                    var videoFormatItem = value as VideoFormatModel;
                    if (videoFormatItem != null)
                    {
                        // VideoFormat is set before _currentVideoFormatItem for the same reason as
                        // in CurrentItem: its setter may overwrite the selection through the
                        // string path.
                        VideoFormat = videoFormatItem.FieldName;
                        _currentVideoFormatItem = videoFormatItem;
                    }
                }
                OnPropertyChanged("CurrentVideoFormatItem");
            }
        }

        /// <summary>
        /// 读取录制配置文本
        /// </summary>
        public void ReadConfig()
        {
            // This empty AppConfig stays in use only when the file is missing or cannot be read;
            // in those cases the defaults below are filled in and written to disk.
            AppConfig configModel = new AppConfig();

            if (File.Exists(Instance.newConfigPath))
            {
                // Any read or JSON failure lands in the catch, which overwrites the file with
                // defaults, so a damaged file is replaced and its contents are lost. An empty or
                // blank file deserializes to null and is treated as damaged too.
                try
                {
                    string result = File.ReadAllText(Instance.newConfigPath);
                    configModel = JsonConvert.DeserializeObject<AppConfig>(result) ?? throw new JsonSerializationException("The config file is empty.");
                }
                catch (Exception e)
                {
                    // The default language is the current thread culture's name, for example
                    // de-DE. It is later passed through the Language setter, which falls back to
                    // en-US when no listed language matches.
                    CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentCulture;
                    configModel.appVersion = Instance.appVersion;
                    configModel.defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos, Environment.SpecialFolderOption.None);
                    configModel.language = prevCultureInfo.Name;
                    configModel.videoFormat = "MP4";
                    configModel.recordCountDown = true;
                    configModel.showFloatingWindow = true;
                    configModel.showSatisfactionSurveyWindow = true;
                    File.WriteAllText(Instance.newConfigPath, JsonConvert.SerializeObject(configModel));
                }
            }
            else
            {
                // A missing file gets the same defaults as a damaged one and is created now, so
                // the next start takes the read path.
                CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentCulture;
                configModel.appVersion = Instance.appVersion;
                configModel.defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos, Environment.SpecialFolderOption.None);
                configModel.language = prevCultureInfo.Name;
                configModel.videoFormat = "MP4";
                configModel.recordCountDown = true;
                configModel.showFloatingWindow = true;
                configModel.showSatisfactionSurveyWindow = true;
                File.WriteAllText(Instance.newConfigPath, JsonConvert.SerializeObject(configModel));
            }
            // From here every value goes through the Instance setters. This method therefore needs
            // the application resources ready and raises LanguageChangedHandler.
            Instance.FloatingWindowLeft = configModel.floatingWindowLeft;
            Instance.FloatingWindowTop = configModel.floatingWindowTop;
            // IsTorlavexService only has an effect if it is set before ReadConfig runs. When it is
            // true, the stored language is ignored and zh-CN is applied, and the next SaveConfig
            // writes zh-CN over the stored value.
            Instance.Language = Instance.IsTorlavexService ? "zh-CN" : configModel.language;
            Instance.DefaultPath = configModel.defaultPath;
            Instance.Hotkey = configModel.hotKeyJson;
            Instance.PauseResumeRecordHotkey = configModel.hotkeyJsonPauseResume;
            Instance.ScreenshotHotkey = configModel.hotkeyJsonScreenshots;
            // A format missing from the file arrives as null and becomes MP4 in the setter.
            Instance.VideoFormat = configModel.videoFormat;
            // For these three flags a null value counts as true, so a file written without them
            // turns them on; only a stored false turns them off.
            Instance.RecordCountDown = configModel.recordCountDown is not false;
            Instance.ShowFloatingWindow = configModel.showFloatingWindow is not false;
            Instance.ShowSatisfactionSurveyWindow = configModel.showSatisfactionSurveyWindow is not false;
            // Always true after a read, because this flag is not kept in the file.
            Instance.ShowDoubleEleven = true;

            // The cursor options work the other way: null and false both give false, and only a
            // stored true turns them on.
            Instance.RecordCursor = false;
            if (configModel.recordCursor != null)
            {
                if ((bool)configModel.recordCursor)
                {
                    Instance.RecordCursor = true;
                }
            }

            // isFirst is null only in a file that SaveConfig has not written, because SaveConfig
            // always writes false. IsFirst is therefore true on the first run and after the file
            // was recreated with defaults, and false after any save.
            Instance.IsFirst = configModel.isFirst is null;


            Instance.RecordCursorClickAndScroll = false;
            if (configModel.recordCursorClickAndScroll != null)
            {
                if ((bool)configModel.recordCursorClickAndScroll)
                {
                    Instance.RecordCursorClickAndScroll = true;
                }
            }
        }

        /// <summary>
        /// 存储配置文件
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                // Builds the file from the current Instance values and always marks isFirst false,
                // so the next ReadConfig treats the user as returning. ShowDoubleEleven and the
                // hotkey objects are not written.
                AppConfig configModel = new AppConfig();
                configModel.appVersion = Instance.appVersion;
                configModel.defaultPath = Instance.DefaultPath;
                configModel.language = Instance.Language;
                configModel.hotKeyJson = Instance.Hotkey;
                configModel.hotkeyJsonScreenshots = Instance.ScreenshotHotkey;
                configModel.hotkeyJsonPauseResume = Instance.PauseResumeRecordHotkey;
                configModel.videoFormat = Instance.VideoFormat;
                configModel.isFirst = false;
                configModel.recordCountDown = Instance.RecordCountDown;
                configModel.recordCursor = Instance.RecordCursor;
                configModel.recordCursorClickAndScroll = Instance.RecordCursorClickAndScroll;
                configModel.floatingWindowLeft = Instance.FloatingWindowLeft;
                configModel.floatingWindowTop = Instance.FloatingWindowTop;
                configModel.showFloatingWindow = Instance.ShowFloatingWindow;
                configModel.showSatisfactionSurveyWindow = Instance.ShowSatisfactionSurveyWindow;
                // Exceptions are caught and dropped, so the caller is not told when saving fails.
                File.WriteAllText(Instance.newConfigPath, JsonConvert.SerializeObject(configModel));
            }
            catch (Exception)
            {
            }
           
        }
    }
}
