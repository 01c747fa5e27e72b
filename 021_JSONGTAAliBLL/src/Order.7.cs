/*
 * Connects AliExpress orders to third-party logistics providers. Each call gets a provider object
 * from Factory, then either submits orders or queries tracking, and writes the results back to
 * packages and records. Submitting and querying both pass through UpdateLogisticsInfos. For each
 * package it picks the shipping way, tracking number, website and weight, and logs an operating
 * record. On submit it then saves a new submit record; on query it updates the tracking number of
 * the existing record, and in both cases it calls UpdatePackageInfo. Label printing and extra
 * provider operations are thin pass-throughs, and getCallAndPhone reshapes the receiver's phone
 * and mobile according to the shop setting.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Logistics;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.DAL;
using NPOI.XSSF.UserModel;
using JSON.GTA.BasicLibrary;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.API.Contract;
using System.Collections.ObjectModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.DAL;

namespace JSON.GTA.Ali.BLL
{
    public partial class Order : JSON.GTA.BLL.BaseBll
    {
        /// <summary>
        /// 创建物流订单
        /// </summary>
        /// <param name="company">物流公司ID</param>
        /// <param name="orders">Aliexpress订单</param>
        public void CreateOrdersForLogistics(LogisticsCompany company, AliOrder[] orders, string cdekJoin)
        {
            // The provider is disposed when the using block ends, so every call to it, including
            // CreateOrders, must stay inside; cdekJoin is used only to build the provider.
            using (ILogistics2 Logistics = Factory.CreateLogistics2(company,cdekJoin))
            {
                
                ReadOnlyCollection<LogisticsOrder2> logisticsOrders = new ReadOnlyCollection<LogisticsOrder2>(CreateLogisticsOrders(orders));

                bool isExitsOrder = logisticsOrders.Where(o => SubmitRecordBLL.Current.SelectSubmitRecordPackageID(CurrentShop, o.Number).IsEmptyAndGreaterThanZero() || SubmitRecordBLL.Current.SelectSubmitRecordOrderID(CurrentShop, Convert.ToInt64(o.Products.FirstOrDefault().OrderId)).IsEmptyAndGreaterThanZero())?.ToArray()?.Count() > 0;


                //获取物流跟踪单号
                Logistics.CreateOrders(logisticsOrders, ShopType.Ali);
                // CreateOrders is expected to set NewLogistics on the orders it accepted, so only
                // those orders count as submitted.
                LogisticsOrder2[] results = logisticsOrders.Where(d => d.NewLogistics != null).ToArray();
                // When no order got a result, neither the package updates nor the server-side
                // submission record happen.
                if (results.Length != 0)
                {
                    // Source must hold the OrderPacketInfo the logistics order was built from, or
                    // the cast fails; IsSubmit true makes UpdateLogisticsInfos save new submit
                    // records.
                    UpdateLogisticsInfos(results
                        .Select(d => new KeyValuePair<OrderPacketInfo, LogisticsResult2>((OrderPacketInfo)d.Source, d.NewLogistics)).ToList(), company, true);

                    //保存订单提交到物流公司-记录
                    ApiClient.GetCommonClient().RecordSubmitLogisticsItems(CurrentShop.ShopId, company.ToString(), results.Select(o => o.Number).ToArray());
                }
            }
        }

        public void CreateOrdersForSmt(LogisticsCompany company, AliOrder[] orders)
        {
            // The provider comes from CreateLogistics4 and is handed to the dialog, which performs
            // the submission instead of this method.
            var Logistics = Factory.CreateLogistics4(company);
            SubmitThirdBySmt.ShowDialog(new ReadOnlyCollection<LogisticsOrder2>(CreateLogisticsOrders(orders)), ShopType.Ali, Logistics, company);
        }
        /// <summary>
        /// 获取物流信息
        /// </summary>
        /// <param name="company">物流公司ID</param>
        /// <param name="orders">Aliexpress订单</param>
        /// <param name="setMessage">消息</param>
        public void GetLogisticsInfo(LogisticsCompany company, AliOrder[] orders, Action<string> setMessage)
        {
            // An empty string is passed where CreateOrdersForLogistics passes cdekJoin.
            using (ILogistics2 logistics = Factory.CreateLogistics2(company, ""))
            {
                // IsSubmit false makes the update rewrite tracking numbers on existing submit
                // records instead of adding new ones.
                List<KeyValuePair<OrderPacketInfo, LogisticsResult2>> result = UpdateLogisticsInfo(logistics, orders, setMessage);

                //更新物流信息
                UpdateLogisticsInfos(result, company, false);
            }
        }

        public bool GetPrintLabelsForLogistics(LogisticsCompany company, LogisticsPackage[] logisticsPackageList)
        {
            using (ILogistics2 logistics = Factory.CreateLogistics2(company, ""))
            {
                // The provider's answer is returned as is, after the using block disposes the
                // provider.
                return logistics.GetPrintLabels(logisticsPackageList, ShopType.Ali);
            }
        }

        public void ExecOtherOperateForLogistics(LogisticsCompany company, LogisticsOperateEvents operateEvent)
        {
            using (var logistics = Factory.CreateLogistics2(company, ""))
            {
                // Providers that do not implement ILogistics3 ignore the event without any error.
                if (logistics is ILogistics3)
                {
                    ((ILogistics3)logistics).ExecOtherOperate(operateEvent);
                }
            }
        }



        #region 通用物流处理逻辑

        /// <summary>
        /// 更新物流信息
        /// </summary>
        /// <param name="result">Key-订单包裹 Value-物流结果</param>
        /// <param name="company">物流公司</param>
        /// <param name="IsSubmit">是否为提交。true-第一方提交物流通知到第三方，false-获取物流信息</param>
        public void UpdateLogisticsInfos(IList<KeyValuePair<OrderPacketInfo, LogisticsResult2>> result, LogisticsCompany company, bool IsSubmit)
        {
            // A null or empty result list does nothing.
            if (result != null && result.Count > 0)
            {
                //返回结果值的物流，通过心初始化对象中的方式（反射）寻找对应的方式
                string[] logis = (from o in result
                                  where o.Value.IsUnkownShippingWay == false
                                  select o.Value.ShippingWay).Distinct().ToArray();

                //增加物流对象名称的映射
                //<心实例化对象返回值, 物流配置类型> 
                var logisDict = logis.Length == 0 ? null : LogisticsHelper.MappingLogisitcs(logis, LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), false);

                // logisDict is null only when every result has an unknown shipping way, and then
                // the dictionary lookup in the else branch is never reached.
                foreach (var r in result)
                {
                    //保存物流公司ID
                    r.Key.LogisticsCompany = company;

                    MemberAliLogisticsWay myLogistics;
                    // For an unknown way, a packet without its own Logistics borrows the first
                    // product's Logistics; otherwise the packet's value, possibly null, is kept.
                    if (r.Value.IsUnkownShippingWay)
                    {
						//修改模拟物流配送方式为商品的物流方式
						if (r.Key.Logistics == null && r.Key.PacketOrderProductList != null && r.Key.PacketOrderProductList.Length > 0 && r.Key.PacketOrderProductList[0].Product != null)
						{
							myLogistics = r.Key.PacketOrderProductList[0].Product.Logistics;
						}
						else
						{
							myLogistics = r.Key.Logistics;
						}
                    }
                    else
                    {
                        myLogistics = logisDict[r.Value.ShippingWay];
                    }

                    //消息
                    string logisticsCompanyName = DisplayHelper.GetDisplayName(company);
                    // A blank tracking number is replaced by text telling the user to fetch it
                    // from the company, and that text is what gets saved in the records.
                    string trackingNumber = string.IsNullOrWhiteSpace(r.Value.TrackingNumber) ? string.Format("请从{0}获取", logisticsCompanyName) : r.Value.TrackingNumber;
                    // Only a ServiceName that starts with "other" in any case, e.g. "Other_Post",
                    // uses the configured tracking website; "EMS_other" keeps the packet's
                    // website.
                    string website = myLogistics != null && myLogistics.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0 ? myLogistics.TrackingWebSite : r.Key.TrackingWebsite;

                    //保存重量与运单号
                    double? weight = r.Value.Weight.HasValue ? r.Value.Weight : r.Key.Weight;
                    // Weight prefers the provider's value, but freight always keeps the packet's
                    // own; e.g. a result weight of null and a packet weight of 0.5 gives 0.5.
                    double? freight = r.Key.Freight;
                    double declareValue = r.Value.DeclareValue ?? r.Key.DeclareValue;
                    // PostAccountId is taken from the result even when null, unlike the three
                    // values below, which fall back to the packet's value on null.
                    string postAccountId = r.Value.PostAccountId;
                    string postAccountName = r.Value.PostAccountName == null ? r.Key.PostAccountName : r.Value.PostAccountName;
                    string postAccountAddress = r.Value.PostAccountAddress == null ? r.Key.PostAccountAddress : r.Value.PostAccountAddress;
                    string returnPostOffice = r.Value.ReturnPostOffice == null ? r.Key.ReturnPostOffice : r.Value.ReturnPostOffice;
                    // Both branches log under OperatingRecordEnum.SubmitThirdParty; only the
                    // message text and the submit-record handling differ.
                    if (IsSubmit)
                    {
                        //保存操作记录
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(r.Key.ShipOrder.CurrentShop, new OperatingRecordClass[]{
                                        new OperatingRecordClass(r.Key.ShipOrder.OrderID, DateTime.Now, OperatingRecordEnum.SubmitThirdParty,
                                            string.Format("包裹:{0}提交第三方物流-{2}，运单号:{1}", r.Key.PackageCode, trackingNumber, logisticsCompanyName))
                                    });

                        //保存提交记录
                        var submitRecordData = new Dictionary<SubmitRecordDataEnum, string>();
						// LogisticsMode is always stored, even when the shipping way was unknown.
						submitRecordData.Add(SubmitRecordDataEnum.LogisticsMode, r.Value.ShippingWay);
						// A declared value of zero is left out of the record.
						if (declareValue != 0)
						{
							submitRecordData.Add(SubmitRecordDataEnum.CustomsPrice, declareValue.ToString());
						}
						// A null weight compares as false here, so CustomsWeight is stored only
						// for a positive weight.
						if (weight > 0)
						{
							submitRecordData.Add(SubmitRecordDataEnum.CustomsWeight, weight.ToString());
						}
                        submitRecordData.Add(SubmitRecordDataEnum.LogisticsCompany, logisticsCompanyName);
                        // One record is saved per package, keyed by order ID and package code; its
                        // tracking number may be the placeholder text.
                        SubmitRecordBLL.Current.SaveAliSubmitRecord(r.Key.ShipOrder.CurrentShop, new AliSubmitRecord[]{
                                        new AliSubmitRecord(r.Key.ShipOrder.OrderID, r.Key.PackageCode, trackingNumber, submitRecordData, DateTime.Now, 0L)
                                    });
                    }
                    else
                    {
                        //保存操作记录
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(r.Key.ShipOrder.CurrentShop, new OperatingRecordClass[] { new OperatingRecordClass(r.Key.ShipOrder.OrderID, DateTime.Now, OperatingRecordEnum.SubmitThirdParty, string.Format("包裹:{0}更新第三方物流-{2}，运单号:{1}",r.Key.PackageCode, trackingNumber, logisticsCompanyName)) });

                        //更新订单包裹信息-物流公司
                        SubmitRecordBLL.Current.UpdateSubmitRecordPackageID(r.Key.ShipOrder.CurrentShop, r.Key.PackageCode, trackingNumber);
                    }
                    // Both branches end here, so package fields are updated for submissions and
                    // queries alike; the memo is passed through unchanged.
                    UpdatePackageInfo(r.Key, trackingNumber, logisticsCompanyName, myLogistics, r.Key.Memo, website, weight, freight, declareValue, postAccountId, postAccountName, postAccountAddress, returnPostOffice);
                }
            }
        }

        /// <summary>
        /// Queries tracking for each eligible package of each order and returns the non-null
        /// results, reporting progress through setMessage and showing errors only after every order
        /// is done.
        /// </summary>
        List<KeyValuePair<OrderPacketInfo, LogisticsResult2>> UpdateLogisticsInfo(ILogistics2 logistics, AliOrder[] orders, Action<string> setMessage)
        {
            List<KeyValuePair<OrderPacketInfo, LogisticsResult2>> result = new List<KeyValuePair<OrderPacketInfo, LogisticsResult2>>();
            List<string> messages = new List<string>();
            int index = 0;
            foreach (AliOrder order in orders)
            {
                // Progress is reported before each order is processed, so for 4 orders it shows 0,
                // 25, 50 and 75 percent; an empty array skips the loop and the division.
                setMessage(string.Format(Formats.UpdateLogistics, index * 100d / orders.Length));
                // By default only packages shipped by the seller, or with the Default operator,
                // are queried.
                var orderPacketList = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.Default).ToList();

                //判断发货仓是否启用
                if (order.CurrentShop.Setting != null)
                {
                    var shopset = order.CurrentShop.Setting as AliShopSetting;
                    if (shopset != null && shopset.IsOpenWarehouse)
                    {
                        // With the warehouse enabled, this replaces the default filter: every
                        // package except the cainiao international warehouse ones is queried,
                        // whatever its operator.
                        orderPacketList = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator != SendGoodsOperator.cainiaoInternationalWarehouse).ToList();
                    }
                }

                //获取物流信息
                foreach (OrderPacketInfo info in orderPacketList)
                {
                    LogisticsResult2 r;
                    try
                    {
                        // Package code, tracking number, post account and actual carrier together
                        // identify the package to the provider.
                        r = logistics.QueryLogisticsInfo(new LogisticsPackage(info.PackageCode, info.TrackingNumber, info.PostAccountId, info.ActualCarrier), ShopType.Ali);
                        if (r != null)
                        {
                            result.Add(new KeyValuePair<OrderPacketInfo, LogisticsResult2>(info, r));
                        }
                    }
                    catch (UnlicensedException)
                    {
                        // A licensing failure aborts the whole run: nothing is returned and the
                        // collected messages are not shown.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Other failures do not stop the loop; each distinct message is kept only
                        // once.
                        if (!messages.Contains(ex.Message)) messages.Add(ex.Message);
                    }
                }
                ++index;
            }
            foreach (var m in messages)
            {
                // Each distinct error is shown once, after all orders have been processed.
                UserInterfaceFactory.Message.ShowMessage(m);
            }
            return result;
        }



        #endregion



        #region 新物流信息上传 防止订单详情界面出现重复的关机号(去掉纯空格与去除“-“/ ”字符、纯数字)--框架代买掺杂了原来vm的代码。

        /// <summary>
        /// 根据店铺配置显示手机和关机号
        /// 原来代码在VM成员函数内:ORDERS.AliOrder.getCallAndPhone(ref subString, ref order.OrderBaseInfo.ReceivingInfo.Mobile);
        /// </summary>
        /// <param name="phone">电话</param>
        /// <param name="mobile">手机</param>
        public void getCallAndPhone(ref string phone, ref string mobile)
        {
            // Null inputs become empty strings, so both values are non-null on return even when no
            // setting applies.
            if (mobile == null)
            {
                mobile = "";
            }
            if (phone == null)
            {
                phone = "";
            }
         
            // When the shop setting is not an AliShopSetting, phone and mobile stay as they are
            // apart from the null handling.
            var aliSetting = this.CurrentShop.Setting as JSON.GTA.Ali.Entity.AliShopSetting;
            if (aliSetting != null)
            {
                //需要合并
                if (aliSetting.CallAndPhoneSetting == (JSON.GTA.Ali.Entity.CallAndPhone)0)
                {
                    // Numbers of 4 characters or fewer are dropped; the phone's length is counted
                    // without hyphens, so "12-34" becomes empty.
                    phone = phone.Replace("-", "").Length > 4 ? phone : "";
                    mobile = mobile.Length > 4 ? mobile : "";
                    // Duplicates are detected with hyphens ignored: phone "139-0000-0000" and
                    // mobile "13900000000" keep only the phone, while "010-12345678" and
                    // "13900000000" give "010-12345678 / 13900000000".
                    if (mobile != phone.Replace("-", "") && mobile != phone)
                    {
                        phone = phone + " / " + mobile;
                    }

                    //去除前后的/
                    phone = phone.Trim('/');
                    // Mobile is emptied so that the merged phone field alone carries both numbers.
                    mobile = "";
                }

                //不需要合并
                if ((JSON.GTA.Ali.Entity.CallAndPhone)1 == aliSetting.CallAndPhoneSetting)
                {
                    // Setting 1 concatenates without any length or duplicate check; e.g. phone ""
                    // and mobile "13900000000" give " / 13900000000".
                    phone = phone + (" / " + mobile);
                    mobile = "";
                }
            }
        }

        #endregion 

    }
}
