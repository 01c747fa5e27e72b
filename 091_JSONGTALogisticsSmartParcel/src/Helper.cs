/*
 * Holds the service settings: the base address and the endpoints built from it, and access to the
 * stored token and key. It also has a login check that falls back to the login window, and the
 * HMAC signature GetPdfLabel puts on requests. The endpoint paths are appended without a
 * separator, so a configured address needs its trailing slash.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace JSON.GTA.Logistics.SmartParcel
{
    /// <summary>
    /// UBI SmartParcel(WallTech)接口：地址、账号(API令牌、密钥)与请求签名
    /// </summary>
    public static class Helper
    {
        // 服务地址：appSettings SmartParcelServiceUri，未设置时为物流商的地址
        public static readonly string ServiceUri = ConfigurationManager.AppSettings["SmartParcelServiceUri"] ?? "http://smartparcel.chinacloudapp.cn/";

        /// <summary>
        /// 可用的服务(渠道)及其国家
        /// </summary>
        public static readonly string serviceCatalogUrl = ServiceUri + "api/v1/services";

        /// <summary>
        /// 创建订单
        /// </summary>
        public static readonly string createOrderUrl = ServiceUri + "api/v3/orders";

        /// <summary>
        /// 订单的标签(PDF)，{0}为跟踪号
        /// </summary>
        public static readonly string labelUrl = ServiceUri + "api/v3/orders/{0}/label";

        /// <summary>
        /// 保存的[API令牌, 密钥]
        /// </summary>
        public static string[] ApiTokenAndKey()
        {
            // Returns whatever the store holds for this company, so callers check for two
            // non-blank entries themselves.
            return LogisticsClientHelper.Read(LogisticsCompany.SmartParcel);
        }

        public static bool ValidationLogin()
        {
            var account = ApiTokenAndKey();
            // && binds tighter than ||, so a complete stored account returns true at once.
            // Otherwise the login window opens and its result is returned.
            return account != null && account.Length == 2 && !string.IsNullOrWhiteSpace(account[0]) && !string.IsNullOrWhiteSpace(account[1]) || Login();
        }

        private static bool Login()
        {
            return LoginWindow.ShowWindow();
        }

        /// <summary>
        /// WallTech签名：以密钥对文本做HMAC-SHA1，Base64
        /// </summary>
        public static string EncodeAuth(string data, string key)
        {
            // Key and data are both UTF-8 encoded. HMAC-SHA1 yields 20 bytes, so the result is
            // always 28 Base64 characters.
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }
    }
}
