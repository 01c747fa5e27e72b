/*
 * Reads announcements for the current shop from the remote API one page at a time and maps each
 * into an AliAeAnouncement, splitting the trailing link out of the content text. Request failures
 * that carry a Description are rewrapped as ApiException with the URL attached; others are
 * rethrown as they are.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Ali.IAli;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Ali.AliAPI
{
    [Authorize]
     public class CommonAPI : ContextBoundObject, ICommonAPI
    {
        public CommonAPI(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        [AutoLogin("CurrentShop")]
        public List<AliAeAnouncement> QueryAeAnouncement(int page, int pageSize, out int total)
        {
            // page and pageSize are sent as given, with no range checks.
            Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            parameters["page"] = page.ToString();
            parameters["pageSize"] = pageSize.ToString();

            var url = SmtApiHelper.GenApiUri("api.queryAeAnouncement", parameters);
            try
            {
                string resultJson = WebHelper.DownloadString(url);
                // Unlike the statistics queries, the body is parsed straight into an object
                // without first unwrapping a JSON string.
                JObject o = JsonConvert.DeserializeObject<JObject>(resultJson);
                if (CommonData.IsSuccess(o, true))
                {
                    // total is taken from totalItem even when anouncementList is missing, in which
                    // case null is returned with that total.
                    total = o.Value<int>("totalItem");
                    JArray anoucements = o.Value<JArray>("anouncementList");

                    if (anoucements != null)
                    {
                        List<AliAeAnouncement> rs = new List<AliAeAnouncement>();

                        foreach (JObject ano in anoucements)
                        {
                            AliAeAnouncement aeano = new AliAeAnouncement();
                            aeano.AnouncementId = ano.Value<string>("anouncementId");
                            aeano.BusinessType = ano.Value<string>("businessType");
                            aeano.CreateDatetime = ano.Value<string>("createDatetime").ToDateTime();

                            string content = ano.Value<string>("content");
                            if (!string.IsNullOrWhiteSpace(content))
                            {
                                // Splits at the last "http": content "Notice text http..." gives
                                // Content "Notice text" and a Uri starting at "http"; content with
                                // no "http" leaves both unset.
                                int index = content.LastIndexOf("http");
                                if (index != -1)
                                {
                                    aeano.Content = content.Substring(0, index).Trim();
                                    aeano.Uri = content.Substring(index).Trim();
                                }
                            }
                            rs.Add(aeano);
                        }
                        return rs;
                    }
                }
                else
                {
                    total = 0;
                }
                // Null means either an unsuccessful response, with total 0, or a success that has
                // no anouncementList.
                return null;
            }
            catch (RequestWebException ex)
            {
                // A bare throw keeps the original exception and stack when there is no Description
                // to translate.
                if (string.IsNullOrEmpty(ex.Description))
                {
                    throw;
                }
                else
                {
                    throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, url);
                }
            }
        }

        public ONLINE_SHOP CurrentShop { get; private set; }
    }
}
