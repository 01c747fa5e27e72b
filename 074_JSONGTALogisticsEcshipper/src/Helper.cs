namespace JSON.GTA.Logistics.Ecshipper
{
    /// <summary>
    /// Static entry points for the courier API. The stored login is a two-element array: key first,
    /// customer code second.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Passes without a prompt only when both stored values are present. Otherwise it returns
        /// the result of the login dialog.
        /// </summary>
        public static bool ValidationLogin()
        {
            string[] loginInfo = LogisticsClientHelper.Read(LogisticsCompany.Ecs);
            if (((loginInfo != null) && (loginInfo.Length == 2)) && (!string.IsNullOrWhiteSpace(loginInfo[0]) && !string.IsNullOrWhiteSpace(loginInfo[1])))
            {
                return true;
            }
            return LoginWindow.ShowWindow();
        }

        public static readonly string getallshipway = "http://203.0.113.10/zeus-api/user/api/product/list";
        public static readonly string addorupdateorder = "http://203.0.113.10/zeus-api/user/api/order/apply";
        public static readonly string printorder = "http://203.0.113.10/zeus-api/user/api/order/print";
        public static readonly string logisticsOrderNo = "http://203.0.113.10/zeus-api/user/api/order/";
        /// <summary>
        /// 获取跟踪号
        /// </summary>
        public static readonly string applytracking = "http://203.0.113.11/webservices/userapi/applytracking";
        public static readonly string deleteorder = "http://203.0.113.11/webservices/userapi/deleteorder";
    }
}
