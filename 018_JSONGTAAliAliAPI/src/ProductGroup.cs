/*
 * Fetches one page of product groups for the shop passed in as shop, not for CurrentShop, and maps
 * each JSON entry to an AliProductGroup. The page count and total come back through out
 * parameters. A reply whose errorCode is not 0 gives null with both counts set to 0. A request
 * error that has a description is wrapped in ApiException with the request URL.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using System.Net;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using JSON.GTA.Entity;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Messaging;
using JSON.GTA.Security.AutoLogin;
using JSON.GTA.Exceptions;
using JSON.GTA.Ali.IAli;

namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// ali产品组API
    /// </summary>
    [Authorize]
    public class ProductGroup : ContextBoundObject, IProductGroup, IBaseAliAPI
    {
        /// <summary>
        /// 获取一个产品组列表
        /// </summary>
        /// <param name="pageIndex">当前页码,大于0的自然数</param>
        /// <param name="pageCout">总页数</param>
        /// <param name="totalCount">总记录数</param>
        /// <param name="shop">授权店铺</param>
        /// <returns>ali产品组列表</returns>
        [AutoLogin("shop", new string[] { "CurrentShop" })]
        public IList<AliProductGroup> GetProductGroups(int pageIndex, out int pageCout, out int totalCount, ONLINE_SHOP shop)
        {
            try
            {
                using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(CommonData.GetProductGroupsUrl(shop, pageIndex)))
                {
                    string result = RequestHelper.GetResponseString(response);
                    JObject json = JsonConvert.DeserializeObject(result) as JObject;
                    // errorCode 0 means success; any other code falls through to the zeroed counts
                    // and null result further down.
                    int opResult = Convert.ToInt32(json["errorCode"].ToString());
                    if (opResult == 0)
                    {
                        //当前页
                        int pageNo = Convert.ToInt32(json["currentPage"].ToString());
                        //总记录数
                        totalCount = Convert.ToInt32(json["productGroupCount"].ToString());
                        //总页数
                        pageCout = Convert.ToInt32(json["totalPage"].ToString());
                        // An empty listing returns null rather than an empty list, but pageCout
                        // and totalCount already hold the reply's values.
                        if (totalCount != 0)
                        {
                            IList<AliProductGroup> l = new List<AliProductGroup>();
                            JArray jsons = json["aeProductGroupList"] as JArray;
                            AliProductGroup g;
                            foreach (JToken item in jsons)
                            {
                                g = new AliProductGroup();
                                g.ID = Convert.ToInt32(item["id"].ToString());
                                // gmtCreate is year-through-millisecond digits with no separators,
                                // followed by a UTC offset. Because the text carries an offset,
                                // ParseExact converts it to local time, and the null provider
                                // means the current culture.
                                g.CreateTime = DateTime.ParseExact(item["gmtCreate"].ToString(), "yyyyMMddHHmmssfffzzz", null);
                                // description is optional, while every other field read here must
                                // be present.
                                if (item["description"] != null)
                                {
                                    g.Description = item["description"].ToString();
                                }
                                g.Name = item["name"].ToString();
                                g.MemberSeq = Convert.ToInt64(item["memberSeq"].ToString());
                                g.CompanyId = Convert.ToInt64(item["companyId"].ToString());
                                g.Type = item["type"].ToString();
                                g.IndByAll = Convert.ToDouble(item["indByAll"].ToString());
                                l.Add(g);
                            }
                            return l;
                        }
                        else
                            return null;
                    }
                }
                pageCout = 0;
                totalCount = 0;
                return null;
            }
            catch (UnauthorizedException) { throw; }
            catch (RequestWebException e)
            {
                // An UnauthorizedException was already rethrown unchanged by the handler above,
                // even if it is also a RequestWebException. Other failures are rethrown when they
                // lack a description, and otherwise wrapped with the page URL.
                if (string.IsNullOrEmpty(e.Description)) throw;
                throw new JSON.GTA.Exceptions.ApiException(e.Description, e, APIErrorHander.ParseException,CommonData.GetProductGroupsUrl(shop, pageIndex));
            }
        }

        /// <summary>
        /// 店铺
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get;
            set;
        }
    }
}
