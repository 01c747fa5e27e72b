/*
 * Turns Ali orders into logistics submission records, one per package that has products, each with
 * the customs declaration lines it carries. SubmitLogistics first runs UpdateAddress and drops the
 * orders that failed. It then lets _showOrderAddress decide whether to go on, and walks each
 * remaining order's packets from GetPackets, filling in receiver, tracking, risk rate, mark type
 * and IOSS tax. GetDeclareProducts builds each record's declaration lines from the packet
 * products, product references and the shop's declare setting, and can merge lines that share an
 * English declare name. Counters kept across the batch give each record a running index and
 * trigger one warning for merged EU orders.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfPrintingNet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Documents;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns an empty list when no order passes the address update or the user chooses not to
        /// continue. isOaId decides whether orders with an Oaid get their receiver replaced by the
        /// address fetched through GetOaidAdderess.
        /// </summary>
        public List<LogisticsOrderInfo> SubmitLogistics(JSON.GTA.Ali.Entity.AliOrder[] aliOrders,bool isOaId = false)
        {
            var logisticsOrders = new List<LogisticsOrderInfo>();
            // pkIndex counts packages over the whole batch, not per order: order A with two
            // non-empty packages and order B with one give indexes 1, 2 and 3. euOrderIndex only
            // counts merged EU orders, so a single warning can be shown after the loop.
            var pkIndex = 0;
            var euOrderIndex = 0;
            List<JSON.GTA.Ali.Entity.AliOrder> entities = aliOrders.ToList();
            // UpdateAddress returns the orders whose address update failed; they are matched back
            // to entities by ID below.
            var fails = UpdateAddress(entities);
            bool isContinue = true;
            if (fails.IsEmptyAndGreaterThanZero())
            {
                //从发货单中剔除没有修改普通物流默认地址的发货订单（即在地址错误中修改地址的订单）
                entities.RemoveAll(o => fails.Contains(f => f.ID == o.ID));
                // The result of _showOrderAddress gates all further work; when it is false nothing
                // is built, not even for the orders that passed.
                isContinue = _showOrderAddress(fails);
            }
            if (entities.IsEmptyAndGreaterThanZero()&&isContinue)
            {
                foreach (JSON.GTA.Ali.Entity.AliOrder order in entities)
                {
                    var packageInfoes = GetPackets(order);
                    // Risk rates are read again for every order. The lookup rewrites the order's
                    // country code with Replace("RS", "SRB"), so "RS" matches the "SRB" entry.
                    // riskDics is null when no entry matches.
                    var riskInfos = QuickTemplateBLL.CreateInstances().RiskRates;
                    var riskDics = riskInfos.FirstOrDefault(s => s.CountryCode == order.CountryCode.Replace("RS", "SRB"));
                    // Counted per order, not per package, and only for merged orders whose country
                    // is in AppContext.EUCountryCode.
                    if (order.MergeFlag && AppContext.EUCountryCode.Contains(order.CountryCode))
                    {
                        euOrderIndex++;
                    }
                    foreach (var package in packageInfoes)
                    {
                        // Packages without products are skipped and do not advance pkIndex.
                        if (package.PacketOrderProductList.Any())
                        {
                            pkIndex++;
                            long orderId = 0;
                            if (order.MergeFlag)//获取该等合并订单包裹中商品总金额最大的订单，为所有商品投保总金额
                            {
                                var packetOrders = package.PacketOrderProductList.Select(s => s.OrderID);
                                orderId = order.ChildOrders.OrderByDescending(s => s.PayAmount).First().OrderID;
                                // If the top-paying child has no product in this package, the
                                // first product's OrderID is used instead; the package is known to
                                // be non-empty here.
                                if (!packetOrders.Contains(orderId))
                                {
                                    orderId = packetOrders.FirstOrDefault();
                                }
                            }
                            else
                            {
                                orderId = order.OrderID;
                            }
                            var callAndPhone = string.Empty;
                            callAndPhone = order.PhoneCountry + " " + order.Mobile?.Trim();
                            var tel = order.Tel;
                            // getCallAndPhone takes both values by ref and may rewrite either one,
                            // so the receiver gets whatever it leaves.
                            QuickOnlineSubmitBLL.Current.getCallAndPhone(ref tel, ref callAndPhone);
                            var type = OrderMarkType.Normal;
                            // Mark SeqId 268362 takes precedence over 268363 when both are
                            // present; with neither, the type stays Normal.
                            if (order.Marks.IsEmptyAndGreaterThanZero())
                            {
                                if (order.Marks.Contains(o => o.SeqId == 268362))
                                {
                                    type = OrderMarkType.Wtkl;
                                }
                                else if (order.Marks.Contains(o => o.SeqId == 268363))
                                {
                                    type = OrderMarkType.Wtdz;
                                }
                            }
                            // The shop, the package's logistics codes and names, and the mark type
                            // go into the new record.
                            LogisticsOrderInfo tempLogisticsOrder = new NewLogisticsOrderInfo(order.CurrentShop, package.LogisticsCodes, package.LogisticsNames, type);
                            tempLogisticsOrder.BuyerSelectServiceCode = package.BuyerSelectLogistics;
                            tempLogisticsOrder.RiskRate = riskDics;
                            tempLogisticsOrder.SystemMarks = order.SystemMarks;
                            tempLogisticsOrder.CurrencyCode = order.CurrencyCode;
                            // Falls back to the first child order's currency when the order itself
                            // has none.
                            if (tempLogisticsOrder.CurrencyCode == null && order.ChildOrders.IsEmptyAndGreaterThanZero())
                            {
                                tempLogisticsOrder.CurrencyCode = order.ChildOrders.FirstOrDefault().CurrencyCode;
                            }
                            tempLogisticsOrder.Index = pkIndex;
                            // For merged orders the Hint set below explains how this package
                            // amount is used for insurance.
                            tempLogisticsOrder.OldInsurance = package.PacketAmount;
                            tempLogisticsOrder.Receiver = new Addresser()
                            {
                                City = order.City,
                                Province = order.Province,
                                Country = order.CountryCode,
                                Postcode = order.ZIP?.Trim(),
                                Mobile = callAndPhone,
                                Phone = tel,
                                Name = order.ContactName,
                                Fax = order.Fax?.Trim(),
                                CountryName = order.Country,
                                Oaid = order.Oaid,
                                PhoneCountry = order.PhoneCountry
                            };
                            // Receivers without an Oaid are flagged as editable.
                            if (string.IsNullOrWhiteSpace(order.Oaid))
                            {
                                tempLogisticsOrder.IsEditorConsignee = true;
                            }
                            tempLogisticsOrder.LogisticsServiceId = package.PreferredChannelId;
                            tempLogisticsOrder.PackageId = package.PackageCode;
                            tempLogisticsOrder.TaxId = order.DutyCpf;
                            tempLogisticsOrder.TrackingNo = package.TrackingNumber;
                            // HasSend is judged on the child picked as orderId for merged orders
                            // and on the order itself otherwise. Either OrderState or
                            // NewOrderOnlineState being WAIT_BUYER_ACCEPT_GOODS counts.
                            var currentOrder = order;
                            if (order.MergeFlag)
                            {
                                currentOrder = order.ChildOrders.FirstOrDefault(s => s.OrderID == orderId);
                            }
                            tempLogisticsOrder.HasSend = currentOrder.OrderState == JSON.GTA.Ali.Entity.AliOrderState.WAIT_BUYER_ACCEPT_GOODS ||
                                                         currentOrder.NewOrderOnlineState == JSON.GTA.Ali.Entity.AliOrderState.WAIT_BUYER_ACCEPT_GOODS;
                            // A package that already has a tracking number is marked as finished.
                            if (!string.IsNullOrWhiteSpace(package.TrackingNumber))
                            {
                                tempLogisticsOrder.SubmitStatus = WarehouseSubmitStatus.OrderFinish;
                            }
                            tempLogisticsOrder.Source = package;
                            if (order.MergeFlag)
                            {
                                tempLogisticsOrder.Hint = "提示：该包裹为合并订单发货，订单包裹总投保金额取金额最高的一笔订单金额";
                            }
                            if (order.BuyerInfo != null)
                            {
                                tempLogisticsOrder.Receiver.Email = order.BuyerInfo.Email?.Trim();
                                tempLogisticsOrder.Receiver.TrademanageId = order.BuyerInfo.LoginId;
                            }
                            // Street lines are set after the receiver is built, so the Oaid branch
                            // below can overwrite them.
                            tempLogisticsOrder.Receiver.StreetAddress = order.DetailAddress?.Trim();
                            tempLogisticsOrder.Receiver.StreetAddress2 = order.DetailAddress1?.Trim();
                            // The non-short-circuit & evaluates both operands; the branch runs
                            // only when the order has an Oaid and isOaId is true. It overwrites
                            // name, street lines and phones with the fetched address, reuses the
                            // country prefix already on Receiver, and clears Receiver.Oaid. City,
                            // province, postcode and email stay as taken from the order.
                            if (!string.IsNullOrWhiteSpace(order.Oaid) & isOaId)
                            {
                                AliOrderReceiveInfo oaidAddress = GetOaidAdderess(order.CurrentShop, order.Oaid, orderId);
                                tempLogisticsOrder.Receiver.Name = oaidAddress.ContactPerson;
                                tempLogisticsOrder.Receiver.StreetAddress = oaidAddress.DetailAddress;
                                tempLogisticsOrder.Receiver.StreetAddress2 = oaidAddress.Address2;
                                callAndPhone = tempLogisticsOrder.Receiver.PhoneCountry + " " + oaidAddress.MobileNo?.Trim();
                                tel = oaidAddress.PhoneNumber;
                                QuickOnlineSubmitBLL.Current.getCallAndPhone(ref tel, ref callAndPhone);
                                tempLogisticsOrder.Receiver.Mobile = callAndPhone;
                                tempLogisticsOrder.Receiver.Phone = tel;
                                tempLogisticsOrder.Receiver.Oaid = null;
                            }
                            tempLogisticsOrder.TradeOrderId = orderId;
                            // SendGoodsTime is converted with UsTimeToCnTimeConverter before it is
                            // stored.
                            tempLogisticsOrder.SendTime = ConvertExt.UsTimeToCnTimeConverter(order.SendGoodsTime);
                            // TradeOrderId is passed so each declaration line can be flagged as
                            // belonging to the chosen order or not.
                            tempLogisticsOrder.DeclareProducts = new ObservableCollection<LogisticsOrderProduct>(GetDeclareProducts(tempLogisticsOrder.TradeOrderId, package, ShopSetting));
                            string taxNumber;
                            // The shop's IOSS number from IossTaxs applies only when the order
                            // carries mark 268362.
                            if (IossTaxs.TryGetValue(order.CurrentShop, out taxNumber))
                            {
                                if (order.Marks.IsEmptyAndGreaterThanZero())
                                {
                                    if (order.Marks.Contains(o => o.SeqId == 268362))
                                    {
                                        tempLogisticsOrder.IOSSTax = taxNumber;
                                    }
                                }
                            }
                            // Marks 268363 or 268364 take the shop's tax from SettingBLL instead.
                            // Because this runs later, it wins over a value set just above.
                            if (order.Marks.IsEmptyAndGreaterThanZero())
                            {
                                if (order.Marks.Contains(o => o.SeqId == 268363) || order.Marks.Contains(o => o.SeqId == 268364))
                                {
                                    var yuntu = SettingBLL.CreateInstance().GetTax(order.CurrentShop.ShopId);
                                    tempLogisticsOrder.IOSSTax = yuntu;
                                }
                            }
                            logisticsOrders.Add(tempLogisticsOrder);
                        }
                    }
                }
                // One message for the whole batch, shown only if at least one merged EU order was
                // seen.
                if (euOrderIndex > 0)
                {
                    MessageBoxHelper.ShowMessage("欧盟订单合并，有被海关扣留的风险！");
                }
            }
            return logisticsOrders;
        }

        /// <summary>
        /// isDeclParice, once true, keeps declared values from being replaced by reference prices
        /// and prevents the USD flag. It is set by the declare setter's EU mode: SBSNoEU always,
        /// SBSEU only for EU countries. Otherwise it is set by mark 268362, or by
        /// setting.PayAmountSubmitConvrt for the destination country.
        /// </summary>
        public static List<LogisticsOrderProduct> GetDeclareProducts(long tradeOrderId, OrderPacketInfo package, AliShopSetting setting)
        {
            var declareSetting = SettingBLL.CreateInstance().GetDeclareSetter(package.ShipOrder.CurrentShop);
            bool isDeclParice = false;
            if (declareSetting != null && declareSetting.DecalreEUWay == DeclareSetterInfo.DecalreTexedType.SBSNoEU)
            {
                isDeclParice = true;
            }
            else if (declareSetting != null && declareSetting.DecalreEUWay == DeclareSetterInfo.DecalreTexedType.SBSEU && AppContext.EUCountryCode.Contains(s=>s== package.ShipOrder.CountryCode))
            {
                isDeclParice = true;
            }
            else
            {
                if (package.ShipOrder.Marks.IsEmptyAndGreaterThanZero() && package.ShipOrder.Marks.Contains(s=>s.SeqId == 268362))
                {
                    isDeclParice = true;
                }
                else if (setting.PayAmountSubmitConvrt(package.ShipOrder.CountryCode))
                {
                    isDeclParice = true;
                }
            }
            List<LogisticsOrderProduct> products = new List<LogisticsOrderProduct>();
            List<DeclareSetterInfo.CalculationDeclare<PacketOrderProduct>> setterDeclareCalues = new List<DeclareSetterInfo.CalculationDeclare<PacketOrderProduct>>();
            foreach (var tempPacketOrderProduct in package.PacketOrderProductList)
            {
                // A zero DeclaredValue on the product is replaced by its unit price converted
                // through RateHelper with the order's currency; a null DeclaredWeight becomes 0.
                var declareCalculation = new DeclareSetterInfo.CalculationDeclare<PacketOrderProduct>()
                    {
                        Parameter = tempPacketOrderProduct,
                        CHDeclareName = tempPacketOrderProduct.Product.CHDeclareName,
                        ENDeclareName = tempPacketOrderProduct.Product.ENDeclareName,
                        DeclaredValue = tempPacketOrderProduct.Product.DeclaredValue == 0 ? RateHelper.Current.GetRateConverPrice(tempPacketOrderProduct.Product.ProductUnitPrice, tempPacketOrderProduct.Product.Order?.CurrencyCode) : tempPacketOrderProduct.Product.DeclaredValue,
                        DeclaredWeight = tempPacketOrderProduct.Product.DeclaredWeight.GetValueOrDefault(),
                        Number = tempPacketOrderProduct.Quantity,
                        Sku = tempPacketOrderProduct.StoreCode,
                    };
                // A missing name triggers the reference lookup, and both names are then replaced
                // through the declare setter's GetTradeName methods. The Chinese name is tested
                // with IsNullOrWhiteSpace but the English one only with IsNullOrEmpty, so an
                // English name of spaces does not trigger it.
                if (string.IsNullOrWhiteSpace(tempPacketOrderProduct.Product.CHDeclareName) || string.IsNullOrEmpty(tempPacketOrderProduct.Product.ENDeclareName))
                {
                    var reference = Product.GetRefrence(tempPacketOrderProduct.Product.ProductID, tempPacketOrderProduct.OwnPacket.ShipOrder.CurrentShop, true);
                    if (reference != null)
                    {
                        declareCalculation.ENDeclareName = declareSetting.GetTradeName(reference.TradeName);
                        declareCalculation.CHDeclareName = declareSetting.GetTradeNameCN(reference.TradeNameCN);
                        // The reference price replaces the value only when isDeclParice is false;
                        // the reference weight replaces it whenever present.
                        if (!isDeclParice)
                        {
                            if (reference.DeclarePrice.HasValue)
                            {
                                declareCalculation.DeclaredValue = reference.DeclarePrice.Value;
                            }
                        }
                        if (reference.DeclareWeight.HasValue)
                        {
                            declareCalculation.DeclaredWeight = reference.DeclareWeight.Value;
                        }
                    }
                }
                setterDeclareCalues.Add(declareCalculation);
            }
            bool isUsdCode=false;
            // The USD flag is set only when isDeclParice is false and the shop has IsUseUsdCode.
            if (!isDeclParice && setting.IsUseUsdCode)
            {
                isUsdCode = true;
            }
            // GetDeclareValue receives the whole list with the USD flag before lines are built;
            // the values read below are whatever it leaves in each entry.
            declareSetting.GetDeclareValue(setterDeclareCalues, isUsdCode);
            Math.Round(setterDeclareCalues.Sum(s => s.DeclaredValue * s.Number), 2);
            foreach (DeclareSetterInfo.CalculationDeclare<PacketOrderProduct> temProduct in setterDeclareCalues)
            {
                var tempPro = temProduct.Parameter;
                LogisticsOrderProduct product = new LogisticsOrderProduct();
                // Custom-order products get ProductId 0; otherwise a positive OldProductId wins
                // over the packet product's ProductID.
                product.ProductId = tempPro.Product.IsCustomOrderPro ? 0 : (tempPro.Product.OldProductId > 0 ? tempPro.Product.OldProductId : tempPro.ProductID);
                product.ChildId = tempPro.Product.ChildId;
                // True only for lines whose packet product belongs to tradeOrderId, so in a merged
                // package some lines may be false.
                product.IsCurrentOrder = tempPro.OrderID == tradeOrderId;
                product.ImageUrl = tempPro.Product.ProductImageUrl;
                product.ProductNum = temProduct.Number;
                product.ProductWeight = temProduct.DeclaredWeight;
                product.ProductDeclareAmount = temProduct.DeclaredValue;
                product.CategoryCnDesc = temProduct.CHDeclareName;
                product.CategoryEnDesc = temProduct.ENDeclareName;
                product.StoreCode = tempPro.Product.StoreCode;
                product.Title = tempPro.Product.ProductName;
                product.HsCode = tempPro.Product.CustomsCode;
                product.Properties = tempPro.Product.SkuDisplayText;
                product.LinkUrl = tempPro.Product.ProductFrontDetailsUrl;
                product.Remark = tempPro.Product.Remark;
                product.OwerOrder = tempPro.OrderID.ToString();
                product.IsContainsBattery = tempPro.Product.IsBattery;
                product.IsAneroidMarkup = tempPro.Product.IsLiquid;
                product.IsOnlyBattery = tempPro.Product.IsPureBattery;
                product.IsBreakable = tempPro.Product.IsBreakable;
                product.ContainsSpecialGoods = tempPro.Product.ContainsSpecialGoods;
                // The line total is the unit declared value times quantity, e.g. 2.50 × 4 = 10.00.
                product.ProductDeclareTotalAmount = temProduct.DeclaredValue * temProduct.Number;
                // With neither flag set, CurrencyCode is left unset here.
                if (isUsdCode || setting.IsReplace)
                {
                    product.CurrencyCode = "USD";
                }
                products.Add(product);
            }
            //是否合并商品 1不合并，0合并
            if (setting.MergeProduct == MergeProductEnum.MergeProductName)
            {
                // Lines sharing CategoryEnDesc collapse into one. Quantities and totals are
                // summed, weight is the group maximum, and every other field, including the unit
                // amount, comes from the first line. Example: "Toy" at 3.00 × 2 and "Toy" at 5.00
                // × 1 give ProductNum 3, total 11.00 and ProductDeclareAmount 3.00.
                products = products.GroupBy(p => p.CategoryEnDesc).Select(g =>
                    {
                        var lop = new LogisticsOrderProduct()
                        {
                            OwerOrder = g.FirstOrDefault().OwerOrder,
                            CategoryEnDesc = g.FirstOrDefault().CategoryEnDesc,
                            CategoryCnDesc = g.FirstOrDefault().CategoryCnDesc,
                            ProductId = g.FirstOrDefault().ProductId,
                            ChildId = g.FirstOrDefault().ChildId,
                            IsCurrentOrder = g.FirstOrDefault().IsCurrentOrder,
                            ProductNum = g.Sum(s => s.ProductNum),
                            ProductDeclareTotalAmount = g.Sum(s => s.ProductDeclareTotalAmount),
                            ProductDeclareAmount = g.FirstOrDefault().ProductDeclareAmount,
                            ProductWeight = g.Max(s => s.ProductWeight),
                            IsContainsBattery = g.FirstOrDefault().IsContainsBattery,
                            IsAneroidMarkup = g.FirstOrDefault().IsAneroidMarkup,
                            IsOnlyBattery = g.FirstOrDefault().IsOnlyBattery,
                            HsCode = g.FirstOrDefault().HsCode,
                            ImageUrl = g.FirstOrDefault().ImageUrl,
                            IsBreakable = g.FirstOrDefault().IsBreakable,
                            ContainsSpecialGoods =g.FirstOrDefault().ContainsSpecialGoods,
                            StoreCode = g.FirstOrDefault().StoreCode,
                            IsLiquid = g.FirstOrDefault().IsLiquid,
                            IsPowder = g.FirstOrDefault().IsPowder,
                            LinkUrl = g.FirstOrDefault().LinkUrl,
                            Properties = g.FirstOrDefault().Properties,
                            Remark = g.FirstOrDefault().Remark,
                            Title = g.FirstOrDefault().Title,
                            Uint = g.FirstOrDefault().Uint,
                        };
                        // Every line got its currency under this same condition, so the first
                        // line's code stands for the whole group.
                        if (g.FirstOrDefault().CurrencyCode == "USD" && (isUsdCode || setting.IsReplace))
                        {
                            lop.CurrencyCode = "USD";
                        }
                        return lop;
                    }).ToList();
            }
            // Without merging, lines come back in the order of the package's products.
            return products;
        }
    }
}
