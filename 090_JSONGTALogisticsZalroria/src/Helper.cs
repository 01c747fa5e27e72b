/*
 * Holds the service endpoint addresses and ensures a login key is stored for this carrier, showing
 * the login dialog when none is stored.
 */
namespace JSON.GTA.Logistics.Zalroria
{
    public static class Helper
    {
        public static readonly string GetChannelUrl = "http://www.zalroria.cn/get_channel.asp";
        public static readonly string SbPost = "http://www.zalroria.cn/api_order.asp";
        public static readonly string GetCountryUrl = "http://www.zalroria.cn/get_country.asp";
        public static readonly string GetPrintUrl = "http://www.zalroria.cn/get_pdf.asp";
        /// <summary>
        /// Returns true at once when the first stored value is non-blank. Otherwise it returns the
        /// login dialog's result, which is true only after a key was saved.
        /// </summary>
        public static bool ValidationLogin()
        {
            var logisticsInfo = CusIdAndToken();
            if (logisticsInfo != null && logisticsInfo.Length >= 1 && !string.IsNullOrWhiteSpace(logisticsInfo[0]))
            {
                return true;
            }
            else
            {
                return LoginWindow.ShowWindow();
            }
        }

        public static string[] CusIdAndToken()
        {
            return LogisticsClientHelper.Read(LogisticsCompany.Zalroria);
        }
    }
}
