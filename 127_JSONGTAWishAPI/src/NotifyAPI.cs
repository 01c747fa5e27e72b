/*
 * Fetches four kinds of shop messages from a remote service (paged notifications, paged
 * infractions, a single announcement and system updates) and turns each JSON reply into an array
 * of WishNotify bound to the given shop. Every method follows the same path: it rejects a shop
 * without a token, builds form fields carrying that token, downloads a reply through Helper,
 * checks it with Helper.CheckIsSuccess, then reads the "data" node. A reply that fails that check,
 * or whose "data" is missing or empty, yields null rather than an empty array. An ApiException is
 * rethrown as a plain Exception carrying only its message.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.API
{
    public class NotifyAPI
    {
        /// <summary>
        /// Page size shared by both paged calls; it is sent as "limit" and also multiplies the page
        /// number to get the "start" offset.
        /// </summary>
        private const int limit = 15;
        /// <summary>
        /// Page numbers count from zero: with currentPage 2 the request asks for start 30 and limit
        /// 15, so items 30 to 44.
        /// </summary>
        public WishNotify[] GetNotifications(int currentPage, WishShop shop)
        {
            try
            {
                // Checked before any network call, so a shop whose token is blank fails at once
                // with the localized re-authorization message.
                if (string.IsNullOrWhiteSpace(shop.ShopToken))
                {
                    throw new Exception(Lang.WishRefreshAuthorization);
                }

                NameValueCollection data = new NameValueCollection
                {
                    { "start", (limit * currentPage).ToString() },
                    { "limit", limit.ToString()},
                    { "access_token", shop.ShopToken }
                };
                var jo = JObject.Parse(Helper.DownloadString(Helper.GetNotify, data, shop: shop));
                // The conditions short-circuit left to right, so "data" is only read once the
                // success check passes, and a "data" node with no children counts as no result.
                if (Helper.CheckIsSuccess(jo, shop) && jo.TryGetValue("data", out JToken jToken) && jToken != null && jToken.HasValues)
                {
                    // "data" is expected to be an array whose items each wrap their fields in a
                    // "GetNotiResponse" object.
                    JArray notifications = JArray.Parse(jo["data"].ToString());
                    WishNotify[] Notifications = new WishNotify[notifications.Count()];
                    for (int i = 0; i < Notifications.Count(); i++)
                    {
                        Notifications[i] = new WishNotify(shop);
                        var info = notifications[i].Value<JToken>("GetNotiResponse");
                        Notifications[i].Id = info.Value<string>("id");
                        Notifications[i].Message = info.Value<string>("message");
                        Notifications[i].Url = info.Value<string>("perma_link");
                        Notifications[i].Title = info.Value<string>("title");
                    }
                    return Notifications;
                }
                return null;
            }
            catch (ApiException ex)
            {
                // Callers receive a plain Exception with the same message text, so the
                // ApiException type is not visible to them.
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same paging and token rules as GetNotifications, but the list sits deeper, at
        /// data.InfractionsResponse.infractions, with each item wrapping an "Infraction" object.
        /// </summary>
        public WishNotify[] GetInfractions(int currentPage, WishShop shop)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(shop.ShopToken))
                {
                    throw new Exception(Lang.WishRefreshAuthorization);
                }

                NameValueCollection data = new NameValueCollection
                {
                    { "start", (limit * currentPage).ToString() },
                    { "limit", limit.ToString()},
                    { "access_token", shop.ShopToken }
                };
                var jo = JObject.Parse(Helper.DownloadString(Helper.GetInfractions, data, shop: shop));
                if (Helper.CheckIsSuccess(jo, shop) && jo.TryGetValue("data", out JToken jToken) && jToken != null && jToken.HasValues)
                {
                    JArray notifications = JArray.Parse(jToken.Value<JToken>("InfractionsResponse")["infractions"].ToString());
                    WishNotify[] Infractions = new WishNotify[notifications.Count()];
                    for (int i = 0; i < Infractions.Count(); i++)
                    {
                        Infractions[i] = new WishNotify(shop);
                        var info = notifications[i].Value<JToken>("Infraction");
                        Infractions[i].Id = info.Value<string>("id");
                        // Title is read from the same "link" field as Url, and no Message is set
                        // for infractions.
                        Infractions[i].Url = info.Value<string>("link");
                        Infractions[i].Title = info.Value<string>("link");
                    }
                    return Infractions;
                }
                return null;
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
        /// Not paged: only the token is sent, and a successful reply becomes a one-element array.
        /// </summary>
        public WishNotify[] GetDbAnnouncement(WishShop shop)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(shop.ShopToken))
                {
                    throw new Exception(Lang.WishRefreshAuthorization);
                }

                NameValueCollection data = new NameValueCollection
                {
                    { "access_token", shop.ShopToken }
                };
                var jo = JObject.Parse(Helper.DownloadString(Helper.GetDbAnnouncement, data, shop: shop));
                if (Helper.CheckIsSuccess(jo, shop) && jo.TryGetValue("data", out JToken jToken) && jToken != null && jToken.HasValues)
                {
                    WishNotify[] Announcements = new WishNotify[] { new WishNotify(shop) };
                    var info = jToken.Value<JToken>("GetBDAnnouncementResponse");
                    Announcements[0].Message = info.Value<string>("message");
                    Announcements[0].Title = info.Value<string>("title");
                    // Json.NET converts created_date to DateTime here; a value it cannot convert
                    // throws, and the general catch rethrows it.
                    Announcements[0].CreateTime = info.Value<DateTime>("created_date");
                    return Announcements;
                }
                return null;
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
        /// Unpaged; each item of "data" wraps a "SystemUpdatesResponse" whose "features" array
        /// supplies the text.
        /// </summary>
        public WishNotify[] GetSysUpdatesNotify(WishShop shop)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(shop.ShopToken))
                {
                    throw new Exception(Lang.WishRefreshAuthorization);
                }

                NameValueCollection data = new NameValueCollection
                {
                    { "access_token", shop.ShopToken }
                };
                var jo = JObject.Parse(Helper.DownloadString(Helper.GetSysUpdatesNotify, data, shop: shop));
                if (Helper.CheckIsSuccess(jo, shop) && jo.TryGetValue("data", out JToken jToken) && jToken != null && jToken.HasValues)
                {
                    JArray notifications = JArray.Parse(jo["data"].ToString());
                    WishNotify[] Notifications = new WishNotify[notifications.Count()];
                    for (int i = 0; i < Notifications.Count(); i++)
                    {
                        Notifications[i] = new WishNotify(shop); 
                        var info = notifications[i].Value<JToken>("SystemUpdatesResponse");
                        // Only the first feature of each update is used; an empty features array
                        // makes this index throw.
                        var feature = JArray.Parse(info.Value<JToken>("features").ToString())[0].Value<JToken> ("Feature");
                        Notifications[i].Id = info.Value<string>("id");
                        // Prefers cn_body when it is non-empty and falls back to body, so an empty
                        // cn_body is treated the same as a missing one.
                        Notifications[i].Message = string.IsNullOrEmpty(feature.Value<string>("cn_body")) ? feature.Value<string>("body") : feature.Value<string>("cn_body");
                        Notifications[i].Url = feature.Value<string>("link");
                        // Same fallback for the title: cn_title when non-empty, otherwise title.
                        Notifications[i].Title = string.IsNullOrEmpty(feature.Value<string>("cn_title")) ? feature.Value<string>("title") : feature.Value<string>("cn_title");
                    }
                    return Notifications;
                }
                return null;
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
    }
}
