// Part of GtaApiServer, the stand-in for the program's own API server, which can't be had (see Program.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GtaApiServer
{
    /// <summary>
    /// Logistics accounts, addresses, channels and rules; marketing modules; buyers; templates;
    /// product and order custom data; words; SKU pairing and the smaller stores.
    /// </summary>
    public sealed partial class ApiServer
    {
        private void AddOtherRoutes()
        {
            Route("Logistics/GetAccount", (s, a) => Find(s.Table("logisticsAccounts"), "SeqId", a["seqId"]));
            Route("Logistics/InsertAccount", (s, a) => Insert(s.Table("logisticsAccounts"), a["account"], "SeqId"));
            Route("Logistics/UpdateAccount", (s, a) => Update(s.Table("logisticsAccounts"), a["account"], "SeqId"));
            Route("Logistics/InsertAddress", (s, a) => Insert(s.Table("addresses"), a["address"], "SeqId"));
            Route("Logistics/UpdateAddress", (s, a) => Update(s.Table("addresses"), a["address"], "SeqId"));
            Route("Logistics/DeleteAddress", (s, a) => Delete(s.Table("addresses"), "SeqId", a["seqId"]));
            Public("Logistics/GetInsureConfigurations", (s, a) => new JArray(Global("insureConfigurations")));
            Route("Logistics/GetAllLogisticsChannel", (s, a) => All(s.Table("channels")));
            Route("Logistics/InsertOrUpdateChannel", (s, a) => a["channels"].All(c => { Delete(s.Table("channels"), "LogisticsServiceId", c["LogisticsServiceId"]); return Add(s.Table("channels"), c); }));
            Route("Logistics/GetList", (s, a) => All(s.Table("logisticsManagers")));
            Route("Logistics/GetRules", (s, a) => new JArray(s.Table("logisticsRules").Where(r => Same(r["ShopType"], a["shopType"]))));
            Route("Logistics/InsertRule", (s, a) => Insert(s.Table("logisticsRules"), a["rule"], "SeqId") != null ? 1 : 0);
            Route("Logistics/UpdateRule", (s, a) => Update(s.Table("logisticsRules"), a["rule"], "SeqId"));
            Route("Logistics/GetAllRuleNew", (s, a) => new JArray(s.Table("channelRules").OrderBy(r => (int?)r["Priority"] ?? 0)));
            Route("Logistics/GetRuleByIdNew", (s, a) => Find(s.Table("channelRules"), "SeqId", a["id"]));
            Route("Logistics/AddRuleNew", (s, a) => Insert(s.Table("channelRules"), Stamp(a["rule"], s), "SeqId"));
            Route("Logistics/UpdateRuleNew", (s, a) => Update(s.Table("channelRules"), Stamp(a["rule"], s), "SeqId"));
            Route("Logistics/DeleteRuleNew", (s, a) => Delete(s.Table("channelRules"), "SeqId", a["id"]));
            Route("Logistics/SetEnableRule", (s, a) => Set(s.Table("channelRules"), "SeqId", a["id"], "IsEnable", a["isEnable"]));
            Route("Logistics/UpdateRulePriority", (s, a) => a["rules"].Select((r, i) => Set(s.Table("channelRules"), "SeqId", r["SeqId"], "Priority", i + 1)).ToList().All(ok => ok));
            Route("Logistics/GetForecasRecords", (s, a) => Page(s.Table("forecasRecords").Where(r => (DateTime)r["ForecasTime"] >= (DateTime)a["startTime"]), a));
            Route("Background/GetSms", (s, a) => Find(s.Table("settings"), "Key", "Background.Sms")?["Content"]);
            Route("Background/SetSms", (s, a) => { Delete(s.Table("settings"), "Key", "Background.Sms"); return Add(s.Table("settings"), new JObject { ["Key"] = "Background.Sms", ["Content"] = a["setting"] }); });
            Route("Logistics/SaveForecasRecords", (s, a) => { s.Table("forecasRecords").AddRange(a["records"].Select(r => (JObject)r.DeepClone())); return true; });
            Route("LogisticsAccounts/SaveSetting", (s, a) => { Delete(s.Table("settings"), "Key", a["key"]); return Add(s.Table("settings"), new JObject { ["Key"] = a["key"], ["Content"] = a["content"] }); });
            Route("LogisticsAccounts/GetSetting", (s, a) => Find(s.Table("settings"), "Key", a["key"])?["Content"]);
            Route("LogisticsAccounts/SaveAccounts", (s, a) => a["accounts"].All(x => Save(s.Table("postAccounts"), x, "SeqId") != null));
            Route("LogisticsAccounts/GetAccounts", (s, a) => new JArray(s.Table("postAccounts").Where(x => Same(x["LogistCompanyId"], a["logistCompanyId"]))));
            Route("LogisticsAccounts/DeleteAccount", (s, a) => Delete(s.Table("postAccounts"), "SeqId", a["seqId"]));
            Route("LogisticsFreight/GetList", (s, a) => All(s.Table("freights")));
            Route("LogisticsFreight/Save", (s, a) => Save(s.Table("freights"), a["freight"], "SeqId"));
            Route("LogisticsFreight/Delete", (s, a) => Delete(s.Table("freights"), "SeqId", a["seqId"]));

            Route("Marketing/GetModuleStyleList", (s, a) => All(Global("moduleStyles")));
            Route("Marketing/UpdateModuleStyleCount", (s, a) => { var style = Find(Global("moduleStyles"), "DataTemplateKey", a["styleKey"]); if (style == null) return false; style["UseCount"] = ((int?)style["UseCount"] ?? 0) + 1; return true; });
            Route("Marketing/GetModuleListNew", (s, a) => new JArray(s.Table("modulesNew").Where(m => Same(m["ShopId"], a["shopId"]))));
            Route("Marketing/AddModuleNew", (s, a) => Insert(s.Table("modulesNew"), Stamp(a["module"], s), "MarketingID"));
            Route("Marketing/UpdateModuleNew", (s, a) => Update(s.Table("modulesNew"), Stamp(a["module"], s), "MarketingID"));
            Route("Marketing/DelModuleNew", (s, a) => { Delete(s.Table("relationsNew"), "MarketingID", a["marketingId"]); return Delete(s.Table("modulesNew"), "MarketingID", a["marketingId"]); });
            Route("Marketing/GetProductListNew", (s, a) => Find(s.Table("modulesNew"), "MarketingID", a["marketingId"])?["MarketingProduct"]);
            Route("Marketing/GetProductRelationNew", (s, a) => new JArray(s.Table("relationsNew").Where(r => Same(r["MarketingID"], a["marketingId"]))));
            Route("Marketing/UpdateProductRelation", (s, a) => { s.Table("relationsNew").RemoveAll(r => Same(r["MarketingID"], a["relation"]["MarketingID"]) && Same(r["ProductID"], a["relation"]["ProductID"])); return Add(s.Table("relationsNew"), a["relation"]); });
            Route("Marketing/DelProductRelationNew", (s, a) => s.Table("relationsNew").RemoveAll(r => Same(r["MarketingID"], a["marketingId"]) && Same(r["ProductID"], a["productId"])) > 0);
            Route("Marketing/GetMarketingModuleList", (s, a) => new JArray(s.Table("modules").Where(m => Same(m["ShopId"], a["shopId"]))));
            Route("Marketing/GetMarketingModuleDetail", (s, a) => Find(s.Table("modules"), "MarketingID", a["moduleId"]));
            Route("Marketing/SaveMarketingModuleDetail", (s, a) => Save(s.Table("modules"), Stamp(a["module"], s), "MarketingID") != null);
            Route("Marketing/DelModule", (s, a) => { Delete(s.Table("relations"), "MarketingID", a["moduleId"]); return Delete(s.Table("modules"), "MarketingID", a["moduleId"]); });
            Route("Marketing/GetProductRelation", (s, a) => new JArray(s.Table("relations").Where(r => Same(r["MarketingID"], a["moduleId"]))));
            Route("Marketing/DelProductRelation", (s, a) => s.Table("relations").RemoveAll(r => Same(r["MarketingID"], a["marketingId"]) && Same(r["ProductID"], a["productId"])) > 0);

            Route("Trade/GetBuyers", (s, a) => Page(s.Table("buyers").Where(b => Same(b["ShopId"], a["shopId"]) && Matches(b, (string)a["searchValue"], "BuyerLoginId", "BuyerName") && (((int?)a["groupId"] ?? 0) <= 0 || b["GroupIds"] is JArray && b["GroupIds"].Any(g => Same(g, a["groupId"])))), a));
            Route("Trade/GetBuyer", (s, a) => s.Table("buyers").FirstOrDefault(b => Same(b["ShopId"], a["shopId"]) && Same(b["BuyerLoginId"], a["buyerLoginId"])));
            Route("Trade/UpdateBuyerEmail", (s, a) => UpdateBuyerEmail(s, a));
            Route("Trade/GetBuyerGroup", (s, a) => Page(s.Table("buyerGroups").Where(g => Same(g["ShopId"], a["shopId"])), a));
            Route("Trade/AddGroup", (s, a) => Insert(s.Table("buyerGroups"), a["group"], "GroupId"));
            Route("Trade/DeleteGroup", (s, a) => s.Table("buyerGroups").RemoveAll(g => Same(g["ShopId"], a["shopId"]) && Same(g["GroupId"], a["groupId"])) > 0);
            Route("Trade/GetOrderList", (s, a) => new JArray(s.Table("tradeOrders").Where(o => Same(o["ShopId"], a["shopId"]) && Same(o["BuyerLoginId"], a["buyerLoginId"]))));
            Route("Trade/GetOrderAnalyze", (s, a) => OrderAnalyze(s, a));

            Route("GtaTemplateInfo/GetInfos", (s, a) => new JArray(s.Table("templates").Where(t => Same(t["TemType"], a["type"]) && (a["shopType"] == null || Same(t["ShopType"], a["shopType"])))));
            Route("GtaTemplateInfo/Save", (s, a) => Insert(s.Table("templates"), Stamp(a["info"], s), "Id") != null);
            Route("GtaTemplateInfo/Saves", (s, a) => a["infos"].All(i => Insert(s.Table("templates"), Stamp(i, s), "Id") != null));
            Route("GtaTemplateInfo/Update", (s, a) => Update(s.Table("templates"), Stamp(a["info"], s), "Id"));
            Route("GtaTemplateInfo/Delete", (s, a) => Delete(s.Table("templates"), "Id", a["id"]));
            Route("GtaTemplateInfo/ExistNameId", (s, a) => s.Table("templates").Any(t => Same(t["Name"], a["name"]) && Same(t["TemType"], a["type"]) && !Same(t["Id"], a["id"])));
            Route("GTAErrorHelp/SaveErrorHelp", (s, a) => Save(Global("errorHelps"), a["help"], "Id") != null);
            Route("GTAErrorHelp/GetErrorHelpList", (s, a) => Page(Global("errorHelps").Where(h => Matches(h, (string)a["searchValue"], "ErrorMessage", "ErrorMessageEn")), a));

            Route("Product/GetCustom", (s, a) => GetCustom(s, a));
            Route("Product/UploadCustom", (s, a) => UploadCustom(s, a, false) != null);
            Route("Product/UploadAndMergeCustom", (s, a) => UploadCustom(s, a, true));
            Route("Product/SelectProductMark", (s, a) => ProductMark(s, a, false));
            Route("Product/AddOrUpdateProductMark", (s, a) => { var mark = ProductMark(s, a, true); mark["MarkItems"] = new JArray(mark["MarkItems"].Concat(a["markIds"]).Select(m => (int)m).Distinct()); return true; });
            Route("Product/DeleteProductMark", (s, a) => { var mark = ProductMark(s, a, true); mark["MarkItems"] = new JArray(mark["MarkItems"].Where(m => !a["markIds"].Any(d => Same(d, m)))); return true; });
            Route("Order/UploadCustoms", (s, a) => a["customs"].All(c => { var copy = (JObject)c.DeepClone(); copy["ShopId"] = a["shopId"]; s.Table("orderCustoms").RemoveAll(o => Same(o["ShopId"], a["shopId"]) && o["OrderIds"].Any(id => copy["OrderIds"].Any(n => Same(n, id)))); return Add(s.Table("orderCustoms"), copy); }));
            Route("Order/DeleteAllCustoms", (s, a) => { s.Table("orderCustoms").RemoveAll(o => Same(o["ShopId"], a["shopId"])); return true; });
            Route("Order/GetCustomListByOrderIds", (s, a) => new JArray(s.Table("orderCustoms").Where(o => Same(o["ShopId"], a["shopId"]) && o["OrderIds"].Any(id => a["orderIds"].Any(n => Same(n, id))))));
            Route("Order/GetCustomList", (s, a) => Page(s.Table("orderCustoms").Where(o => Same(o["ShopId"], a["shopId"])), a));

            Route("Prohibited/AddProhibitedWords", (s, a) => { foreach (var w in a["words"]) { var p = Find(s.Table("prohibitedWords"), "Word", w); if (p == null) s.Table("prohibitedWords").Add(new JObject { ["Word"] = w, ["CreateTime"] = DateTime.Now }); else p["IsDelete"] = false; } return true; });
            Route("Prohibited/GetProhibitedWords", (s, a) => new JArray(s.Table((int)a["type"] == 1 ? "stealthWords" : "prohibitedWords")
                .Where(p => (int)a["type"] == 1 || ((bool?)p["IsDelete"] == true) == ((int)a["type"] == 3))
                .Where(p => string.IsNullOrEmpty((string)a["search"]) || ((string)p["Word"]).Contains((string)a["search"]))
                .Select(p => new JObject { ["ProhibitedWord"] = p["Word"], ["IsDelete"] = p["IsDelete"] ?? false })));
            Route("Prohibited/DeleteProhibitedWords", (s, a) => a["words"].Select(w => Set(s.Table("prohibitedWords"), "Word", w, "IsDelete", true)).ToList().All(ok => ok));
            Route("Prohibited/RecoverProhibitedWords", (s, a) => a["words"].Select(w => Set(s.Table("prohibitedWords"), "Word", w, "IsDelete", false)).ToList().All(ok => ok));
            Route("Prohibited/GetWhiteWordsByShop", (s, a) => new JArray(s.Table("whiteWords").Where(w => Same(w["ShopId"], a["shopId"]))));
            Route("Prohibited/AddWhiteWord", (s, a) => { foreach (var w in a["words"]) foreach (var word in w["Words"] is JArray ? w["Words"] : new JArray(w["Word"])) s.Table("whiteWords").Add(new JObject { ["ShopId"] = w["ShopId"], ["Word"] = word }); return true; });
            Route("Prohibited/DeleteWhiteWordsByShop", (s, a) => { s.Table("whiteWords").RemoveAll(w => Same(w["ShopId"], a["shopId"])); return true; });
            Route("SkuPairing/Add", (s, a) => AddSkuPairing(s, (JObject)a["request"]));
            Route("SkuPairing/List", (s, a) => ListSkuPairings(s, (JObject)a["request"]));
            Route("SkuPairing/Delete", (s, a) => new JObject { ["IsSuccess"] = s.Table("skuPairings").RemoveAll(p => a["ids"].Any(id => Same(p["Id"], id))) > 0, ["ErrorMessage"] = "没有要删除的配对" });
            Route("SkuPairing/ExportAnyAll", (s, a) => new JObject { ["Success"] = true, ["Data"] = new JArray(s.Table("skuPairings").Where(p => Same(p["OverseasWarehouseCode"], a["request"]["OverseasWarehouseCode"]))) });
            Route("PmsProduct/SaveCategoryMap", (s, a) => { var map = a["map"]; s.Table("categoryMaps").RemoveAll(m => SameMap(m, map)); return Add(s.Table("categoryMaps"), map); });
            Route("PmsProduct/SelectAttrMap", (s, a) => s.Table("categoryMaps").FirstOrDefault(m => SameMap(m, a["map"])));
            Route("PmsProduct/RepetrChineseCategory", (s, a) => Add(Global("chineseCategories"), a["category"]));
            Route("LanShouPeople/GetList", (s, a) => All(s.Table("lanShouPeople")));
            Route("LanShouPeople/Save", (s, a) => Insert(s.Table("lanShouPeople"), a["people"], "SeqId") != null);
            Route("LanShouPeople/Update", (s, a) => Update(s.Table("lanShouPeople"), a["people"], "SeqId"));
            Route("LanShouPeople/Delete", (s, a) => Delete(s.Table("lanShouPeople"), "SeqId", a["seqId"]));
            Route("BatchEditTemp/ExistName", (s, a) => s.Table("batchEditTemplates").Any(t => Same(t["Name"], a["name"]) && (a["shopType"] == null || Same(t["ShopType"], a["shopType"]))));
            Route("ChinaPost/GetAccounts", (s, a) => All(s.Table("chinaPostAccounts")));
            Route("ChinaPost/SaveAccount", (s, a) => Save(s.Table("chinaPostAccounts"), a["account"], "SeqId"));
            Route("ChinaPost/UseNumber", (s, a) => new JArray(PostNumbers(s, a, false).Take((int)a["count"]).ToList().Select(n => { n["IsUsed"] = true; n["UserName"] = a["userName"]; return n["Number"]; })));
            Route("ChinaPost/QueryNumbers", (s, a) => Page(PostNumbers(s, a, (bool)a["isUsed"]).Where(n => Matches(n, (string)a["trackNumber"], "Number")), a));
            Route("ChinaPost/DeleteNumbers", (s, a) => Global("chinaPostNumbers").RemoveAll(n => Same(n["AccountId"], a["accountId"]) && a["numbers"].Any(x => Same(n["Number"], x))) > 0);
            Route("ChinaPost/DeleteAllNumbers", (s, a) => { var all = PostNumbers(s, a, (bool)a["isUsed"]).ToList(); Global("chinaPostNumbers").RemoveAll(all.Contains); return true; });
            Route("BatchEditTemp/CreateSharePassword", (s, a) => Share(s, "batchEditTemplates", "Id", a["ids"]));
            Route("BatchEditTemp/ImportBySharePassword", (s, a) => ImportShare(s, "batchEditTemplates", "Id", (string)a["code"]));
            Route("OrderFilter/CreateSharePassword", (s, a) => Share(s, "orderFilters", "SeqId", a["ids"]));
            Route("OrderFilter/ImportBySharePassword", (s, a) => ImportShare(s, "orderFilters", "SeqId", (string)a["code"]));
            Route("Logistics/CreateRuleSharePassword", (s, a) => Share(s, "channelRules", "SeqId", a["ids"]));
            Route("Logistics/ImportRulesBySharePassword", (s, a) => ImportShare(s, "channelRules", "SeqId", (string)a["code"]));
            Route("BatchEditTemp/UpdateName", (s, a) => Set(s.Table("batchEditTemplates"), "Id", a["id"], "Name", a["name"]));
            Route("BatchEditTemp/GetList", (s, a) => All(s.Table("batchEditTemplates").Where(t => a["shopType"] == null || Same(t["ShopType"], a["shopType"]))));
            Route("BatchEditTemp/Add", (s, a) => Insert(s.Table("batchEditTemplates"), a["template"], "Id"));
            Route("BatchEditTemp/Delete", (s, a) => Delete(s.Table("batchEditTemplates"), "Id", a["id"]));
            Route("CollectionBox/GetAlibabaMembers", (s, a) => new JArray(s.Table("alibabaMembers").Select(m => m["LoginId"])));
            Route("CollectionBox/SaveAlibaba", (s, a) => Add(s.Table("collectionBox"), a["info"]));
            Route("ProductOptimization/SetIsOptimization", (s, a) => Add(s.Table("optimized"), a));
            Route("BlackList/AddBuyerToBlackList", (s, a) => Add(s.Table("blackList"), a["list"]));
            Route("BarcodePrinting/GetList", (s, a) => All(s.Table("barcodeTemplates")));
            Route("BarcodePrinting/Add", (s, a) => Insert(s.Table("barcodeTemplates"), a["data"], "Id") != null);
            Route("BarcodePrinting/Update", (s, a) => Update(s.Table("barcodeTemplates"), a["data"], "Id"));
            Route("BarcodePrinting/Delete", (s, a) => Delete(s.Table("barcodeTemplates"), "Id", a["id"]));
        }

        private static bool SameMap(JToken x, JToken y)
        {
            return Same(x["SourceShopType"], y["SourceShopType"]) && Same(x["SourceCategoryID"], y["SourceCategoryID"])
                && Same(x["TargetShopType"], y["TargetShopType"]) && Same(x["TargetCategoryID"], y["TargetCategoryID"]);
        }

        private bool UpdateBuyerEmail(Session s, JObject a)
        {
            var buyer = s.Table("buyers").FirstOrDefault(b => Same(b["ShopId"], a["shopId"]) && Same(b["BuyerLoginId"], a["buyerLoginId"]));
            if (buyer == null)
                s.Table("buyers").Add(buyer = new JObject { ["ShopId"] = a["shopId"], ["BuyerLoginId"] = a["buyerLoginId"] });
            buyer["BuyerEmail"] = a["buyerEmail"];
            return true;
        }

        /// <summary>
        /// Order counts and amounts per day, month or year between the two dates.
        /// </summary>
        private JObject OrderAnalyze(Session s, JObject a)
        {
            DateTime start = (DateTime)a["startDate"], end = (DateTime)a["endDate"];
            int kind = (int)a["kind"];
            Func<DateTime, DateTime> bucket = d => kind == 2 ? new DateTime(d.Year, 1, 1) : kind == 1 ? new DateTime(d.Year, d.Month, 1) : d.Date;
            var groups = s.Table("tradeOrders")
                .Where(o => Same(o["ShopId"], a["shopId"]) && (DateTime)o["CreateTime"] >= start && (DateTime)o["CreateTime"] <= end)
                .GroupBy(o => bucket((DateTime)o["CreateTime"])).OrderBy(g => g.Key).ToList();
            return new JObject
            {
                ["Dates"] = new JArray(groups.Select(g => g.Key)),
                ["TotalCounts"] = new JArray(groups.Select(g => g.Count())),
                ["TotalAmounts"] = new JArray(groups.Select(g => g.Sum(o => (decimal)o["PayAmount"]))),
            };
        }

        private JObject FindCustom(Session s, JObject a)
        {
            return s.Table("productCustoms").FirstOrDefault(c => Same(c["ShopId"], a["shopId"]) && Same(c["ProductId"], a["productId"] ?? a["custom"]?["ProductId"]));
        }

        private JObject GetCustom(Session s, JObject a)
        {
            var custom = FindCustom(s, a);
            if (custom == null)
                return null;
            custom = (JObject)custom.DeepClone();
            if ((bool?)a["withoutSource"] == true)
                custom.Remove("SourceList");
            return custom;
        }

        /// <summary>
        /// Saves a product's custom data; merging keeps stored values the upload leaves empty.
        /// Without sources, the stored source list is kept.
        /// </summary>
        private JObject UploadCustom(Session s, JObject a, bool merge)
        {
            var upload = (JObject)a["custom"].DeepClone();
            upload["ShopId"] = a["shopId"];
            upload["UpdateTime"] = DateTime.Now;
            var stored = FindCustom(s, a);
            if (stored != null)
            {
                foreach (var property in stored.Properties())
                {
                    var value = upload[property.Name];
                    var empty = value == null || value.Type == JTokenType.Null || (value.Type == JTokenType.String && string.IsNullOrWhiteSpace((string)value));
                    if ((merge && empty) || (property.Name == "SourceList" && (bool?)a["withoutSource"] == true))
                        upload[property.Name] = property.Value.DeepClone();
                }
                s.Table("productCustoms").Remove(stored);
            }
            s.Table("productCustoms").Add(upload);
            return upload;
        }

        private JObject ProductMark(Session s, JObject a, bool create)
        {
            var mark = s.Table("productMarks").FirstOrDefault(m => Same(m["ShopId"], a["shopId"]) && Same(m["ProductId"], a["productId"]));
            if (mark == null && create)
                s.Table("productMarks").Add(mark = new JObject { ["ShopId"] = a["shopId"], ["ProductId"] = a["productId"], ["MarkItems"] = new JArray() });
            return mark;
        }

        private JObject ListSkuPairings(Session s, JObject request)
        {
            string search = (string)request["Search"];
            int size = Math.Max(1, (int?)request["PageSize"] ?? 100);
            var all = s.Table("skuPairings").Where(p => Same(p["OverseasWarehouseCode"], request["OverseasWarehouseCode"])
                && (string.IsNullOrEmpty(search) || ((string)p["ProductSku"] ?? "").Contains(search) || ((string)p["WareHouseSku"] ?? "").Contains(search))).ToList();
            int count = Math.Max(1, (all.Count + size - 1) / size);
            int index = Math.Min(Math.Max(1, (int?)request["PageIndex"] ?? 1), count);
            return new JObject
            {
                ["IsSuccess"] = true,
                ["Data"] = new JObject { ["PageIndex"] = index, ["PageCount"] = count, ["Items"] = new JArray(all.Skip((index - 1) * size).Take(size)) },
            };
        }

        private JObject AddSkuPairing(Session s, JObject request)
        {
            var results = new JArray();
            var index = 0;
            foreach (JObject item in request["Data"] ?? new JArray())
            {
                var pairings = s.Table("skuPairings");
                var existing = pairings.FirstOrDefault(p => Same(p["OverseasWarehouseCode"], request["OverseasWarehouseCode"]) && Same(p["ProductSku"], item["ProductSku"]));
                var result = new JObject { ["Index"] = ++index, ["ProductSku"] = item["ProductSku"], ["WareHouseSku"] = item["WareHouseSku"] };
                if (existing != null && (bool?)request["IsCover"] != true)
                {
                    result["IsSave"] = false;
                    result["Error"] = "已存在";
                }
                else
                {
                    pairings.Remove(existing);
                    long id = pairings.Select(p => (long?)p["Id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                    pairings.Add(new JObject { ["Id"] = id, ["OverseasWarehouseCode"] = request["OverseasWarehouseCode"], ["ProductSku"] = item["ProductSku"], ["WareHouseSku"] = item["WareHouseSku"], ["UpdateTime"] = DateTime.Now });
                    result["IsSave"] = true;
                }
                results.Add(result);
            }
            return new JObject { ["Success"] = true, ["Data"] = results };
        }

        /// <summary>
        /// Shares copies of the member's records with these keys (at most 100) under a new code.
        /// </summary>
        private JToken Share(Session s, string table, string key, JToken ids)
        {
            var items = s.Table(table).Where(o => ids.Any(id => Same(o[key], id))).Select(o => o.DeepClone()).ToList();
            if (items.Count == 0 || items.Count > 100)
                throw new ApiError(1, "请选择 1 到 100 条要分享的数据");
            var code = NextId().ToString("X8");
            Global("shares").Add(new JObject { ["Code"] = code, ["Table"] = table, ["Items"] = new JArray(items) });
            return code;
        }

        /// <summary>
        /// Adds copies of the shared records to the member's own, under new keys.
        /// </summary>
        private JToken ImportShare(Session s, string table, string key, string code)
        {
            var share = Global("shares").FirstOrDefault(o => Same(o["Code"], code) && Same(o["Table"], table));
            if (share == null)
                return false;
            foreach (var item in share["Items"])
                Insert(s.Table(table), Stamp(item, s), key);
            return true;
        }

        /// <summary>
        /// The mail numbers China Post assigned to the account (rows AccountId, Number, NumberType, IsUsed), of one kind;
        /// China Post's account ids are its own, so the pool is kept across members.
        /// </summary>
        private IEnumerable<JObject> PostNumbers(Session s, JObject a, bool isUsed)
        {
            return Global("chinaPostNumbers").Where(n => Same(n["AccountId"], a["accountId"]) && Same(n["NumberType"], a["numberType"]) && (bool?)n["IsUsed"] == isUsed);
        }
    }
}
