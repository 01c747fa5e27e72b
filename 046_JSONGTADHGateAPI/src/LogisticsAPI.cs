/*
 * Wraps the platform's online logistics methods for one shop: listing channels, placing an order,
 * looking one up and fetching its label. Each call starts from Helper.CreateSystemDatas with the
 * shop's token, adds a data parameter holding JSON and posts it. GetDHChannel maps the reply into
 * DHOrderChannel objects. The other three pass the caller's JSON through unchanged and return the
 * whole reply; failures come back as the exceptions Helper throws.
 */
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Security.AutoLogin;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace JSON.GTA.DHGate.API
{
    /// <summary>
    /// 物流服务
    /// </summary>
    [Authorize]
    public class  LogisticsAPI
    {

        public LogisticsAPI(OnlineShop currentShop)
        {
            // The shop's AccessToken is read at each call, not here.
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 获取物流渠道
        /// </summary>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public List<DHOrderChannel> GetDHChannel()
        {

            var systemData = Helper.CreateSystemDatas("dh.online.channel.list", "1.0", CurrentShop.AccessToken);
            // The method takes a data parameter; here it carries only the current local time as
            // JSON.
            systemData.Add("data", "{\"time\":\"" + DateTime.Now.ToString("yyyy MM-dd HH:mm:ss") + "\"}");
            var result = Helper.AccessApi(systemData, requestType: "Post");

            // Each item of the data array becomes one DHOrderChannel with all fields read as
            // strings; an empty array gives an empty list.
            var list = result.Value<JArray>("data");
            List<DHOrderChannel> response = new List<DHOrderChannel>();
            foreach (var item in list)
            {
                DHOrderChannel entity = new DHOrderChannel();
                entity.ChannelId = item.Value<string>("channelId");
                entity.GateCode = item.Value<string>("gateCode");
                entity.CollectType = item.Value<string>("collectType");
                entity.Description = item.Value<string>("description");
                entity.Name = item.Value<string>("name");
                response.Add(entity);

            }

            return response;

        }

        /// <summary>
        /// 生成物流订单
        /// </summary>
        /// <returns></returns>
        public JObject CreadOrdert(string data)
        {

            var systemData = Helper.CreateSystemDatas("dh.online.order.place", "1.0", CurrentShop.AccessToken);
            systemData.Add("data", data);
            // Goes through CreadOrdertAccessApi, so data travels unencoded in the body while the
            // other parameters go in the query, and there is no retry on code 44.
            var result = Helper.CreadOrdertAccessApi(systemData);
            return result;

        }

        /// <summary>
        /// 验证物流订单是否存在
        /// </summary>
        /// <returns></returns>
        public JObject SelectOrder(string data)
        {

            var systemData = Helper.CreateSystemDatas("dh.online.order.get", "1.0", CurrentShop.AccessToken);
            systemData.Add("data", data);
            var result = Helper.AccessApi(systemData, requestType: "Post");
            return result;

        }

        /// <summary>
        /// 获取物流订单面单
        /// </summary>
        /// <returns></returns>
        public JObject SelectOrderLabel(string data)
        {

            var systemData = Helper.CreateSystemDatas("dh.online.label.get", "1.0", CurrentShop.AccessToken);
            systemData.Add("data", data);
            var result = Helper.AccessApi(systemData, requestType: "Post");
            return result;

        }

    }
}
