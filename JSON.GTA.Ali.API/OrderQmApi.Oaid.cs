/*
 * Fetches the unmasked receiver name, street and phone numbers for one order through its OAID.
 * They are copied into an AliOrderReceiveInfo together with the ids that were asked for.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    public partial interface IOrderApi
    {
        /// <summary>
        /// 按订单的 OAID 取买家的明文收货人、街道和电话（订单里这些是脱敏的）；OAID 与订单不符时网关报错。
        /// </summary>
        AliOrderReceiveInfo GetOaidReceiveInfo(OnlineShop shop, string oaid, long orderId);
    }

    public partial class OrderQmApi
    {
        public AliOrderReceiveInfo GetOaidReceiveInfo(OnlineShop shop, string oaid, long orderId)
        {
            JObject json = Call(shop, "api.queryOaidReceiveInfo", Params("oaid", oaid, "orderId", orderId));
            // The fields are read from receiptAddress when the answer has it, and otherwise from
            // the top level of the answer.
            JToken address = json["receiptAddress"] ?? json;
            return new AliOrderReceiveInfo
            {
                OrderId = orderId,
                Oaid = oaid,
                BuyerSignerFullname = Str(address, "buyerSignerFullname") ?? Str(address, "contactPerson"),
                ContactPerson = Str(address, "contactPerson"),
                DetailAddress = Str(address, "detailAddress"),
                Address2 = Str(address, "address2"),
                PhoneNumber = Str(address, "phoneNumber"),
                MobileNo = Str(address, "mobileNo"),
            };
        }
    }
}
