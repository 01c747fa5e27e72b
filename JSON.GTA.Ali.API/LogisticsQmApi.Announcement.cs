/*
 * Fetches a shop's logistics announcements in one call and turns each result_list entry into an
 * announcement-type notice, keeping the order of the response.
 */
using System.Linq;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    public partial class LogisticsQmApi
    {
        /// <summary>
        /// 菜鸟物流公告（aliexpress.logistics.redefining.getlogisticsannouncement），作为首页的公告列出
        /// </summary>
        public GtaNotice[] GetLogisticsGetannouncement(OnlineShop shop)
        {
            JObject json = Call(shop, "aliexpress.logistics.redefining.getlogisticsannouncement", Params());
            // Id is read from anouncement_id. When Time yields null for create_datetime,
            // CreateTime falls back to default(DateTime) instead of staying empty.
            return Items(json, "result_list").Select(a => new GtaNotice
            {
                Id = Int(a, "anouncement_id"),
                NoticeType = GtaNoticeType.Announcement,
                Title = Str(a, "title"),
                Content = Str(a, "content"),
                Url = Str(a, "uri"),
                CreateTime = Time(a, "create_datetime") ?? default(System.DateTime),
            }).ToArray();
        }
    }
}
