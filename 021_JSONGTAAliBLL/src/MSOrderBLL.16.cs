/*
 * Fills an NPOI worksheet with one order's rows for a shipping-sheet export, and handles deletion,
 * packet merge, split and re-coding, and contact updates for the partial MSOrderBLL class.
 * InsertValue lays out each order as a block with one row per product, merges order-level columns
 * down that block and writes Excel formulas pointing at the block's top row. MergerCell, SetLink
 * and SetStyle are its helpers. The maintenance methods adjust in-memory AliOrder and
 * OrderPacketInfo objects and then pass them to _orderDAL; merge and split also save an operating
 * record. Long operations raise IsWaiting and WaitMessage and clear them in finally blocks, and
 * lookup by package code is serialized through autoResetEvent.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.Trackers;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{
	/// <summary>
	/// 订单数据提供者
	/// 负责按条件查询左右相关订单对象
	/// </summary>
	public partial class MSOrderBLL : INotifyPropertyChanged
	{
        /// <summary>
        /// 客户导出出货表时填充订单行
        /// </summary>
        private void InsertValue(HSSFWorkbook hssfworkbook, AliOrder order, IRow row, ISheet sheet, int currentRow)
        {
            // num is the number of extra rows the block spans: a 3-product order gives 2. The code
            // reads OrderProducts[0] below, so an order with no products makes that index throw.
            int num;
            num = order.OrderProducts.Length - 1;
            // Every MergerCell(sheet, col, currentRow, num) call merges that column from
            // currentRow down to currentRow + num. The order-level value is written only into the
            // top cell.
            this.MergerCell(sheet, 0, currentRow, num);
            row.CreateCell(0).SetCellValue(string.Join(" ", new string[]
            {
                order.BuyerInfo.FirstName,
                order.BuyerInfo.LastName
            }));
            // An unmerged order writes its own ID, logistics, adjusted price and pay time. A
            // merged order instead spreads its child orders over consecutive sub-blocks inside the
            // same rows.
            if (!order.MergeFlag)
            {
                this.MergerCell(sheet, 1, currentRow, num);
                this.MergerCell(sheet, 11, currentRow, num);
                this.MergerCell(sheet, 16, currentRow, num);
                row.CreateCell(16).SetCellValue((double)ConvertExt.ToDouble(order.AdjustPrice));
                this.MergerCell(sheet, 17, currentRow, num);
                // The pay-time cell is created only when a time exists. Each call builds a new
                // style with a "yyyy-MM-dd HH:mm" data format so the cell displays as a date and
                // not as a serial number.
                DateTime? orderPayTime = order.OrderPayTime;
                if (orderPayTime != null)
                {
                    ICell cell = row.CreateCell(17);
                    ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
                    IDataFormat dataFormat = hssfworkbook.CreateDataFormat();
                    cellStyle.DataFormat = dataFormat.GetFormat("yyyy-MM-dd HH:mm");
                    cell.CellStyle = cellStyle;
                    orderPayTime = order.OrderPayTime;
                    cell.SetCellValue(orderPayTime.Value);
                }
                row.CreateCell(11).SetCellValue(order.LogisticsNames);
                ICell cell2 = row.CreateCell(1);
                ICellStyle value = this.SetStyle(hssfworkbook);
                // The leading apostrophe is part of the written text. The cell gets the
                // order-detail hyperlink from SetLink and the underlined style from SetStyle.
                cell2.SetCellValue("'" + order.OrderID.ToString());
                HSSFHyperlink value2 = this.SetLink(order.OrderID);
                cell2.Hyperlink = value2;
                cell2.CellStyle = value;
            }
            else
            {
                // rowIndex is the top row of the current child's sub-block. num2 counts children
                // so the first one can reuse the row passed in.
                int rowIndex = currentRow;
                int num2 = 0;
                foreach (AliOrder current in order.ChildOrders)
                {
                    int num3 = current.OrderProducts.Length - 1;
                    this.MergerCell(sheet, 1, rowIndex, num3);
                    this.MergerCell(sheet, 11, rowIndex, num3);
                    this.MergerCell(sheet, 16, rowIndex, num3);
                    this.MergerCell(sheet, 17, rowIndex, num3);
                    // The first child's ID and logistics go into the caller's row, together with
                    // the parent order's adjusted price and pay time. Later children get their own
                    // rows at rowIndex, with their own adjusted price.
                    if (num2 == 0)
                    {
                        row.CreateCell(1).SetCellValue("'" + current.OrderID.ToString());
                        row.CreateCell(11).SetCellValue(current.LogisticsNames);
                        row.CreateCell(16).SetCellValue((double)ConvertExt.ToDouble(order.AdjustPrice));
                        DateTime? orderPayTime = order.OrderPayTime;
                        if (orderPayTime != null)
                        {
                            ICell cell3 = row.CreateCell(17);
                            ICellStyle cellStyle2 = hssfworkbook.CreateCellStyle();
                            IDataFormat dataFormat2 = hssfworkbook.CreateDataFormat();
                            cellStyle2.DataFormat = dataFormat2.GetFormat("yyyy-MM-dd HH:mm");
                            cell3.CellStyle = cellStyle2;
                            orderPayTime = order.OrderPayTime;
                            cell3.SetCellValue(orderPayTime.Value);
                        }
                    }
                    else
                    {
                        int rownum = rowIndex;
                        IRow row2 = sheet.CreateRow(rownum);
                        ICell cell4 = row2.CreateCell(1);
                        ICell cell5 = row2.CreateCell(11);
                        ICell cell6 = row2.CreateCell(16);
                        cell6.SetCellValue((double)ConvertExt.ToDouble(current.AdjustPrice));
                        cell5.SetCellValue(current.LogisticsNames);
                        cell4.SetCellValue("'" + current.OrderID.ToString());
                    }
                    // rowIndex moves past this child's products. Example: children with 2 and 3
                    // products start at currentRow and currentRow + 2.
                    rowIndex += current.OrderProducts.Length;
                    num2++;
                }
            }
            // Column H sums column G (product amounts) over the block. Formula rows are 1-based,
            // so currentRow 4 with num 2 gives SUM(G5:G7).
            this.MergerCell(sheet, 7, currentRow, num);
            ICell cell7 = row.CreateCell(7);
            cell7.SetCellFormula(string.Concat(new string[]
			{
				"SUM(G",
				(currentRow + 1).ToString(),
				":G",
				(currentRow + num + 1).ToString(),
				")"
            }));
            this.MergerCell(sheet, 8, currentRow, num);
            if (!order.MergeFlag)
            {
                row.CreateCell(8).SetCellValue((double)ConvertExt.ToDouble(order.PayToYou));
            }
            else
            {
                double value3 = (double)ConvertExt.ToDouble(order.ChildOrders.Sum((AliOrder s) => s.PayToYou));
                row.CreateCell(8).SetCellValue(value3);
            }
            this.MergerCell(sheet, 9, currentRow, num);
            ICell cell8 = row.CreateCell(9);
            cell8.SetCellFormula("I" + (currentRow + 1).ToString() + "*AA2-N" + (currentRow + 1).ToString());
            this.MergerCell(sheet, 10, currentRow, num);
            ICell cell9 = row.CreateCell(10);
            // Column K sums the per-product quantities in column E over the block. The per-product
            // formulas in F divide by it.
            cell9.SetCellFormula(string.Concat(new string[]
			{
				"SUM(E",
				(currentRow + 1).ToString(),
				":E",
				(currentRow + num + 1).ToString(),
				")"
            }));
            this.MergerCell(sheet, 13, currentRow, num);
            this.MergerCell(sheet, 14, currentRow, num);
            this.MergerCell(sheet, 15, currentRow, num);
            row.CreateCell(15).SetCellValue(DisplayHelper.GetDisplayName(order.OrderState));
            this.MergerCell(sheet, 18, currentRow, num);
            row.CreateCell(18).SetCellValue(order.ZIP);
            this.MergerCell(sheet, 19, currentRow, num);
            row.CreateCell(19).SetCellValue(order.Country);
            this.MergerCell(sheet, 20, currentRow, num);
            row.CreateCell(20).SetCellValue(order.ContactName);
            this.MergerCell(sheet, 21, currentRow, num);
            row.CreateCell(21).SetCellValue(order.Street);
            this.MergerCell(sheet, 22, currentRow, num);
            // Telephone and mobile share one cell, separated by a CRLF line break.
            row.CreateCell(22).SetCellValue(order.Tel + "\r\n" + order.Mobile);
            this.MergerCell(sheet, 23, currentRow, num);
            this.MergerCell(sheet, 24, currentRow, num);
            row.CreateCell(24).SetCellValue(order.Province);
            this.MergerCell(sheet, 25, currentRow, num);
            row.CreateCell(25).SetCellValue(order.City);
            // The first product goes on the order's own row; products from index 1 get new rows
            // below in the loop further down.
            row.CreateCell(3).SetCellValue(order.OrderProducts[0].StoreCode);
            // A unit of "lot" (any case) turns the quantity into pieces. Example: Quantity 2 with
            // LotNum 5 writes 10 into column E.
            bool flag = order.OrderProducts[0].ProductUnit != null && order.OrderProducts[0].ProductUnit.ToLower() == "lot";
            if (flag)
            {
                row.CreateCell(4).SetCellValue((double)(order.OrderProducts[0].Quantity * order.OrderProducts[0].LotNum));
            }
            else
            {
                row.CreateCell(4).SetCellValue((double)order.OrderProducts[0].Quantity);
            }
            ICell cell10 = row.CreateCell(5);
            // Column F = G/H*I/E*AA2 − N/K. The $-anchored H, I, N and K cells point at the merged
            // top row, so every product row divides by the same order totals.
            cell10.SetCellFormula(string.Concat(new string[]
			{
				"G",
				(currentRow + 1).ToString(),
				"/$H$",
				(currentRow + 1).ToString(),
				"*$I$",
				(currentRow + 1).ToString(),
				"/E",
				(currentRow + 1).ToString(),
				"*AA2-$N$",
				(currentRow + 1).ToString(),
				"/$K$",
				(currentRow + 1).ToString()
            }));
            ICell cell11 = row.CreateCell(6);
            cell11.SetCellValue((double)ConvertExt.ToDouble(order.OrderProducts[0].TotalAmount));
            row.CreateCell(12).SetCellValue(order.OrderProducts[0].Remark);
            // Each further product gets row currentRow + i with the same columns. Its F formula
            // uses its own row for G and E and keeps the top-row anchors.
            for (int i = 1; i < order.OrderProducts.Length; i++)
            {
                int rownum2 = currentRow + i;
                IRow row3 = sheet.CreateRow(rownum2);
                row3.CreateCell(3).SetCellValue(order.OrderProducts[i].StoreCode);
                bool flag2 = order.OrderProducts[i].ProductUnit != null && order.OrderProducts[i].ProductUnit.ToLower() == "lot";
                if (flag2)
                {
                    row3.CreateCell(4).SetCellValue((double)(order.OrderProducts[i].Quantity * order.OrderProducts[i].LotNum));
                }
                else
                {
                    row3.CreateCell(4).SetCellValue((double)order.OrderProducts[i].Quantity);
                }
                ICell cell12 = row3.CreateCell(5);
                cell12.SetCellFormula(string.Concat(new string[]
                {
                    "G",
                    (rownum2 + 1).ToString(),
                    "/$H$",
                    (currentRow + 1).ToString(),
                    "*$I$",
                    (currentRow + 1).ToString(),
                    "/E",
                    (rownum2 + 1).ToString(),
                    "*AA2-$N$",
                    (currentRow + 1).ToString(),
                    "/$K$",
                    (currentRow + 1).ToString()
                }));
                ICell cell13 = row3.CreateCell(6);
                cell13.SetCellValue((double)ConvertExt.ToDouble(order.OrderProducts[i].TotalAmount));
                row3.CreateCell(12).SetCellValue(order.OrderProducts[i].Remark);
            }
        }
        /// <summary>
        /// Merges one column vertically over addRow extra rows. A single-row block (addRow 0) is
        /// left unmerged because it has nothing to merge.
        /// </summary>
        private void MergerCell(ISheet sheet, int colNum, int startRow, int addRow)
        {
            bool flag = addRow == 0;
            if (!flag)
            {
                sheet.AddMergedRegion(new CellRangeAddress(startRow, startRow + addRow, colNum, colNum));
            }
        }

        /// <summary>
        /// Builds a URL hyperlink to the order-detail page on trade.aliexpress.com, with the
        /// numeric order ID put into the query string.
        /// </summary>
        private HSSFHyperlink SetLink(long orderID)
        {
            HSSFHyperlink result = new HSSFHyperlink(HyperlinkType.Url)
            {
                Address = string.Format("http://trade.aliexpress.com/order_detail.htm?orderId={0}", orderID)
            };
            return result;
        }

        /// <summary>
        /// Returns a new style with an underlined font in colour index 12. It is used for the
        /// order-ID hyperlink cell.
        /// </summary>
        private ICellStyle SetStyle(HSSFWorkbook hssfworkbook)
        {
            ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
            IFont font = hssfworkbook.CreateFont();
            font.Underline = FontUnderlineType.Single;
            font.Color = 12;
            cellStyle.SetFont(font);
            return cellStyle;
        }
        /// <summary>
        /// 直接调用此方法，删除订单
        /// </summary>
        public void Delete(AliOrder[] orders)
        {
            this.IsWaiting = true;
            try
            {
                // Orders are handled from the last index down. The wait message shows the current
                // index, so it counts down toward 0.
                for (int i = orders.Length - 1; i >= 0; i--)
                {
                    this.WaitMessage = "正在删除" + i.ToString() + "个订单...";
                    // A deletion record is saved only for orders whose LocalState is not None. For
                    // a merged order, one record is saved per child order ID instead of the merged
                    // ID.
                    bool flag = orders[i].LocalState != AliOrderLocalState.None;
                    if (flag)
                    {
                        bool mergeFlag = orders[i].MergeFlag;
                        if (mergeFlag)
                        {
                            foreach (long current in orders[i].ChildOrderIds)
                            {
                                this._orderDAL.SaveDeleteOrderRecord(orders[i].CurrentShop, current);
                            }
                        }
                        else
                        {
                            this._orderDAL.SaveDeleteOrderRecord(orders[i].CurrentShop, orders[i].OrderID);
                        }
                    }
                    // The in-memory copy is removed only when the DAL reports that the deletion
                    // succeeded. A failed delete leaves the order in memory, but any deletion
                    // record saved above stays.
                    bool flag2 = this.Delete(orders[i].CurrentShop, orders[i]);
                    if (flag2)
                    {
                        this.RemoveOrderForMemory(orders[i]);
                    }
                }
            }
            finally
            {
                // Resetting IsWaiting in finally keeps the busy state from sticking if a DAL call
                // throws partway through the list.
                this.IsWaiting = false;
            }
        }
        /// <summary>
        /// 删除单个订单
        /// </summary>
        public bool Delete(OnlineShop currentShop, AliOrder order)
        {
            // Returns the result of _orderDAL.ShiftDelete. Delete(AliOrder[]) uses this result to
            // decide whether to drop the order from memory.
            return this._orderDAL.ShiftDelete(currentShop, order);
        }
        /// <summary>
        /// 添加、修改本地备注
        /// </summary>
        public void UpdateLocalRemark(OnlineShop currentShop, AliOrder order, string value)
        {

            // Passes the order and its shop straight to _orderDAL.UpdateLocalRemark, with no
            // checks in this layer.
            this._orderDAL.UpdateLocalRemark(currentShop, order, value);

        }
        /// <summary>根据包裹号获取包裹</summary>
        public OrderPacketInfo GetPacketInfoByCode(string packageCode)
        {
            // The WaitOne here and the Set in finally let only one lookup at a time scan the
            // shared Datas collection.
            this.autoResetEvent.WaitOne();
            OrderPacketInfo result;
            try
            {
                string text = packageCode;
                // A 17-character code ending in "101" is searched without that suffix, that is, by
                // its first 14 characters. Any other code is searched as given.
                bool flag = packageCode.Length == 17 && packageCode.Substring(packageCode.Length - 3) == "101";
                if (flag)
                {
                    text = packageCode.Substring(0, packageCode.Length - 3);
                }
                OrderPacketInfo orderPacketInfo = null;
                // Finds the first loaded order owning a packet with that code. If Datas is null,
                // or no order matches, the method returns null.
                AliOrder aliOrder = this.Datas?.FirstOrDefaultForThread((AliOrder s) => s.OrderPacketInfoList.FirstOrDefault((OrderPacketInfo b) => b.PackageCode == text) != null);
                bool flag2 = aliOrder != default(AliOrder);
                if (flag2)
                {
                    // A match counts only when the order's LocalState is WaitSend. A match in any
                    // other state throws OrderNotInPackageException instead of returning null.
                    bool flag3 = aliOrder.LocalState == AliOrderLocalState.WaitSend;
                    if (flag3)
                    {
                        orderPacketInfo = aliOrder.OrderPacketInfoList.FirstOrDefault((OrderPacketInfo s) => s.PackageCode == text);
                    }
                    else
                    {
                        throw new OrderNotInPackageException();
                    }
                }
                result = orderPacketInfo;
            }
            catch
            {
                // Rethrows the exception unchanged. The finally block still releases
                // autoResetEvent, so the next caller is not blocked.
                throw;
            }
            finally
            {
                this.autoResetEvent.Set();
            }
            return result;
        }
        /// <summary>导入邮政物流单号</summary>
        public void ImportPostLogisticsNumbers(ChinaPostAccount account, ChinaPostNumberType numberType, ChinaPostNumberFillType fillType, MemberAliLogisticsWay selectedShippingWay, AliOrder[] orders)
        {
            this.IsWaiting = true;
            this.WaitMessage = string.Format(Lang.AutoFillLogisticsNumber, 0);
            try
            {
                // A null or empty array throws ArgumentNullException. The finally block still
                // clears the wait state.
                bool flag = orders == null || orders.Length == 0;
                if (flag)
                {
                    throw new ArgumentNullException("orders");
                }
                // Without a licence nothing is filled and no completion message appears.
                bool isLicense = this.IsLicense;
                if (isLicense)
                {
                    // Packets are compared against the ChinaPost airmail way's ToString() text
                    // using a case-insensitive comparison of LogisticsNames.
                    MemberAliLogisticsWay chinaPostAirMail = LogisticsBLL.EnsureInstance().GetChinaPostAirMail();
                    List<OrderPacketInfo> list = new List<OrderPacketInfo>();
                    AliOrder[] array = orders;
                    for (int i = 0; i < array.Length; i++)
                    {
                        AliOrder aliOrder = array[i];
                        bool flag2 = aliOrder.OrderPacketInfoList != null;
                        if (flag2)
                        {
                            foreach (OrderPacketInfo current in aliOrder.OrderPacketInfoList)
                            {
                                // The fill type chooses packets: airmail with no tracking number,
                                // any packet with no tracking number, airmail only, or every
                                // packet. Any other value skips the packet.
                                switch (fillType)
                                {
                                    case ChinaPostNumberFillType.仅填写已选中的物流方式且为空的订单:
                                        if (string.Compare(current.LogisticsNames, chinaPostAirMail.ToString(), true) != 0 || !string.IsNullOrWhiteSpace(current.TrackingNumber))
                                        {
                                            continue;
                                        }
                                        list.Add(current);
                                        continue;
                                    case ChinaPostNumberFillType.仅填写单号为空的订单:
                                        if (!string.IsNullOrWhiteSpace(current.TrackingNumber))
                                        {
                                            continue;
                                        }
                                        list.Add(current);
                                        continue;
                                    case ChinaPostNumberFillType.仅填写已选中的物流方式:
                                        if (string.Compare(current.LogisticsNames, chinaPostAirMail.ToString(), true) != 0)
                                        {
                                            continue;
                                        }
                                        list.Add(current);
                                        continue;
                                    // This case leaves the switch through break and reaches the
                                    // shared list.Add below. The other cases add inside the switch
                                    // and continue, so they never reach it.
                                    case ChinaPostNumberFillType.全部物流方式:
                                        break;
                                    default:
                                        continue;
                                }
                                list.Add(current);
                            }
                        }
                    }
                    bool flag3 = list.Count > 0;
                    if (flag3)
                    {
                        Queue<string> queue = new Queue<string>();
                        for (int j = 0; j < list.Count; j++)
                        {
                            // Progress is shown as a percentage of collected packets: j = 5 of 20
                            // shows 25.
                            this.WaitMessage = string.Format(Lang.AutoFillLogisticsNumber, (double)j * 100.0 / (double)list.Count);
                            // Numbers come in batches. When the queue is empty, UseNumber asks for
                            // min(10, remaining) numbers for the packet's shop nickname. With 23
                            // packets, requests of 10, 10 and 3 are made at j = 0, 10 and 20. If
                            // no number is obtained, that packet is skipped.
                            bool flag4 = queue.Count > 0 || ChinaPostImportNumber.UseNumber(account, numberType, list[j].ShipOrder.CurrentShop.Nickname, Math.Min(10, list.Count - j), ref queue);
                            if (flag4)
                            {
                                // Each chosen packet gets the next queued number plus the selected
                                // shipping way, the ChinaPost account details and the currency
                                // "CNY". Its memo, weight, freight, declared value and actual
                                // carrier are kept.
                                this.UpdatePackageInfo(list[j], queue.Dequeue(), string.Empty, selectedShippingWay, list[j].Memo, selectedShippingWay.TrackingWebSite, list[j].Weight, list[j].Freight, list[j].DeclareValue, account.AccountKey, account.AccountName, account.AccountAddress, account.ReturnPostOffice, selectedShippingWay.LogisticsCarrier, list[j].ActualCarrier, "CNY");
                            }
                        }
                    }
                    // The completion message is shown even when no packet matched the fill type.
                    MessageBoxHelper.ShowMessage(Lang.ImportPostLogisticsNumbersCompleted);
                }
            }
            finally
            {
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
            }
        }
        /// <summary>
        /// 合并包裹
        /// </summary>
        public OrderPacketInfo MergePacket(OrderPacketInfo[] packets)
        {
            // Any already-submitted packet aborts the merge with a plain Exception. This check
            // runs before the empty-array check.
            bool flag = packets.Count((OrderPacketInfo s) => s.IsSubmit) > 0;
            if (flag)
            {
                throw new Exception();
            }
            bool flag2 = packets.Length < 1;
            OrderPacketInfo result;
            if (flag2)
            {
                result = null;
            }
            else
            {
                List<PacketOrderProduct> list = new List<PacketOrderProduct>();
                List<OrderPacketInfo> list2 = new List<OrderPacketInfo>();
                // The surviving packet is the first one with a tracking number, or else the first
                // in the array. Its code and tracking number are kept.
                OrderPacketInfo ownPacket = packets.FirstOrDefault((OrderPacketInfo s) => !string.IsNullOrEmpty(s.TrackingNumber));
                bool flag3 = ownPacket == null;
                if (flag3)
                {
                    ownPacket = packets[0];
                }
                // Starts from a new list holding the survivor's own product objects, so quantity
                // changes below affect those objects directly.
                list = ownPacket.PacketOrderProductList.ToList<PacketOrderProduct>();
                for (int i = 0; i < packets.Length; i++)
                {
                    // Packets sharing the survivor's PackageID are skipped. They are neither
                    // merged in nor removed.
                    bool flag4 = ownPacket.PackageID != packets[i].PackageID;
                    if (flag4)
                    {
                        PacketOrderProduct[] packetOrderProductList = packets[i].PacketOrderProductList;
                        for (int j = 0; j < packetOrderProductList.Length; j++)
                        {
                            PacketOrderProduct item = packetOrderProductList[j];
                            // Equal products add their quantities together: X×2 in the survivor
                            // plus X×3 from another packet gives X×5. Unmatched products are
                            // re-parented to the survivor and appended.
                            PacketOrderProduct packetOrderProduct = list.FirstOrDefault((PacketOrderProduct s) => s.Equals(item));
                            bool flag5 = packetOrderProduct != null;
                            if (flag5)
                            {
                                packetOrderProduct.Quantity += item.Quantity;
                            }
                            else
                            {
                                item.OwnPacket = ownPacket;
                                list.Add(item);
                            }
                        }
                        list2.Add(packets[i]);
                    }
                }
                ownPacket.PacketOrderProductList = list.ToArray();
                foreach (OrderPacketInfo current in list2)
                {
                    // Absorbed packets are removed from the survivor's ship order packet list, so
                    // the order in memory shows only the merged packet.
                    ownPacket.ShipOrder.OrderPacketInfoList = ArrayHelper.Remove(ownPacket.ShipOrder.OrderPacketInfoList, current);
                }
                // The log entry lists every input package code, the survivor's included, followed
                // by the surviving code.
                OperatingRecordBLL.Current.SaveAliOperatingRecord(ownPacket.ShipOrder.CurrentShop, new OperatingRecordClass[]
                {
                    new OperatingRecordClass(ownPacket.ShipOrder.OrderID, System.DateTime.Now, OperatingRecordEnum.MergeTheOrdert, string.Format("包裹:{0},合并为包裹:{1}", string.Join(",", (from o in packets
                    select o.PackageCode)), ownPacket.PackageCode))
                });
                // The DAL deletes the absorbed packet IDs and stores the survivor, using the shop
                // of the first input packet.
                this._orderDAL.DeletePacketAndAddNewOrderPacket(packets[0].ShipOrder.CurrentShop, (from s in list2
                select s.PackageID).ToArray<long>(), ownPacket);
                result = ownPacket;
            }
            return result;
        }
        /// <summary>
        /// 拆分包裹
        /// </summary>
        public void SplitPacket(OrderPacketInfo packet, PacketOrderProduct[] products, bool isCopyLogisics = false)
        {
            // Splitting needs at least one selected product and an unsubmitted packet. Each case
            // has its own exception.
            bool flag = products.Length == 0;
            if (flag)
            {
                throw new NoSelectSplitProException();
            }
            bool isSubmit = packet.IsSubmit;
            if (isSubmit)
            {
                throw new IsSubmitPacketException();
            }
           List<PacketOrderProduct> list = new List<PacketOrderProduct>();
            PacketOrderProduct[] packetOrderProductList = packet.PacketOrderProductList;
            // Each product in the packet is matched by Equals against the selection. Quantities
            // are changed in place before anything is saved.
            for (int i = 0; i < packetOrderProductList.Length; i++)
            {
                PacketOrderProduct packetOrderProduct = packetOrderProductList[i];
                bool flag2 = false;
                PacketOrderProduct[] packetOrderProductList2 = products;
                for (int j = 0; j < packetOrderProductList2.Length; j++)
                {
                    PacketOrderProduct packetOrderProduct2 = packetOrderProductList2[j];
                    bool flag3 = packetOrderProduct.Equals(packetOrderProduct2);
                    if (flag3)
                    {
                        // A matched product stays only if quantity remains: X×5 with X×2 selected
                        // keeps X×3 in the original and moves X×2 to the new packet. Selecting all
                        // 5 removes X from the original.
                        bool flag4 = packetOrderProduct.Quantity - packetOrderProduct2.Quantity > 0;
                        if (flag4)
                        {
                            packetOrderProduct.Quantity -= packetOrderProduct2.Quantity;
                            list.Add(packetOrderProduct);
                        }
                        flag2 = true;
                    }
                }
                // Products that were not selected stay in the original packet unchanged.
                bool flag5 = !flag2;
                if (flag5)
                {
                    list.Add(packetOrderProduct);
                }
            }
            packet.PacketOrderProductList = list.ToArray();
            // The new packet belongs to the same ship order, gets a freshly generated code from
            // CreateNewPackageCode, and holds the selected products array as given.
            OrderPacketInfo orderPacketInfo = new OrderPacketInfo(packet.ShipOrder);
            orderPacketInfo.PackageCode = this.CreateNewPackageCode(packet.ShipOrder);
            orderPacketInfo.PacketOrderProductList = products;
            // With isCopyLogisics set, the new packet takes over the original's logistics,
            // tracking website, third-party logistics and tracking number. Otherwise these are
            // left at their defaults.
            bool flag6 = isCopyLogisics;
            if (flag6)
            {
                orderPacketInfo.Logistics = packet.Logistics;
                orderPacketInfo.TrackingWebsite = packet.TrackingWebsite;
                orderPacketInfo.ThirdpartyLogistics = packet.ThirdpartyLogistics;
                orderPacketInfo.TrackingNumber = packet.TrackingNumber;
            }
            // The log text fills {0} twice, so the original code appears both as the source and as
            // the first resulting package.
            OperatingRecordBLL.Current.SaveAliOperatingRecord(packet.ShipOrder.CurrentShop, new OperatingRecordClass[]
            {
                new OperatingRecordClass(packet.ShipOrder.OrderID, System.DateTime.Now, OperatingRecordEnum.SplitTheOrdert, string.Format("将包裹 {0} 拆分成包裹:{0},{1}", packet.PackageCode, orderPacketInfo.PackageCode))
            });
            // Both the shortened original packet and the new packet are passed to the DAL in one
            // call.
            this._orderDAL.SplitPacket(packet.ShipOrder.CurrentShop, packet, orderPacketInfo);
        }
        /// <summary>
        /// 包裹号重新获取
        /// <param name="isRemoveTrackingNumber">同时清空物流单号(解绑)</param>
        /// </summary>
        public void RecreatePackageCode(AliOrder order, OrderPacketInfo[] orderPacketInfo, bool? isRemoveTrackingNumber = false)
        {
            OrderPacketInfo[] array = orderPacketInfo;
            for (int i = 0; i < array.Length; i++)
            {
                OrderPacketInfo orderPacketInfo2 = array[i];
                // Only packets that belong to this order's OrderPacketInfoList get a new code.
                bool flag = order.OrderPacketInfoList.Contains(orderPacketInfo2);
                if (flag)
                {
                    orderPacketInfo2.PackageCode = this.CreateNewPackageCode(order);
                }
                bool? flag2 = isRemoveTrackingNumber;
                bool flag3 = true;
                // The tracking number is cleared only when isRemoveTrackingNumber is true; null
                // and false both keep it. The membership check above does not limit this step.
                bool flag4 = (flag2.GetValueOrDefault() == flag3 & flag2.HasValue) && !string.IsNullOrWhiteSpace(orderPacketInfo2.TrackingNumber);
                if (flag4)
                {
                    orderPacketInfo2.TrackingNumber = string.Empty;
                }
            }
            // The whole order is saved once after all packets are processed, not once per packet.
            this._orderDAL.UpdateOrder(order.CurrentShop, order);
        }
        /// <summary>
        /// 修改收件人信息
        /// </summary>
        public void UpdateContact(AliOrder Value, string ContactName, string DetailAddress, string DetailAddress1, string City, string Province, string Country, string CountryCode, string Mobile, string PhoneCountry, string PhoneArea, string PhoneNumber,
            string DutyCpf, string ZIP, string oaid)
        {
            // Passes every contact field, oaid included, to the DAL unchanged, with the shop taken
            // from the order's CurrentShop.
            this._orderDAL.UpdateContact(Value.CurrentShop, Value, ContactName, DetailAddress, DetailAddress1, City, Province, Country, CountryCode, Mobile, PhoneCountry, PhoneArea, PhoneNumber, DutyCpf, ZIP, oaid);
        }
    }
}
