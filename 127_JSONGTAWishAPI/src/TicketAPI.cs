/*
 * Reads and acts on Wish customer-service tickets for one shop. Every public call first requires a
 * non-blank shop token. It then builds a NameValueCollection with the token and the ticket
 * arguments, sends it through Helper to an endpoint constant, parses the JSON reply and asks
 * Helper.CheckIsSuccess whether the call succeeded. The fetch methods pass each JSON ticket object
 * to GetWishTicketEntityInfo, which fills a WishTicket created for the shop, including its order
 * details and reply thread. The close, reply and appeal methods report only success as a bool. An
 * ApiException from any call is rethrown as a plain Exception that carries its message.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Exceptions;

namespace JSON.GTA.Wish.API
{
    public class TicketAPI : IAPI.ITicketAPI
    {
        /// <summary>
        /// 获取全部工单
        /// </summary>
        public WishTicket[] GetAllWishTicket(int start, int limit, WishShop shop)
        {
            try
            {
                // A blank token is rejected before any request is sent, and the exception message
                // is the localized Lang.WishRefreshAuthorization text.
                if (string.IsNullOrWhiteSpace(shop.ShopToken)) throw new Exception(Lang.WishRefreshAuthorization);
                // start and limit are passed through unchanged as paging parameters, and no range
                // check is done here.
                var parameters = new NameValueCollection
                {
                    { "limit", limit.ToString() },
                    { "start", start.ToString() },
                    { "access_token", shop.ShopToken }
                };
                var JsonString = Helper.DownloadString(Helper.GetAllTicket, parameters, shop);
                var jsonData = JObject.Parse(JsonString);

                List<WishTicket> ticketList = new List<WishTicket>();
                // When CheckIsSuccess is false the method returns null rather than an empty array,
                // so callers must tell a failed call apart from a shop with no tickets.
                if (Helper.CheckIsSuccess(jsonData, shop))
                {
                    WishTicket ticket;
                    // The data node is an array whose elements each wrap the ticket under a
                    // "Ticket" key, e.g. [{"Ticket":{...}}, ...], and that inner object is what
                    // gets mapped.
                    var jTickets = JArray.Parse(jsonData["data"].ToString());
                    for (int i = 0; i < jTickets.Count; ++i)
                    {
                        // Each ticket gets a new WishTicket bound to the shop before its fields
                        // are filled.
                        ticket = new WishTicket(shop);
                        var jTicket = jTickets[i].Value<JObject>("Ticket");
                        GetWishTicketEntityInfo(jTicket, ticket);
                        ticketList.Add(ticket);
                    }
                    return ticketList.ToArray();
                }
                else return null;
            }
            catch (ApiException ex)
            {
                // Converting to Exception keeps only the message, so callers cannot catch
                // ApiException from this class.
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取单个工单
        /// </summary>
        public WishTicket GetWishTicket(string ticketID, WishShop shop)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(shop.ShopToken)) throw new Exception(Lang.WishRefreshAuthorization);

                var parameters = new NameValueCollection
                {
                    { "id", ticketID },
                    { "access_token", shop.ShopToken }
                };
                var JsonString = Helper.DownloadString(Helper.GetOneTicket, parameters, shop);
                var jsonData = JObject.Parse(JsonString);

                if (Helper.CheckIsSuccess(jsonData, shop))
                {
                    WishTicket ticket = new WishTicket(shop);
                    // For a single ticket, data is an object rather than an array, so the ticket
                    // is read directly from data.Ticket.
                    GetWishTicketEntityInfo(jsonData.Value<JObject>("data").Value<JObject>("Ticket"), ticket);
                    return ticket;
                }
                else return null;
            }
            catch (ApiException ex)
            {
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 关闭工单
        /// </summary>
        public bool CloseTicket(string ticketID, WishShop shop)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(shop.ShopToken)) throw new Exception(Lang.WishRefreshAuthorization);

                var parameters = new NameValueCollection
                {
                    { "id", ticketID },
                    { "access_token", shop.ShopToken }
                };
                var JsonString = Helper.DownloadString(Helper.CloseOneTicket, parameters, shop);
                var jsonData = JObject.Parse(JsonString);

                // Closing, appealing and replying report only whether CheckIsSuccess accepted the
                // response, and no ticket data is read back.
                if (Helper.CheckIsSuccess(jsonData, shop))
                    return true;
                else return false;
            }
            catch (ApiException ex)
            {
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 回复工单
        /// </summary>
        public bool ReplyToTicket(string ticketID, string message, WishShop shop)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(shop.ShopToken)) throw new Exception(Lang.WishRefreshAuthorization);

                var parameters = new NameValueCollection
                {
                    { "id", ticketID },
                    { "reply", message },
                    { "access_token", shop.ShopToken }
                };
                // Replying is the only ticket call sent through PostWebRequest, and it passes
                // Encoding.Default for the form data.
                var JsonString = Helper.PostWebRequest(Helper.ReplyToOneTicket, parameters, Encoding.Default, shop);
                var jsonData = JObject.Parse(JsonString);

                if (Helper.CheckIsSuccess(jsonData, shop))
                    return true;
                else return false;
            }
            catch (ApiException ex)
            {
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends the ticket id to the Helper.AppealTicket endpoint and returns true when
        /// CheckIsSuccess accepts the reply. A rejected reply that raises no exception gives false.
        /// </summary>
        public bool AppealToWishSupportTicket(string ticketID, WishShop shop)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(shop.ShopToken)) throw new Exception(Lang.WishRefreshAuthorization);

                var parameters = new NameValueCollection
                {
                    { "id", ticketID },
                    { "access_token", shop.ShopToken }
                };
                var JsonString = Helper.DownloadString(Helper.AppealTicket, parameters, shop);
                var jsonData = JObject.Parse(JsonString);

                if (Helper.CheckIsSuccess(jsonData, shop))
                    return true;
                else return false;
            }
            catch (ApiException ex)
            {
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies one ticket JSON object into an existing WishTicket. Nothing is returned, so the
        /// caller creates the instance and keeps the reference.
        /// </summary>
        public void GetWishTicketEntityInfo(JObject jTicket, WishTicket wishTicket)
        {
            try
            {
                wishTicket.ID = jTicket.Value<string>("id");
                wishTicket.Subject = jTicket.Value<string>("subject");
                wishTicket.Label = jTicket.Value<string>("label");
                wishTicket.State = jTicket.Value<string>("state");
                // Dates are converted by Newtonsoft's Value<DateTime>, so the JSON must hold
                // values it can read as dates.
                wishTicket.OpenDate = jTicket.Value<DateTime>("open_date");
                wishTicket.LastUpdateDate = jTicket.Value<DateTime>("last_update_date");

                // The buyer's name and id come from the nested UserInfo object.
                var jUserInfo = jTicket.Value<JObject>("UserInfo");
                wishTicket.BuyerName = jUserInfo.Value<string>("name");
                wishTicket.BuyerId = jUserInfo.Value<string>("id");

                // Only the first entry of items is read, and each entry wraps its data under
                // "Order". A ticket with two ordered items keeps just the first item's image,
                // name, color, size, order id, quantity and total.
                var jOrders = JArray.Parse(jTicket["items"].ToString());
                var order = jOrders[0].Value<JObject>("Order");
                wishTicket.ProductImageURI = order.Value<string>("product_image_url");
                wishTicket.ProductName = order.Value<string>("product_name");
                wishTicket.ProductColor = order.Value<string>("color");
                wishTicket.ProductSize = order.Value<string>("size");
                wishTicket.OrderID = order.Value<string>("order_id");
                wishTicket.Quantity = order.Value<int>("quantity");
                wishTicket.OrderTotal = order.Value<double>("order_total");

                WishTicketRetrieve wishTicketRetrieve;
                // Replies keep their JSON order. The array is sized to the number of replies and
                // slot i takes the Reply object of element i, so three replies give a
                // three-element WishTicketRetrieves array.
                var jReplies = JArray.Parse(jTicket["replies"].ToString());
                WishTicketRetrieve[] wishTicketRetrieves = new WishTicketRetrieve[jReplies.Count()];
                for (int i = 0; i < jReplies.Count(); ++i)
                {
                    // Each reply is constructed with its parent ticket and carries both translated
                    // variants alongside the original message.
                    wishTicketRetrieve = new WishTicketRetrieve(wishTicket);
                    var oReply = jReplies[i].Value<JObject>("Reply");
                    wishTicketRetrieve.TranslatedMessage = oReply.Value<string>("translated_message");
                    wishTicketRetrieve.TranslatedMessageZH = oReply.Value<string>("translated_message_zh");
                    wishTicketRetrieve.Message = oReply.Value<string>("message");
                    wishTicketRetrieve.Sender = oReply.Value<string>("sender");
                    wishTicketRetrieve.Date = oReply.Value<DateTime>("date");
                    wishTicketRetrieves[i] = wishTicketRetrieve;
                }
                // The array is attached only after every reply has been parsed, and properties set
                // earlier stay on the ticket if a later step throws.
                wishTicket.WishTicketRetrieves = wishTicketRetrieves;
            }
            catch
            {
                wishTicket = null;
            }
        }
    }
}
