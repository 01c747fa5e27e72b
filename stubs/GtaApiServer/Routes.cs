// Part of GtaApiServer, the stand-in for the program's own API server, which can't be had (see Program.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GtaApiServer
{
    /// <summary>
    /// The route table: one entry per call the program's clients make, over in-memory tables.
    /// Arguments are read by the names the clients send; records keep the clients' property names.
    /// </summary>
    public sealed partial class ApiServer
    {
        private void AddRoutes()
        {
            // Sign-in and registration (no token needed)
            Public("Login/IsDefaultVersion", (s, a) => 0);
            Public("Login/SendCheckCode", (s, a) => SendCheckCode((string)a["phone"]));
            Public("Login/VerifyPhone", (s, a) => CheckCode((string)a["phone"], (string)a["checkCode"]));
            Public("Login/Register", (s, a) => Register(a));
            Public("Login/LoginAndBind", (s, a) => Bind(a, SignIn((string)a["account"], (string)a["password"])));
            Public("Login/RegisterAndBind", (s, a) => Bind(a, Register(a)));
            Public("GtaLogin/Login", (s, a) => SignIn((string)a["req"]["Account"], (string)a["req"]["Password"]));
            Public("GtaLogin/LoginForThirdParty", (s, a) => LoginForThirdParty((JObject)a["req"]));

            // The member's shops
            Route("GtaLogin/ShopBind", (s, a) => ShopBind(s, (JObject)a["shop"]));
            Route("GtaLogin/GetShopById", (s, a) => Find(s.Table("shops"), "Id", a["shopId"]));
            Route("GtaLogin/UpdateToken", (s, a) => UpdateToken(s, (JObject)a["req"]));
            Route("GtaLogin/UpdateParentShopId", (s, a) => Set(s.Table("shops"), "Id", a["req"]["ShopId"], "ParentShopId", a["req"]["ParentShopId"]));
            Route("GtaLogin/UpdateShopSource", (s, a) => a["shopIds"].All(id => Set(s.Table("shops"), "Id", id, "ShopSource", 1)));
            Route("GtaLogin/SetIsEnableShare", (s, a) => { s.Account["IsEnableShare"] = a["isEnableShare"]; return true; });
            Route("Shop/GetPurchase", (s, a) => Global("purchases").Any(p => Same(p["ShopIdentity"], a["shopIdentity"]) && (bool)p["Purchased"]));
            Route("Shop/AddWishShop", (s, a) => ShopBind(s, new JObject { ["ShopType"] = a["shopType"], ["ShopIdentity"] = a["merchantId"], ["NickName"] = a["shopName"], ["ShopRefreshToken"] = a["refreshToken"], ["Currency"] = a["currency"] })["Id"]);
            Route("Shop/DeleteShop", (s, a) => Delete(s.Table("shops"), "Id", a["shopId"]));
            Route("Shop/DeleteShopRecord", (s, a) => { s.Table("deletedShops").Add((JObject)a.DeepClone()); return true; });
            Route("Shop/UpdateNickname", (s, a) => Set(s.Table("shops"), "Id", a["shopId"], "NickName", a["nickname"]) && (a["displayName"] == null || Set(s.Table("shops"), "Id", a["shopId"], "MoreInfo", a["displayName"])));
            Route("Shop/UpdateCurrency", (s, a) => Set(s.Table("shops"), "ShopIdentity", a["shopIdentity"], "Currency", a["currency"]));
            Route("Shop/QueryRequestPayment", (s, a) => All(s.Table("requestPayments")));
            Route("Shop/QueryRequestPaymentBySeqId", (s, a) => Find(s.Table("requestPayments"), "SeqId", a["seqId"]));
            Route("Shop/InsertRequestPayment", (s, a) => Insert(s.Table("requestPayments"), a["payment"], "SeqId") != null);
            Route("Shop/UpdateRequestPayment", (s, a) => Update(s.Table("requestPayments"), a["payment"], "SeqId"));
            Route("Shop/DeleteRequestPayment", (s, a) => Delete(s.Table("requestPayments"), "SeqId", a["payment"]["SeqId"]));
            Route("MsShop/AddShop", (s, a) => Save(s.Table("msShops"), a["shop"], "ShopId") != null);
            Route("MsMember/SelectHwShopInfo", (s, a) => Find(s.Table("hwShops"), "MemberId", a["memberId"]) ?? new JObject { ["MemberId"] = 0, ["AuthState"] = 0 });
            Route("Unbinding/GetReasons", (s, a) => new JObject(Global("unbindingReasons").Select(r => new JProperty((string)r["ReasonId"], r["Reason"]))));
            Route("Unbinding/Save", (s, a) => Add(s.Table("unbindings"), a["info"]));

            // The member's own data
            Route("Member/GetAllMarks", (s, a) => All(s.Table("marks")));
            Route("Member/AddOrUpdateMark", (s, a) => Save(s.Table("marks"), a["mark"], "SeqId"));
            Route("Member/DeleteMark", (s, a) => Delete(s.Table("marks"), "SeqId", a["seqId"]));
            Route("Member/GetAllLogisticsWays", (s, a) => All(s.Table("logisticsWays")));
            Route("Member/AddOrUpdateLogisticsWay", (s, a) => Save(s.Table("logisticsWays"), a["way"], "SeqId"));
            Route("Member/DeleteLogisticsWay", (s, a) => Delete(s.Table("logisticsWays"), "SeqId", a["seqId"]));
            Route("Member/GetAllMsgTemplates", (s, a) => All(s.Table("msgTemplates")));
            Route("Member/AddOrUpdateMsgTemplate", (s, a) => Save(s.Table("msgTemplates"), a["template"], "SeqId"));
            Route("Member/DeleteMsgTemplate", (s, a) => Delete(s.Table("msgTemplates"), "SeqId", a["seqId"]));
            Route("Member/ChangePassword", (s, a) => { s.Account["Password"] = a["newPassword"]; return true; });
            Route("Member/ChangeSecondaryPassword", (s, a) => { s.Account["SecondaryPassword"] = a["newPassword"]; return true; });
            Route("Member/GetInfringementWords", (s, a) => new JArray(s.Table("infringementWords").Select(w => w["Word"])));
            Route("Member/SaveInfringementWords", (s, a) => { var t = s.Table("infringementWords"); t.Clear(); t.AddRange(a["words"].Select(w => new JObject { ["Word"] = w })); return true; });
            Route("Member/GetChildMembers", (s, a) => new JArray(Children(s).Select(c => MemberOf(c, false))));
            Route("Member/FindChildMember", (s, a) => Children(s).Where(c => Same(c["Id"], a["id"])).Select(c => MemberOf(c, false)).FirstOrDefault());
            Route("Member/AddChildMember", (s, a) => AddChild(s, (JObject)a["member"]));
            Route("Member/UpdateChildMember", (s, a) => UpdateChild(s, (JObject)a["member"]));
            Route("Member/DeleteChildMember", (s, a) => Global("accounts").RemoveAll(c => Same(c["Id"], a["id"]) && Same(c["ParentId"], s.MemberId)) > 0);
            Route("Member/GetAccessTokenForSmt", (s, a) => string.Empty);
            Route("Member/QueryPackageCode", (s, a) => PackageCodes(s, a, false));
            Route("Member/RefreshPackageCode", (s, a) => PackageCodes(s, a, true));
            Route("Member/SaveGTASalesGrade", (s, a) => Add(s.Table("salesGrades"), a["grade"]));
            Route("Member/VerifyModule", (s, a) => VerifyModule(s, a));
            Route("Member/SendCheckCode", (s, a) => SendCheckCode((string)a["phone"]));
            Route("Member/VerifyPhone", (s, a) => { var ok = CheckCode((string)a["phone"], (string)a["checkCode"]); if (ok) s.Account["Phone"] = a["phone"]; return ok; });
            Route("Common/RecordSubmitDeliveryItems", (s, a) => { s.Table("deliveryItems").AddRange(a["items"].Select(i => (JObject)i.DeepClone())); return true; });
            Route("Common/RecordSubmitLogisticsItems", (s, a) => Add(s.Table("logisticsItems"), a));
            Route("GtaNotice/GetList", (s, a) => new JArray(Global("notices").Where(n => Same(n["NoticeType"], a["noticeType"])).OrderByDescending(n => (long)n["Id"]).Take((int)a["size"])));
            Route("GtaNotice/Get", (s, a) => Find(Global("notices"), "Id", a["id"]));
            Route("SizeTemplate/GetList", (s, a) => new JArray(s.Table("sizeTemplates").Select(t => new JObject { ["TemplateId"] = t["TemplateId"], ["TemplateName"] = t["TemplateName"], ["TemplateStyle"] = t["TemplateStyle"], ["UpdateTime"] = t["UpdateTime"] })));
            Route("SizeTemplate/GetById", (s, a) => Find(s.Table("sizeTemplates"), "TemplateId", a["templateId"]));
            Route("SizeTemplate/Save", (s, a) => Save(s.Table("sizeTemplates"), Stamp(a["template"], s), "TemplateId"));
            Route("SizeTemplate/Delete", (s, a) => Delete(s.Table("sizeTemplates"), "TemplateId", a["templateId"]));
            Route("TrendingSearch/GetHotWords", (s, a) => new JArray(Global("hotWords").Where(w => Same(w["CategoryId"], a["categoryId"]))));
            Route("TrendingSearch/GetSoarWords", (s, a) => new JArray(Global("soarWords").Where(w => Same(w["CategoryId"], a["categoryId"]))));
            Route("Module/Query", (s, a) => All(Global("modules")));
            Route("Module/GetPackages", (s, a) => new JArray(Global("modulePackages").Where(p => Same(p["ModuleId"], a["moduleId"]))));
            Route("Module/CreateQrCode", (s, a) => { throw new ApiError(402, "支付服务不可用"); });

            // Order filters and combinations
            Route("OrderFilter/GetList", (s, a) => new JArray(s.Table("orderFilters").Where(f => Same(f["FilterType"], a["filterType"]))));
            Route("OrderFilter/GetById", (s, a) => Find(s.Table("orderFilters"), "SeqId", a["id"]));
            Route("OrderFilter/Save", (s, a) => Insert(s.Table("orderFilters"), Stamp(a["filter"], s), "SeqId"));
            Route("OrderFilter/Update", (s, a) => Update(s.Table("orderFilters"), Stamp(a["filter"], s), "SeqId"));
            Route("OrderFilter/Delete", (s, a) => Delete(s.Table("orderFilters"), "SeqId", a["id"]));
            Route("OrderFilter/SetEnable", (s, a) => Set(s.Table("orderFilters"), "SeqId", a["id"], "IsEnable", a["isEnable"]));
            Route("OrderFilter/SetOftened", (s, a) => Set(s.Table("orderFilters"), "SeqId", a["id"], "IsOftened", a["isOftened"]));
            Route("CombinationFilter/GetList", (s, a) => All(s.Table("combinationFilters")));
            Route("CombinationFilter/Save", (s, a) => Insert(s.Table("combinationFilters"), Stamp(a["filter"], s), "SeqId") != null);
            Route("CombinationFilter/Update", (s, a) => Update(s.Table("combinationFilters"), Stamp(a["filter"], s), "SeqId"));
            Route("CombinationFilter/Delete", (s, a) => Delete(s.Table("combinationFilters"), "SeqId", a["id"]));
            Route("CombinationFilter/SetEnable", (s, a) => Set(s.Table("combinationFilters"), "SeqId", a["id"], "IsEnable", a["isEnable"]));
            Route("CombinationFilter/SetOftened", (s, a) => Set(s.Table("combinationFilters"), "SeqId", a["id"], "IsOftened", a["isOftened"]));

            AddInventoryRoutes();
            AddOtherRoutes();
            AddWatermarkRoutes();

            // Set by tests or an operator only: notices, licences and purchases stay absent otherwise
            Public("Admin/AddNotice", (s, a) => Insert(Global("notices"), Stamp(a["notice"], null), "Id"));
            Public("Admin/AddChinaPostNumbers", (s, a) => a["numbers"].All(n => Add(Global("chinaPostNumbers"), new JObject { ["AccountId"] = a["accountId"], ["NumberType"] = a["numberType"], ["Number"] = n, ["IsUsed"] = false, ["CreateTime"] = DateTime.Now })));
            Public("Admin/AddInsureConfigurations", (s, a) => a["configurations"].All(c => Add(Global("insureConfigurations"), c)));
            Public("Admin/AddTrendingWords", (s, a) => a["words"].All(w => Add(Global((string)a["kind"]), w)));
            Public("Admin/SetLicense", (s, a) => SetLicense(a));
            Public("Admin/SetPurchase", (s, a) => { Global("purchases").RemoveAll(p => Same(p["ShopIdentity"], a["shopIdentity"])); return Add(Global("purchases"), new JObject { ["ShopIdentity"] = a["shopIdentity"], ["Purchased"] = a["purchased"] }); });
        }

        private void Route(string key, Func<Session, JObject, JToken> handler)
        {
            _routes[key] = handler;
        }

        private void Public(string key, Func<Session, JObject, JToken> handler)
        {
            _routes[key] = handler;
            _public.Add(key);
        }

        #region table helpers

        private static bool Same(JToken x, JToken y)
        {
            if (x == null || y == null || x.Type == JTokenType.Null || y.Type == JTokenType.Null)
                return (x == null || x.Type == JTokenType.Null) && (y == null || y.Type == JTokenType.Null);
            return string.Equals(x.ToString(), y.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        private static JArray All(IEnumerable<JObject> items)
        {
            return new JArray(items);
        }

        private static JObject Find(List<JObject> table, string key, JToken value)
        {
            return table.FirstOrDefault(o => Same(o[key], value));
        }

        private static bool Add(List<JObject> table, JToken item)
        {
            table.Add((JObject)item.DeepClone());
            return true;
        }

        /// <summary>
        /// Adds a copy under a new id and returns the id.
        /// </summary>
        private JToken Insert(List<JObject> table, JToken item, string key)
        {
            if (item == null || item.Type != JTokenType.Object)
                throw new ApiError(400, "缺少数据");
            var copy = (JObject)item.DeepClone();
            copy[key] = NextId();
            table.Add(copy);
            return copy[key];
        }

        /// <summary>
        /// Replaces the record with the same key; false when there is none.
        /// </summary>
        private static bool Update(List<JObject> table, JToken item, string key)
        {
            var index = item == null ? -1 : table.FindIndex(o => Same(o[key], item[key]));
            if (index < 0)
                return false;
            table[index] = (JObject)item.DeepClone();
            return true;
        }

        /// <summary>
        /// Updates the record with the item's key when it has one, else adds it; returns the key.
        /// </summary>
        private JToken Save(List<JObject> table, JToken item, string key)
        {
            var id = item == null ? null : item[key];
            if (id != null && id.Type == JTokenType.Integer && (long)id > 0 && Update(table, item, key))
                return id;
            if (id != null && id.Type == JTokenType.String && Update(table, item, key))
                return id;
            return Insert(table, item, key);
        }

        private static bool Delete(List<JObject> table, string key, JToken id)
        {
            return table.RemoveAll(o => Same(o[key], id)) > 0;
        }

        private static bool Set(List<JObject> table, string key, JToken id, string field, JToken value)
        {
            var item = Find(table, key, id);
            if (item == null)
                return false;
            item[field] = value == null ? JValue.CreateNull() : value.DeepClone();
            return true;
        }

        private static JObject Page(IEnumerable<JObject> items, JObject args)
        {
            var list = items.ToList();
            int pageIndex = Math.Max(1, (int?)args["pageIndex"] ?? 1), pageSize = (int?)args["pageSize"] ?? 20;
            if (pageSize <= 0)
                pageSize = 20;
            return new JObject
            {
                ["Items"] = new JArray(list.Skip((pageIndex - 1) * pageSize).Take(pageSize)),
                ["PageIndex"] = pageIndex,
                ["PageSize"] = pageSize,
                ["TotalCount"] = list.Count,
            };
        }

        /// <summary>
        /// Sets the owner and times the server keeps on a saved record.
        /// </summary>
        private static JToken Stamp(JToken item, Session session)
        {
            if (item == null || item.Type != JTokenType.Object)
                throw new ApiError(400, "缺少数据");
            var copy = (JObject)item.DeepClone();
            if (session != null)
                copy["MemberId"] = session.MemberId;
            if (copy["CreateTime"] == null || (DateTime?)copy["CreateTime"] <= DateTime.MinValue)
                copy["CreateTime"] = DateTime.Now;
            copy["UpdateTime"] = DateTime.Now;
            return copy;
        }

        #endregion

        #region members

        private JObject SignIn(string account, string password)
        {
            var item = FindAccount(account);
            if (item == null || !string.Equals((string)item["Password"], password, StringComparison.OrdinalIgnoreCase))
                throw new ApiError(1, "账号或密码错误");
            if (!(bool)item["IsEnable"])
                throw new ApiError(1, "账号已停用");
            return MemberOf(item, true);
        }

        private JObject Register(JObject a)
        {
            if (!CheckCode((string)a["phone"], (string)a["checkCode"]))
                throw new ApiError(1, "验证码不正确");
            var account = AddAccount((string)a["account"], (string)a["password"], 0);
            account["Phone"] = a["phone"];
            return MemberOf(account, true);
        }

        private JObject Bind(JObject a, JObject member)
        {
            var bindings = Global("thirdParty");
            bindings.RemoveAll(b => Same(b["PartyKinds"], a["kind"]) && Same(b["Identity"], a["identity"]));
            bindings.Add(new JObject { ["PartyKinds"] = a["kind"], ["Identity"] = a["identity"], ["Account"] = member["Account"] });
            return member;
        }

        private JObject LoginForThirdParty(JObject req)
        {
            var binding = Global("thirdParty").FirstOrDefault(b => Same(b["PartyKinds"], req["PartyKinds"]) && Same(b["Identity"], req["Identity"]));
            return binding == null ? null : MemberOf(FindAccount((string)binding["Account"]), true);
        }

        /// <summary>
        /// The member as the clients read it (MemberInfo), with a new token when signing in.
        /// </summary>
        private JObject MemberOf(JObject account, bool signIn)
        {
            var member = (JObject)account.DeepClone();
            member.Remove("SecondaryPassword");
            var session = SessionOf(account);
            var shops = session.Table("shops").AsEnumerable();
            var ids = account["ShopIds"] as JArray;
            if ((int)account["ParentId"] > 0)
                shops = shops.Where(shop => ids != null && ids.Any(id => Same(id, shop["Id"])));
            member["Shops"] = new JArray(shops.Select(shop => ShopInfoOf(shop, session.MemberId)));
            member.Remove("ShopIds");
            member["ServiceTime"] = DateTime.Now.Ticks;
            if (signIn)
            {
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = account;
                member["Token"] = token;
            }
            return member;
        }

        /// <summary>
        /// A bound shop (GtaShop) as the member's shop list carries it (ShopInfo).
        /// </summary>
        private JObject ShopInfoOf(JObject shop, int memberId)
        {
            var info = new JObject { ["MemberId"] = memberId };
            foreach (var name in new[] { "Id", "ShopType", "StoreType", "ShopSite", "ShopSource", "IsValidToken", "ParentShopId", "Currency", "MoreInfo" })
                if (shop[name] != null) info[name] = shop[name].DeepClone();
            info["Identity"] = shop["ShopIdentity"] == null ? null : shop["ShopIdentity"].DeepClone();
            info["Nickname"] = shop["NickName"] == null ? null : shop["NickName"].DeepClone();
            info["AccessToken"] = shop["ShopAccessToken"] == null ? null : shop["ShopAccessToken"].DeepClone();
            info["RefreshToken"] = shop["ShopRefreshToken"] == null ? null : shop["ShopRefreshToken"].DeepClone();
            info["IsDefault"] = Global("purchases").Any(p => Same(p["ShopIdentity"], shop["ShopIdentity"]) && (bool)p["Purchased"]);
            return info;
        }

        private JObject ShopBind(Session s, JObject shop)
        {
            if (shop == null)
                throw new ApiError(400, "缺少店铺");
            var shops = s.Table("shops");
            var item = shops.FirstOrDefault(o => Same(o["ShopType"], shop["ShopType"]) && Same(o["ShopIdentity"], shop["ShopIdentity"]));
            var copy = (JObject)shop.DeepClone();
            copy["Id"] = item == null ? (int)NextId() : (int)item["Id"];
            if (item != null)
                shops.Remove(item);
            shops.Add(copy);
            return copy;
        }

        private bool UpdateToken(Session s, JObject req)
        {
            var shop = Find(s.Table("shops"), "Id", req["ShopId"]);
            if (shop == null)
                return false;
            shop["ShopAccessToken"] = req["AccessToken"] == null ? null : req["AccessToken"].DeepClone();
            shop["ShopRefreshToken"] = req["RefreshToken"] == null ? null : req["RefreshToken"].DeepClone();
            shop["IsValidToken"] = !string.IsNullOrEmpty((string)req["AccessToken"]);
            return true;
        }

        private IEnumerable<JObject> Children(Session s)
        {
            return Global("accounts").Where(c => Same(c["ParentId"], s.MemberId));
        }

        private int AddChild(Session s, JObject member)
        {
            var child = AddAccount((string)member["Account"], (string)member["Password"], s.MemberId);
            CopyChild(member, child);
            return (int)child["Id"];
        }

        private bool UpdateChild(Session s, JObject member)
        {
            var child = Children(s).FirstOrDefault(c => Same(c["Id"], member["Id"]));
            if (child == null)
                return false;
            if (!string.IsNullOrEmpty((string)member["Password"]))
                child["Password"] = member["Password"];
            CopyChild(member, child);
            return true;
        }

        private static void CopyChild(JObject member, JObject child)
        {
            child["IsEnable"] = member["IsEnable"] ?? true;
            child["NavigationMenu"] = member["NavigationMenu"] ?? 0;
            var shops = member["Shops"] as JArray;
            child["ShopIds"] = new JArray(shops == null ? Enumerable.Empty<JToken>() : shops.Select(shop => shop["Id"]));
        }

        private JArray PackageCodes(Session s, JObject a, bool refresh)
        {
            var codes = s.Table("packageCodes");
            var result = new JArray();
            foreach (var orderId in a["orderIds"])
            {
                var code = Find(codes, "OrderId", orderId);
                if (code == null || refresh)
                {
                    codes.Remove(code);
                    codes.Add(code = new JObject { ["OrderId"] = orderId, ["PackageCode"] = NextId().ToString("D10") });
                }
                result.Add(code);
            }
            return result;
        }

        private JObject VerifyModule(Session s, JObject a)
        {
            var licence = Find(s.Table("licences"), "Module", a["module"]);
            if (licence == null)
                return new JObject { ["Module"] = a["module"], ["LicenseResult"] = 0, ["LicenseValue"] = 0 };
            // A licence limited to a number of uses is counted down when the caller asks to count.
            if ((bool?)a["isCount"] == true && (int)licence["LicenseResult"] == 3)
            {
                var left = (int)licence["LicenseValue"] - 1;
                licence["LicenseValue"] = Math.Max(0, left);
                if (left < 0)
                    licence["LicenseResult"] = 4;
            }
            return licence;
        }

        private bool SetLicense(JObject a)
        {
            var account = FindAccount((string)a["account"]);
            if (account == null)
                throw new ApiError(1, "没有这个账号");
            var licences = SessionOf(account).Table("licences");
            licences.RemoveAll(l => Same(l["Module"], a["module"]));
            licences.Add(new JObject { ["Module"] = a["module"], ["LicenseResult"] = a["licenseResult"], ["LicenseValue"] = a["licenseValue"] });
            return true;
        }

        private bool SendCheckCode(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
                throw new ApiError(1, "请输入手机号");
            var code = new Random().Next(100000, 999999).ToString();
            Global("checkCodes").RemoveAll(c => Same(c["Phone"], phone));
            Global("checkCodes").Add(new JObject { ["Phone"] = phone, ["Code"] = code });
            // There is no SMS gateway here: the code is written where the operator sees it.
            Console.WriteLine("check code for {0}: {1}", phone, code);
            return true;
        }

        private bool CheckCode(string phone, string code)
        {
            return Global("checkCodes").Any(c => Same(c["Phone"], phone) && Same(c["Code"], code));
        }

        #endregion
    }
}
