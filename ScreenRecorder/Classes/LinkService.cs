/*
 * Opens a web address with the system's default handler on Windows and reports whether the launch
 * was started.
 */
using System;
using System.Runtime.InteropServices;
using Windows.System;

namespace ScreenRecorder.Classes
{
    /// <summary>
    /// 网址跳转
    /// </summary>
    public class LinkService
    {
        public bool Link(string url) {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // The launch is not awaited, so true only means it was started; a null or
                    // malformed url throws here and yields false.
                    Launcher.LaunchUriAsync(new Uri(url));
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
