/*
 * Reads one page of AliExpress platform announcements for a shop. The text of each announcement is
 * split into its body and a trailing link.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 速卖通平台公告等公共接口
    /// </summary>
    public class CommonAPI : QmApiBase
    {
        public CommonAPI(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 一页平台公告；公告内容里最后一个 http 起是链接（Uri），之前是正文（Content）
        /// </summary>
        public List<AliAeAnouncement> QueryAeAnouncement(int page, int pageSize, out int total)
        {
            JObject json = Call(CurrentShop, "api.queryAeAnouncement", Params("page", page, "pageSize", pageSize));
            // Total number of announcements across all pages, used for paging.
            total = Int(json, "totalItem");
            var result = new List<AliAeAnouncement>();
            foreach (JToken item in Items(json, "anouncementList"))
            {
                var anouncement = new AliAeAnouncement
                {
                    AnouncementId = Str(item, "anouncementId"),
                    BusinessType = Str(item, "businessType"),
                    CreateDatetime = Time(item, "createDatetime"),
                };
                string content = Str(item, "content");
                // Example: "Price rules change httpABC" gives Content "Price rules change" and Uri
                // "httpABC". The last "http" is used, so earlier mentions stay in the body. Blank
                // content, or content with no "http", leaves both fields unset.
                int index = string.IsNullOrWhiteSpace(content) ? -1 : content.LastIndexOf("http");
                if (index != -1)
                {
                    anouncement.Content = content.Substring(0, index).Trim();
                    anouncement.Uri = content.Substring(index).Trim();
                }
                result.Add(anouncement);
            }
            return result;
        }
    }
}
