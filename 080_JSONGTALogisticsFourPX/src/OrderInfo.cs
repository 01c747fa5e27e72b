/*
 * Wraps one LogisticsOrder2 as an editable, bindable 4PX order form. The constructor stores the
 * source order and calls Reset, which fills the fields from saved defaults and from the order's
 * receiver, products and weight. Setters raise PropertyChanged so a bound view refreshes. The
 * IDataErrorInfo indexer checks one field at a time against required and length rules, and Error
 * runs that indexer over a fixed field list and adds each declared product's own Error. Once
 * HadSend is true the indexer reports nothing, so an order already sent shows no validation
 * messages, while Errors separately holds the service's reply errors.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Text;

namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// Many setters skip the event when the new value equals the old one, but ProductCode,
    /// DestinationCountryCode, Errors, ReturnSign, InsurType, InsurValue, CustomerWeight, HadSend
    /// and IsReEdit raise it on every set.
    /// </summary>
    public class OrderInfo : IDataErrorInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// Selected battery option as a label and code pair; only the code side ("Y" or "N") is
        /// compared by the setter.
        /// </summary>
        private KeyValuePair<string, string> hasBattery;
        private KeyValuePair<string, string> orderNoType;
        /// <summary>
        /// Maps each label shown for the battery choice to its one-letter code; Reset selects the
        /// entry whose code is "N".
        /// </summary>
        public static Dictionary<string, string> HasBatterys = new Dictionary<string, string>(){
            { "带电池", "Y" },
            { "不带电池", "N" }
        };
        /// <summary>
        /// Maps each label to the order-number kind; when the selected value is "4pxNo", a
        /// successful submission stores the 4PX order number as the tracking number. Reset takes
        /// FirstOrDefault of this dictionary.
        /// </summary>
        public static Dictionary<string, string> OrderNoTypes = new Dictionary<string, string>(){
            { "服务商单号", "ServiceNo" },
            { "4PX内部单号", "4pxNo" }
        };
        /// <summary>
        /// Leaves Source null, and Reset reads Source immediately, so Reset needs an instance built
        /// from an order.
        /// </summary>
        public OrderInfo()
        {

        }
        /// <summary>
        /// Source is stored before Reset because Reset reads every field from it.
        /// </summary>
        public OrderInfo(LogisticsOrder2 order)
        {
            if (order == null)
            {
                throw new ArgumentNullException("Order");
            }
            this.Source = order;
            Reset();
        }

        /// <summary>
        /// Rebuilds the form from Source and defaults, discarding edits; the view model's Reset
        /// command calls it after confirmation. Defaults are applied first so that the empty checks
        /// on ReturnSign and InsurType below can replace whatever the defaults left unset.
        /// </summary>
        public void Reset()
        {
            // Without saved defaults, ReturnSign, InsurType and InsurValue keep their current
            // values; on the first call those are null, so the fallbacks below supply 'N' and an
            // empty type.
            var config = Helper.GetDefault();
            if (config != null)
            {
                this.ReturnSign = config.ReturnSign;
                this.InsurType = config.InsurType;
                this.InsurValue = config.InsurValue;
            }

            this.TrackingNumber = Source.OldLogistics.TrackingNumber;

            this.OrderNo = Source.Number;

            // Numbers over 20 characters also fail the OrderNo length rule in the indexer; Reset
            // only ever sets ReadOnly to true, never back to false.
            if (OrderNo.Length > 20) { ReadOnly = true; }

            this.DestinationCountryCode = Source.Receiver.Country.Code;

            this.ConsigneeName = Source.Receiver.Name;
            this.Street = Source.Receiver.Street;
            this.City = Source.Receiver.City;
            this.StateOrProvince = Source.Receiver.Province;
            this.ConsigneePostCode = Source.Receiver.Postcode;
            this.Pieces = (uint)Source.Quantity;
            // Prefers the mobile number and falls back to Tel when Mobile is null, empty or
            // whitespace.
            this.ConsigneeTelephone = string.IsNullOrWhiteSpace(Source.Receiver.Mobile) ? Source.Receiver.Tel : Source.Receiver.Mobile;
            this.ConsigneeEmail = Source.Receiver.Email;
            this.ConsigneeFax = Source.Receiver.Fax;
           
            this.ConsigneePostCode = Source.Receiver.Postcode;
            this.HasBattery = HasBatterys.FirstOrDefault(s => s.Value == "N");
            this.OrderNoType = OrderNoTypes.FirstOrDefault();
            this.ConsigneeVatNo = Source.DutyCpf;
            // A null char? formats as an empty string, so this catches both a missing value and a
            // whitespace character such as ' ', defaulting to 'N'.
            if (string.IsNullOrWhiteSpace(ReturnSign.ToString()))
            {
                ReturnSign = 'N';
            }          
            // An empty InsurType means no insurance, which makes the indexer skip the
            // insured-value rule and matches the empty-code first entry of the view model's
            // InsurItems.
            if (InsurType == null)
            {
                InsurType = "";
            }
            // Math.Round uses the to-even midpoint rule by default, e.g. 0.125 becomes 0.12 and
            // 1.2349 becomes 1.23.
            this.CustomerWeight = Math.Round(Source.DeclareWeight, 2);

            // With no products DeclareInvoices keeps its previous value; on the first Reset that
            // is null.
            if (Source.Products != null && Source.Products.Count > 0)
            {
                DeclareInvoices = new ObservableCollection<OrderProduct>(
                    Source.Products.Select(p => new OrderProduct(p, this.Source)).ToArray());
            }

        }
        /// <summary>
        /// Reads the clock on every access rather than returning a stored time.
        /// </summary>
        public DateTime DisplayTime
        {
            get
            {
                return DateTime.Now;
            }
        }
        public KeyValuePair<string, string> HasBattery
        {
            get { return hasBattery; }
            set
            {
                // Compares only the code, so a pair with a different label but the same code is
                // not stored and raises no event.
                if (hasBattery.Value != value.Value)
                {
                    hasBattery = value;
                    OnPropertyChanged("HasBattery");
                }
            }
        }
        public KeyValuePair<string, string> OrderNoType
        {
            get { return orderNoType; }
            set
            {
                if (orderNoType.Value != value.Value)
                {
                    orderNoType = value;
                    OnPropertyChanged("OrderNoType");
                }
            }
        }
        string _orderNo;
        public string OrderNo
        {
            get { return _orderNo; }
            set
            {
                if (_orderNo != value)
                {
                    _orderNo = value;
                    OnPropertyChanged("OrderNo");
                }
            }
        }
        string _consigneeVatNo;
        public string ConsigneeVatNo
        {
            get { return _consigneeVatNo; }
            set
            {
                if (_consigneeVatNo != value)
                {
                    _consigneeVatNo = value;
                    OnPropertyChanged("ConsigneeVatNo");
                }
            }
        }
        bool _readOnly;
        /// <summary>
        /// Set to true by Reset for order numbers longer than 20 characters.
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                if (_readOnly != value)
                {
                    _readOnly = value;
                    OnPropertyChanged("ReadOnly");
                }
            }
        }
        /// <summary>
        /// The order this form edits; a successful submission writes NewLogistics back onto it.
        /// </summary>
        public LogisticsOrder2 Source { private set; get; }
        string _trackingNumber;
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set
            {
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }

        string productCode;
        /// <summary>
        /// Filled by the view model's MappingWays from the channel list; the indexer requires
        /// exactly two characters.
        /// </summary>
        public string ProductCode
        {
            get { return productCode; }
            set
            {
                productCode = value;
                OnPropertyChanged("ProductCode");
            }
        }

        string destinationCountryCode;
        public string DestinationCountryCode
        {
            get { return destinationCountryCode; }
            set
            {
                destinationCountryCode = value;
                OnPropertyChanged("DestinationCountryCode");
            }
        }
        string _consigneeName;
        public string ConsigneeName
        {
            get { return _consigneeName; }
            set
            {
                if (_consigneeName != value)
                {
                    _consigneeName = value;
                    OnPropertyChanged("ConsigneeName");
                }
            }
        }
        string _street;
        public string Street
        {
            get { return _street; }
            set
            {
                if (_street != value)
                {
                    _street = value;
                    OnPropertyChanged("Street");
                }
            }
        }
        string _city;
        public string City
        {
            get { return _city; }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged("City");
                }
            }
        }
        string _stateOrProvince;
        public string StateOrProvince
        {
            get { return _stateOrProvince; }
            set
            {
                if (_stateOrProvince != value)
                {
                    _stateOrProvince = value;
                    OnPropertyChanged("StateOrProvince");
                }
            }
        }
        ObservableCollection<OrderProduct> declareInvoices;
        public ObservableCollection<OrderProduct> DeclareInvoices
        {
            get { return declareInvoices; }
            set
            {
                if (declareInvoices != value)
                {
                    declareInvoices = value;
                    OnPropertyChanged("DeclareInvoices");
                }
            }
        }
        ErrorInfo[] errors;
        /// <summary>
        /// Setting raises "HasError" rather than "Errors", so bindings on HasError refresh whenever
        /// reply errors are replaced or cleared.
        /// </summary>
        public ErrorInfo[] Errors
        {
            get { return errors; }
            set
            {
                errors = value;
                OnPropertyChanged("HasError");
            }
        }
        /// <summary>
        /// True only for a non-null, non-empty array; assigning null or an empty array both clear
        /// it.
        /// </summary>
        public bool HasError
        {
            get
            {
                if (this.Errors == null || this.Errors.Length == 0)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Plain auto-property with no notification, so a change made in code is not pushed to a
        /// bound view.
        /// </summary>
        public string ConsigneePostCode { set; get; }
        private char? returnSign;
        public char? ReturnSign
        {
            get
            {
                return returnSign;
            }
            set
            {
                returnSign = value;
                OnPropertyChanged("ReturnSign");
            }
        }
        public bool IsSuccess { set; get; }
        public string InitialCountryCode { set; get; }

        /// <summary>
        /// Starts at 1 for instances built without an order; Reset overwrites it from
        /// Source.Quantity.
        /// </summary>
        uint pieces = 1;
        public uint Pieces
        {
            get
            {
                return pieces;
            }
            set
            {
                if (pieces != value)
                {
                    pieces = value;
                    OnPropertyChanged("Pieces");
                }
            }
        }
        string _insurType;
        /// <summary>
        /// Raises the event for InsurValue as well, because the indexer's insurance rule reads both
        /// fields and the partner field must be re-validated too.
        /// </summary>
        public string InsurType
        {
            get { return _insurType; }
            set
            {
                _insurType = value;
                OnPropertyChanged("InsurType");
                OnPropertyChanged("InsurValue");
            }
        }
        double? insureValue;
        /// <summary>
        /// Raises the InsurType event too, for the same two-field insurance rule.
        /// </summary>
        public double? InsurValue
        {
            get { return insureValue; }
            set
            {
                insureValue = value;
                OnPropertyChanged("InsurValue");
                OnPropertyChanged("InsurType");
            }
        }
        double? customerWeight;
        public double? CustomerWeight
        {
            get { return customerWeight; }
            set
            {
                customerWeight = value;
                OnPropertyChanged("CustomerWeight");
            }
        }
        public SendAddressInfo sendAddress { set; get; }
        public string ConsigneeCompanyName { set; get; }
        public string ConsigneeTelephone { set; get; }
        public string ConsigneeFax { set; get; }
        public string ConsigneeEmail { set; get; }
        public string OrderNote { set; get; }
        public string PaymentCode { set; get; }

        #region declared fields
        /// <summary>
        /// Static, filled once on first use and then shared by every instance; it lists the fields
        /// Error checks, so Pieces, TrackingNumber and ConsigneeVatNo are not validated through
        /// Error.
        /// </summary>
        private static IList<string> ValidateFields = null;
        /// <summary>
        /// The first call creates the list and adds 15 names; every later call returns that same
        /// list.
        /// </summary>
        private IList<string> GetValidateFields()
        {
            if (ValidateFields == null)
            {
                ValidateFields = new List<string>();
            }
            else
            {
                return ValidateFields;
            }

            ValidateFields.Add("OrderNo");
            ValidateFields.Add("ProductCode");
            ValidateFields.Add("DestinationCountryCode");
            ValidateFields.Add("ConsigneeName");
            ValidateFields.Add("Street");
            ValidateFields.Add("City");
            ValidateFields.Add("StateOrProvince");
            ValidateFields.Add("InsurType");
            ValidateFields.Add("InsurValue");
            ValidateFields.Add("ConsigneePostCode");
            ValidateFields.Add("ConsigneeCompanyName");
            ValidateFields.Add("ConsigneeTelephone");
            ValidateFields.Add("ConsigneeFax");
            ValidateFields.Add("ConsigneeEmail");
            ValidateFields.Add("OrderNote");

            return ValidateFields;
        }
        /// <summary>
        /// Joins every non-empty message from the field list and from each declared product, one
        /// per line; an empty result means the whole order passed. It iterates DeclareInvoices, so
        /// that collection must be set before this is read.
        /// </summary>
        public virtual string Error
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (var column in GetValidateFields())
                {
                    string msg = this[column];
                    if (!string.IsNullOrEmpty(msg))
                    {
                        sb.Append(msg).Append(Environment.NewLine);
                    }
                }
                foreach (var item in this.DeclareInvoices)
                {
                    string msg = item.Error;
                    if (!string.IsNullOrEmpty(msg))
                    {
                        sb.Append(msg).Append(Environment.NewLine);
                    }
                }

                return sb.ToString();
            }
        }
        /// <summary>
        /// Returns the first failing rule for the named field, or an empty string; names without a
        /// rule always pass. Optional fields pass when empty and have only their length checked,
        /// e.g. a 31-character telephone fails while an empty one passes.
        /// </summary>
        public virtual string this[string columnName]
        {
            get
            {
                if (HadSend) return string.Empty;
                if (columnName == "OrderNo" && string.IsNullOrEmpty(OrderNo))
                {
                    return Lang.OrderNoRequired;
                }
                // Reached only with a non-empty OrderNo because the required check above returns
                // first; a 21-character number yields the length message.
                if (columnName == "OrderNo" && OrderNo.Length > 20)
                {
                    return Lang.OrderNoLength;
                }
                if (columnName == "ProductCode" && string.IsNullOrEmpty(ProductCode))
                {
                    return Lang.ProductCodeRequired;
                }
                if (columnName == "ProductCode" && ProductCode.Length != 2)
                {
                    return Lang.ProductCodeLength;
                }
                if (columnName == "DestinationCountryCode" && string.IsNullOrEmpty(DestinationCountryCode))
                {
                    return Lang.DestinationCountryCodeRequired;
                }
                if (columnName == "DestinationCountryCode" && DestinationCountryCode.Length != 2)
                {
                    return Lang.DestinationCountryCodeLength;
                }
                if (columnName == "ConsigneeName" && string.IsNullOrEmpty(ConsigneeName))
                {
                    return Lang.ConsigneeNameRequired;
                }
                if (columnName == "ConsigneeName" && ConsigneeName.Length > 60)
                {
                    return Lang.ConsigneeNameLength;
                }
                if (columnName == "Street" && string.IsNullOrEmpty(Street))
                {
                    return Lang.StreetRequired;
                }
                if (columnName == "City" && string.IsNullOrEmpty(City))
                {
                    return Lang.CityRequried;
                }
                if (columnName == "City" && City.Length > 60)
                {
                    return Lang.CityLength;
                }
                if (columnName == "StateOrProvince" && string.IsNullOrEmpty(StateOrProvince))
                {
                    return Lang.StateOrProvinceRequired;
                }
                // The insured value must be positive only when an insurance type is chosen: a
                // non-empty type with InsurValue null or 0 fails, while an empty type passes with
                // any value.
                if (columnName == "InsurType" || columnName == "InsurValue")
                {
                    if (!string.IsNullOrEmpty(this.InsurType))
                    {
                        if (!InsurValue.HasValue || InsurValue.Value <= 0)
                        {
                            return Lang.InsurValueRules;
                        }
                    }
                }

                if (columnName == "ConsigneePostCode" && !string.IsNullOrEmpty(ConsigneePostCode) && ConsigneePostCode.Length > 10)
                {
                    return Lang.ConsigneePostCodeLength;
                }
                if (columnName == "ConsigneeCompanyName" && !string.IsNullOrEmpty(ConsigneeCompanyName) && ConsigneeCompanyName.Length > 60)
                {
                    return Lang.ConsigneeCompanyNameLength;
                }
                if (columnName == "ConsigneeTelephone" && !string.IsNullOrEmpty(ConsigneeTelephone) && ConsigneeTelephone.Length > 30)
                {
                    return Lang.ConsigneeTelephoneLength;
                }
                if (columnName == "ConsigneeFax" && !string.IsNullOrEmpty(ConsigneeFax) && ConsigneeFax.Length > 30)
                {
                    return Lang.ConsigneeFaxLength;
                }
                if (columnName == "ConsigneeEmail" && !string.IsNullOrEmpty(ConsigneeEmail) && ConsigneeEmail.Length > 50)
                {
                    return Lang.ConsigneeEmailLength;
                }             
                if (columnName == "OrderNote" && !string.IsNullOrEmpty(OrderNote) && OrderNote.Length > 256)
                {
                    return Lang.OrderNoteLength;
                }
                return string.Empty;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        public bool IsPublishSuccess { get; set; }

        bool hadSend;
        /// <summary>
        /// CreateAndPreAlertOrder sets this to true after a successful send, and from then on the
        /// indexer returns no messages.
        /// </summary>
        public bool HadSend
        {
            get
            {
                return hadSend;
            }
            set
            {
                hadSend = value;
                OnPropertyChanged("HadSend");
            }
        }

        bool isReEdit;
        /// <summary>
        /// The view model's Reedit and CancelEdit commands toggle this, and a successful send
        /// clears it.
        /// </summary>
        public bool IsReEdit
        {
            get
            {
                return isReEdit;
            }
            set
            {
                isReEdit = value;
                OnPropertyChanged("IsReEdit");
            }
        }
        /// <summary>
        /// New instances declare as Gift until changed.
        /// </summary>
        DeclareType _declareType = DeclareType.Gift;
        public DeclareType DeclareType
        {
            get
            {
                return _declareType;
            }
            set
            {
                if (_declareType != value)
                {
                    _declareType = value;
                    OnPropertyChanged("DeclareType");
                }
            }
        }
    }
}
