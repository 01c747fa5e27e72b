/*
 * Holds the data model for sending orders to the carrier. Qy6Order copies a LogisticsOrder2 into
 * editable, change-notifying fields, checks them through IDataErrorInfo for the WPF form, and
 * posts them to the create-order endpoint. Qy6OrderProduct is one declaration line per product,
 * and reset can merge lines that share an English declaration name. After a successful submit, the
 * tracking number, channel, totals and carrier order id are written back to the source order as
 * NewLogistics, and an optional forecast request follows. SHType is a read-only account record,
 * and Qy6NotifyBase supplies the change notification used by the entity classes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using JSON.GTA.Logistics.Qy6.Properties;

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// 是否退回(退件处理)
    /// </summary>
    public enum UntreadType
    {
        不退回 = 0,
        退回 = 1
    }

    /// <summary>
    /// 与代码中特定处理相关的物流公司
    /// </summary>
    public static class LogisticsCompanySettings
    {
        /// <summary>
        /// 提供推送商品ID(item_id)选项的公司
        /// </summary>
        public static readonly LogisticsCompany Qy6ShHk = LogisticsCompany.QingYangYinhe;
    }

    /// <summary>
    /// 渠道(产品)
    /// </summary>
    public class Qy6Channel
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            // Text displays show the channel's name, not its id.
            return Name;
        }
    }

    /// <summary>
    /// 物流商账号：用户名、密码、customer_userid、customer_id、是否当前使用、打印标签的key
    /// </summary>
    public class SHType
    {
        /// <summary>
        /// All properties have private setters, so an account can only change by creating a new
        /// instance.
        /// </summary>
        public SHType(string accountName, string accountPwd, string customerUserid, string customerId, bool isOpen, string key)
        {
            AccountName = accountName;
            AccountPwd = accountPwd;
            customer_userid = customerUserid;
            customer_id = customerId;
            IsOpen = isOpen;
            Key = key;
        }

        public string AccountName { get; private set; }
        public string AccountPwd { get; private set; }
        public string customer_userid { get; private set; }
        public string customer_id { get; private set; }
        public bool IsOpen { get; private set; }
        public string Key { get; private set; }
    }

    /// <summary>
    /// 可通知更改的实体基类
    /// </summary>
    public abstract class Qy6NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigns the value and raises PropertyChanged only when object.Equals reports a
        /// difference, so setting the same value again raises no event.
        /// </summary>
        protected void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }
    }

    /// <summary>
    /// 申报的产品
    /// </summary>
    public class Qy6OrderProduct : Qy6NotifyBase
    {
        /// <summary>
        /// Copies the declared values from the source product: TradeNameEn becomes the English
        /// declaration name and TradeNameCn the Chinese one.
        /// </summary>
        public Qy6OrderProduct(LogisticsProduct2 product)
        {
            ProductID = product.ProductId;
            InvoiceTitle = product.TradeNameEn;
            Sku = product.TradeNameCn;
            Sku_Code = product.SkuCode;
            Property = product.SkuProperties;
            // The picking text is the SKU code and the quantity joined by an asterisk; for
            // example, SKU "A12" with quantity 3 gives "A12*3".
            SkuCode = product.SkuCode + "*" + product.Quantity;
            InvoicePcs = product.Quantity;
            // This is treated as a per-piece amount, because Submit multiplies it by InvoicePcs.
            InvoiceAmount = product.DeclareValue;
            // Likewise a per-piece weight in kg, multiplied by the piece count when Submit totals
            // the weight.
            InvoiceWeight = product.DeclareWeight;
            HsCode = product.HsCode;
            ImageUrl = product.ImageUri;
            ProductUrl = product.ProductUrl;
        }

        private string _invoiceTitle, _sku, _skuCode, _hsCode;
        private int _invoicePcs;
        private double? _invoiceAmount, _invoiceWeight;

        public string ProductID { get; set; }
        /// <summary>英文报关名</summary>
        public string InvoiceTitle { get { return _invoiceTitle; } set { Set(ref _invoiceTitle, value, "InvoiceTitle"); } }
        /// <summary>中文报关名</summary>
        public string Sku { get { return _sku; } set { Set(ref _sku, value, "Sku"); } }
        /// <summary>配货信息</summary>
        public string SkuCode { get { return _skuCode; } set { Set(ref _skuCode, value, "SkuCode"); } }
        /// <summary>商品的SKU编码</summary>
        public string Sku_Code { get; set; }
        /// <summary>商品的属性</summary>
        public string Property { get; set; }
        public int InvoicePcs { get { return _invoicePcs; } set { Set(ref _invoicePcs, value, "InvoicePcs"); } }
        /// <summary>申报金额(USD)</summary>
        public double? InvoiceAmount { get { return _invoiceAmount; } set { Set(ref _invoiceAmount, value, "InvoiceAmount"); } }
        /// <summary>单件重量(Kg)</summary>
        public double? InvoiceWeight { get { return _invoiceWeight; } set { Set(ref _invoiceWeight, value, "InvoiceWeight"); } }
        public string HsCode { get { return _hsCode; } set { Set(ref _hsCode, value, "HsCode"); } }
        /// <summary>物品用途</summary>
        public string Invoice_purpose { get; set; }
        /// <summary>内装材料</summary>
        public string Invoice_material { get; set; }
        /// <summary>物品类型</summary>
        public string Invoice_attribute1 { get; set; }
        public string ImageUrl { get; set; }
        public string ProductUrl { get; set; }
    }

    /// <summary>
    /// 提交到华磊系统物流商的订单
    /// </summary>
    public class Qy6Order : Qy6NotifyBase, IDataErrorInfo
    {
        /// <summary>
        /// isMerge is only stored here; reset then fills every field from source.
        /// </summary>
        public Qy6Order(LogisticsOrder2 source, bool isMerge = false)
        {
            if (source == null) throw new ArgumentNullException("source");
            Source = source;
            _isMerge = isMerge;
            reset();
        }

        private readonly bool _isMerge;  // 合并英文报关名相同的产品
        private string _buyerName, _buyerAddress, _buyerCity, _buyerState, _buyerPostCode, _buyerPhone, _buyerTelePhone, _mailbox, _houseNumber, _errorMessage;
        private Country2 _buyerCountry;
        private Qy6Channel _channel;
        private UntreadType _untread;
        private double _orderInsurance;
        private bool _isSubmitted;

        public LogisticsOrder2 Source { get; private set; }
        public ObservableCollection<Qy6OrderProduct> OrderProduct { get; private set; }

        public string BuyerName { get { return _buyerName; } set { Set(ref _buyerName, value, "BuyerName"); } }
        public string BuyerAddress { get { return _buyerAddress; } set { Set(ref _buyerAddress, value, "BuyerAddress"); } }
        public string BuyerCity { get { return _buyerCity; } set { Set(ref _buyerCity, value, "BuyerCity"); } }
        public string BuyerState { get { return _buyerState; } set { Set(ref _buyerState, value, "BuyerState"); } }
        public string BuyerPostCode { get { return _buyerPostCode; } set { Set(ref _buyerPostCode, value, "BuyerPostCode"); } }
        /// <summary>手机</summary>
        public string BuyerPhone { get { return _buyerPhone; } set { Set(ref _buyerPhone, value, "BuyerPhone"); } }
        /// <summary>电话</summary>
        public string BuyerTelePhone { get { return _buyerTelePhone; } set { Set(ref _buyerTelePhone, value, "BuyerTelePhone"); } }
        public Country2 BuyerCountry { get { return _buyerCountry; } set { Set(ref _buyerCountry, value, "BuyerCountry"); } }
        public string Mailbox { get { return _mailbox; } set { Set(ref _mailbox, value, "Mailbox"); } }
        /// <summary>门牌号</summary>
        public string HouseNumber { get { return _houseNumber; } set { Set(ref _houseNumber, value, "HouseNumber"); } }
        public Qy6Channel Channel { get { return _channel; } set { Set(ref _channel, value, "Channel"); } }
        public UntreadType Untread { get { return _untread; } set { Set(ref _untread, value, "Untread"); } }
        /// <summary>保险金额</summary>
        public double OrderInsurance { get { return _orderInsurance; } set { Set(ref _orderInsurance, value, "OrderInsurance"); } }
        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }
        public string ErrorMessage { get { return _errorMessage; } set { Set(ref _errorMessage, value, "ErrorMessage"); } }

        /// <summary>客户单号(订单号)</summary>
        public string CustomerInvoiceCode { get; set; }
        /// <summary>买家ID(销售记录号)</summary>
        public string BuyerID { get; set; }
        /// <summary>护照号</summary>
        public string Passportno { get; set; }
        /// <summary>IOSS号等服务发票号</summary>
        public string Epcode { get; set; }
        /// <summary>收件人税号(巴西CPF)</summary>
        public string CpfId { get; set; }
        public string Customnote { get; set; }
        public string ShipperTaxnotype { get; set; }
        public string ShipperTaxno { get; set; }

        /// <summary>没有逐项申报时的订单汇总申报信息</summary>
        public string InvoiceTitle { get; set; }
        public string Skus { get; set; }
        public int InvoicePcs { get; set; }
        public double? InvoiceAmount { get; set; }
        public double? InvoiceWeight { get; set; }
        public double? Weight { get; set; }

        public void reset()
        {
            // Expects Source.Receiver to be set, since it is read without a check.
            var receiver = Source.Receiver;
            BuyerName = receiver.Name;
            BuyerAddress = receiver.Street;
            BuyerCity = receiver.City;
            BuyerState = receiver.Province;
            BuyerPostCode = receiver.Postcode;
            BuyerPhone = receiver.Mobile;
            BuyerTelePhone = receiver.Tel;
            Mailbox = receiver.Email;
            BuyerCountry = receiver.Country;
            // The order-level CPF takes priority; the receiver's duty number is only used when
            // that is blank.
            CpfId = string.IsNullOrWhiteSpace(Source.DutyCpf) ? receiver.Duty : Source.DutyCpf;
            Epcode = Source.IossNum;
            CustomerInvoiceCode = Source.Number;
            Customnote = Source.Remark;
            InvoiceTitle = Source.TradeName;
            Skus = Source.TradeNameCN;
            InvoicePcs = Source.Quantity;
            InvoiceAmount = Source.DeclareValue;
            // The declared weight is split evenly per piece; for example, 0.9 kg over 3 pieces
            // gives 0.3. With a quantity of zero the whole weight is kept.
            InvoiceWeight = Source.Quantity == 0 ? Source.DeclareWeight : Source.DeclareWeight / Source.Quantity;
            Weight = Source.DeclareWeight;
            // The return option and insurance always restart at their defaults, so calling reset
            // drops any edits to them.
            Untread = UntreadType.不退回;
            OrderInsurance = 0;
            var products = Source.Products.Select(p => new Qy6OrderProduct(p)).ToList();
            if (_isMerge)
            {
                // 英文报关名相同的产品合并为一项，数量相加，申报金额按件数加权
                products = products.GroupBy(p => p.InvoiceTitle).Select(g =>
                {
                    // The first product of each group is reused and changed in place, so its other
                    // fields, such as weight and HS code, stand for the whole group.
                    var first = g.First();
                    int count = g.Sum(p => p.InvoicePcs);
                    // The amount becomes a piece-weighted average. For example, 2 pieces at 5 and
                    // 1 piece at 8 give 18/3 = 6, so amount times pieces still totals 18. Missing
                    // amounts count as 0, and a piece count of zero keeps the first amount.
                    first.InvoiceAmount = count == 0 ? first.InvoiceAmount : g.Sum(p => (p.InvoiceAmount ?? 0) * p.InvoicePcs) / count;
                    // The picking texts are joined; for example, "A*2" and "B*1" give "A*2;B*1".
                    first.SkuCode = string.Join(";", g.Select(p => p.SkuCode));
                    first.InvoicePcs = count;
                    return first;
                }).ToList();
            }
            // A new collection replaces the old one, so earlier edits to product lines are lost.
            OrderProduct = new ObservableCollection<Qy6OrderProduct>(products);
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// WPF calls this for each bound property, and null means valid. Only the listed names are
        /// checked, so any other property always passes.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "BuyerName": return string.IsNullOrWhiteSpace(BuyerName) ? "收件人" + Resources.NotNull : null;
                    case "BuyerAddress": return string.IsNullOrWhiteSpace(BuyerAddress) ? "收件人地址" + Resources.NotNull : null;
                    case "BuyerCountry": return BuyerCountry == null ? "国家" + Resources.NotNull : null;
                    case "Channel": return Channel == null ? "渠道" + Resources.NotNull : null;
                    case "OrderProduct":
                        // Product lines report only the first failing rule: a blank English name
                        // is reported before a missing or non-positive amount.
                        if (OrderProduct.Any(p => string.IsNullOrWhiteSpace(p.InvoiceTitle))) return "英文报关名" + Resources.NotNull;
                        if (OrderProduct.Any(p => p.InvoiceAmount == null || p.InvoiceAmount <= 0)) return "申报金额" + Resources.GreaterThanZero;
                        break;
                }
                return null;
            }
        }

        public string Error
        {
            get
            {
                var names = new[] { "BuyerName", "BuyerAddress", "BuyerCountry", "Channel", "OrderProduct" };
                // Returns all failing messages joined by newlines, or an empty string when
                // everything is valid, which is what Submit tests.
                return string.Join(Environment.NewLine, names.Select(n => this[n]).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 提交到物流商(createOrderApi.htm)：成功时把跟踪号与物流商单号写回原订单；选择了预报时再预报(postOrderApi.htm)
        /// </summary>
        public bool Submit(SHType account, SendAddressInfo address)
        {
            // An order already submitted is not sent again, so repeated batch submits skip it and
            // count it as a success.
            if (IsSubmitted)
            {
                return true;
            }
            string error = Error;
            // The account check runs only after field validation passes, so field errors are
            // reported first.
            if (string.IsNullOrWhiteSpace(error) && account == null)
            {
                error = "请先设置物流商账号";
            }
            if (!string.IsNullOrWhiteSpace(error))
            {
                ErrorMessage = error;
                return false;
            }
            try
            {
                string serverUrl = LogisticsServer.GetUri(Helper.ServerUrl);
                string text;
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    // The payload built by Helper.GetPostData is sent URL-encoded as the single
                    // form field param.
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    text = client.UploadString(serverUrl + Helper.SubmitUrl, "param=" + HttpUtility.UrlEncode(Helper.GetPostData(this, account, address)));
                }
                var result = Helper.GetResult(text);
                if (string.Compare((string)result["ack"], "true", true) != 0)
                {
                    // The server's message is URL-decoded and passed through Helper.ErrorParsing
                    // before it is shown.
                    ErrorMessage = Helper.ErrorParsing(HttpUtility.UrlDecode((string)result["message"]));
                    return false;
                }
                // Total weight is per-piece weight times pieces. When that sums to 0, the order's
                // declared total Weight is used instead.
                double weight = OrderProduct.Sum(p => (p.InvoiceWeight ?? 0) * p.InvoicePcs);
                // The declared total is per-piece amount times pieces. The carrier's order id,
                // customer name and return address come from the response, with the text fields
                // URL-decoded.
                Source.NewLogistics = new LogisticsResult2((string)result["tracking_number"], Channel.Name, OrderProduct.Sum(p => (p.InvoiceAmount ?? 0) * p.InvoicePcs),
                    weight == 0 ? Weight : weight, (string)result["order_id"], HttpUtility.UrlDecode((string)result["post_customername"]), null, HttpUtility.UrlDecode((string)result["return_address"]));
                // The order is marked submitted before the optional forecast. If the forecast
                // throws, this call returns false with the error, but later calls still treat the
                // order as submitted.
                IsSubmitted = true;
                ErrorMessage = string.Empty;
                if (Helper.IsForecast)
                {
                    using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        // The forecast response is not read; only a thrown exception marks a
                        // failure.
                        client.DownloadString(serverUrl + Helper.ForecastUrl + "?customer_id=" + HttpUtility.UrlEncode(account.customer_id) + "&order_customerinvoicecode=" + HttpUtility.UrlEncode(CustomerInvoiceCode));
                    }
                }
                return true;
            }
            catch (WebException)
            {
                // Any network failure is replaced by the message of NotFoundServiceException.
                ErrorMessage = new NotFoundServiceException().Message;
                return false;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
