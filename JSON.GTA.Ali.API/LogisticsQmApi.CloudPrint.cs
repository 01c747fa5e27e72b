/*
 * Requests cloud-print waybill data for a batch of online logistics orders in one call. Each
 * PdfsCloudPrint query becomes a JSON object in the warehouse_order_query_d_t_os array, and the
 * print_data string of each returned result_list item is collected in response order.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 云打印要取面单的一个线上物流单：物流单号（LP 号）与打印模板的扩展数据
    /// </summary>
    public class PdfsCloudPrint
    {
        /// <summary>
        /// Sent as international_logistics_id for one query.
        /// </summary>
        public string InternationalLogisticsId { get; set; }

        /// <summary>
        /// Sent unchanged as extend_data next to the id.
        /// </summary>
        public string ExtendData { get; set; }
    }

    public partial interface ILogisticsApi
    {
        /// <summary>
        /// 菜鸟云打印的面单数据（每个物流单一份打印文档的 JSON），isPrintDetail 时含商品明细；
        /// 平台不认识的物流单抛 ApiException
        /// </summary>
        List<string> GetpdfsCloudPrint(OnlineShop shop, bool isPrintDetail, params PdfsCloudPrint[] queries);
    }

    public partial class LogisticsQmApi
    {
        public List<string> GetpdfsCloudPrint(OnlineShop shop, bool isPrintDetail, params PdfsCloudPrint[] queries)
        {
            // A null queries array is treated as empty, so the call still goes out, with an empty
            // list.
            var list = new JArray((queries ?? new PdfsCloudPrint[0]).Select(q => new JObject
            {
                { "international_logistics_id", q.InternationalLogisticsId },
                { "extend_data", q.ExtendData },
            }));
            JObject json = Call(shop, "api.getPdfsByCloudPrint", Params("print_detail", isPrintDetail, "warehouse_order_query_d_t_os", list));
            // The list follows result_list rather than the input, so its length and order are not
            // tied to the queries.
            return Items(json, "result_list").Select(r => Str(r, "print_data")).ToList();
        }
    }
}
