/*
 * Static helpers for a screen recorder: Win32 window and cursor interop, signed price requests,
 * Store price parsing, size and disk formatting, QR images and ffmpeg-driven recording and
 * post-processing. Price lookup makes a nonce and timestamp, signs them with GetSign over
 * GetMD5WithString, builds a body for the sales channel in SettingService and posts it through
 * SendHttpRequest. Each ffmpeg helper runs ffmpeg.exe from the application folder with stderr
 * redirected. InitResolution, Compound and ConvertGif block until ffmpeg exits and pass the time=
 * value of each progress line to a matching static Action, while StartRecording returns the
 * running process. After an ffmpeg run, inputs are only replaced or deleted once the output file
 * exists.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Windows.Data.Json;
using Windows.Services.Store;

namespace ScreenRecorder.Classes
{
    /// <summary>
    /// Static class, so SuppressScriptErrors can be an extension method on the WPF WebBrowser.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Laid out sequentially so it matches the Win32 CURSORINFO that GetCursorInfo fills in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CURSORINFO
        {
            /// <summary>
            /// Win32 requires the caller to set this to the struct's marshalled size before calling
            /// GetCursorInfo, or the call fails.
            /// </summary>
            public Int32 cbSize;
            public Int32 flags;
            public IntPtr hCursor;
            public POINT ptScreenPos;
        }
        /// <summary>
        /// Screen coordinates in pixels, as Win32 POINT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }
        /// <summary>
        /// WinINet option number for InternetSetOption; it is passed with a null buffer and zero
        /// length.
        /// </summary>
        public const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// user32 exports SetWindowLongPtr only in 64-bit builds, so this entry point is called
        /// only when IntPtr.Size is 8.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        private static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        private static extern int IntSetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
        public static extern void SetLastError(int dwErrorCode);

        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Flags, so extended styles can be ORed into the value read through GetWindowLong with
        /// GWL_EXSTYLE.
        /// </summary>
        [Flags]
        public enum ExtendedWindowStyles
        {
            /// <summary>
            /// A tool window stays out of the taskbar and the Alt+Tab list.
            /// </summary>
            WS_EX_TOOLWINDOW = 0x00000080,
        }
        public enum GetWindowLongFields
        {
            /// <summary>
            /// Negative index that selects the extended window style rather than a window-memory
            /// offset.
            /// </summary>
            GWL_EXSTYLE = (-20),
        }
        /// <summary>
        /// 录音选项
        /// </summary>
        public enum AudioOption
        {
            NoAudio = 0,
            OnlySpeaker = 1,
            OnlyMicrophone = 2,
            AllAudio = 3
        }
        
        /// <summary>
        /// Picks the 32-bit or 64-bit user32 setter by process bitness and returns the previous
        /// value of the field. A previous value of zero is legitimate, so only zero together with a
        /// nonzero last error counts as failure. Clearing the error first is what lets the two
        /// cases be told apart.
        /// </summary>
        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {

            int error = 0;
            IntPtr result = IntPtr.Zero;
            // Win32 SetWindowLong doesn't clear error on success
            SetLastError(0);

            // 32-bit process: the new value is cut to 32 bits before the call, and the 32-bit
            // result is widened back into an IntPtr.
            if (IntPtr.Size == 4)
            {
                // use SetWindowLong
                Int32 tempResult = IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                result = new IntPtr(tempResult);
            }
            else
            {
                // use SetWindowLongPtr
                result = IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            }

            // For example, a previous style of 0 with error 0 returns IntPtr.Zero normally. A zero
            // result with error 1400 throws Win32Exception(1400).
            if ((result == IntPtr.Zero) && (error != 0))
            {
                throw new System.ComponentModel.Win32Exception(error);
            }

            return result;
        }

        private static int IntPtrToInt32(IntPtr intPtr)
        {
            // unchecked keeps only the low 32 bits rather than throwing. For example,
            // 0x1_0000_0080 becomes 0x80.
            return unchecked((int)intPtr.ToInt64());
        }

        [DllImport("wininet.dll", EntryPoint = "InternetSetOption", SetLastError = true)]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int lpdwBufferLength);

        [DllImport("user32.dll", EntryPoint = "GetCursorInfo")]
        public static extern bool GetCursorInfo(out CURSORINFO pci);

        /// <summary>
        /// Progress sinks for the blocking ffmpeg helpers. The stderr handlers call Invoke on them
        /// directly, so each must be assigned before its ffmpeg run starts. The handlers run on a
        /// thread-pool thread, not the UI thread.
        /// </summary>
        public static Action<TimeSpan> InitResolutionProgress;
        public static Action<TimeSpan> CompoundProgress;
        public static Action<TimeSpan> Convert2GifProgress;


        /// <summary>
        /// Builds a signed price request for the current sales channel, posts it as JSON to
        /// GETPRICEURL and deserializes the reply. Server errors come back as the exception thrown
        /// by SendHttpRequest.
        /// </summary>
        public static TorlaVexProductResponse GetTorlaVexProductInfos()
        {
            // A GUID without hyphens is exactly 32 hex characters, so Substring(0, 32) keeps all
            // of it.
            string noncestr = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
            string timestamp = GetTimeStamp();
            // The sign covers only noncestr, timestamp and the key. The package name and
            // functionIds in the body are not part of it.
            string sign = GetSign(noncestr, timestamp, SettingService.Instance.KEY);
            string json = null;
            GetTorlaVexPricesModel models = new GetTorlaVexPricesModel();
            switch (SettingService.Instance.ServicesPlatform)
            {
                case PayServicesPlatform.Put:
                    models.packageName = SettingService.Instance.PACKAGE_NAME;
                    models.noncestr = noncestr;
                    models.timestamp = timestamp;
                    models.sign = sign;
                    // Every named channel has the same pattern. The first list is the default, and
                    // a negative TimeRemaining moves to a list shifted by one ID.
                    models.functionIds = new string[] { "0086", "0087", "0088" };
                    if (SettingService.Instance.TimeRemaining < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0087", "0088", "0089" };
                    }
                    // The second check restores the default list once TimeRemaining is below minus
                    // two days. So the shifted list applies only from just below zero down to
                    // minus two days: minus one day gives the shifted list, minus three days gives
                    // the default again.
                    if (SettingService.Instance.TimeRemaining + TimeSpan.FromDays(2) < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0086", "0087", "0088" };
                    }
                    json = JsonConvert.SerializeObject(models);
                    break;
                case PayServicesPlatform.HUAWEI:
                    models.packageName = SettingService.Instance.PACKAGE_NAME;
                    models.noncestr = noncestr;
                    models.timestamp = timestamp;
                    models.sign = sign;
                    models.functionIds = new string[] { "0090", "0091", "0092" };
                    if (SettingService.Instance.TimeRemaining < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0091", "0092", "0093" };
                    }
                    if (SettingService.Instance.TimeRemaining + TimeSpan.FromDays(2) < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0090", "0091", "0092" };
                    }
                    json = JsonConvert.SerializeObject(models);
                    break;
                case PayServicesPlatform.Lenovo:
                    models.packageName = SettingService.Instance.PACKAGE_NAME;
                    models.noncestr = noncestr;
                    models.timestamp = timestamp;
                    models.sign = sign;
                    models.functionIds = new string[] { "0094", "0095", "0096" };
                    if (SettingService.Instance.TimeRemaining < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0095", "0096", "0097" };
                    }
                    if (SettingService.Instance.TimeRemaining + TimeSpan.FromDays(2) < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0094", "0095", "0096" };
                    }
                    json = JsonConvert.SerializeObject(models);
                    break;
                case PayServicesPlatform.Tencent:
                    models.packageName = SettingService.Instance.PACKAGE_NAME;
                    models.noncestr = noncestr;
                    models.timestamp = timestamp;
                    models.sign = sign;
                    models.functionIds = new string[] { "0098", "0099", "0100" };
                    if (SettingService.Instance.TimeRemaining < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0099", "0100", "0101" };
                    }
                    if (SettingService.Instance.TimeRemaining + TimeSpan.FromDays(2) < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0098", "0099", "0100" };
                    }
                    json = JsonConvert.SerializeObject(models);
                    break;
                case PayServicesPlatform.Kingsoft:
                    models.packageName = SettingService.Instance.PACKAGE_NAME;
                    models.noncestr = noncestr;
                    models.timestamp = timestamp;
                    models.sign = sign;
                    models.functionIds = new string[] { "0102", "0103", "0104" };
                    if (SettingService.Instance.TimeRemaining < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0103", "0104", "0105" };
                    }
                    if (SettingService.Instance.TimeRemaining + TimeSpan.FromDays(2) < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0102", "0103", "0104" };
                    }
                    json = JsonConvert.SerializeObject(models);
                    break;
                case PayServicesPlatform.Onlinedown:
                    models.packageName = SettingService.Instance.PACKAGE_NAME;
                    models.noncestr = noncestr;
                    models.timestamp = timestamp;
                    models.sign = sign;
                    models.functionIds = new string[] { "0106", "0107", "0108" };
                    if (SettingService.Instance.TimeRemaining < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0107", "0108", "0109" };
                    }
                    if (SettingService.Instance.TimeRemaining + TimeSpan.FromDays(2) < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0106", "0107", "0108" };
                    }
                    json = JsonConvert.SerializeObject(models);
                    break;
                case PayServicesPlatform.Official:
                    models.packageName = SettingService.Instance.PACKAGE_NAME;
                    models.noncestr = noncestr;
                    models.timestamp = timestamp;
                    models.sign = sign;
                    models.functionIds = new string[] { "0110", "0111", "0112" };
                    if (SettingService.Instance.TimeRemaining < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0111", "0112", "0113" };
                    }
                    if (SettingService.Instance.TimeRemaining + TimeSpan.FromDays(2) < TimeSpan.FromSeconds(0))
                    {
                        models.functionIds = new string[] { "0110", "0111", "0112" };
                    }
                    json = JsonConvert.SerializeObject(models);
                    break;
                default:
                    // Any other platform value sends only the four signing fields as a plain
                    // object, with no functionIds.
                    Dictionary<string, string> dics = new Dictionary<string, string> { { "packageName", SettingService.Instance.PACKAGE_NAME  }, { "noncestr", noncestr }, { "timestamp", timestamp }, { "sign", sign } };
                    json = JsonConvert.SerializeObject(dics);
                    break;
            }
            // A null or non-JSON reply body gives whatever JsonConvert makes of it, so callers
            // should check the result for null.
            TorlaVexProductResponse products = JsonConvert.DeserializeObject<TorlaVexProductResponse>(SendHttpRequest(SettingService.Instance.GETPRICEURL, json, "application/json"));
            return products;
        }
        /// <summary>
        /// Milliseconds since the Unix epoch. DateTimeOffset takes the local offset of the local
        /// creation time, so the value is correct in UTC.
        /// </summary>
        public static long GetInstallTime()
        {
            return new DateTimeOffset(Utils.GetInstallDateTime()).ToUnixTimeMilliseconds();
        }
        public static long GetUpdateTime()
        {
            return new DateTimeOffset(Utils.GetUpdateDateTime()).ToUnixTimeMilliseconds();
        }
        /// <summary>
        /// Uses the creation time of the settings file at newConfigPath as the install moment.
        /// </summary>
        public static DateTime GetInstallDateTime()
        {
            return File.GetCreationTime(SettingService.Instance.newConfigPath);
        }
        public static DateTime GetUpdateDateTime()
        {
            var updateTime = File.GetCreationTime(System.Windows.Forms.Application.ExecutablePath);
            // The later of the install time and the executable's creation time, so the update time
            // is never earlier than the install time.
            return Utils.GetInstallDateTime() > updateTime ? Utils.GetInstallDateTime() : updateTime;
        }
        /// <summary>
        /// Reads ListPrice from the first entry of DisplaySkuAvailabilities and the first entry of
        /// its Availabilities. Any missing key or empty array throws instead of returning a
        /// default.
        /// </summary>
        public static double GetStoreProductAmount(StoreProduct product)
        {
            //解析json字符串
            var jsonObject = JsonObject.Parse(product.ExtendedJsonData);
            //获取扩展json文档里面的DisplaySkuAvailabilities
            var displaySkuAvailabilities = jsonObject["DisplaySkuAvailabilities"].GetArray()[0].GetObject();
            var availabilities = displaySkuAvailabilities["Availabilities"].GetArray()[0].GetObject();
            var orderManagementData = availabilities["OrderManagementData"].GetObject();
            var price = orderManagementData["Price"].GetObject();
            var listPrice = price["ListPrice"].GetNumber();
            return listPrice;
        }

        /// <summary>
        ///     计算文件大小函数(保留两位小数),Size为字节大小
        /// </summary>
        /// <param name="size">初始文件大小</param>
        /// <returns></returns>
        public static string CountSize(long Size)
        {
            string strSize = "";
            long factSize = 0;
            factSize = Size;
            // Binary units with two decimals. For example, 1536 gives 1.50 K and 5,242,880 gives
            // 5.00 M. Values under 1024, including negatives, take the Byte branch, so 0 gives
            // 0.00 Byte.
            if (factSize < 1024.00)
                strSize = factSize.ToString("F2") + " Byte";
            else if (factSize >= 1024.00 && factSize < 1048576)
                strSize = (factSize / 1024.00).ToString("F2") + " K";
            else if (factSize >= 1048576 && factSize < 1073741824)
                strSize = (factSize / 1024.00 / 1024.00).ToString("F2") + " M";
            else if (factSize >= 1073741824)
                strSize = (factSize / 1024.00 / 1024.00 / 1024.00).ToString("F2") + " G";
            return strSize;
        }

        /// <summary>
        /// Maps known Store IDs to fixed kind numbers; any other ID gives 0.
        /// </summary>
        public static int GetMicroSoftStoreProductKind(StoreProduct product)
        {
            int kind = 0;
            switch (product.StoreId)
            {
                case "9MTCMCS74FDL":
                    kind = 1;
                    break;
                case "9PCGHQZHT4W8":
                    kind = 3;
                    break;
                case "9N6DDL5BP248":
                    kind = 12;
                    break;
                case "9N9H2F33HRBK":
                    kind = 13;
                    break;
                default:
                    break;
            }
            return kind;
        }
        /// <summary>
        /// 获取本机内网IP
        /// </summary>
        /// <returns></returns>
        public static IPAddress GetInternalIP()
        {
            // Returns the first IPv4 unicast address in interface enumeration order. No interface
            // is skipped by type or state. Returns null when no interface has an IPv4 address.
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var netInterface in interfaces)
            {
                foreach (var ipInterface in netInterface.GetIPProperties().UnicastAddresses)
                {
                    if (ipInterface.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ipInterface.Address;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the enum member's DescriptionAttribute text, or the member name when the member
        /// has none.
        /// </summary>
        public static string GetDescription(TorlaVexPriceEnum dsp)
        {
            string result = dsp.ToString();
            FieldInfo T = dsp.GetType().GetField(result);
            object[] objs = T.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (objs.Length == 0) return result;
            DescriptionAttribute d = (DescriptionAttribute)objs[0];
            return d.Description;
        }
        /// <summary>
        /// Same lookup as the TorlaVexPriceEnum overload, for the channel enum.
        /// </summary>
        public static string GetDescription(PayServicesPlatform dsp)
        {
            string result = dsp.ToString();
            FieldInfo T = dsp.GetType().GetField(result);
            object[] objs = T.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (objs.Length == 0) return result;
            DescriptionAttribute d = (DescriptionAttribute)objs[0];
            return d.Description;
        }
        /// <summary>
        /// Sets Silent on the WebBrowser's underlying ActiveX browser through reflection and late
        /// binding. It returns without change when the private field is absent or the ActiveX
        /// object has not been created yet.
        /// </summary>
        public static void SuppressScriptErrors(this WebBrowser webBrowser, bool hide)
        {
            FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2",
                BindingFlags.Instance | BindingFlags.NonPublic);
            if (fi == null) return;
            var browser = fi.GetValue(webBrowser);
            if (browser == null) return;
            browser.GetType().InvokeMember("Silent",
                BindingFlags.SetProperty, null, browser, new object[] { hide });
        }
        /// <summary>
        /// Percent-encodes every UTF-8 byte, letters included, as two lowercase hex digits. For
        /// example, "A" gives "%41" and a tab gives "%09".
        /// </summary>
        public static string UrlEncode(string str)
        {
            StringBuilder builder = new StringBuilder();
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append("%" + bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }
        /// <summary>
        /// POSTs data as UTF-8 with the given content type and returns the response body read as
        /// UTF-8. Each call uses a fresh cookie container and no keep-alive, so no cookies or
        /// connections carry between calls.
        /// </summary>
        public static string SendHttpRequest(string url, string data, string contentType)
        {
            StreamReader _sr = null;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.CookieContainer = new CookieContainer();
                request.KeepAlive = false;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                request.ContentType = contentType;
                byte[] byteData = UTF8Encoding.UTF8.GetBytes(data);
                // ContentLength is the UTF-8 byte count, not the character count. It must be set
                // before the request stream is opened.
                request.ContentLength = byteData.Length;
                Stream _requestStream = request.GetRequestStream();
                _requestStream.Write(byteData, 0, byteData.Length);
                _requestStream.Close();

                var response = (HttpWebResponse)request.GetResponse();
                Stream _responseStream = response.GetResponseStream();
                _sr = new StreamReader(_responseStream, Encoding.UTF8);
                string content = _sr.ReadToEnd();
                _sr.Close();
                return content;
            }
            catch (WebException WE)
            {
                // A failure with no response (DNS, refused connection, timeout) is rethrown as is.
                if (WE.Response == null) throw;
                string result = "";
                using (WebResponse response = WE.Response)
                {
                    using (Stream data1 = response.GetResponseStream())
                    using (var reader = new StreamReader(data1))
                    {
                        result = reader.ReadToEnd();
                    }
                }
                throw new Exception(result);
            }
            finally
            {
                // Closing the reader a second time after the normal path has no effect.
                if (_sr != null)
                {
                    _sr.Close();
                }
            }
        }

        /// <summary>
        /// Sends a GET request and returns the body. The query is built as key=value pairs joined
        /// by &amp; in dictionary order.
        /// </summary>
        public static string Get(string url, Dictionary<string, string> dic)
        {
            string result = "";
            Stream _responseStream = null;
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            // An empty dictionary leaves the URL unchanged, with no trailing ?.
            if (dic.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (var item in dic)
                {
                    if (i > 0)
                        builder.Append("&");
                    // Keys and values are appended as given, without encoding, so callers must
                    // pass them already encoded.
                    builder.AppendFormat("{0}={1}", item.Key, item.Value);
                    i++;
                }
            }
            var request = (HttpWebRequest)WebRequest.Create(builder.ToString());
            var response = (HttpWebResponse)request.GetResponse();
            _responseStream = response.GetResponseStream();
            using (var streamReader = new StreamReader(_responseStream))
            {
                result = streamReader.ReadToEnd();
            }
            return result;
        }

        /// <summary>
        /// Round-trips the GDI+ bitmap through PNG bytes to produce a WPF image.
        /// </summary>
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image stays valid after
                // the using block disposes the MemoryStream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();
                // A frozen image is read-only and can be used from threads other than the one that
                // made it.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }
        /// <summary>
        /// 生成二维码
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap Code(string msg, int version, int pixel)
        {
            QRCodeGenerator QRGenerator = new QRCoder.QRCodeGenerator();
            // Error correction level H, UTF-8 forced with a BOM and the UTF-8 ECI mode, at the
            // requested QR version.
            QRCodeData QRcodeData = QRGenerator.CreateQrCode(msg, QRCodeGenerator.ECCLevel.H, true, true, QRCodeGenerator.EciMode.Utf8, version);
            QRCode QR_code = new QRCode(QRcodeData);
            // pixel is the pixel size of one module. No icon is drawn, so the icon size and border
            // arguments have no effect. Quiet zones are drawn, so the image has a white margin.
            System.Drawing.Bitmap result_Style_1 = QR_code.GetGraphic(pixel, System.Drawing.Color.Black, System.Drawing.Color.White,
                                                                    null, 32, 2, true);
            return result_Style_1;
        }
        /// <summary>
        /// md5加密内容
        /// </summary>
        /// <param name="source">要加密的字符串</param>
        /// <returns></returns>
        public static string GetMD5WithString(string source)
        {
            // Hashes the UTF-8 bytes of source and writes each of the 16 bytes as two lowercase
            // hex digits, giving 32 characters.
            MD5CryptoServiceProvider md5Hash = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(source);
            byte[] outBytes = md5Hash.ComputeHash(bytes, 0, bytes.Length);
            md5Hash.Clear();
            string outString = string.Empty;
            for (int i = 0; i < outBytes.Length; i++)
            {
                // PadLeft keeps leading zeros, so byte 0x0A gives "0a", not "a".
                outString += Convert.ToString(outBytes[i], 16).PadLeft(2, '0');
            }
            outString = outString.PadLeft(32, '0');
            return outString;
        }
        /// <summary>
        /// 获取sign
        /// </summary>
        /// <param name="noncestr"></param>
        /// <param name="timestamp"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetSign(string noncestr, string timestamp, string key)
        {
            // The field order and names are fixed. The server can only match the sign if it builds
            // the same string and upper-cases the MD5 hex the same way.
            string stringA = string.Format("noncestr={0}&timestamp={1}&key={2}", noncestr, timestamp, key);
            stringA = GetMD5WithString(stringA).ToUpper();
            return stringA;
        }
        #region 时间戳转换
        /// <summary>
        ///获取当前时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp()
        {
            // Whole seconds since 1970-01-01 as a decimal string. Convert.ToInt64 rounds the
            // fractional seconds to the nearest integer.
            return Convert.ToInt64((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        #endregion

        /// <summary>
        /// Adds every file under dir to list, recursing depth-first. A folder's own files come
        /// before those of its subfolders. A missing folder adds nothing and does not throw.
        /// </summary>
        public static void Director(string dir, List<FileInfo> list)
        {
            var d = new DirectoryInfo(dir);
            if (!d.Exists) return;
            var fs = d.GetFiles();
            var ds = d.GetDirectories();
            foreach (FileInfo f in fs)
            {
                list.Add(f);
            }
            foreach (DirectoryInfo f in ds)
            {
                Director(f.FullName, list);
            }
        }
        /// <summary>
        /// Horizontal screen DPI over the 96-DPI baseline. For example, 144 DPI gives 1.5 and 120
        /// DPI gives 1.25.
        /// </summary>
        public static double DpiRatio()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                double result = graphics.DpiX / 96;
                return (result);
            }
        }

        /// <summary>
        /// 获取磁盘剩余空间大小，单位GB
        /// </summary>
        /// <param name="str_HardDiskName">磁盘名称,如C:</param>
        /// <returns></returns>
        public static long GetHardDiskSpace(string str_HardDiskName)
        {
            // Integer division gives whole GiB, rounded down. For example, 5.9 GiB free returns 5.
            long totalSize = 0;
            var drives = DriveInfo.GetDrives();
            foreach (var drive in drives)
            {
                // Compared exactly with DriveInfo.Name. When no drive matches, the result stays 0.
                if (drive.Name == str_HardDiskName)
                {
                    totalSize = drive.TotalFreeSpace / (1024 * 1024 * 1024);
                }
            }
            return (totalSize);
        }
        /// <summary>
        /// Free space counted in 100 MiB blocks, then divided by 60, both rounded down. Returns 0
        /// when no drive matches.
        /// </summary>
        public static float GetExpectedTime(string str_HardDiskName)
        {
            long totalSize = 0;
            var drives = DriveInfo.GetDrives();
            foreach (var drive in drives)
            {
                if (drive.Name == str_HardDiskName)
                {
                    // Example: 60 GiB free is 61,440 MiB, which gives 614 blocks; 614 / 60 gives
                    // 10.
                    totalSize = drive.TotalFreeSpace / (100 * 1024 * 1024);
                    totalSize /= 60;
                }
            }
            return (totalSize);
        }

        #region ffmpeg



        /// <summary>
        /// Runs for each stderr line of the InitResolution ffmpeg run and forwards progress lines
        /// to InitResolutionProgress.
        /// </summary>
        static void GetInitResolutionProgress(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                // Only ffmpeg's progress lines contain both frame and time=, so banner and
                // stream-info lines are ignored.
                if (e.Data.Contains("frame") && e.Data.Contains("time="))
                {
                    // Takes the text after the first time= up to the next space. For example,
                    // "frame=  120 fps=30 time=00:00:04.00 bitrate=..." gives "00:00:04.00", which
                    // parses to 4 seconds.
                    var times = e.Data.Split(new[] { "time=" }, 2, StringSplitOptions.RemoveEmptyEntries)[1];
                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (var item in times)
                    {
                        if (item == ' ')
                        {
                            break;
                        }
                        stringBuilder.Append(item);
                    }
                    // Values TimeSpan cannot parse are dropped without raising progress.
                    if (TimeSpan.TryParse(stringBuilder.ToString(), out TimeSpan time))
                    {
                        InitResolutionProgress.Invoke(time);
                    }
                }
            }
        }
        /// <summary>
        /// 初始化视频大小
        /// </summary>
        /// <param name="video"></param>
        /// <param name="resolutionX"></param>
        /// <param name="resolutionY"></param>
        public static void InitResolution(string video, string resolutionX, string resolutionY)
        {
            // Output goes to a random name in the same folder with the same extension. The
            // original path can then be overwritten once ffmpeg finishes.
            var outPutVideoPath = Path.Combine(Path.GetDirectoryName(video), Path.ChangeExtension(Path.GetRandomFileName(), Path.GetExtension(video)));
            var ffmpeg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"ffmpeg.exe");
            // When ffmpeg.exe is absent, the call does nothing and the video keeps its size.
            if (File.Exists(ffmpeg))
            {
                ProcessStartInfo start = new ProcessStartInfo(ffmpeg);
                start.UseShellExecute = false; // 是否使用操作系统shell启动                  
                start.WindowStyle = ProcessWindowStyle.Hidden; // 不显示dos程序窗口)
                start.CreateNoWindow = true; // 不显示程序窗口
                start.RedirectStandardOutput = true;//重定向标准输出；
                start.RedirectStandardInput = true;//重定向标准输入；
                start.RedirectStandardError = true;
                Process pro = new Process();
                // Scales to resolutionX by resolutionY, with both passed to ffmpeg as given.
                start.Arguments = string.Format("-i \"{0}\" -vf scale={1}:{2} -threads 5 -preset ultrafast \"{3}\"", video, resolutionX, resolutionY, outPutVideoPath);
                pro.ErrorDataReceived += GetInitResolutionProgress;
                pro.StartInfo = start;
                pro.Start();
                pro.BeginErrorReadLine();
                // Blocks the caller until ffmpeg exits, so progress callbacks arrive while this
                // call is running.
                pro.WaitForExit();
                pro.Close();
                pro.Dispose();
                // The original file is replaced only when ffmpeg produced output. If it produced
                // none, the original is left as it was.
                if (File.Exists(outPutVideoPath))
                {
                    File.Copy(outPutVideoPath, video, true);
                    File.Delete(outPutVideoPath);
                }
            }
        }

        /// <summary>
        /// Same parsing as GetInitResolutionProgress, forwarded to CompoundProgress for the
        /// Compound run.
        /// </summary>
        static void GetCompoundProgress(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                if (e.Data.Contains("frame") && e.Data.Contains("time="))
                {
                    var times = e.Data.Split(new[] { "time=" }, 2, StringSplitOptions.RemoveEmptyEntries)[1];
                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (var item in times)
                    {
                        if (item == ' ')
                        {
                            break;
                        }
                        stringBuilder.Append(item);
                    }
                    if (TimeSpan.TryParse(stringBuilder.ToString(), out TimeSpan time))
                    {
                        CompoundProgress.Invoke(time);
                    }
                }
            }
        }
        /// <summary>
        /// 合成视频音频
        /// </summary>
        /// <param name="video"></param>
        /// <param name="audio"></param>
        /// <param name="output"></param>
        public static void Compound(string video, string audio, string output)
        {
            // Without an audio file, ffmpeg is not run: the video is copied to output and the
            // source video is deleted.
            if (File.Exists(audio))
            {
                var ffmpeg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"ffmpeg.exe");
                ProcessStartInfo start = new ProcessStartInfo(ffmpeg);
                start.UseShellExecute = false; // 是否使用操作系统shell启动                  
                start.WindowStyle = ProcessWindowStyle.Hidden; // 不显示dos程序窗口)
                start.CreateNoWindow = true; // 不显示程序窗口
                start.RedirectStandardOutput = true;//重定向标准输出；
                start.RedirectStandardInput = true;//重定向标准输入；
                start.RedirectStandardError = true;
                Process pro = new Process();
                // The video stream is copied rather than re-encoded while the audio is encoded. -y
                // overwrites an existing output file.
                start.Arguments = string.Format("-i \"{0}\" -i \"{1}\" -vcodec copy -scodec copy -y -threads 5 -preset ultrafast -strict -2 \"{2}\"", video, audio, output);
                pro.StartInfo = start;
                pro.ErrorDataReceived += GetCompoundProgress;
                pro.Start();
                pro.BeginErrorReadLine();
                pro.WaitForExit();
                pro.Close();
                pro.Dispose();
                // Both inputs are deleted only after the output file exists. A failed mux leaves
                // them in place.
                if (File.Exists(output))
                {
                    File.Delete(video);
                    File.Delete(audio);
                }
            }
            else
            {
                File.Copy(video, output, true);
                File.Delete(video);
            }
        }

        /// <summary>
        /// Same parsing as GetInitResolutionProgress, forwarded to Convert2GifProgress for the GIF
        /// run.
        /// </summary>
        static void GetConvert2GifProgress(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                if (e.Data.Contains("frame") && e.Data.Contains("time="))
                {
                    var times = e.Data.Split(new[] { "time=" }, 2, StringSplitOptions.RemoveEmptyEntries)[1];
                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (var item in times)
                    {
                        if (item == ' ')
                        {
                            break;
                        }
                        stringBuilder.Append(item);
                    }
                    if (TimeSpan.TryParse(stringBuilder.ToString(), out TimeSpan time))
                    {
                        Convert2GifProgress.Invoke(time);
                    }
                }
            }
        }
        /// <summary>
        /// 转换gif
        /// </summary>
        /// <param name="video"></param>
        /// <param name="outPutGif"></param>
        public static void ConvertGif(string video, string outPutGif)
        {
            var ffmpeg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"ffmpeg.exe");
            ProcessStartInfo start = new ProcessStartInfo(ffmpeg);
            start.UseShellExecute = false; // 是否使用操作系统shell启动                  
            start.WindowStyle = ProcessWindowStyle.Hidden; // 不显示dos程序窗口)
            start.CreateNoWindow = true; // 不显示程序窗口
            start.RedirectStandardOutput = true;//重定向标准输出；
            start.RedirectStandardInput = true;//重定向标准输入；
            start.RedirectStandardError = true;
            // ffmpeg picks the GIF encoder from the output file's extension and uses its default
            // settings.
            start.Arguments = string.Format("-i \"{0}\" \"{1}\"", video, outPutGif);
            Process pro = new Process();
            pro.StartInfo = start;
            pro.ErrorDataReceived += GetConvert2GifProgress;
            pro.Start();
            pro.BeginErrorReadLine();
            pro.WaitForExit();
            pro.Close();
            pro.Dispose();
            // On success, Explorer opens with the GIF selected and the source video is deleted. If
            // no GIF appears, the video is kept.
            if (File.Exists(outPutGif))
            {
                System.Diagnostics.Process.Start(@"Explorer.exe", string.Format(" /select, {0}", outPutGif));
                File.Delete(video);
            }
        }

        /// <summary>
        /// 开始录制
        /// </summary>
        /// <param name="output"></param>
        /// <param name="framerate"></param>
        /// <param name="region"></param>
        /// <param name="resolution"></param>
        /// <param name="isMouseShow"></param>
        /// <returns></returns>
        public static Process StartRecording(string output, string framerate, System.Drawing.Rectangle region, string resolution, string isMouseShow)
        {
            var ffmpeg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"ffmpeg.exe");
            ProcessStartInfo start = new ProcessStartInfo(ffmpeg);
            start.UseShellExecute = false;// 是否使用操作系统shell启动                  
            start.WindowStyle = ProcessWindowStyle.Hidden; // 不显示dos程序窗口)
            start.CreateNoWindow = true; // 不显示程序窗口
            start.RedirectStandardOutput = true;//重定向标准输出；
            start.RedirectStandardInput = true;//重定向标准输入；
            start.RedirectStandardError = true;
            Process pro = new Process();
            // Captures the desktop region with gdigrab at the given frame rate and scales it to
            // resolution. Output is H.264 in yuv420p at 10000k. isMouseShow is placed verbatim
            // before -i, so it must be valid ffmpeg option text or empty.
            start.Arguments = string.Format("-f gdigrab -framerate {0} -offset_x {1} -offset_y {2} -video_size {3} {4} -i desktop -s {5} -pix_fmt yuv420p -c:v h264 -b:v 10000k \"{6}\"", framerate, region.X, region.Y, string.Format("{0}x{1}", region.Width, region.Height), isMouseShow, resolution, output);
            pro.StartInfo = start;
            // stderr is read asynchronously and discarded, which keeps the redirected pipe from
            // filling during a long recording.
            pro.ErrorDataReceived += ErrorDataReceived;
            pro.Start();
            pro.BeginErrorReadLine();
            // Returns without waiting. The caller owns the running process and its redirected
            // stdin, and must end and dispose it.
            return pro;
        }
        static void ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            
        }

        #endregion
    }
}
