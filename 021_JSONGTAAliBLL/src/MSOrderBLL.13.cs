/*
 * Applies rule-based tags to Ali orders and saves each tag change both to storage and to the
 * in-memory order list. The batch methods walk Datas grouped by shop through OrdersGroupByShop and
 * check a shop-setting flag where one applies. They then filter orders by local state, country,
 * address, contact name or receipt status, and pass the matches to AddMark, RemoveMark or
 * OrderAddOrRemoveMark. The single-order overloads run the same test on one order. Each call looks
 * up its tag in MarkBLL.Instance.Items by SeqId. AddMark and setMark merge new tags into each
 * order's list, save them per shop, and update memory only when the save succeeds.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Utilities;
using JSON.Trackers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Logistics;


namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL
    {
        void AutoMarkZipOrder()
        {
            foreach (var item in OrdersGroupByShop())
            {
                // The cast assumes every shop key of an Ali order carries an AliShopSetting; any
                // other setting type throws InvalidCastException here.
                var s = ((AliShopSetting)item.Key.Setting);
                if (s.IsZipAbnormalMark)
                {
                    // Only orders in the None, WaitSend or PackDelivery states are considered.
                    // MarkZipError checks the same three states again, so calling it directly on
                    // an order in another state leaves that order alone.
                    var orders = item.Value.Where(m => m.LocalState == AliOrderLocalState.None || m.LocalState == AliOrderLocalState.WaitSend || m.LocalState == AliOrderLocalState.PackDelivery).ToArray();
                    if (orders != null && orders.Length > 0)
                    {
                        foreach (var order in orders)
                        {
                            MarkZipError(order);
                        }
                    }
                }
            }
        }

        public void MarkZipError(AliOrder order)
        {
            // A non-blank message from ZipHelper for this country and ZIP pair counts as a bad
            // ZIP. A null or whitespace message means the order is left untouched.
            if (!string.IsNullOrWhiteSpace(ZipHelper.GetZipErrorMessage(order.CountryCode, order.ZIP)))
            {
                if (order.LocalState == AliOrderLocalState.WaitSend || order.LocalState == AliOrderLocalState.PackDelivery || order.LocalState == AliOrderLocalState.None)
                {
                    // If no tag with SeqId 96 exists, zipAbnormal is null and that null is passed
                    // on to OrderAddOrRemoveMark.
                    var zipAbnormal = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 96);
                    // The true flag asks OrderAddOrRemoveMark to add the tag. This method never
                    // removes it, so a ZIP that is later corrected keeps the tag.
                    OrderAddOrRemoveMark(true, new List<AliOrder>(new List<AliOrder>() { order }), zipAbnormal);
                }
            }
        }

        /// <summary>
        /// 不规范地址打标记
        /// </summary>
        public void AbnormalAddressTag()
        {
            var mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 97);
            if (Datas != null)
            {
                var group = OrdersGroupByShop();
                foreach (var item in group)
                {
                    var selectedShop = (AliShopSetting)item.Key.Setting;
                    if (selectedShop.IsAbnormalNameMark)
                    {
                        // Only RU orders with a blank Oaid are checked for a short contact name.
                        var result = item.Value.Where(m => m.CountryCode == "RU" && string.IsNullOrWhiteSpace(m.Oaid)).ToArray();
                        if (result != null && result.Length > 0)
                        {
                            // A name is counted by its space-separated tokens that are not blank,
                            // so repeated spaces don't inflate the count. For example, "A  B"
                            // yields the tokens A and B, a count of 2, which is below 3, so the
                            // order is tagged. "A B C" yields 3 and is not tagged.
                            var finded = result.ToList().Where(m => m.ContactName.Split(' ').Where(n => n.Trim() != string.Empty).Count() < 3);
                            if (finded != null && finded.Count() > 0)
                            {
                                AddMark(finded.ToArray(), mark);
                            }
                            else
                            {
                                // This branch runs only when no order in this shop's filtered set
                                // has a short name. Every order in the set then has three or more
                                // tokens and has the tag removed.
                                var unFind = result.ToList().Where(m => m.ContactName.Split(' ').Where(n => n.Trim() != string.Empty).Count() >= 3);
                                if (unFind != null && unFind.Count() > 0)
                                {
                                    RemoveMark(unFind.ToArray(), mark);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the batch version, this check ignores the IsAbnormalNameMark setting and Oaid,
        /// and for an RU order it always either adds or removes the tag. A null ContactName throws
        /// at Split.
        /// </summary>
        public void AbnormalAddressTag(AliOrder order)
        {
            var mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 97);
            if (order.CountryCode == "RU")
            {
                if (order.ContactName.Split(' ').Where(n => n.Trim() != string.Empty).Count() < 3)
                {
                    AddMark(new AliOrder[] { order }, mark);
                }
                else
                {
                    RemoveMark(new AliOrder[] { order }, mark);
                }
            }
        }

        /// <summary>
        /// 已收货订单打标签
        /// </summary>
        public void AutoMarkDelievered()
        {
            var mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 167241);
            if (Datas != null)
            {
                var group = OrdersGroupByShop();
                foreach (var item in group)
                {
                    // noReceived holds the orders whose OrderReceivedStatus is exactly "received";
                    // the comparison is case-sensitive. The tag is only added here and never
                    // removed.
                    var noReceived = item.Value.Where(m => m.OrderReceivedStatus == "received").ToArray();
                    if (noReceived != null && noReceived.Length > 0 && noReceived != null && noReceived.Count() > 0)
                    {
                        AddMark(noReceived.ToArray(), mark);
                    }
                }
            }
        }

        /// <summary>
        /// 获取订单备注
        /// </summary>
        /// <param name="isOrderRemark"></param>
        /// <param name="onlineShops"></param>
        internal void GetOrderRemarks(bool isOrderRemark, OnlineShop[] onlineShops)
        {
            // The whole method does nothing unless isOrderRemark is true and Datas has at least
            // one order.
            if (isOrderRemark && Datas != null && Datas != null && Datas.Count() > 0)
            {
                Dictionary<long, string> remarks = new Dictionary<long, string>();
                // Only orders whose CurrentShop appears in onlineShops are queried, and the
                // remarks API is called once per shop group.
                var group = Datas.Where(w => onlineShops.Contains(w.CurrentShop)).GroupBy(c => c.CurrentShop);
                if (group != null && group.Any())
                {
                    foreach (var item in group)
                    {
                        int num = 0;
                        // The loop pages through the group 100 orders at a time, with i counting
                        // the orders handled so far. For example, 250 orders give batches of 100,
                        // 100 and 50, so the API is called three times and i reaches 250.
                        for (int i = 0; i < item.Count(); )
                        {
                            var orders = item.Skip(num * 100).Take(100)?.ToArray();
                            var dic = OrderRemarkApi.Current.QueryOrderRemarks(item.Key, orders.Select(l => l.OrderID)?.ToArray());
                            if (dic != null && dic.Any())
                            {
                                foreach (var info in dic)
                                {
                                    // When the same order ID comes back more than once, the first
                                    // remark received wins.
                                    if (!remarks.Keys.Contains(info.Key))
                                    {
                                        remarks.Add(info.Key, info.Value);
                                    }
                                }
                            }
                            i += orders.Length;
                            num += 1;
                        }
                    }
                }
                // Each order's Memo is set in parallel. The remarks dictionary is only read at
                // this point, and orders without a returned remark keep their existing Memo.
                Parallel.ForEach(Datas, o =>
                {
                    if (remarks.Contains(m => m.Key == o.OrderID))
                    {
                        o.Memo = remarks[o.OrderID];
                    }
                });
            }
        }


       
        /// <summary>
        /// 巴西带CPF标识自动打标签
        /// </summary>
        /// <param name="orders"></param>
        public void AutoMarkNotDutyCpf(params AliOrder[] orders)
        {
            var mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 196713);
            // The <= comparison relies on enum ordering and picks every local state whose value is
            // at or below WaitSend. Brazilian orders with a blank DutyCpf are tagged. The tag is
            // only added, never removed.
            var bgs = orders.Where(order => order.LocalState <= AliOrderLocalState.WaitSend && order.CountryCode == "BR" && string.IsNullOrWhiteSpace(order.DutyCpf));
            AddMark(bgs.ToArray(), mark);
        }

        /// <summary>
        /// 巴西带CPF标识自动打标签
        /// </summary>
        public void AutoMarkNotDutyCpf()
        {
            var mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 196713);
            if (Datas != null)
            {
                var bgs = Datas.Where(order => order.LocalState <= AliOrderLocalState.WaitSend && order.CountryCode == "BR" && string.IsNullOrWhiteSpace(order.DutyCpf));
                AddMark(bgs.ToArray(), mark);
            }
        }

        /// <summary>
        /// 自动收货标签
        /// </summary>
        /// <param name="order"></param>
        public void AutoMarkDelievered(AliOrder order)
        {
            var mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 167241);
            if (order.OrderReceivedStatus == "received")
            {
                AddMark(new AliOrder[] { order }, mark);
            }              
        }

        /// <summary>
        /// An order is tagged when it has a blank Oaid and a Street that contains no run of digits.
        /// For example, "Main St 5" contains 5 and is skipped. A null Street makes Regex.IsMatch
        /// throw ArgumentNullException.
        /// </summary>
        private void AutoAddressMark()
        {
            if (Datas != null)
            {
                var addressHaveNoNumber = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 95);
                var groups = OrdersGroupByShop();
                foreach (var item in groups)
                {
                    var selectedShop = (AliShopSetting)item.Key.Setting;
                    if (selectedShop.IsAddressMark)
                    {
                        var result = item.Value.Where(order => order.LocalState == AliOrderLocalState.None || order.LocalState == AliOrderLocalState.WaitSend || order.LocalState == AliOrderLocalState.PackDelivery).ToArray();
                        List<AliOrder> finded = new List<AliOrder>();
                        foreach (var source in result)
                        {
                            if (string.IsNullOrWhiteSpace(source.Oaid) && !System.Text.RegularExpressions.Regex.IsMatch(source.Street, @"\d+"))
                            {
                                finded.Add(source);
                            }
                        }
                        if (finded != null && finded.Count > 0)
                        {
                            AddMark(finded.ToArray(), addressHaveNoNumber);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The single-order version skips the shop setting, state and Oaid checks, and it removes
        /// the tag when the street does contain a digit.
        /// </summary>
        public void AutoAddressMark(AliOrder order)
        {
            var addressHaveNoNumber = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 95);
            if (!System.Text.RegularExpressions.Regex.IsMatch(order.Street, @"\d+"))
            {
                AddMark(new AliOrder[] { order }, addressHaveNoNumber);
            }
            else
            {
                RemoveMark(new AliOrder[] { order }, addressHaveNoNumber);
            }
        }

        public bool ModifyMark(AliOrder[] orders, MemberMark mark)
        {
            // A tag titled "All" clears every tag on the orders instead. The boolean tells
            // RemoveAllMark whether the tag is a system type, and this path always reports
            // success.
            if (mark.Title == "All")
            {
                RemoveAllMark(orders, mark.MType == MarkType.System ? true : false);
                return true;
            }
            else
            {
                // flag turns false if any shop's save fails, but the remaining shops are still
                // processed.
                var flag = true;
                var groups = orders.GroupBy(o => o.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray());
                foreach (var item in groups)
                {
                    // 操作当前页上订单，需要后续去掉订单对对应标记
                    var exitsKey = new Dictionary<long, IList<MemberMark>>();
                    // First pass, a toggle on: every order in this shop that lacks the tag gets a
                    // new list with the tag appended, while orders that already have it are left
                    // out. For example, with three orders of which two carry the tag, only the
                    // third is changed.
                    foreach (var o in item.Value)
                    {
                        if (o.Marks != null)
                        {
                            if (!o.Marks.Contains(m => m.SeqId == mark.SeqId))
                            {
                                var collection = new List<MemberMark>(o.Marks);
                                collection.Add(mark);
                                exitsKey[o.ID] = collection as IList<MemberMark>;
                            }
                        }
                        else
                        {
                            var newCollection = new List<MemberMark>();
                            newCollection.Add(mark);
                            exitsKey[o.ID] = newCollection as IList<MemberMark>;
                        }
                    }

                    // Second pass, a toggle off: it runs only when every order already had the
                    // tag, and then removes the tag from each one.
                    if (exitsKey.Keys.Count == 0)
                    {
                        foreach (var o in item.Value)
                        {
                            if (o.Marks != null)
                            {
                                var source = new List<MemberMark>(o.Marks);
                                var result = source.RemoveAll((MemberMark tmp) => tmp.SeqId == mark.SeqId);
                                if (result > 0)
                                {
                                    exitsKey[o.ID] = source as IList<MemberMark>;
                                }
                            }
                        }
                    }

                    // Memory is updated only after the save succeeds, so a failed save leaves the
                    // in-memory tags unchanged.
                    if (_orderDAL.SetMark(item.Key, exitsKey))
                    {
                        UpdateMemoryDatas(item.Value, exitsKey);
                    }
                    else
                    {
                        if (flag)
                        {
                            flag = false;
                        }
                    }
                }
                return flag;
            }
        }


        /// <summary>
        /// 打标签
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="marks"></param>
        /// <returns></returns>
        public bool AddMark(AliOrder[] orders, params MemberMark[] marks)
        {
            // Orders are saved per shop. The result of setMark is not checked, so this method
            // returns true once every group has been processed.
            var groups = orders.GroupBy(x => x.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray());
            foreach (var item in groups)
            {
                setMark(item.Key, item.Value, marks);
            }
            return true;
        }

        private bool setMark(OnlineShop currentShop, AliOrder[] orders, MemberMark[] marks)
        {
            Dictionary<long, IList<MemberMark>> orderMarks = new Dictionary<long, IList<MemberMark>>();
            // The tags are cloned so that each call gets its own instances. All of them are
            // stamped with the same current time, which replaces any earlier MarkDateTime when
            // they overwrite an existing tag.
            var tmpMarks = new MemberMark[marks.Length];
            for (int i = 0; i < marks.Length; i++)
            {
                tmpMarks[i] = marks[i].Clone(false);
                tmpMarks[i].MarkDateTime = DateTime.Now;
            }


            foreach (var order in orders)
            {
                // 如果当前操作订单有标签，那么需要同时更新该标签
                if (order.Marks != null)
                {
                    var tmp = new List<MemberMark>(order.Marks);
                    // 将要设置新标签一一更新
                    foreach (var mark in tmpMarks)
                    {
                        MarkSaveAliOperatingRecord(order, mark, true);
                        // An existing tag with the same SeqId is replaced in place, keeping its
                        // position in the list. An unknown tag is appended, so an order never
                        // holds two tags with the same SeqId from this path.
                        var idx = tmp.IndexOf(tmpMark => tmpMark.SeqId == mark.SeqId);
                        if (idx == -1)
                        {
                            tmp.Add(mark);
                        }
                        else
                        {
                            tmp[idx] = mark;
                        }
                    }
                    orderMarks[order.ID] = tmp;
                }
                else
                {
                    // An order with no tag list gets a copy of the new tags. Only the first of
                    // them is written to the operating record here.
                    orderMarks[order.ID] = new List<MemberMark>(tmpMarks);
                    MarkSaveAliOperatingRecord(order, tmpMarks.FirstOrDefault(), true);
                }
            }
            // The change is saved per shop first, and orders in memory receive the merged lists
            // only when that save reports success.
            if (SetMark(currentShop, orderMarks))
            {
                UpdateMemoryDatas(orders, orderMarks);
                return true;
            }
            return false;
        }


        
    }
}
