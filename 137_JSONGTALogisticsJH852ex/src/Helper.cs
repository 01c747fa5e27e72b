/*
 * Holds the service endpoints and the stored login pair for this logistics provider.
 * ValidationLogin makes sure a usable account and key exist before a request is sent, and prompts
 * for them when they are missing.
 */
namespace JSON.GTA.Logistics.JH852ex
{
    public static class Helper
    {
        /// <summary>
        /// 852物流服务获取物流方式URI
        /// </summary>
        public static readonly string GetLogisticsWaysUri = "http://www.852ex.cn/rest1.1/product/query";

        /// <summary>
        /// 852物流服务创建订单服务URI
        /// </summary>
        public static readonly string GetCreateOrderUri = "http://www.852ex.cn/rest1.1/order/create";

        public static string[] GetCusPas()
        {
            return LogisticsClientHelper.Read(LogisticsCompany.JH852ex);
        }

        public static bool ValidationLogin()
        {
            var cups = GetCusPas();
            // Both stored entries, account then key, must be present and non-blank; otherwise the
            // login dialog is shown, and its outcome becomes the result, true only when the user
            // confirmed and the values were saved.
            if (cups != null && cups.Length == 2 && !string.IsNullOrWhiteSpace(cups[0]) && !string.IsNullOrWhiteSpace(cups[1]))
            {
                return true;
            }
            else
            {
                return LoginWindow.ShowWindow();
            }
        }
    }
}
