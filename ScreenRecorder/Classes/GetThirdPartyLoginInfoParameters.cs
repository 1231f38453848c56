/*
 * Describes a third-party login request as string fields plus a nested Head holding version code,
 * package name and flavor name; Head is also reused by both payment QR request classes in this
 * namespace.
 */
using ScreenRecorder.Classes;

namespace ScreenRecorder.Classes
{
    public class GetThirdPartyLoginInfoParameters
    {
        public string platformType { get; set; }
        public string aliUserId { get; set; }
        public string loginPlatform { get; set; }
        public string sign { get; set; }
        public string packageName { get; set; }
        public string timestamp { get; set; }
        public string noncestr { get; set; }
        public string openId { get; set; }
        public Head head { get; set; }
    }
    public class Head
    {
        public string versioncode { get; set; }
        public string packagename { get; set; }
        public string flavorName { get; set; }
    }

}
