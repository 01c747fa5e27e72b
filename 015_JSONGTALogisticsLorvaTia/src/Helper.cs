/*
 * Holds the LorvaTia service endpoints, the saved client account, and helpers for building signed
 * requests: a millisecond timestamp, a lowercase hex MD5, and the text for each numeric
 * ReturnValue. The endpoint strings are fixed the first time the class is used, because they are
 * static readonly fields built from LogisticsServer.GetUri. The account is read from
 * LogisticsClientHelper on every call, so a value just saved by the input window is seen at once.
 * ValidationLogin falls back to that window when no complete account is saved, so callers use it
 * before they send anything.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace JSON.GTA.Logistics.LorvaTia
{
    /// <summary>
    /// 正东(LorvaTia)扭门系统的地址、签名与账号(客户Id、授权密钥，保存在 Logistics/Config/LorvaTia.config)
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// 服务器地址(设置了 appSettings LogisticsServerUri 时换成该地址)
        /// </summary>
        public static readonly string ServiceUri = LogisticsServer.GetUri("http://115.29.249.73:80/");

        /// <summary>
        /// Every request goes to this DoApp address, including label requests, since GetLabel is
        /// the same string.
        /// </summary>
        public static readonly string doApp = ServiceUri + "cgi-bin/EmsData.dll?DoApp";

        /// <summary>
        /// 生成标签(sGetLabel)，与其它请求同一地址
        /// </summary>
        public static readonly string GetLabel = doApp;

        /// <summary>
        /// 服务器支持的标签类型列表(GET)
        /// </summary>
        public static readonly string LabelUrl = ServiceUri + "cgi-bin/EmsData.dll?LabelList";

        /// <summary>
        /// 时间戳的起点为 1970-01-01 08:00(北京时间)
        /// </summary>
        private static readonly DateTime _startDate = new DateTime(1970, 1, 1, 8, 0, 0);

        /// <summary>
        /// 保存的[客户Id, 授权密钥]，两项都不为空时才返回，否则为 null
        /// </summary>
        public static string[] GetClientAccount()
        {
            // Read may return null or an array of any length. Only exactly two non-blank entries
            // count as an account: client id first, key second. Anything else gives null.
            var account = LogisticsClientHelper.Read(LogisticsCompany.LorvaTia);
            if (account != null && account.Length == 2 && !string.IsNullOrWhiteSpace(account[0]) && !string.IsNullOrWhiteSpace(account[1]))
            {
                return account;
            }
            return null;
        }

        public static long ToTimestamp()
        {
            // Whole milliseconds from _startDate to the current UTC time, with the fraction
            // dropped by the cast. The server rejects values outside its sync window with
            // ReturnValue -720.
            return (long)(DateTime.UtcNow - _startDate).TotalMilliseconds;
        }

        /// <summary>
        /// 小写十六进制的MD5
        /// </summary>
        public static string GenMD5(string data, Encoding encoding)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                // The text is turned into bytes with the given encoding before hashing, so the
                // caller must use the same encoding the server signs with. Each of the 16 bytes
                // becomes two lowercase hex digits, which gives the 32 characters the server
                // checks (-730).
                foreach (var b in md5.ComputeHash(encoding.GetBytes(data)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 扭门系统的返回值(ReturnValue)对应的说明
        /// </summary>
        public static string GetErrorMessage(string returnValue)
        {
            // Codes not listed here fall to the default message, including positive ones, unlisted
            // negatives and null.
            switch (returnValue)
            {
                case "0": return "没有结果或零处理";
                case "-1": return "唯一性字段值重复，操作失败";
                case "-2": return "记录不存在，操作失败";
                case "-3": return "未提供必须的请求参数，操作失败";
                case "-4": return "请求不支持，版本错误或请求未实现";
                case "-7": return "安全效验失败，不是配置的IP或数字签名错误";
                case "-8": return "未获授权";
                case "-9": return "EMSDate.dll程序错误，通常为数据库查询失败";
                case "-14": return "未提供快递类别(cEmsKind)";
                case "-15": return "未定义快递类别的转单获取";
                case "-710": return "iCID错误，未提供或小于1";
                case "-711": return "iCID错误，客户不存在";
                case "-720": return "TimeStamp 错误，超出了同步阈值";
                case "-730": return "MD5 错误，长度不是32字符";
                case "-731": return "MD5 错误，不匹配";
                default: return "未知错误";
            }
        }

        /// <summary>
        /// 有账号时为 true，否则请用户输入
        /// </summary>
        public static bool ValidationLogin()
        {
            // The check short-circuits, so the window appears only when no complete account is
            // saved, and its dialog result becomes the answer.
            return GetClientAccount() != null || InputClientAccount.ShowWindow();
        }
    }
}
