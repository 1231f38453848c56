/*
 * The analytics client: after Init and Start it sends each event, exception and satisfaction
 * answer as a Measurement Protocol hit to the tracking id that Init was given. Hits are posted on
 * the thread pool and every failure is dropped, so a call never blocks or breaks its caller;
 * before Init nothing is sent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;

namespace GoogleAnalysis.Shared
{
    /// <summary>
    /// The sales channels, one per PayServicesPlatform name.
    /// </summary>
    public enum DataServicesPlatform
    {
        [Description("WO")]
        Onlinedown,
        [Description("WQ")]
        _360,
        [Description("WT")]
        Tencent,
        [Description("WL")]
        Lenovo,
        [Description("WK")]
        Kingsoft,
        [Description("WH")]
        HUAWEI,
        [Description("WN")]
        Official,
        [Description("WLC")]
        Put,
        [Description("微软应用商店")]
        MicrosoftStore
    }

    public static class AnalysisServices
    {
        private const string COLLECTURL = "https://www.google-analytics.com/collect";
        private static readonly HttpClient client = new HttpClient();
        private static string trackingId;
        private static string appName;
        private static string appVersion;
        private static string clientId;
        private static DataServicesPlatform platform;
        private static bool started;

        public static void Init(string id, string name, string version, DataServicesPlatform dsp)
        {
            trackingId = id;
            appName = name;
            appVersion = version;
            platform = dsp;
        }

        /// <summary>
        /// Opens the session with the machine's system and model.
        /// </summary>
        public static void Start()
        {
            started = true;
            // The system queries are slow, so they run on the thread pool too.
            Task.Run(() => Send(new Dictionary<string, string>
            {
                { "t", "screenview" },
                { "cd", appName },
                { "sc", "start" },
                { "cd1", AnalysisHelpers.GetOperatingSystem() },
                { "cd2", AnalysisHelpers.GetComputerSystemProduct() }
            }));
        }

        public static void SendNewDataBuriedPoint(string action)
        {
            Send(new Dictionary<string, string> { { "t", "event" }, { "ec", appName }, { "ea", action } });
        }

        public static void SendExceptionTrack(string description)
        {
            Send(new Dictionary<string, string> { { "t", "exception" }, { "exd", description }, { "exf", "0" } });
        }

        public static void SendSatisfaction(string answer)
        {
            Send(new Dictionary<string, string> { { "t", "event" }, { "ec", "满意度" }, { "ea", answer } });
        }

        private static void Send(Dictionary<string, string> hit)
        {
            if (!started)
                return;
            Task.Run(async () =>
            {
                try
                {
                    hit["v"] = "1";
                    hit["tid"] = trackingId;
                    // The network card's address identifies the machine across starts.
                    hit["cid"] = clientId ??= AnalysisHelpers.MacAddress;
                    hit["an"] = appName;
                    hit["av"] = appVersion;
                    hit["cd3"] = platform.GetDescription();
                    await client.PostAsync(COLLECTURL, new FormUrlEncodedContent(hit));
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
