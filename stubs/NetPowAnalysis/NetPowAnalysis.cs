/*
 * Stand-in for NetPowAnalysis, an outside analytics service that no registry serves. It keeps
 * only the members the recorder calls and writes each report to the trace output instead of
 * sending it to the service.
 */
using System;
using System.Diagnostics;

namespace NetPowAnalysis
{
    /// <summary>
    /// The sales channels, one per PayServicesPlatform name.
    /// </summary>
    public enum DataServicesPlatform
    {
        Onlinedown,
        _360,
        Tencent,
        Lenovo,
        Kingsoft,
        HUAWEI,
        Official,
        Put,
        MicrosoftStore
    }

    public static class NetPowAnalysisManager
    {
        public static void ReportException(Exception exception)
        {
            Trace.WriteLine("NetPowAnalysis exception: " + exception);
        }

        public static void ReportAppLaunch(string packageName, string appVersion, DataServicesPlatform platform, long installTime, long updateTime)
        {
            Trace.WriteLine($"NetPowAnalysis launch: {packageName} {appVersion} {platform} {installTime} {updateTime}");
        }

        public static void ReportPurchase(Enum category, int amount, string currency, string payment, string orderNumber, bool succeeded)
        {
            Trace.WriteLine($"NetPowAnalysis purchase: {Convert.ToInt32(category)} {amount} {currency} {payment} {orderNumber} {succeeded}");
        }
    }
}

namespace NetPowAnalysis
{
    public static class PurchaseEventParamModel
    {
        /// <summary>
        /// The bought plan, as the callers cast it from a month count or store kind.
        /// </summary>
        public enum PurchaseCategory
        {
        }
    }
}

namespace NetPowAnalysis.MsgModels.PurchaseEventParamModel
{
    /// <summary>
    /// The same category under the namespace the store windows import.
    /// </summary>
    public enum PurchaseCategory
    {
    }
}

namespace NetPowAnalysis.MsgModels.OtherEventParamModel
{
    /// <summary>
    /// Other event kinds; the recorder only imports this namespace.
    /// </summary>
    public enum OtherEventCategory
    {
    }
}
