/*
 * Request and response bodies for the account service. Both requests carry the package name, a
 * nonce, a timestamp and a sign, the same fields that MainWindow's membership check builds as a
 * dictionary. The login response holds only the openid.
 */
namespace ScreenRecorder.Classes
{
    /// <summary>
    /// 获取价格消息体
    /// </summary>
    public class GetTorlaVexPricesModel
    {
        public string packageName { get; set; }
        public string noncestr { get; set; }
        public string timestamp { get; set; }
        public string sign { get; set; }
        public string[] functionIds { get; set; }
    }

    /// <summary>
    /// 注销账号消息体
    /// </summary>
    public class AccountCancellationParameters
    {
        public string accessToken { get; set; }
        public string packageName { get; set; }
        public string noncestr { get; set; }
        public string timestamp { get; set; }
        public string sign { get; set; }
        public Head head { get; set; }
    }

    /// <summary>
    /// 微信登录返回消息体
    /// </summary>
    public class WXLoginResponse
    {
        public string openid { get; set; }
    }
}
