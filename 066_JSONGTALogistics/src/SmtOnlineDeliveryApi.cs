/*
 * Calls AliExpress open-platform methods used for online shipping through ApiHelper and turns
 * their JSON replies into local objects. The seller-address call asks for sender addresses and
 * optionally pickup addresses, and copies each JSON entry field by field into Address arrays on a
 * WarehouseAddressInfo. The online-logistics call looks up one order's logistics entries and
 * returns three identifiers for the entry whose id matches the given warehouse code. Both methods
 * catch AliApiException and throw a new one carrying the method name, so callers always see which
 * API failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiHelper = JSON.GTA.Logistics.ApiHelper;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 速卖通线上发货接口
    /// </summary>
    public class SmtOnlineDeliveryApi
    {

        /// <summary>
        /// 返回仓库和揽收地址接口
        /// </summary>
        /// <param name="isPickup">是否有揽收地址，true有揽收地址，false无揽收地址</param>
        /// <returns></returns>
        public WarehouseAddressInfo GetLogisticsSellerAddresses(bool isPickup)
        {
            // The single-argument form always uses the shop in AppContext.CurrentShop.
            return GetLogisticsSellerAddresses(AppContext.CurrentShop, isPickup);
        }

        /// <summary>
        /// 店铺的仓库和揽收地址
        /// </summary>
        public WarehouseAddressInfo GetLogisticsSellerAddresses(JSON.GTA.Entity.OnlineShop shop, bool isPickup)
        {
            var apiMothedName = "alibaba.ae.api.getLogisticsSellerAddresses";
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();

                if (isPickup)
                {
                    // The request parameter is a JSON array of address types; with isPickup false
                    // only sender addresses are requested, so PickUpAddress stays null.
                    dict["request"] = "[\"sender\",\"pickup\"]";
                }
                else
                {
                    dict["request"] = "[\"sender\"]";
                }

                // The reply is expected to be a JSON object containing optional
                // senderSellerAddressesList and pickupSellerAddressesList arrays.
                var result = ApiHelper.UploadData(shop, apiMothedName, dict, 1);

                WarehouseAddressInfo addressInofOfApi = new WarehouseAddressInfo();

                JObject jsonObject = JsonConvert.DeserializeObject<JObject>(result);

                // A missing list leaves the matching property on the result null rather than an
                // empty array.
                if (jsonObject["senderSellerAddressesList"] != null)
                {
                    JArray senderSellerAddress = JArray.Parse(jsonObject["senderSellerAddressesList"].ToString());
                    if (senderSellerAddress != null)
                    {

                        // The array is sized from the JSON count, and each element is filled by
                        // position. A field absent from an entry reads as null, 0 or false,
                        // because Value<T> on a missing key returns the type's default.
                        var senderSellerAddresses = new Address[senderSellerAddress.Count];

                        for (int i = 0; i < senderSellerAddresses.Count(); i++)
                        {
                            senderSellerAddresses[i] = new Address();
                            senderSellerAddresses[i].StreetAddress = senderSellerAddress[i].Value<string>("streetAddress");
                            senderSellerAddresses[i].Phone = senderSellerAddress[i].Value<string>("phone");
                            senderSellerAddresses[i].Postcode = senderSellerAddress[i].Value<string>("postcode");
                            senderSellerAddresses[i].TrademanageId = senderSellerAddress[i].Value<string>("trademanageId");
                            senderSellerAddresses[i].AddressId = senderSellerAddress[i].Value<long>("addressId");
                            senderSellerAddresses[i].City = senderSellerAddress[i].Value<string>("city");
                            senderSellerAddresses[i].Country = senderSellerAddress[i].Value<string>("country");
                            // isDefault arrives as a number and only the value 1 counts as
                            // default; 0, any other number or a missing field gives false.
                            senderSellerAddresses[i].IsDefault = senderSellerAddress[i].Value<int>("isDefault") == 1;
                            senderSellerAddresses[i].Email = senderSellerAddress[i].Value<string>("email");
                            senderSellerAddresses[i].County = senderSellerAddress[i].Value<string>("county");
                            senderSellerAddresses[i].Name = senderSellerAddress[i].Value<string>("name");
                            senderSellerAddresses[i].Province = senderSellerAddress[i].Value<string>("province");
                            senderSellerAddresses[i].IsNeedToUpdate = senderSellerAddress[i].Value<bool>("isNeedToUpdate");
                        }
                        // SenderAddreaa is the property name as declared on WarehouseAddressInfo.
                        addressInofOfApi.SenderAddreaa = senderSellerAddresses;
                    }
                }

                // Same mapping as the sender list, repeated for pickup addresses.
                if (jsonObject["pickupSellerAddressesList"] != null)
                {
                    JArray pickupSellerAddress = JArray.Parse(jsonObject["pickupSellerAddressesList"].ToString());

                    if (pickupSellerAddress != null)
                    {
                        var pickupSellerAddresses = new Address[pickupSellerAddress.Count];
                        for (int i = 0; i < pickupSellerAddresses.Count(); i++)
                        {
                            pickupSellerAddresses[i] = new Address();
                            pickupSellerAddresses[i].StreetAddress = pickupSellerAddress[i].Value<string>("streetAddress");
                            pickupSellerAddresses[i].Phone = pickupSellerAddress[i].Value<string>("phone");
                            pickupSellerAddresses[i].Postcode = pickupSellerAddress[i].Value<string>("postcode");
                            pickupSellerAddresses[i].TrademanageId = pickupSellerAddress[i].Value<string>("trademanageId");
                            pickupSellerAddresses[i].AddressId = pickupSellerAddress[i].Value<long>("addressId");
                            pickupSellerAddresses[i].City = pickupSellerAddress[i].Value<string>("city");
                            pickupSellerAddresses[i].Country = pickupSellerAddress[i].Value<string>("country");
                            pickupSellerAddresses[i].IsDefault = pickupSellerAddress[i].Value<int>("isDefault") == 1;
                            pickupSellerAddresses[i].Email = pickupSellerAddress[i].Value<string>("email");
                            pickupSellerAddresses[i].County = pickupSellerAddress[i].Value<string>("county");
                            pickupSellerAddresses[i].Name = pickupSellerAddress[i].Value<string>("name");
                            pickupSellerAddresses[i].Province = pickupSellerAddress[i].Value<string>("province");
                            pickupSellerAddresses[i].IsNeedToUpdate = pickupSellerAddress[i].Value<bool>("isNeedToUpdate");
                        }
                        addressInofOfApi.PickUpAddress = pickupSellerAddresses;
                    }
                }

                // Either list may be null here, depending on isPickup and on what the API
                // returned.
                return addressInofOfApi;
            }
            catch (AliApiException ex)
            {
                // A message containing "-18" (IndexOf greater than zero) is replaced with a prompt
                // to add addresses in the AliExpress address settings, keeping the code "-18".
                if (ex.Message.IndexOf("-18") > 0)
                {
                    throw new AliApiException(apiMothedName, "-18", "请到速卖通后台地址管理中添加地址信息！");
                }
                else
                {
                    // Every other API error is thrown again as a new AliApiException with the same
                    // code and message under this method's name.
                    throw new AliApiException(apiMothedName, ex.ErrorCode, ex.Message);
                }
            }
        }

        /// <summary>
        ///订单线上发货中，已经选过的仓库的信息
        /// </summary>
        /// <param name="orderId">订单编号</param>
        /// <param name="wareId">线上发货仓库编码</param>
        /// <returns></returns>
        public string[] GetOnlineLogisticsInfo(long orderId, string wareId)
        {
            // Only the order id is sent; the warehouse code is matched locally against the
            // returned entries.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("orderId", orderId.ToString());
            var mothedName = "api.getOnlineLogisticsInfo";
            try
            {
                // Always uses AppContext.CurrentShop, and the reply must be a JSON object.
                JObject jsonData = (JsonConvert.DeserializeObject(ApiHelper.DownloadString(AppContext.CurrentShop, mothedName, dict, 3)) as JObject);
                // Either flag counts as success, and a missing flag reads as false, so the method
                // returns null when neither is true.
                if (jsonData.Value<bool>("success") || jsonData.Value<bool>("isSuccess"))
                {
                    JArray data = jsonData.Value<JArray>("result");
                    if (data != null)
                    {
                        foreach (JToken token in data)
                        {
                            // string.Compare returns 0 only for equal strings, so this picks the
                            // first entry whose onlineLogisticsId equals wareId; later matches are
                            // ignored.
                            if (string.Compare(token.Value<string>("onlineLogisticsId"), wareId) == 0)
                            {
                                string strWareName = token.Value<string>("lpNumber");
                                string strWaare = token.Value<string>("channelCode");
                                string strWareNumber = token.Value<string>("internationallogisticsId");
                                // The order in the returned array is internationallogisticsId,
                                // lpNumber, channelCode, and callers read the values by that
                                // position.
                                return new[] { strWareNumber, strWareName, strWaare };
                            }
                        }
                    }
                }
                // Null means no successful reply, no result array or no matching warehouse;
                // callers must check for it.
                return null;
            }
            catch (AliApiException ex)
            {
                string resultMessage = ex.ErrorMessage;
                // Rethrows using the exception's ErrorMessage, not its Message, under this
                // method's name.
                throw new AliApiException(mothedName, ex.ErrorCode, resultMessage);
            }
        }
    }
}
