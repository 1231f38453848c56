/*
 * Declares the recorder's shared enumerations: recording state, output format, membership length
 * and payment platform. The last two attach System.ComponentModel Description attributes as
 * display text.
 */
using System.ComponentModel;

namespace ScreenRecorder.Classes
{
    /// <summary>
    /// 录制状态
    /// </summary>
    public enum RecorderState
    {
        Recording,//正在录制
        Paused,//暂停录制
        NotRecording//未录制
    }
    /// <summary>
    /// 视频类型 扩展名
    /// </summary>
    public enum VedioType
    {
        MP4,
        AVI,
        FLV,
        GIF
    }

    /// <summary>
    /// 会员时间
    /// </summary>
    public enum TorlaVexPriceEnum
    {
        /// <summary>
        /// Values count months for mouth, quarter and year. Week holds 7 and perpetual holds 13,
        /// one past year.
        /// </summary>
        [Description("一周")]
        week = 7,
        [Description("一个月")]
        mouth=1,
        [Description("三个月")]
        quarter=3, 
        [Description("一年")]
        year=12,
        [Description("永久")]
        perpetual = 13
    }

   /// <summary>
   /// Values run 0 to 8. Each Description is a short code, except MicrosoftStore's.
   /// </summary>
   public enum PayServicesPlatform
   {
       [Description("WO")]
       Onlinedown=0,

        [Description("WQ")]
        _360 = 1,
        [Description("WT")]
        Tencent = 2,
        [Description("WL")]
        Lenovo = 3,
        [Description("WK")]
        Kingsoft = 4,
        [Description("WH")]
        HUAWEI = 5,
        [Description("WN")]
        Official = 6,
        [Description("WLC")]
        Put = 7,
        [Description("微软应用商店")]
        MicrosoftStore = 8

   }
}
