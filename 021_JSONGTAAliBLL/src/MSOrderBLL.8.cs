/*
 * Turns AliOrder records into LogisticsOrder2 shipment requests, one per non-empty packet of each
 * order. CreateLogisticsOrders first refreshes addresses through UpdateAddress and lets
 * _showOrderAddress decide whether to go on when some of them fail. For each remaining order it
 * then picks the recipient address, works out declared names, values and weights through the
 * shop's declare setter, and optionally merges products that share declared names. It also
 * attaches tax and channel data. getCallAndPhone is called while building each address and
 * rewrites the phone and mobile strings in place according to the shop's CallAndPhone setting.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using Newtonsoft.Json;
using JSON.GTA.Ali.BLL;
using JSON.Trackers;
using Microsoft.Win32;
using NPOI.SS.UserModel;
using PdfPrintingNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;


namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns an empty list when no orders survive the address step or when _showOrderAddress
        /// returns false. In that second case even orders whose address update succeeded are
        /// skipped. One order can yield several entries, one for each packet returned by
        /// GetPackets.
        /// </summary>
        public List<LogisticsOrder2> CreateLogisticsOrders(AliOrder[] orders)
        {
            var list = new List<LogisticsOrder2>();
            // Copies the input into a list, so the RemoveAll below works on this local list and
            // not on the caller's array.
            List<AliOrder> os = orders.ToList();
            var failOrders = UpdateAddress(os);
            bool isBind = true;
            // Orders whose address update failed are dropped by ID. The value returned by
            // _showOrderAddress then decides whether the other orders go on.
            if (failOrders.IsEmptyAndGreaterThanZero())
            {
                os.RemoveAll(o => failOrders.Contains(f => f.ID == o.ID));
                isBind = _showOrderAddress(failOrders);
            }
            if (os.IsEmptyAndGreaterThanZero() && isBind)
            {
                foreach (var order in os)
                {
                    // The declare setter is looked up for each order's own shop. It is then used
                    // for declared names, values and weights for every product of that order.
                    var setter = JSON.GTA.BLL.SettingBLL.CreateInstance().GetDeclareSetter(order.CurrentShop);
                    // Each branch of the chain below only sets isDeclareAll to true, so any one
                    // matching condition is enough. When true, a reference DeclarePrice is not
                    // applied per product, and !isDeclareAll is passed to the setter's list
                    // overload at the end.
                    bool isDeclareAll = false;
                    //计算申报值
                    if ((setter != null && setter.DecalreEUWay == DeclareSetterInfo.DecalreTexedType.SBSNoEU))
                    {
                        isDeclareAll = true;
                    }
                    //输出欧盟申报
                    else if (setter != null && setter.DecalreEUWay == DeclareSetterInfo.DecalreTexedType.SBSEU && AppContext.EUCountryCode.Contains(s => s == order.CountryCode))
                    {
                        isDeclareAll = true;
                    }
                    else if (order.Marks.IsEmptyAndGreaterThanZero() && order.Marks.Contains(s => s.SeqId == 268362))
                    {
                        isDeclareAll = true;
                    }
                    else if (ShopSetting.PayAmountSubmitConvrt(order.CountryCode))
                    {
                        isDeclareAll = true;
                    }

                    var packets = GetPackets(order);
                    foreach (var packet in packets)
                    {
                        // Packets with a null or empty product list produce no logistics order.
                        if (packet.PacketOrderProductList == null || packet.PacketOrderProductList.Length < 1) continue;
                        string csphone = string.Empty;
                        var shopSetting = AppContext.CurrentShop.Setting;
                        Addresser2 address = null;
                        bool IsGainOaAddress = false;
                        // An order with an Oaid takes its contact person, street lines, mobile and
                        // phone from GetOaidAdderess. City, province, country, ZIP, email, fax and
                        // DutyCpf always come from the order itself.
                        if (!string.IsNullOrWhiteSpace(order.Oaid))
                        {
                            try
                            {
                                long oidTemp = order.OrderID;
                                // When child order IDs exist, the first child ID is used for the
                                // Oaid lookup instead of OrderID.
                                if (order.ChildOrderIds.IsEmptyAndGreaterThanZero())
                                {
                                    oidTemp = order.ChildOrderIds.FirstOrDefault();
                                }
                                var senderInfo = GetOaidAdderess(order.CurrentShop, order.Oaid, oidTemp);
                                csphone = $"{order.PhoneCountry} {senderInfo.MobileNo?.Trim()}";
                                string fuckphone = senderInfo.PhoneNumber?.Trim();
                                getCallAndPhone(ref fuckphone, ref csphone, order);
                                address = new Addresser2(
                                senderInfo.ContactPerson?.Trim()
                                , senderInfo.DetailAddress?.Trim()
                                , senderInfo.Address2?.Trim()
                                , order.City?.Trim()
                                , order.Province?.Trim()
                                , order.CountryCode?.Trim()
                                , order.ZIP?.Trim()

                                , fuckphone
                                , csphone
                                , order.BuyerInfo?.Email?.Trim()
                                , order.Fax?.Trim()
                                , order.DutyCpf?.Trim());
                                // IsGainOaAddress stays false only when the Oaid lookup path
                                // throws. Orders without an Oaid set it to true in the else
                                // branch.
                                IsGainOaAddress = true;
                            }
                            catch (Exception)
                            {
                                // Any exception from the Oaid lookup or the address building falls
                                // back to the order's own contact fields, built the same way as in
                                // the no-Oaid branch.
                                csphone = $"{order.PhoneCountry} {order.Mobile?.Trim()}";
                                string fuckerphone = order.Tel?.Trim();
                                
                                getCallAndPhone(ref fuckerphone, ref csphone, order);
                                address = new Addresser2(
                                order.ContactName?.Trim()
                                , order.DetailAddress?.Trim()
                                , order.DetailAddress1?.Trim()
                                , order.City?.Trim()
                                , order.Province?.Trim()
                                , order.CountryCode?.Trim()
                                , order.ZIP?.Trim()
                                , fuckerphone
                                , csphone
                                , order.BuyerInfo?.Email?.Trim()
                                , order.Fax?.Trim()
                                 , order.DutyCpf?.Trim()
                                );
                            }
                        }
                        else
                        {
                            csphone = $"{order.PhoneCountry} {order.Mobile?.Trim()}";
                            string sdf = order.Tel?.Trim();
                            getCallAndPhone(ref sdf, ref csphone, order);
                            address = new Addresser2(
                               order.ContactName?.Trim()
                               , order.DetailAddress?.Trim()
                               , order.DetailAddress1?.Trim()
                               , order.City?.Trim()
                               , order.Province?.Trim()
                               , order.CountryCode?.Trim()
                               , order.ZIP?.Trim()
                               , sdf
                               , csphone
                               , order.BuyerInfo?.Email?.Trim()
                               , order.Fax?.Trim()
                               , order.DutyCpf?.Trim()
                               );
                            IsGainOaAddress = true;
                        }
                        var logistics = new List<string>();
                        var declareProduct = new List<DeclareSetterInfo.CalculationDeclare<PacketOrderProduct>>();
                        foreach (var product in packet.PacketOrderProductList)
                        {
                            // Collects distinct product logistics names, compared
                            // case-insensitively. They are used for the result only when the
                            // packet has no logistics of its own.
                            if (product.Product.Logistics != null && !logistics.Exists(l => string.Compare(l, product.Product.Logistics.ToString(), true) == 0))
                            {
                                logistics.Add(product.Product.Logistics.ToString());
                            }
                            string cName = string.Empty;
                            string eName = string.Empty;
                            var remark = product.Product.Remark;
                            // A DeclaredValue of 0 means none was set, so the unit price is
                            // converted with the order's currency code. Any other value is used as
                            // it is.
                            double priceWithCurrency = product.Product.DeclaredValue == 0 ? RateHelper.Current.GetRateConverPrice(product.Product.ProductUnitPrice, order.CurrencyCode) : product.Product.DeclaredValue;
                            double weight = 0;
                            // If either declared name is blank, names, price and weight come from
                            // the product reference, passed through the setter. Weight stays 0
                            // when the reference has no DeclareWeight or no reference is found.
                            if (string.IsNullOrWhiteSpace(product.Product.CHDeclareName) || string.IsNullOrWhiteSpace(product.Product.ENDeclareName))
                            {
                                var declare = Product.GetRefrence(product.Product.ProductID, product.Product.Order.CurrentShop, true);
                                if (declare != null)
                                {
                                    eName = setter.GetTradeName(declare.TradeName);
                                    cName = setter.GetTradeNameCN(declare.TradeNameCN);
                                    if (!isDeclareAll)
                                    {
                                        if (declare.DeclarePrice != null)
                                        {
                                            priceWithCurrency = setter.GetDeclareValue(declare.DeclarePrice.Value);
                                        }
                                    }
                                    if (declare.DeclareWeight != null)
                                    {
                                        weight = setter.GetDeclareWeight(declare.DeclareWeight.Value);
                                    }
                                }
                            }
                            else
                            {
                                eName = product.Product.ENDeclareName;
                                cName = product.Product.CHDeclareName;
                                // With both names present on the product, a missing DeclaredWeight
                                // defaults to 0.01.
                                weight = product.Product.DeclaredWeight ?? 0.01;
                            }
                            declareProduct.Add(new DeclareSetterInfo.CalculationDeclare<PacketOrderProduct>()
                            {
                                Parameter = product,
                                CHDeclareName = cName,
                                ENDeclareName = eName,
                                DeclaredValue = priceWithCurrency,
                                DeclaredWeight = weight,
                                Number = product.Quantity,
                                Sku = product.StoreCode
                            });
                        }
                        // The list overload recomputes the declared values for the whole packet.
                        // Its second argument is the inverse of isDeclareAll.
                        declareProduct = setter.GetDeclareValue(declareProduct, !isDeclareAll);
                        var products = new List<LogisticsProduct2>();
                        // Nonjoinder emits one LogisticsProduct2 per declared item and
                        // MergeProductName merges items with equal names. Any other MergeProduct
                        // value leaves the product list empty.
                        if (ShopSetting.MergeProduct == MergeProductEnum.Nonjoinder)
                        {
                            foreach (var item in declareProduct)
                            {
                                products.Add(new LogisticsProduct2(item.Parameter.Product.ProductID.ToString(), item.Parameter.Product.OrderID.ToString(), item.Parameter.Product.ProductName, item.Parameter.Product.ProductImageUrlFor200, item.CHDeclareName, item.ENDeclareName, item.Parameter.StoreCode
                                         , item.Parameter.Product.SkuDisplayText, item.Number, item.Parameter.Product.ShowProductUnit, RateHelper.Current.GetRateConverPrice(item.Parameter.Product.ProductUnitPrice, order.CurrencyCode), item.DeclaredValue, item.DeclaredWeight, item.Parameter.Product.Remark, item.Parameter.Product.ProductSnapUrl, item.Parameter.Product.CustomsCode));
                            }
                        }
                        else if (ShopSetting.MergeProduct == MergeProductEnum.MergeProductName)
                        {
                            //聚合商品
                            foreach (var gro in declareProduct.GroupBy(g => g.CHDeclareName + g.ENDeclareName))
                            {
                                // Items are grouped by the concatenation of the Chinese and
                                // English declared names. A group of one keeps its item's own
                                // values.
                                var listProducts = gro.ToList();
                                if (gro.Count() == 1)
                                {
                                    products.Add(new LogisticsProduct2(listProducts[0].Parameter.Product.ProductID.ToString(), listProducts[0].Parameter.Product.OrderID.ToString(), listProducts[0].Parameter.Product.ProductName, listProducts[0].Parameter.Product.ProductImageUrlFor200
                                              , listProducts[0].CHDeclareName, listProducts[0].ENDeclareName, listProducts[0].Parameter.StoreCode, listProducts[0].Parameter.Product.SkuDisplayText, listProducts[0].Number, listProducts[0].Parameter.Product.ShowProductUnit, RateHelper.Current.GetRateConverPrice(listProducts[0].Parameter.Product.ProductUnitPrice, order.CurrencyCode)
                                              , listProducts[0].DeclaredValue, listProducts[0].DeclaredWeight, listProducts[0].Parameter.Product.Remark, listProducts[0].Parameter.Product.ProductSnapUrl, listProducts[0].Parameter.Product.CustomsCode));
                                }
                                else if (gro.Count() > 1)
                                {
                                    // For a merged group, quantities are summed, and value and
                                    // weight are summed as quantity times unit figure. These
                                    // totals pass through the setter and are then divided back per
                                    // unit.
                                    int totalnumber = listProducts.Sum(s => s.Number);
                                    double totalmoney = listProducts.Sum(s => s.Number * s.DeclaredValue);
                                    double totalweight = listProducts.Sum(s => s.Number * s.DeclaredWeight);
                                    double totalMoney = setter.GetDeclareValue(totalmoney);
                                    double totalWeight = setter.GetDeclareWeight(totalweight);
                                    // The per-unit value is truncated, not rounded, to two places.
                                    // For example, a total of 10 over 3 units gives 1000/3 =
                                    // 333.33, cast to 333, so 3.33. Weight is truncated the same
                                    // way to three places, so 1.0 over 3 gives 0.333.
                                    double price = Math.Round((int)(totalMoney / totalnumber * 100) / 100.0, 2);
                                    double weight = Math.Round((int)(totalWeight / totalnumber * 1000) / 1000.0, 3);
                                    // The merged entry lists every SKU of the group joined with
                                    // ";". All other descriptive fields come from the group's
                                    // first item.
                                    string skus = string.Join(";", listProducts.Select(t => t.Sku));
                                    products.Add(new LogisticsProduct2(listProducts[0].Parameter.Product.ProductID.ToString(), listProducts[0].Parameter.Product.OrderID.ToString(), listProducts[0].Parameter.Product.ProductName, listProducts[0].Parameter.Product.ProductImageUrlFor200, listProducts[0].CHDeclareName, listProducts[0].ENDeclareName, skus
                                             , listProducts[0].Parameter.Product.SkuDisplayText, totalnumber, listProducts[0].Parameter.Product.ShowProductUnit, RateHelper.Current.GetRateConverPrice(listProducts[0].Parameter.Product.ProductUnitPrice, order.CurrencyCode), price
                                             , weight, listProducts[0].Parameter.Product.Remark, listProducts[0].Parameter.Product.ProductSnapUrl, listProducts[0].Parameter.Product.CustomsCode));
                                }

                            }
                        }

                        // An IOSS number is set only when the order has mark 268362 or 268364 and
                        // IossTaxs holds an entry for the order's shop. Otherwise it stays empty.
                        string ioss = string.Empty;
                        if (order.Marks != null)
                        {
                            string ios;
                            if (order.Marks.Contains(o => o.SeqId == 268362 || o.SeqId == 268364)
                                && IossTaxs.TryGetValue(order.CurrentShop, out ios))
                            {
                                ioss = ios;
                            }
                        }

                        // The tax type defaults to GNC. Marks 268362 or 268364 give OUTC, or
                        // CNOverseasWarehouse when SendGoodsOperators equals the fixed operator
                        // string. Mark 268363 gives EU, and only when the first two marks are
                        // absent.
                        var eUType = EUOrderType.GNC;
                        if (order.Marks != null)
                        {
                            if (order.Marks.Contains(o => o.SeqId == 268362 || o.SeqId == 268364))
                            {
                                eUType = EUOrderType.OUTC;
                                if (order.SendGoodsOperators.Equals("菜鸟海外仓"))
                                {
                                    eUType = EUOrderType.CNOverseasWarehouse;
                                }
                            }
                            else if (order.Marks.Contains(o => o.SeqId == 268363))
                            {
                                eUType = EUOrderType.EU;
                            }
                        }

                        // The online channel is matched on the order's SmtLogisticsCode. It may be
                        // null, and then the channel name below becomes just "-".
                        var smt = JSON.GTA.BLL.BasicDataBLL.OnlineLogistics.FirstOrDefault(t => t.LogisticsServiceId == order.SmtLogisticsCode);

                        // The packet's own Logistics wins. Otherwise the collected names are
                        // sorted and joined with "、".
                        var result = new LogisticsResult2(packet.TrackingNumber, packet.Logistics != null ? packet.Logistics.ToString() : string.Join("、", logistics.OrderBy(l => l)));
                        list.Add(new LogisticsOrder2(packet.PackageCode, address, result, products, order.LocalRemark, packet, order.CurrentShop)
                        {
                            DutyCpf = order.DutyCpf,
                            Marks = order.Marks,
                            IossNum = ioss,
                            AlreadyTaxedType = eUType,
                            IsGainOaAddress = IsGainOaAddress,
                            SmtOnlineWay = new SmtOnlineChannel { ChannelCode = order.SmtLogisticsCode, ChannelName = $"{smt?.Warehouse}-{smt?.LogisticsServiceName}" }
                        });
                    }
                }
            }
            // Entries appear in order, then packet, sequence.
            return list;
        }

        /// <summary>
        /// Rewrites phone and mobile in place, so the caller's variables carry the result into the
        /// address. The mobile argument passed here is the order's country prefix plus the mobile
        /// number.
        /// </summary>
        public void getCallAndPhone(ref string phone, ref string mobile, AliOrder order)
        {
            // Nulls become empty strings so that the Replace, Length and concatenation calls below
            // cannot fail on null.
            if (mobile == null)
            {
                mobile = "";
            }
            if (phone == null)
            {
                phone = "";
            }
            // If the shop setting is not an AliShopSetting, the as-cast yields null and only the
            // null normalization above applies.
            var setting = (order.CurrentShop.Setting as AliShopSetting);
            if (setting != null)
            {
                //缺省处理手机和电话号
                if (setting.CallAndPhoneSetting == CallAndPhone.MergeProc)
                {
                    // Values of four characters or fewer are cleared, and dashes are ignored when
                    // counting phone digits. For example, a prefix "+1" with no mobile gives "+1
                    // ", which has length 3 and so is cleared.
                    phone = phone.Replace("-", "").Length > 4 ? phone : "";
                    mobile = mobile.Length > 4 ? mobile : "";
                    // Both values are joined only when they differ. For example, "123-4567" and
                    // "+1 5551234" become "123-4567 / +1 5551234".
                    if (mobile != phone.Replace("-", "") && mobile != phone)
                    {
                        phone = phone + " / " + mobile;
                    }
                    // Trim('/') strips only slash characters at the very ends of the combined
                    // phone string. The mobile is then emptied, because its number now lives in
                    // phone.
                    phone = phone.Trim('/');
                    mobile = "";
                }
                //固定电话手机号
                if (CallAndPhone.Nonjoinder == setting.CallAndPhoneSetting)
                {
                    phone = phone + " / " + mobile;
                    mobile = "";
                }
            }
        }
    }
}
