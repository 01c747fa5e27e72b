/*
 * Holds app-wide fixed values and two helpers. GetImagesByte downloads a list of image URLs one
 * after another with a single WebClient. DatabaseShowMessage pulls the database file out of a
 * connection string and shows it in an error box through UserInterfaceFactory.Message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA
{
    /// <summary>
    /// 全程序共用的固定配置。
    /// </summary>
    public static partial class StaticConfiguration
    {
        /// <summary>
        /// 手工订单所属的虚拟店铺
        /// </summary>
        public static readonly OnlineShop ManualOnlineShop = new OnlineShop(0, ShopType.Ali, string.Empty) { Nickname = "手工订单" };

        /// <summary>
        /// 匹配 HTML 中的 img，组 imgsrc 为其地址
        /// </summary>
        public const string HtmlImgSrc = @"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgsrc>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>";

        /// <summary>
        /// 逐个下载图片；结果按地址索引，下载失败的标为 HasError。
        /// </summary>
        public static Dictionary<string, ImageResult> GetImagesByte(string[] urls)
        {
            var results = new Dictionary<string, ImageResult>();
            using (var client = new WebClient())
            {
                foreach (string url in urls)
                {
                    // A URL that repeats is downloaded only once.
                    if (results.ContainsKey(url))
                        continue;
                    try
                    {
                        results[url] = new ImageResult { Bytes = client.DownloadData(url) };
                    }
                    catch (Exception ex)
                    {
                        // A failure is recorded against its URL and the loop goes on, so one bad
                        // address does not stop the others.
                        results[url] = new ImageResult { HasError = true, Error = ex };
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// 把数据库操作的错误连同出错的数据库文件告诉用户（调用者随后重新抛出）。
        /// </summary>
        public static void DatabaseShowMessage(string message, string connectionString)
        {
            string file = connectionString;
            // Example: "Data Source = orders.db; Pooling=true" gives "orders.db". Without a match,
            // the whole connection string is shown.
            Match match = Regex.Match(connectionString ?? string.Empty, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            if (match.Success)
                file = match.Groups[1].Value.Trim();
            UserInterfaceFactory.Message.ShowErrorMessage(string.Format("数据库操作失败（{0}）：{1}", file, message));
        }
    }
}
