/*
 * Stand-in for the account and payment server (price list, third-party login, token login,
 * payment QR codes, account cancellation) and for the WeChat and Alipay sign-in pages, which are
 * billing and sign-in services that are not rebuilt. It checks each request's sign as the server
 * must (MD5 over noncestr, timestamp and the key, upper-cased), keeps its users in memory, and
 * never records a payment, so every account stays unpaid. The sign-in pages offer one link that
 * signs in a stand-in user and leads back to the caller's redirect address with a code.
 *
 * Start: dotnet run --project stubs/PayServer -- http://localhost:5080/ KEY
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PayServer
{
    public class Server
    {
        /// <summary>
        /// The plans the price list offers: month count as buyCount, subject and price.
        /// </summary>
        private static readonly (int buyCount, string subject, double price)[] Plans =
        {
            (1, "一个月", 25), (12, "一年", 98), (13, "永久", 128)
        };

        private readonly string key;
        private readonly HttpListener listener = new HttpListener();
        /// <summary>accessToken to userId, and third-party id to userId.</summary>
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> users = new ConcurrentDictionary<string, string>();

        public Server(string prefix, string key)
        {
            this.key = key;
            listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            Server server = new Server(args[0], args[1]);
            server.Start();
            Console.WriteLine("Stand-in pay server on " + args[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            HttpListenerResponse response = context.Response;
            try
            {
                string page = Answer(context.Request, out object body);
                Write(response, 200, page ?? JsonConvert.SerializeObject(body), page != null ? "text/html" : "application/json");
            }
            catch (ArgumentException e)
            {
                Write(response, 400, JsonConvert.SerializeObject(new { succ = false, statusCode = 400, msg = e.Message }), "application/json");
            }
            response.Close();
        }

        private static void Write(HttpListenerResponse response, int status, string body, string contentType)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.OutputStream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Returns a sign-in page, or null with the JSON body in body.
        /// </summary>
        private string Answer(HttpListenerRequest request, out object body)
        {
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            body = null;
            switch (request.Url.AbsolutePath)
            {
                case "/connect/qrconnect":
                    return SignInPage(query["redirect_uri"] + "?code=" + NewId() + "&state=" + query["state"]);
                case "/sns/oauth2/access_token":
                    body = new { access_token = NewId(), openid = "stand-in-wechat-" + query["appid"] };
                    return null;
                case "/oauth2/publicAppAuthorize.htm":
                    return SignInPage(query["redirect_uri"] + "?auth_code=" + NewId() + "&state=" + query["state"]);
                case "/appPay/api/authorize/callback/alipay":
                    body = new { user_id = "stand-in-alipay-" + query["app_id"] };
                    return null;
            }
            JObject json = JObject.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
            CheckSign(json);
            switch (request.Url.AbsolutePath)
            {
                case "/appPay/api/pay/price/getPrice":
                    string[] ids = json["functionIds"]?.ToObject<string[]>();
                    body = new
                    {
                        succ = true,
                        statusCode = 200,
                        data = Plans.Select((plan, i) => new { functionId = ids?.ElementAtOrDefault(i), plan.buyCount, plan.subject, plan.price, discount = 1.0 }).Take(ids?.Length ?? Plans.Length),
                        time = DateTimeOffset.Now.ToUnixTimeMilliseconds()
                    };
                    break;
                case "/appPay/api/user/info/threePartiesLogin":
                    string thirdPartyId = (string)json["openId"] ?? (string)json["aliUserId"] ?? throw new ArgumentException("no user");
                    body = Login(users.GetOrAdd(thirdPartyId, id => NewId()));
                    break;
                case "/appPay/api/user/info/tokenLogin":
                    if (!tokens.TryRemove((string)json["accessToken"] ?? "", out string userId))
                        throw new ArgumentException("token expired");
                    body = Login(userId);
                    break;
                case "/appPay/api/user/info/theCancellation":
                    if (!tokens.TryRemove((string)json["accessToken"] ?? "", out string cancelled))
                        throw new ArgumentException("token expired");
                    foreach (var user in users.Where(u => u.Value == cancelled).ToList())
                        users.TryRemove(user.Key, out _);
                    body = new { succ = true, statusCode = 200 };
                    break;
                case "/appPay/api/alipay/order/getQrCode":
                    string aliOrder = NewOrder();
                    body = new { succ = true, statusCode = 200, data = new { code = "10000", out_trade_no = aliOrder, qr_code = "standin://alipay/" + aliOrder } };
                    break;
                case "/appPay/api/weixin/order/getQrCode":
                    string wxOrder = NewOrder();
                    body = new { succ = true, statusCode = 200, data = new { outTradeId = wxOrder, code_url = "standin://wechat/" + wxOrder, trade_type = "NATIVE" } };
                    break;
                default:
                    throw new ArgumentException("unknown address " + request.Url.AbsolutePath);
            }
            return null;
        }

        private void CheckSign(JObject json)
        {
            string source = string.Format("noncestr={0}&timestamp={1}&key={2}", json["noncestr"], json["timestamp"], key);
            string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(source)));
            if (sign != (string)json["sign"])
                throw new ArgumentException("sign error");
        }

        /// <summary>
        /// A new token for the user; payments are never recorded, so isR stays false.
        /// </summary>
        private object Login(string userId)
        {
            string token = NewId();
            tokens[token] = userId;
            return new { succ = true, statusCode = "200", data = new { userId, accessToken = token, isR = false, overdue = false }, time = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString() };
        }

        private static string SignInPage(string back)
        {
            return "<html><body><a href=\"" + WebUtility.HtmlEncode(back) + "\">Sign in as the stand-in user</a></body></html>";
        }

        /// <summary>
        /// Short, so that the payment link fits the small QR code the pay window draws.
        /// </summary>
        private static string NewOrder()
        {
            return NewId().Substring(0, 16);
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
