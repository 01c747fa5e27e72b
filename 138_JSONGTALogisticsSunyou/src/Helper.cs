/*
 * Holds the carrier endpoint addresses and small shared routines: reading the single stored
 * account key, making sure one exists before a submission by falling back to the login dialog,
 * decoding Base64 label data, and turning a label-service status code into a display message.
 */
using JSON.GTA.ControlLibrary;
using System;

namespace JSON.GTA.Logistics.Sunyou
{
    public static class Helper
    {
        public static readonly string GetPostUrl = "http://api.sunyou.hk/order/create_order.htm ";
        public static readonly string GetChannelUrl = "http://api.sunyou.hk/order/shiptype_list.htm";
        public static readonly string GetPrintUrl = "http://api.sunyou.hk/order/download_label.htm";

        /// <summary>
        /// Returns the stored values only when there is exactly one non-blank entry. Any other
        /// shape, including nothing stored, gives null, so callers treat the account as unset.
        /// </summary>
        public static string[] GetAccount()
        {
            var data = LogisticsClientHelper.Read(LogisticsCompany.Sunyou);
            if (data != null && data.Length == 1 && !string.IsNullOrWhiteSpace(data[0])) return data;
            return null;
        }

        /// <summary>
        /// True at once when a key is stored; otherwise the login dialog's result decides.
        /// </summary>
        public static bool ValidationLogin()
        {
            if (GetAccount() != null) return true;
            return LoginWindow.ShowWindow();
        }

        public static byte[] DecodeBase64(string code)
        {
            return Convert.FromBase64String(code);
        }

        /// <summary>
        /// Code "100" is the success text, "1" to "6" each map to a fixed failure text, and any
        /// other value, null included, falls through to the generic unknown-error text.
        /// </summary>
        public static string GetErrorStr(string stuts)
        {
            switch (stuts)
            {
                case "100": return "获取面单成功！";
                case "1": return "一次最多只获取50个面单！";
                case "2": return "输入的条码不存在,请核对再提交数据！";
                case "3": return "系统检测到你输入的条码有重复,请联系顺友客服！";
                case "4": return "条码数量不一致！";
                case "5": return "物流编码错误,无法打印面单！";
                case "6": return "获取面单失败！";
            }
            return "未知错误！";
        }
    }
}
