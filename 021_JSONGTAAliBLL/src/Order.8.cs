/*
 * Turns AliExpress orders into logistics orders and spreadsheet rows, and groups same-recipient
 * orders for merging. CreateLogisticsOrders walks each order's packets, works out declare names,
 * values and weights per product line, and then builds one logistics order per packet. ExportExcel
 * fills the first sheet of a template workbook: InsertValue writes one block of rows per order,
 * and MergerCell joins that block's cells vertically. Several thin wrappers pass the shop in
 * CurrentShop to _logisticsApi. MergerAll picks open orders of the current shop and hands each
 * group of two or more to Merger.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;
using System.Windows;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using static JSON.GTA.Entity.DeclareSetterInfo;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Logistics;
using JSON.Libraries.ExcelTemplate;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using JSON.GTA.Utilities;
using NPOI.SS.Util;

namespace JSON.GTA.Ali.BLL
{
    public partial class Order:BaseBll
    {
        /// <summary>
        /// Builds one LogisticsOrder2 for every packet that has products, across all given orders.
        /// Packets whose product list is null or empty are skipped, so an order can add zero
        /// entries.
        /// </summary>
        public List<LogisticsOrder2> CreateLogisticsOrders(AliOrder[] orders)
        {
            var logisticsOrders = new List<LogisticsOrder2>();
            foreach(var order in orders)
            {
                // By default only packets the seller ships itself, or with the Default operator,
                // are kept.
                var orderPacket = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.Default)?.ToList();
                if (order.CurrentShop.Setting != null)
                {
                    if (order.CurrentShop.Setting is AliShopSetting setting)
                    {
                        if (setting.IsOpenWarehouse)
                        {
                            // When the shop setting turns on the warehouse, this replaces the
                            // filter above: every packet is kept except those of
                            // cainiaoInternationalWarehouse.
                            orderPacket = order.OrderPacketInfoList.Where(t =>t.SendGoodsOperator != SendGoodsOperator.cainiaoInternationalWarehouse).ToList();
                        }
                    }
                }

                // The declare setter is fetched once per order and shared by all of its packets.
                // It rewrites the names, values and weights taken from the product reference.
                var declareSetter = SettingBLL.CreateInstance().GetDeclareSetter(order.CurrentShop);
                foreach (var orderPacketInfo in orderPacket)
                {
                    if (orderPacketInfo.PacketOrderProductList == null || orderPacketInfo.PacketOrderProductList.Length == 0) { continue; };

                    var mobile = order.Mobile?.Trim();
                    var tel = order.Tel?.Trim();
                    // Both values are passed by reference, so the helper may swap or rewrite tel
                    // and mobile before they go into the addresser.
                    getCallAndPhone(ref tel, ref mobile);
                    
                    var addresser = new Addresser2(order.ContactName?.Trim(), order.DetailAddress?.Trim(), order.DetailAddress1?.Trim(), order.City?.Trim(), order.Province?.Trim(),
                        order.CountryCode?.Trim(), order.ZIP?.Trim(), tel, mobile, order.BuyerInfo.Email?.Trim(), order.Fax?.Trim(), order.DutyCpf?.Trim());
                    var logistics = new List<string>();

                    var list = new List<CalculationDeclare<PacketOrderProduct>>();

                    foreach (var item in orderPacketInfo.PacketOrderProductList)
                    {
                        // Collects the distinct logistics names of the packet's products, compared
                        // without regard to case. These are used only when the packet itself has
                        // no Logistics value.
                        if (item.Product.Logistics != null &&
                            !logistics.Exists(l => string.Compare(l, item.Product.Logistics.ToString(), true) == 0))
                        {
                            logistics.Add(item.Product.Logistics.ToString());
                        }

                        var chName = string.Empty;
                        var enName = string.Empty;
                        var declarePrice = 0.0;
                        var declareWeight = 0.0;
                        // The product's own declare data is used only when both the Chinese and
                        // the English name are filled. Otherwise every declare field comes from
                        // the product reference, passed through the declare setter.
                        if (string.IsNullOrWhiteSpace(item.Product.CHDeclareName) ||
                            string.IsNullOrWhiteSpace(item.Product.ENDeclareName))
                        {
                            // If no reference is found, the names stay empty and the value and
                            // weight stay 0.
                            var refer = Product.GetRefrence(item.Product.ProductID, item.Product.Order.CurrentShop, true);
                            if (refer != null)
                            {
                                // 为何下面是否关联平台应的英文报关名和中文报关名不进行判空?
                                // 关联推荐匹配会根据平台产品名（英文报关名）匹配，并自动进行关联，导致错误。
                                // 另匹配不为反资源报关品名时，关联匹配均是正确的且比较精确，故可直接将匹配报关属性进行赋值
                                enName = declareSetter.GetTradeName(refer.TradeName);
                                chName = declareSetter.GetTradeNameCN(refer.TradeNameCN);
                                if (refer.DeclarePrice.HasValue) declarePrice = declareSetter.GetDeclareValue(refer.DeclarePrice.Value);
                                if (refer.DeclareWeight.HasValue) declareWeight = declareSetter.GetDeclareWeight(refer.DeclareWeight.Value);
                            }
                        }
                        else
                        {
                            enName = item.Product.ENDeclareName;
                            chName = item.Product.CHDeclareName;
                            // A declared value of 0 falls back to the unit price. A missing
                            // declared weight becomes 0.1.
                            declarePrice = item.Product.DeclaredValue == 0 ? item.Product.ProductUnitPrice : item.Product.DeclaredValue;
                            declareWeight = item.Product.DeclaredWeight.HasValue ? item.Product.DeclaredWeight.Value : 0.1;
                        }

                        list.Add(new CalculationDeclare<PacketOrderProduct> { Parameter = item, CHDeclareName = chName, ENDeclareName = enName, DeclaredValue = declarePrice, DeclaredWeight = declareWeight, Number = item.Quantity, Sku = item.StoreCode });
                    }
                    // The whole list goes through the declare setter again, and the list it
                    // returns replaces the one built above.
                    list = declareSetter.GetDeclareValue(list, true);

                    var products = new List<LogisticsProduct2>();
                    var aliSetting = (CurrentShop.Setting as AliShopSetting);
                    foreach (var item in list)
                    {
                        // How products are grouped depends on the MergeProduct setting of
                        // CurrentShop. Nonjoinder adds one logistics product per declare entry.
                        if (aliSetting.MergeProduct == MergeProductEnum.Nonjoinder)
                        {
                            products.Add(new LogisticsProduct2(item.Parameter.Product.ProductID.ToString(), item.Parameter.Product.OrderID.ToString(), item.Parameter.Product.ProductName, item.Parameter.Product.ProductImageUrlFor200,
                                                 item.CHDeclareName, item.ENDeclareName, item.Parameter.StoreCode, item.Parameter.Product.SkuDisplayText, item.Number, item.Parameter.Product.ShowProductUnit, item.Parameter.Product.ProductUnitPrice,
                                                 item.DeclaredValue, item.DeclaredWeight, item.Parameter.Product.Remark, item.Parameter.Product.ProductSnapUrl, item.Parameter.Product.CustomsCode));
                        }
                        else if (aliSetting.MergeProduct == MergeProductEnum.MergeProductName)
                        {
                            // Under MergeProductName, entries whose Chinese and English declare
                            // names are both equal become one product.
                            var product = products.FirstOrDefault(o => o.TradeNameCn == item.CHDeclareName && o.TradeNameEn == item.ENDeclareName);
                            if (product != null)
                            {
                                // Example: an entry with sku A and quantity 2, then a match with
                                // sku B and quantity 3, gives sku "A;B" and quantity 5. The
                                // declare value, weight and other fields stay those of the first
                                // entry, and the customs code becomes null.
                                var skuCodes = product.SkuCode + ";" + item.Sku;
                                products.Add(new LogisticsProduct2(product.ProductId, product.OrderId, product.Title,
                                    product.ImageUri, product.TradeNameCn, product.TradeNameEn, skuCodes,
                                    product.SkuProperties, product.Quantity + item.Number, product.Unit, product.UnitPrice,
                                    product.DeclareValue.GetValueOrDefault(), product.DeclareWeight.GetValueOrDefault(),
                                    product.Remark, product.ProductUrl,null));
                                // The merged copy is added before the old entry is removed. So the
                                // merged product moves to the end of the list.
                                products.Remove(product);
                            }
                            else
                            {
                                products.Add(new LogisticsProduct2(item.Parameter.Product.ProductID.ToString(), item.Parameter.Product.OrderID.ToString(), item.Parameter.Product.ProductName, item.Parameter.Product.ProductImageUrlFor200,
                                                 item.CHDeclareName, item.ENDeclareName, item.Parameter.StoreCode, item.Parameter.Product.SkuDisplayText, item.Number, item.Parameter.Product.ShowProductUnit, item.Parameter.Product.ProductUnitPrice,
                                                 item.DeclaredValue, item.DeclaredWeight, item.Parameter.Product.Remark, item.Parameter.Product.ProductSnapUrl, item.Parameter.Product.CustomsCode));
                            }
                        }
                    }
                    // Looks up the online channel by the order's SMT logistics code. If there is
                    // no match, the channel name is built from two null parts.
                    var way = BasicDataBLL.OnlineLogistics.FirstOrDefault(t => t.LogisticsServiceId == order.SmtLogisticsCode);
                    // The carrier name is the packet's Logistics if set. Otherwise it is the
                    // collected product logistics names, sorted and joined with "、".
                    var result = new LogisticsResult2(orderPacketInfo.TrackingNumber, orderPacketInfo.Logistics != null ? orderPacketInfo.Logistics.ToString() : string.Join("、", logistics.OrderBy(l => l)));
                    logisticsOrders.Add(new LogisticsOrder2(orderPacketInfo.PackageCode, addresser, result, products, order.LocalRemark, orderPacketInfo, CurrentShop)
                    {DutyCpf = order.DutyCpf,
                        SmtOnlineWay = new SmtOnlineChannel()
                        { ChannelCode = order.SmtLogisticsCode,ChannelName = $"{way?.Warehouse}-{way?.LogisticsServiceName}" }
                    });
                }
            }

            return logisticsOrders;
        }

        /// <summary>
        /// Passes the query straight to the logistics API for CurrentShop.
        /// </summary>
        public LogisticsTrackingResult[] QueryTrackingResult(string serviceName, string logisticsNo, string countryCode,
            long orderId)
        {
            return _logisticsApi.QueryTrackingResult(CurrentShop, serviceName, logisticsNo, countryCode, orderId);
        }

        /// <summary>
        /// Asks the API for the seller addresses of CurrentShop. Only the shop is passed on.
        /// </summary>
        public WarehouseAddressInfo GetLogisticsSellerAddresses(bool isPickUp, bool isRefund)
        {
            return _logisticsApi.GetLogisticsSellerAddresses(CurrentShop);
        }

        /// <summary>
        /// Gets the order's logistics detail from the API, passing true as the last argument.
        /// </summary>
        public LogisticsInfo[] GetOnlineLogisticsInfo(long orderId)
        {
            return _logisticsApi.QueryLogisticsOrderDetail(CurrentShop,orderId, true);
        }

        public void ExportExcel(string templatePath, AliOrder[] orders, string savePath)
        {
            //读取xls文件
            var hssfworkbook = ExcelHelper.ReadTemplateWorkbook(templatePath);
            // Only the first sheet is written. Row 0 is left as the template has it, and data
            // starts at row 1.
            var sheet = hssfworkbook.GetSheetAt(0);
            int currentRow = 1;
            foreach (var order in orders)
            {
                var row = sheet.CreateRow(currentRow);
                InsertValue(hssfworkbook, order, row, sheet, currentRow);
                // Each order takes as many rows as it has products. Example: orders with 2 and 3
                // products fill rows 1–2 and 3–5.
                currentRow += order.OrderProducts.Length;
            }

            ExcelHelper.WriteToFile(hssfworkbook, savePath);
        }

        /// <summary>
        /// Writes one order as a block of OrderProducts.Length rows starting at currentRow.
        /// Order-level columns are merged down the block, and product columns 3–6 and 12 get one
        /// row per product. Formulas use Excel row numbers, which are currentRow + 1 because NPOI
        /// rows start at 0.
        /// </summary>
        private void InsertValue(HSSFWorkbook hssfworkbook, AliOrder order, IRow row, ISheet sheet, int currentRow)
        {
            // addRow is the number of extra rows below the first. For a single product it is 0,
            // and no merging happens.
            var addRow = order.OrderProducts.Length - 1;
            MergerCell(sheet, 0, currentRow, addRow);
            row.CreateCell(0).SetCellValue(string.Join(" ", order.BuyerInfo.FirstName, order.BuyerInfo.LastName));
            if (!order.MergeFlag)
            {
                MergerCell(sheet, 1, currentRow, addRow);
                MergerCell(sheet, 11, currentRow, addRow);
                MergerCell(sheet, 16, currentRow, addRow);
                // .Value throws if the price does not convert to a number.
                row.CreateCell(16).SetCellValue(order.AdjustPrice.ToDouble()!.Value);
                MergerCell(sheet, 17, currentRow, addRow);
                if (order.OrderPayTime != null)
                {
                    ICell cell18 = row.CreateCell(17);
                    var cellStyle = hssfworkbook.CreateCellStyle();
                    var format = hssfworkbook.CreateDataFormat();
                    // Gives the pay time a date format. A new style and format object is made for
                    // each order written.
                    cellStyle.DataFormat = format.GetFormat("yyyy-MM-dd HH:mm");
                    cell18.CellStyle = cellStyle;
                    cell18.SetCellValue(order.OrderPayTime.Value);
                }

                row.CreateCell(11).SetCellValue(order.LogisticsNames);
                var cell = row.CreateCell(1);
                var cellStyle1 = SetStyle(hssfworkbook);
                // The order id is written as text, with a leading apostrophe, and linked to its
                // detail page.
                cell.SetCellValue("'" + order.OrderID);
                var link = SetLink(order.OrderID);
                cell.Hyperlink = link;
                cell.CellStyle = cellStyle1;
            }
            else
            {
                // In a merged order, each child order takes its own run of rows inside the block.
                // Its id, logistics names, price and pay time are merged only over that child's
                // rows.
                int tempRow = currentRow;
                int baseNum = 0;
                foreach (var o in order.ChildOrders)
                {
                    int addCol = o.OrderProducts.Length - 1;
                    MergerCell(sheet, 1, tempRow, addCol);
                    MergerCell(sheet, 11, tempRow, addCol);
                    MergerCell(sheet, 16, tempRow, addCol);
                    MergerCell(sheet, 17, tempRow, addCol);

                    // The first child uses the block's first row. The price and pay time written
                    // there come from the parent order.
                    if (baseNum == 0)
                    {
                        var cell = row.CreateCell(1);
                        cell.SetCellValue("'" + o.OrderID);
                        row.CreateCell(11).SetCellValue(o.LogisticsNames);
                        row.CreateCell(16).SetCellValue(order.AdjustPrice.ToDouble()!.Value);
                        if (order.OrderPayTime != null)
                        {
                            ICell cell18 = row.CreateCell(17);
                            var cellStyle = hssfworkbook.CreateCellStyle();
                            var format = hssfworkbook.CreateDataFormat();
                            cellStyle.DataFormat = format.GetFormat("yyyy-MM-dd HH:mm");
                            cell18.CellStyle = cellStyle;
                            cell18.SetCellValue(order.OrderPayTime.Value);
                        }
                    }
                    else
                    {
                        // Later children get a new row at tempRow. They show their own
                        // AdjustPrice, and their pay-time cell is not set.
                        IRow row1 = sheet.CreateRow(tempRow);
                        var cell = row1.CreateCell(1);
                        var cell1 = row1.CreateCell(11);
                        var cell2 = row1.CreateCell(16);
                        cell2.SetCellValue(o.AdjustPrice.ToDouble()!.Value);
                        cell1.SetCellValue(o.LogisticsNames);
                        cell.SetCellValue("'" + o.OrderID);
                    }

                    tempRow += o.OrderProducts.Length;
                    baseNum++;
                }
            }

            MergerCell(sheet, 7, currentRow, addRow);
            var cell7 = row.CreateCell(7);
            // Column H totals column G over the block. Example: currentRow 1 with 3 products gives
            // SUM(G2:G4).
            cell7.SetCellFormula("SUM(G" + (currentRow + 1) + ":G" + (currentRow + addRow + 1) + ")");
            MergerCell(sheet, 8, currentRow, addRow);
            if (!order.MergeFlag)
            {
                row.CreateCell(8).SetCellValue(order.PayToYou.ToDouble()!.Value);
            }
            else
            {
                // For merged orders the amount is the sum of the children's PayToYou.
                var ptu = order.ChildOrders.Sum(s => s.PayToYou);
                row.CreateCell(8).SetCellValue((double)ptu);
            }

            MergerCell(sheet, 9, currentRow, addRow);
            var cell10 = row.CreateCell(9);
            cell10.SetCellFormula("I" + (currentRow + 1) + "*AA2-N" + (currentRow + 1));
            MergerCell(sheet, 10, currentRow, addRow);
            var cell11 = row.CreateCell(10);
            // Column K totals the quantities in column E over the block.
            cell11.SetCellFormula("SUM(E" + (currentRow + 1) + ":E" + (currentRow + addRow + 1) + ")");
            MergerCell(sheet, 13, currentRow, addRow);
            MergerCell(sheet, 14, currentRow, addRow);
            MergerCell(sheet, 15, currentRow, addRow);
            row.CreateCell(15).SetCellValue(order.OrderState.GetDisplayName());
            MergerCell(sheet, 18, currentRow, addRow);
            row.CreateCell(18).SetCellValue(order.ZIP);
            MergerCell(sheet, 19, currentRow, addRow);
            row.CreateCell(19).SetCellValue(order.Country);
            MergerCell(sheet, 20, currentRow, addRow);
            row.CreateCell(20).SetCellValue(order.ContactName);
            MergerCell(sheet, 21, currentRow, addRow);
            row.CreateCell(21).SetCellValue(order.Street);
            MergerCell(sheet, 22, currentRow, addRow);
            // Telephone and mobile share one cell, on separate lines.
            row.CreateCell(22).SetCellValue(order.Tel + "\r\n" + order.Mobile);
            MergerCell(sheet, 23, currentRow, addRow);
            MergerCell(sheet, 24, currentRow, addRow);
            row.CreateCell(24).SetCellValue(order.Province);
            MergerCell(sheet, 25, currentRow, addRow);
            row.CreateCell(25).SetCellValue(order.City);
            row.CreateCell(3).SetCellValue(order.OrderProducts[0].StoreCode);
            // When the unit is "lot", in any case, the quantity shown is Quantity times LotNum.
            if (order.OrderProducts[0].ProductUnit != null && order.OrderProducts[0].ProductUnit.ToLower() == "lot")
            {
                row.CreateCell(4).SetCellValue(order.OrderProducts[0].Quantity * order.OrderProducts[0].LotNum);
            }
            else
            {
                row.CreateCell(4).SetCellValue(order.OrderProducts[0].Quantity);
            }

            var cell100 = row.CreateCell(5);
            // Per-product formula: G of this row / H * I / E of this row * AA2 − N / K. H, I, N
            // and K are absolute references to the block's first row.
            cell100.SetCellFormula("G" + (currentRow + 1) + "/$H$" + (currentRow + 1) + "*$I$" + (currentRow + 1) + "/E" +
                                   (currentRow + 1) + "*AA2-$N$" + (currentRow + 1) + "/$K$" + (currentRow + 1));

            var cell101 = row.CreateCell(6);
            cell101.SetCellValue(order.OrderProducts[0].TotalAmount.ToDouble()!.Value);
            row.CreateCell(12).SetCellValue(order.OrderProducts[0].Remark);
            // Rows after the first hold only the product columns. Their formula takes G and E from
            // its own row, but H, I, N and K still point to the block's first row.
            for (int i = 1; i < order.OrderProducts.Length; i++)
            {
                int newCurrentRow = currentRow + i;
                IRow orderRows = sheet.CreateRow(newCurrentRow);
                orderRows.CreateCell(3).SetCellValue(order.OrderProducts[i].StoreCode);
                if (order.OrderProducts[i].ProductUnit != null && order.OrderProducts[i].ProductUnit.ToLower() == "lot")
                {
                    orderRows.CreateCell(4).SetCellValue(order.OrderProducts[i].Quantity * order.OrderProducts[i].LotNum);
                }
                else
                {
                    orderRows.CreateCell(4).SetCellValue(order.OrderProducts[i].Quantity);
                }

                var c = orderRows.CreateCell(5);
                c.SetCellFormula("G" + (newCurrentRow + 1) + "/$H$" + (currentRow + 1) + "*$I$" + (currentRow + 1) +
                                 "/E" + (newCurrentRow + 1) + "*AA2-$N$" + (currentRow + 1) + "/$K$" +
                                 (currentRow + 1));
                var c1 = orderRows.CreateCell(6);
                c1.SetCellValue(order.OrderProducts[i].TotalAmount.ToDouble()!.Value);
                orderRows.CreateCell(12).SetCellValue(order.OrderProducts[i].Remark);
            }
        }

        /// <summary>
        /// Merges one column from startRow down addRow extra rows. Example: startRow 3 with addRow
        /// 2 merges rows 3–5.
        /// </summary>
        private void MergerCell(ISheet sheet, int colNum, int startRow, int addRow)
        {
            // A one-row region is not merged, so single-product orders add no regions.
            if (addRow == 0) return;
            sheet.AddMergedRegion(new CellRangeAddress(startRow, startRow + addRow,
                colNum, colNum));
        }

        /// <summary>
        /// 设置速卖通超链接
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        private HSSFHyperlink SetLink(long orderID)
        {
            // Builds a URL hyperlink to the order's detail page, with the id as the orderId query
            // value.
            HSSFHyperlink link = new HSSFHyperlink(HyperlinkType.Url);
            link.Address = $"http://trade.aliexpress.com/order_detail.htm?orderId={orderID}";
            return link;
        }

        /// <summary>
        /// 设置样式
        /// </summary>
        /// <param name="hssfworkbook"></param>
        /// <returns></returns>
        private ICellStyle SetStyle(HSSFWorkbook hssfworkbook)
        {
            // Each call makes a new style with a single blue underline font, the usual look of a
            // link.
            ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
            IFont f = hssfworkbook.CreateFont();

            f.Underline = FontUnderlineType.Single;
            f.Color = HSSFColor.Blue.Index;

            cellStyle.SetFont(f);
            return cellStyle;
        }
        /// <summary>
        /// 合并所有订单
        /// </summary>
        public void MergerAll(bool isSync, bool ignroeMerged)
        {
            // Candidates must belong to the current shop and must not be merged yet. They must be
            // waiting for shipment or partly shipped, and must not carry an exception mark.
            var alls = Items.WhereForThread(o => o.CurrentShop.ShopId == CurrentShop.ShopId && !o.MergeFlag
                && (o.OrderState == AliOrderState.WAIT_SELLER_SEND_GOODS || o.OrderState == AliOrderState.SELLER_PART_SEND_GOODS)
                && !o.IsMarksContaiException);
            // Orders count as mergeable only when all seven recipient fields are equal: DutyCpf,
            // ZIP, contact name, both addresses, mobile and tel.
            var grous = alls.GroupBy(o => new { o.DutyCpf, o.ZIP, o.ContactName, o.Address, o.DetailAddress, o.Mobile, o.Tel })
                .Select(o => new { Group = o.Key, g = o });
            foreach (var group in grous)
            {
                // Groups of a single order are left alone. Each larger group is merged in one
                // Merger call.
                if (group.g.Count() > 1)
                {
                    Merger(group.g.ToArray());
                }
            }
        }
    }
}
