/*
 * Builds and runs message-sending task entries. The static CreateTaskRecord overloads turn
 * conversation results, buyers, evaluations, orders or order ids into one MessageArguments per
 * recipient, wrap each in a SendMessageTaskRecordData2 and group them in a SendMessageTaskRecord2.
 * When an entry executes, OnExecute replaces the template's "[Name]" placeholders with argument
 * values read by reflection, swaps emoji placeholders for shortcuts, and passes the text to
 * Message2BLL.AddMsg for the resolved shop. setArguments and the two GetLogisticsInfo methods fill
 * the buyer, order and logistics fields shared by the order-based branches. The overload without a
 * shop stores AliShopId so execution can find the shop later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Tasks;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using Order = JSON.GTA.Ali.BLL.Order;

namespace JSON.GTA.Ali.Views.Message
{
    /// <summary>
    /// Holds one recipient's data within a send task. Both this class and MessageArguments are
    /// marked serializable, so an entry can be serialized together with its arguments.
    /// </summary>
    [Serializable]
    public class SendMessageTaskRecordData2 : TaskRecordData
    {
        /// <summary>
        /// This is never null, because it is set only by the constructor, which rejects null.
        /// </summary>
        public MessageArguments Arguments { get; private set; }
        public SendMessageTaskRecordData2(MessageArguments arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");

            Arguments = arguments;
        }

        /// <summary>
        /// Expects the parameters in this positional layout: [0] Message2BLL, [1] the message
        /// template, [2] an OnlineShop or null, [3] a MsgSources value or its name, [4] an optional
        /// emoji-string dictionary keyed by shop id, and [5] an optional List&lt;AliEmoji&gt;. It
        /// returns whatever AddMsg returns.
        /// </summary>
        protected override bool OnExecute(object[] parameters)
        {
            Message2BLL message2Bll = (Message2BLL)parameters[0];

            string message = parameters[1].ToString();
            // The value is converted to text and parsed by name, so both an enum value and its
            // name string work. An unknown name makes Enum.Parse throw.
            MsgSources msgSources = (MsgSources)Enum.Parse(typeof(MsgSources), parameters[3].ToString());
            OnlineShop currentShop = null;
            if (parameters[2] != null)
            {
                currentShop = parameters[2] as OnlineShop;
            }
            Dictionary<long, string> emojiDic = null;
            if (parameters[4] != null)
            {
                emojiDic = (Dictionary<long, string>)parameters[4];
            }
            // Each ArgumentsEnum name becomes a key such as "[Name]", and every occurrence is
            // replaced with the matching argument value. A placeholder whose value cannot be found
            // is replaced with an empty string, so it disappears from the text.
            foreach (string item in Enum.GetNames(typeof(ArgumentsEnum)))
            {
                message = message.Replace(CreateKey(item), setArgument(item));
            }
            // Emoji replacement runs after argument replacement. An argument value that itself
            // contains "[Meaning]" for some emoji is therefore also turned into that emoji's
            // shortcut.
            if (parameters[5] != null)
            {
                foreach (var item in (parameters[5] as List<AliEmoji>))
                {
                    message = message.Replace(CreateKey(item.Meaning), item.ShortCut);
                }
            }
            // An explicit shop in parameters[2] takes priority. Otherwise the shop is found from
            // the AliShopId stored in the arguments.
            if (currentShop != null)
            {
                string emojiStr = string.Empty;
                // Without a dictionary the emoji string stays empty. With one, the shop id must be
                // a key, or the indexer throws KeyNotFoundException.
                if (emojiDic != null)
                {
                    emojiStr = emojiDic[currentShop.ShopId];
                }
                return message2Bll.AddMsg(currentShop, Arguments.ChannelId, Arguments.BuyerLoginId, message, msgSources, emojiStr, Arguments.ChannelId);
            }
            else
            {
                // AliShopId is filled only by the CreateTaskRecord overload that takes no shop.
                // The first associated shop with that id is used.
                var tempCurrentShop = AppContext.AssociatedShops.FirstOrDefault(s => s.ShopId == Arguments.AliShopId);
                string emojiStr = string.Empty;
                if (emojiDic != null)
                {
                    emojiStr = emojiDic[tempCurrentShop.ShopId];
                }
                return message2Bll.AddMsg(tempCurrentShop, Arguments.ChannelId, Arguments.BuyerLoginId, message, msgSources, emojiStr, Arguments.ChannelId);
            }
        }

        /// <summary>
        /// Converts an enum member name to its display name, which must equal a MessageArguments
        /// property name for the value to be found.
        /// </summary>
        private string setArgument(string item)
        {
            string propertyname = DisplayHelper.GetDisplayName((ArgumentsEnum)Enum.Parse(typeof(ArgumentsEnum), item));
            return GetObjectPropertyValue(this.Arguments, propertyname);
        }
        

        /// <summary>
        /// Looks the property up on the static type T, here MessageArguments. A missing property or
        /// a null value gives an empty string. Other values use ToString, so PayAmount is formatted
        /// by the current culture and Sources becomes its enum member name.
        /// </summary>
        public string GetObjectPropertyValue<T>(T t, string propertyname)
        {

            PropertyInfo property = typeof(T).GetProperty(propertyname);
            if (property == null)
                return string.Empty;

            object o = property.GetValue(t, null);
            if (o == null)
                return string.Empty;
            // Only these two properties are passed through the character-stripping pattern before
            // substitution.
            if (propertyname== "LogisticsCompanys" || propertyname== "PackageLaseEventMessage")
            { 
                return RegexHelper.Replace(o.ToString(), regexRemoveHanziAndbrackets, "");
            }

            return o.ToString();


        }
        /// <summary>
        /// Matches one or more characters in the range written in the pattern. VerifyCnChar uses it
        /// only for detection.
        /// </summary>
        private const string regexRemoveHanzi= "[一-龥]+";
        /// <summary>
        /// Matches runs of characters from U+0391 to U+FFE5, or a parenthesized section. Because
        /// ".*" is greedy, everything from the first "(" to the last ")" is removed in one match.
        /// </summary>
        private const string regexRemoveHanziAndbrackets = "([\\u0391-\\uFFE5]+|\\(.*\\))" ;
        public static bool VerifyCnChar(string str)
        {               
            return Regex.IsMatch(str, regexRemoveHanzi);
        }
        /// <summary>
        /// Applies the same stripping used for logistics company names and package event messages.
        /// </summary>
        public static string RemoveHanzi(string str)
        {
           
            return RegexHelper.Replace(str, regexRemoveHanziAndbrackets, "");
        }

        /// <summary>
        /// Chooses a branch by the runtime type of items. The accepted types are a
        /// MsgRelationResult or an array of them, a BuyerPersonInfo or an array, an EvaluationItem
        /// array, an AliOrder or an array, and a long or a long array. Any other type throws
        /// ArgumentOutOfRangeException. Every record is built with the given currentShop, and the
        /// source passed to the record is fixed by the branch taken.
        /// </summary>
        public static SendMessageTaskRecord2 CreateTaskRecord(OnlineShop currentShop, bool isTask, object items, MsgSources? msgSource, bool isMergeByBuyer = false)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            var taskRecordDatas = new List<SendMessageTaskRecordData2>();

            // A single result is wrapped in a one-element array so both forms share the loop.
            if (items is MsgRelationResult || items is MsgRelationResult[])
            {
                var results = items as MsgRelationResult[];
                if (results == null)
                    results = new MsgRelationResult[] { items as MsgRelationResult };

                // The source comes from the first result and is applied to every entry and to the
                // record. An array must therefore contain at least one element.
                var source = results[0].MsgSources;

                for (int i = 0; i < results.Length; i++)
                {                    
                    var argument = new MessageArguments();                   
                    argument.ChannelId = results[i].ChannelId;
                    // For order conversations, the channel id doubles as the order id, so order
                    // placeholders still have a value.
                    if(results[i].MsgSources == MsgSources.OrderMsg)
                    {
                        argument.OrderIds = results[i].ChannelId;
                    }
                    argument.BuyerName = results[i].OtherName;
                    argument.BuyerLoginId = results[i].OtherLoginId;                   
                    argument.Sources = source;                    
                    argument.NickName = results[i].CurrentShop.Nickname;
                    argument.DisplayName = results[i].CurrentShop.DisplayName;
                    taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                }

                return new SendMessageTaskRecord2(currentShop, isTask, source, taskRecordDatas.ToArray());
            }
            else if (items is BuyerPersonInfo || items is BuyerPersonInfo[])
            {
                // The buyer branch always uses MsgCenter and an empty channel id, since no
                // conversation exists yet.
                var infos = items as BuyerPersonInfo[];
                if (infos == null)
                    infos = new BuyerPersonInfo[] { items as BuyerPersonInfo };

                for (int i = 0; i < infos.Length; i++)
                {
                    var argument = new MessageArguments();
                    argument.ChannelId = string.Empty;
                    argument.BuyerName = infos[i].Name;                   
                    // The country code is resolved to its CnName. An unknown code leaves
                    // BuyerCountry null, which renders as an empty string.
                    argument.BuyerCountry = CountryCodeBll.EnsureInstance()[infos[i].CountryCode]?.CnName;
                    argument.BuyerLoginId = infos[i].LoginId;
                    argument.NickName = infos[i].CurrentShop.Nickname;
                    argument.DisplayName = infos[i].CurrentShop.DisplayName;
                    argument.Sources = MsgSources.MsgCenter;
                    taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                }

                return new SendMessageTaskRecord2(currentShop, isTask, MsgSources.MsgCenter, taskRecordDatas.ToArray());
            }
            else if (items is EvaluationItem[])
            {
                // Only the array form is matched here. A single EvaluationItem falls through to
                // the unsupported-type exception.
                var evaluationItems = items as EvaluationItem[];

                // Entries are produced only when msgSource is OrderMsg. With any other source, the
                // returned record has no entries.
                if (msgSource == MsgSources.OrderMsg)
                {
                    foreach (var item in evaluationItems)
                    {
                        var argument = new MessageArguments();
                        var order = item.aliOrder;
                        string buyerName = item.EvaluationOrder.BuyerName;
                        string buyerLoginId = item.EvaluationOrder.BuyerLoginId;
                        argument.OrderCount = item.aliOrder.OrderCount.ToString();
                        argument.PayAmount = item.aliOrder.PayAmount;
                        
                        // The evaluation's order id fills both ChannelId and OrderIds. Logistics
                        // data is read from the attached aliOrder.
                        setArguments(argument, item.EvaluationOrder.OrderId.ToString(), item.EvaluationOrder.OrderId.ToString(), buyerName, buyerLoginId, CountryCodeBll.EnsureInstance()[order.BuyerInfo?.CountryCode]?.CnName, order);
                        argument.NickName = item.CurrentShop.Nickname;
                        argument.DisplayName = item.CurrentShop.DisplayName;
                        argument.Sources = MsgSources.OrderMsg;
                        taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                    }
                }

                return new SendMessageTaskRecord2(currentShop, isTask, MsgSources.OrderMsg, taskRecordDatas.ToArray());
            }
            else if (items is AliOrder || items is AliOrder[])
            {
                var orders = items as AliOrder[];

                if (orders == null)
                {
                    orders = new AliOrder[] { items as AliOrder };
                }

                //合并发送,去掉已经合并过的订单
                orders = Order.GetNotMergeOrders(orders);

                // Orders already covered by a merged order were removed just above, so each order
                // is counted once when grouping.
                if (isMergeByBuyer)
                {
                    // Orders are grouped by buyer login id, and each group yields one entry. For
                    // example, orders 101 (10.0) and 102 (5.5) from the same buyer give OrderIds
                    // "101,102", PayAmount 15.5 and OrderCount "2". ChannelId stays empty, and the
                    // logistics fields cover both orders.
                    foreach (var tmp in orders.GroupBy(tmp => tmp.BuyerInfo.LoginId))
                    {
                        var tmpOrders = tmp.ToArray();
                        var argument = new MessageArguments();
                        argument.PayAmount = tmpOrders.Sum(o => o.PayAmount);
                        argument.OrderCount = tmpOrders.Length.ToString();
                        setArguments(argument,
                                        string.Empty,
                                        string.Join(",", tmpOrders.Select(o => o.OrderID)), tmpOrders[0].BuyerInfo.Name, tmp.Key, CountryCodeBll.EnsureInstance()[tmpOrders[0].BuyerInfo?.CountryCode]?.CnName
                                        , tmpOrders);
                        argument.NickName = tmpOrders[0].CurrentShop.Nickname;
                        argument.DisplayName = tmpOrders[0].CurrentShop.DisplayName;
                        argument.Sources = MsgSources.MsgCenter;
                        // The name, country and issue flag of a merged group come from its first
                        // order only.
                        argument.IsIssueOrder = tmpOrders[0].InIssue ? "是" : "否";

                        taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                    }



                    return new SendMessageTaskRecord2(currentShop, isTask, MsgSources.MsgCenter, taskRecordDatas.ToArray());
                }
                else
                {
                    // Without merging, MsgCenter sends one entry per order with an empty channel
                    // id and an OrderCount of "1". Any other source uses the order id as the
                    // channel and the order's own OrderCount.
                    if (msgSource == MsgSources.MsgCenter)
                    {
                        foreach (var item in orders)
                        {
                            var argument = new MessageArguments();
                            argument.OrderCount = "1";
                            argument.PayAmount = item.PayAmount;
                            setArguments(argument, string.Empty, item.OrderID.ToString(), item.BuyerInfo.Name, item.BuyerInfo.LoginId, CountryCodeBll.EnsureInstance()[item.BuyerInfo?.CountryCode]?.CnName, item);
                            argument.NickName = item.CurrentShop.Nickname;
                            argument.DisplayName = item.CurrentShop.DisplayName;
                            argument.IsIssueOrder = item.InIssue ? "是" : "否";
                            argument.Sources = MsgSources.MsgCenter;
                            taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                        }
                        return new SendMessageTaskRecord2(currentShop, isTask, MsgSources.MsgCenter, taskRecordDatas.ToArray());
                    }
                    else
                    {
                        foreach (var item in orders)
                        {
                            var argument = new MessageArguments();
                            // In this branch a missing BuyerInfo gives empty strings instead of
                            // failing. The other order branches read BuyerInfo directly.
                            string buyerName = item.BuyerInfo != null ? item.BuyerInfo.Name : string.Empty;
                            string buyerCountry = item.BuyerInfo != null ? CountryCodeBll.EnsureInstance()[item.BuyerInfo?.CountryCode]?.CnName : string.Empty;
                            string buyerLoginId = item.BuyerInfo != null ? item.BuyerInfo.LoginId : string.Empty;
                            argument.OrderCount = item.OrderCount.ToString();
                            argument.PayAmount = item.PayAmount;

                            setArguments(argument, item.OrderID.ToString(), item.OrderID.ToString(), buyerName, buyerLoginId, buyerCountry, item);
                            argument.NickName = item.CurrentShop.Nickname;
                            argument.DisplayName = item.CurrentShop.DisplayName;
                            argument.IsIssueOrder = item.InIssue ? "是" : "否";
                            argument.Sources = MsgSources.OrderMsg;
                            taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                        }

                        return new SendMessageTaskRecord2(currentShop, isTask, MsgSources.OrderMsg, taskRecordDatas.ToArray());

                    }


                }
            }
            else if (items is long || items is long[])
            {
                // Ids are loaded through the given shop's order service, and ids that return null
                // are skipped. The loaded orders then go back through this method as an AliOrder
                // array, so that branch builds the entries.
                var orderIds = items as long[];
                if (orderIds == null)
                    orderIds = new long[] { (long)items };

                var order2Bll = Order.EnsureInstance(currentShop);
                var orders = new List<AliOrder>();
                foreach (var tmp in orderIds)
                {
                    var tmp2 = order2Bll.GetOnlineOrderForIssue(tmp);
                    if (tmp2 != null)
                        orders.Add(tmp2);
                }

                // If not a single id loads, the method throws instead of returning an empty
                // record.
                if (orders != null && orders.Count != 0)
                    return CreateTaskRecord(currentShop, isTask, orders.ToArray(), msgSource, isMergeByBuyer);

                throw new Exception("加载订单留言失败");

            }
            else
            {
                throw new ArgumentOutOfRangeException("items", "不支持当前类型");
            }
        }

        /// <summary>
        /// Fills the fields common to all order-based entries. orders is a params array, so callers
        /// may pass a single order or a whole group. PostAccountId is the comma-joined list of
        /// distinct PostAccountId values from every package of those orders.
        /// </summary>
        private static void setArguments(MessageArguments arguments, string channelId, string orderIds, string buyerName, string buyerLoginId, string country, params AliOrder[] orders)
        {
            arguments.ChannelId = channelId;
            arguments.OrderIds = orderIds;
            arguments.BuyerName = buyerName;
            arguments.BuyerCountry = country;
            arguments.BuyerLoginId = buyerLoginId;

            string trackingNumbers;
            string logisticsCompanys;

            // Tracking numbers and company names come from the filtered, de-duplicated pass.
            // PostAccountId comes from the unfiltered package list below.
            GetLogisticsInfo(out trackingNumbers, out logisticsCompanys, orders);
            arguments.TrackingNumbers = trackingNumbers;
            arguments.LogisticsCompanys = logisticsCompanys;

            var ss = GetLogisticsInfo(orders);
            arguments.PostAccountId = string.Join(",", ss.Select(m=>m.PostAccountId).Distinct());          
        }

        /// <summary>
        /// Works like the overload that takes a shop, but builds records without one. Each entry
        /// stores AliShopId from its shop, so OnExecute can find the shop when parameters[2] is
        /// null. This overload does not accept MsgRelationResult input.
        /// </summary>
        public static SendMessageTaskRecord2 CreateTaskRecord(bool isTask, object items, MsgSources? msgSource, bool isMergeByBuyer = false)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            var taskRecordDatas = new List<SendMessageTaskRecordData2>();
                       
            if (items is BuyerPersonInfo || items is BuyerPersonInfo[])
            {
                var infos = items as BuyerPersonInfo[];
                if (infos == null)
                    infos = new BuyerPersonInfo[] { items as BuyerPersonInfo };

                for (int i = 0; i < infos.Length; i++)
                {
                    var argument = new MessageArguments();
                    argument.ChannelId = string.Empty;
                    argument.BuyerName = infos[i].Name;
                    argument.BuyerLoginId = infos[i].LoginId;
                    // AliShopId is what OnExecute later uses to pick the shop for this buyer.
                    argument.AliShopId = infos[i].CurrentShop.ShopId;
                    argument.NickName = infos[i].CurrentShop.Nickname;
                    argument.DisplayName = infos[i].CurrentShop.DisplayName;
                    argument.Sources = MsgSources.MsgCenter;
                    taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                }

                return new SendMessageTaskRecord2(isTask, MsgSources.MsgCenter, taskRecordDatas.ToArray());
            }
            else if (items is AliOrder || items is AliOrder[])
            {
                var orders = items as AliOrder[];

                if (orders == null)
                {
                    orders = new AliOrder[] { items as AliOrder };
                }

                //合并发送,去掉已经合并过的订单
                orders = Order.GetNotMergeOrders(orders);

                // Merging by buyer works as in the other overload. AliShopId is taken from the
                // group's first order.
                if (isMergeByBuyer)
                {
                    foreach (var tmp in orders.GroupBy(tmp => tmp.BuyerInfo.LoginId))
                    {
                        var tmpOrders = tmp.ToArray();
                        var argument = new MessageArguments();
                        argument.PayAmount = tmpOrders.Sum(o => o.PayAmount);
                        argument.OrderCount = tmpOrders.Length.ToString();
                        argument.AliShopId = tmpOrders[0].CurrentShop.ShopId;
                        setArguments(argument, string.Empty, string.Join(",", tmpOrders.Select(o => o.OrderID)), tmpOrders[0].BuyerInfo.Name, tmp.Key, CountryCodeBll.EnsureInstance()[tmpOrders[0].BuyerInfo?.CountryCode]?.CnName, tmpOrders);
                        argument.NickName = tmpOrders[0].CurrentShop.Nickname;
                        argument.DisplayName = tmpOrders[0].CurrentShop.DisplayName;
                        argument.Sources = MsgSources.MsgCenter;
                        argument.IsIssueOrder = tmpOrders[0].InIssue ? "是" : "否";
                        taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                    }

                    return new SendMessageTaskRecord2(isTask, MsgSources.MsgCenter, taskRecordDatas.ToArray());
                }
                else
                {
                    // Same split as the shop overload: MsgCenter entries have an empty channel,
                    // and other sources use the order id as the channel.
                    if(msgSource== MsgSources.MsgCenter)
                    {
                        foreach (var item in orders)
                        {
                            var argument = new MessageArguments();
                            argument.OrderCount = "1";
                            argument.PayAmount = item.PayAmount;
                            argument.AliShopId = item.CurrentShop.ShopId;
                            setArguments(argument, string.Empty, item.OrderID.ToString(), item.BuyerInfo.Name, item.BuyerInfo.LoginId, CountryCodeBll.EnsureInstance()[item.BuyerInfo?.CountryCode]?.CnName, item);
                            argument.NickName = item.CurrentShop.Nickname;
                            argument.DisplayName = item.CurrentShop.DisplayName;
                            argument.IsIssueOrder = item.InIssue ? "是" : "否";
                            argument.Sources = MsgSources.MsgCenter;
                            taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                        }

                        return new SendMessageTaskRecord2(isTask, MsgSources.MsgCenter, taskRecordDatas.ToArray());
                    }
                    else
                    {
                        foreach (var item in orders)
                        {
                            var argument = new MessageArguments();
                            string buyerName = item.BuyerInfo != null ? item.BuyerInfo.Name : string.Empty;
                            string buyerCountry = item.BuyerInfo != null ? CountryCodeBll.EnsureInstance()[item.BuyerInfo.CountryCode]?.CnName : string.Empty;
                            string buyerLoginId = item.BuyerInfo != null ? item.BuyerInfo.LoginId : string.Empty;
                            argument.AliShopId = item.CurrentShop.ShopId;
                            setArguments(argument, item.OrderID.ToString(), item.OrderID.ToString(), buyerName, buyerLoginId, buyerCountry, item);
                            argument.OrderCount = item.OrderCount.ToString();
                            argument.PayAmount = item.PayAmount;
                            argument.NickName = item.CurrentShop.Nickname;
                            argument.DisplayName = item.CurrentShop.DisplayName;
                            argument.IsIssueOrder = item.InIssue ? "是" : "否";
                            argument.Sources = MsgSources.OrderMsg;
                            taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));                         
                        }
                        return new SendMessageTaskRecord2(isTask, MsgSources.OrderMsg, taskRecordDatas.ToArray());
                    }
                }
            }
            else if (items is EvaluationItem[])
            {
                var evaluationItems = items as EvaluationItem[];

                // As in the other overload, a source other than OrderMsg yields a record with no
                // entries.
                if (msgSource == MsgSources.OrderMsg)
                {
                    foreach (var item in evaluationItems)
                    {

                        var argument = new MessageArguments();
                        var order = item.aliOrder;
                        string buyerName = item.EvaluationOrder.BuyerName;
                        string buyerLoginId = item.EvaluationOrder.BuyerLoginId;                                               
                        // The attached order may be null here. In that case the country lookup
                        // receives a null code through the null-conditional chain.
                        setArguments(argument, item.EvaluationOrder.OrderId.ToString(), item.EvaluationOrder.OrderId.ToString(), buyerName, buyerLoginId, CountryCodeBll.EnsureInstance()[order?.BuyerInfo?.CountryCode]?.CnName, order);

                        argument.AliShopId = item.CurrentShop.ShopId;
                        argument.NickName = item.CurrentShop.Nickname;
                        argument.DisplayName = item.CurrentShop.DisplayName;
                        argument.Sources = MsgSources.OrderMsg;
                        taskRecordDatas.Add(new SendMessageTaskRecordData2(argument));
                    }
                }

                return new SendMessageTaskRecord2(isTask, MsgSources.OrderMsg, taskRecordDatas.ToArray());
            }
            else if (items is long || items is long[])
            {
                var orderIds = items as long[];
                if (orderIds == null)
                    orderIds = new long[] { (long)items };

                // Without a given shop, the ids are tried against each displayed associated shop
                // of type Ali, in order.
                var enables = from s in AppContext.AssociatedShops
                              where s.IsDisplay
                              select s;

                if (enables != null)
                {
                    foreach (var shop in enables)
                    {
                        if (shop.ShopType == ShopType.Ali)
                        {
                            var order2Bll = Order.EnsureInstance(shop);
                            var orders = new List<AliOrder>();
                            foreach (var tmp in orderIds)
                            {
                                var tmp2 = order2Bll.GetOnlineOrderForIssue(tmp);
                                if (tmp2 != null)
                                    orders.Add(tmp2);
                            }

                            // The first shop that loads at least one of the ids wins. Its orders
                            // are rebuilt through the AliOrder branch, and no other shop is
                            // queried.
                            if (orders != null && orders.Count != 0)
                            {
                                return CreateTaskRecord(isTask, orders.ToArray(), msgSource, isMergeByBuyer);
                            }
                        }
                    }
                }

                throw new Exception("加载订单留言失败");
            }
            else
            {
                throw new ArgumentOutOfRangeException("items", "不支持当前类型");
            }
        }
        /// <summary>
        /// Holds all ArgumentsEnum member names, the same set OnExecute turns into placeholder
        /// keys.
        /// </summary>
        public static readonly string[] ArgumentKeys = Enum.GetNames(typeof(ArgumentsEnum));
        /// <summary>
        /// Wraps a name in square brackets. For example, "BuyerName" becomes "[BuyerName]", the
        /// form placeholders take in templates.
        /// </summary>
        public static string CreateKey(string key)
        {
            return string.Format("[{0}]", key);
        }

        /// <summary>
        /// Gathers every package of the given orders without filtering. An order's OwnOrder package
        /// list is used instead of its own when OwnOrder is set, and null lists are skipped.
        /// </summary>
        public static List<OrderPacketInfo> GetLogisticsInfo(params AliOrder[] orders)
        {
            var ss = new List<OrderPacketInfo>();
            foreach (var order in orders)
            {
                OrderPacketInfo[] packageList;

                // When OwnOrder is present its packages take priority, even if the outer order
                // also has a package list.
                if (order.OwnOrder != null)
                {
                    packageList = order.OwnOrder.OrderPacketInfoList;
                }
                else
                {
                    packageList = order.OrderPacketInfoList;
                }
                if (packageList != null)
                {
                    ss.AddRange(packageList);
                }
            }
            return ss;
        }

        /// <summary>
        /// Returns comma-joined tracking numbers and logistics company display names for the
        /// orders. It uses the same OwnOrder preference as the list version.
        /// </summary>
        public static void GetLogisticsInfo(out string trackingNumbers, out string logisticsCompanys, params AliOrder[] orders)
        {
            var tmpTrackingNumbers = new List<string>();
            var tmpLogisticsCompanys = new List<string>();
            foreach (var order in orders)
            {
                OrderPacketInfo[] packageList;

                if (order.OwnOrder != null)
                {
                    packageList = order.OwnOrder.OrderPacketInfoList;
                }
                else
                {
                    packageList = order.OrderPacketInfoList;
                }
                if (packageList != null)
                {
                    foreach (var orderPacketInfo in packageList)
                    {
                        // A package counts only when it has logistics data and a non-blank
                        // tracking number, so a company is never listed without a tracking number.
                        if (orderPacketInfo.Logistics != null
                            && !string.IsNullOrWhiteSpace(orderPacketInfo.TrackingNumber))
                        {
                            // Both lists are de-duplicated separately and keep first-seen order.
                            // For example, packages (T1, A), (T2, A) and (T1, A) give "T1,T2" and
                            // "A".
                            if (!tmpTrackingNumbers.Contains(orderPacketInfo.TrackingNumber))
                            {
                                tmpTrackingNumbers.Add(orderPacketInfo.TrackingNumber);
                            }
                            if (!tmpLogisticsCompanys.Contains(orderPacketInfo.Logistics.DisplayName))
                            {
                                tmpLogisticsCompanys.Add(orderPacketInfo.Logistics.DisplayName);
                            }

                        }
                    }
                }
            }
            // No qualifying package leaves both outputs as empty strings, not null.
            trackingNumbers = string.Join(",", tmpTrackingNumbers);
            logisticsCompanys = string.Join(",", tmpLogisticsCompanys);
        }
    }
}
