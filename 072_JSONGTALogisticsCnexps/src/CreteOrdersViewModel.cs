/*
 * Holds the CNE order-creation data: source orders wrapped as CneOrder rows, the CNE shipping type
 * names and a saved on/off flag for customs-code matching. ReadShippingWays fetches the type
 * names, MappingShippingWay gives each row a type based on its platform shipping way, and
 * CustomsCodeMatching fills in missing HS codes from keywords. Submit checks one row, builds a
 * PreInputSet record from it and posts it through Helper.Post. On success it writes the tracking
 * number back to the source order. Failures are stored in the row's ErrorMessage and returned as
 * false.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Cnexps
{
    /// <summary>
    /// CNE 创建订单窗口的数据：订单、物流类型(EmsKindList)、海关编码匹配的设置与提交(PreInputSet)
    /// </summary>
    public class CreteOrdersViewModel : INotifyPropertyChanged
    {
        private ReadOnlyCollection<string> _shippingWays;
        private bool _isMatchingCustomsCode;

        public CreteOrdersViewModel(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, CneLogistics client)
        {
            Source = datas;
            ShopType = type;
            Client = client;
            // Orders without a receiver or a receiver country are dropped here, so Datas may hold
            // fewer rows than Source; MappingShippingWay still reads Source for the distinct ways.
            Datas = new ObservableCollection<CneOrder>(datas.Where(d => d.Receiver != null && d.Receiver.Country != null).Select(d => new CneOrder(d, type)));
            // The flag is on only when the config file exists and its trimmed text equals "True";
            // a missing file means off.
            _isMatchingCustomsCode = File.Exists(ConfigFile) && File.ReadAllText(ConfigFile).Trim() == bool.TrueString;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

        public ShopType ShopType { get; private set; }

        public CneLogistics Client { get; private set; }

        public ObservableCollection<CneOrder> Datas { get; private set; }

        public ReadOnlyCollection<string> ShippingWays
        {
            get { return _shippingWays; }
            // Only ReadShippingWays sets it, and until then it is null, which keeps
            // MappingShippingWay a no-op.
            private set { if (_shippingWays != value) { _shippingWays = value; OnPropertyChanged("ShippingWays"); } }
        }

        /// <summary>
        /// 是否按英文报关名匹配海关编码(保存在 Logistics/Config/CNECustomsCode.config)
        /// </summary>
        public bool IsMatchingCustomsCode
        {
            get { return _isMatchingCustomsCode; }
            // Changing this property does not write the file; WriteConfig must be called to keep
            // the choice.
            set { if (_isMatchingCustomsCode != value) { _isMatchingCustomsCode = value; OnPropertyChanged("IsMatchingCustomsCode"); } }
        }

        private static string ConfigFile
        {
            get { return Path.Combine(LogisticsClientHelper.GetConfigPath(), "CNECustomsCode.config"); }
        }

        public void WriteConfig(bool isMatchingCustomsCode)
        {
            // bool.ToString writes "True" or "False", the exact text the constructor compares
            // against bool.TrueString.
            File.WriteAllText(ConfigFile, isMatchingCustomsCode.ToString());
        }

        /// <summary>
        /// 读取 CNE 的物流类型
        /// </summary>
        public void ReadShippingWays()
        {
            // Helper.Post throws when the call fails or ReturnValue is zero or less, so the reply
            // needs no further status check here.
            var result = Helper.Post(Client.Account, "EmsKindList", null);
            // The oName of every entry in the reply's List is kept, in reply order.
            ShippingWays = new ReadOnlyCollection<string>(result["List"].Select(k => k.Value<string>("oName")).ToArray());
        }

        /// <summary>
        /// 平台物流方式与 CNE 物流类型的映射
        /// </summary>
        public void MappingShippingWay()
        {
            if (ShippingWays == null) return;
            // The distinct platform ways are mapped to CNE type names, giving a dictionary keyed
            // by platform way.
            var maps = new LogisticsHelper().Mapping(ShopType, Client.Company,
                Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), ShippingWays.ToArray(), true);
            if (maps != null)
            {
                foreach (var order in Datas)
                {
                    string way;
                    if (maps.TryGetValue(order.Source.OldLogistics.ShippingWay, out way))
                    {
                        // Rows whose way has no mapping keep their current ShippingType.
                        order.ShippingType = way;
                    }
                }
            }
        }

        /// <summary>
        /// 没有海关编码的商品按英文报关名中的关键字取常用海关编码
        /// </summary>
        public void CustomsCodeMatching()
        {
            var codes = OnlineHsCodeBLL.OnlineHsCodeData;
            // Only products with no HS code and a non-blank English name are changed, so existing
            // codes are never overwritten.
            foreach (var product in Datas.Where(d => d.ContainProducts != null).SelectMany(d => d.ContainProducts).Where(p => string.IsNullOrWhiteSpace(p.HsCode) && !string.IsNullOrWhiteSpace(p.DeclareNameEn)))
            {
                // Only the product name is lower-cased, and each keyword is searched as stored;
                // the first keyword contained wins. For example, "Cotton T-Shirt" becomes "cotton
                // t-shirt" and matches the keyword "shirt".
                var name = product.DeclareNameEn.ToLower();
                // If no keyword is contained, the product keeps its empty HS code.
                var code = codes.FirstOrDefault(c => name.Contains(c.Keyword));
                if (code != null)
                {
                    product.HsCode = code.HsCode;
                }
            }
        }

        public void Remove(CneOrder order)
        {
            Datas.Remove(order);
        }

        public void Reset(CneOrder order)
        {
            order.Reset();
            // Mapping runs again after the reset, so the mapped type is applied again to rows
            // whose way has a mapping.
            MappingShippingWay();
        }

        public void ResetAll()
        {
            foreach (var order in Datas)
            {
                order.Reset();
            }
            // Mapping runs once after all rows are reset.
            MappingShippingWay();
        }

        public bool SubmitAll()
        {
            bool result = false;
            // A copy of Datas is iterated; every row is attempted, and the result is true if any
            // row returned true, rows already submitted included.
            foreach (var order in Datas.ToArray())
            {
                result |= Submit(order);
            }
            return result;
        }

        /// <summary>
        /// 校验并提交一个订单(PreInputSet)，成功时把运单号写回原订单
        /// </summary>
        public bool Submit(CneOrder order)
        {
            if (order.IsSubmitted) return true;
            // The row's Error comes first; only a null Error falls through to the ShippingType
            // column's validation message.
            var error = order.Error ?? order["ShippingType"];
            if (string.IsNullOrEmpty(error) && order.ContainProducts != null)
            {
                error = order.ContainProducts.Select(p => p.Error).FirstOrDefault(e => !string.IsNullOrEmpty(e));
            }
            if (!string.IsNullOrEmpty(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            // iID is 0, cNo is empty without a tracking number, and cRAddr joins the non-blank
            // street lines with a space. fWeight sums declared weight times quantity; for example,
            // products of 0.2×3 and 0.5×1 give 1.1, and a row without products gives 0.
            var record = new JObject
            {
                { "iID", 0 }, { "cEmsKind", order.ShippingType }, { "cDes", order.CountryCN }, { "cNum", order.Number }, { "cNo", order.TrackingNumber ?? string.Empty },
                { "cReceiver", order.ContactName }, { "cRAddr", string.Join(" ", new[] { order.Street1, order.Street2 }.Where(s => !string.IsNullOrWhiteSpace(s))) },
                { "cRCity", order.City }, { "cRProvince", order.Province }, { "cRPostcode", order.Postcode }, { "cRCountry", order.Country },
                { "cRPhone", order.Tel }, { "cRSms", order.Mobile }, { "cREMail", order.Email }, { "cReserve", order.cReserve },
                { "cRTaxCode", order.CRTaxCode }, { "cSTaxCode", order.CSTaxCode }, { "vatCode", order.VatCode }, { "iossCode", order.IossCode },
                { "fWeight", order.ContainProducts == null ? 0 : order.ContainProducts.Sum(p => p.DeclareWeight * p.DeclareQuantity) },
                { "GoodsList", new JArray((order.ContainProducts ?? new ObservableCollection<CneOrderProduct>()).Select(p => new JObject {
                    { "cxGoods", p.DeclareNameCn }, { "cxGoodsA", p.DeclareNameEn }, { "ixQuantity", p.DeclareQuantity }, { "fxPrice", p.DeclarePrice },
                    { "cxGCodeA", p.CxGCodeA }, { "cxGoodsCode", p.HsCode } })) }
            };
            try
            {
                var result = Helper.Post(Client.Account, "PreInputSet", new JObject { { "RecList", new JArray(record) } });
                // The first ErrList entry, if there is one, holds either the failure message or
                // the assigned number.
                var item = result["ErrList"] == null ? null : result["ErrList"].FirstOrDefault();
                // An OK count of zero or less means the record was rejected, even though Post
                // itself returned normally.
                if (result.Value<int>("OK") <= 0)
                {
                    order.ErrorMessage = item == null ? Properties.Resources.SubmitFailed : item.Value<string>("cMess");
                    return false;
                }
                // Without an ErrList entry the row's own tracking number is kept.
                var number = item == null ? order.TrackingNumber : item.Value<string>("cNo");
                // The declared value is price times quantity summed over products, and the weight
                // is read back from the record's fWeight.
                order.Source.NewLogistics = new LogisticsResult2(number, order.ShippingType, order.ContainProducts == null ? 0 : order.ContainProducts.Sum(p => p.DeclarePrice * p.DeclareQuantity), (double)record["fWeight"], order.Number);
                order.ErrorMessage = null;
                order.IsSubmitted = true;
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from Post are stored as the row's message instead of being passed on,
                // so SubmitAll continues with the next row.
                order.ErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
