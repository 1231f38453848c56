using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Services.Store;
using Windows.System;

namespace MicrosoftStoreServices.Shared
{

    public class StoreHelper
    {
        /// <summary>
		/// 授权上下文
		/// </summary>
        public static StoreContext storeContext { get; set; } = null;

        /// <summary>
        /// 获取微软账户信息
        /// </summary>
        /// <returns></returns>
        public static async Task<MicrosoftUserInfo> InitializeUserInfoAsync()
        {
            MicrosoftUserInfo newUserInfo = new MicrosoftUserInfo();
            var allUsers = (await User.FindAllAsync()).ToArray();
            User user = null;

            foreach (var potentialUser in allUsers)
            {
                if (potentialUser.AuthenticationStatus != UserAuthenticationStatus.Unauthenticated)
                {
                    user = potentialUser;
                    break;
                }
            }

            if (user != null)
            {
                string firstName = await user.GetPropertyAsync(KnownUserProperties.FirstName) as string;
                string lastName = await user.GetPropertyAsync(KnownUserProperties.LastName) as string;
                newUserInfo.UserName = firstName + " " + lastName;
                newUserInfo.CurrentUser = user;
            }

            return newUserInfo;
        }

        /// <summary>
        /// 将窗体上下文对象指向授权服务中
        /// </summary>
        /// <param name="intPtr"></param>
        public static void InitOwernWindow(nint intPtr)
        { 
            WinRT.Interop.InitializeWithWindow.Initialize(storeContext, intPtr);
        }

        /// <summary>
        /// 初始化授权服务[组件Store Services SDK and UWP APIs]
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static StoreContext InitStoreServices(MicrosoftUserInfo user)
        {
            storeContext = StoreContext.GetForUser(user.CurrentUser);
            user.IsStoreServiceLoading = true;
            return storeContext;
        }

        /// <summary>
        /// 订阅授权服务
        /// </summary>
        /// <returns></returns>
        public static async Task<StoreLicense> CheckUserSubscribesStatus()
        {
            try
            {
                var appLicense = await StoreHelper.storeContext.GetAppLicenseAsync();
                var dic = appLicense.AddOnLicenses.Where(v => v.Value != null).OrderByDescending(x => x.Value.ExpirationDate.DateTime);
                if (dic.First().Value.IsActive && dic.First().Value.ExpirationDate.DateTime >= System.DateTime.Today)
                    return dic.First().Value;
            }
            catch (System.Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("授权信息异常:" + ex);
#endif
            }

            return null;
        }

        /// <summary>
        /// 获取应用中的订阅集合
        /// </summary>
        /// <returns></returns>
        public static async Task<Dictionary<string, StoreProduct>> GetAppSubscribes()
        {
            Dictionary<string, StoreProduct> dic = new Dictionary<string, StoreProduct>();
            var result = await storeContext.GetAssociatedStoreProductsAsync(new string[] { "Durable", "Consumable", "Subscription" });

            foreach (var item in result.Products.OrderByDescending((x) => x.Value.Skus[0].CustomDeveloperData))
            {
                var product = item.Value;
                dic.Add(item.Key, product);
            }
            return dic;
        }
        [ComImport]
        [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IInitializeWithWindow
        {
            void Initialize(nint hwnd);
        }
    }
}
