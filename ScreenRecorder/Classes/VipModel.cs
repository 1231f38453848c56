/*
 * Defines request and reply shapes for getting Alipay and WeChat payment QR data. The two requests
 * share the Head type but differ in field names and types, and each reply declares its own nested
 * Data class.
 */
using ScreenRecorder.Classes;

namespace ScreenRecorder.Classes
{
    /// <summary>
    /// 获取支付宝付款二维码消息体
    /// </summary>
    public class GetALiPayQRInfo
    {
        /// <summary>
        /// The amount is held as a string, and vipType here is a string while the WeChat request
        /// uses an int.
        /// </summary>
        public string total_amount { get; set; }
        public string subject { get; set; }
        public string sign { get; set; }
        public string vipType { get; set; }
        public string packageName { get; set; }
        public string app_id { get; set; }
        public string userId { get; set; }
        public string noncestr { get; set; }
        public string timestamp { get; set; }
        public string body { get; set; }
        public Head head { get; set; }
    }
    /// <summary>
    /// 支付宝二维码返回消息体
    /// </summary>
    public class ALiPayQRInfo
    {
        public bool succ { get; set; }
        public int statusCode { get; set; }
        public string msg { get; set; }
        public Data data { get; set; }
        public long time { get; set; }
        /// <summary>
        /// This Data is ALiPayQRInfo.Data, a different type from WechatPayQRInfo.Data despite the
        /// shared name.
        /// </summary>
        public class Data
        {
            public string msg { get; set; }
            public string code { get; set; }
            public string out_trade_no { get; set; }
            public string qr_code { get; set; }
        }
    }

    /// <summary>
    /// 获取微信付款二维码消息体
    /// </summary>
    public class GetWechatPayQRInfo
    {
        public string appid { get; set; }
        public string total_fee { get; set; }
        public string subject { get; set; }
        public int vipType { get; set; }
        public string body { get; set; }
        public string packageName { get; set; }
        public string userId { get; set; }
        public string spbill_create_ip { get; set; }
        public string sign { get; set; }
        public string noncestr { get; set; }
        public string timestamp { get; set; }
        public string attach { get; set; }
        public Head head { get; set; }
    }
    /// <summary>
    /// 微信二维码返回消息体
    /// </summary>
    public class WechatPayQRInfo
    {
        /// <summary>
        /// Unlike ALiPayQRInfo this reply has no msg property, so at this level a caller has only
        /// succ and statusCode.
        /// </summary>
        public bool succ { get; set; }
        public int statusCode { get; set; }
        public Data data { get; set; }
        public long time { get; set; }
        public class Data
        {
            /// <summary>
            /// The trade id is named outTradeId here but out_trade_no in the Alipay reply.
            /// </summary>
            public string outTradeId { get; set; }
            public string code_url { get; set; }
            public string trade_type { get; set; }
            public string prepay_id { get; set; }
        }
    }

}
