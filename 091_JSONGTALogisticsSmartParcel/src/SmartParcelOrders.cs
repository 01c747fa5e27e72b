/*
 * Wraps a LogisticsOrder2 in an editable, bindable parcel order. The constructor stores the source
 * order and calls Reset, which copies the recipient, address, weight, value, product and tax
 * fields into notifying properties and takes the first entry of each static option list as the
 * default. Each property setter compares the old and new value and raises PropertyChanged only
 * when they differ, so calling Reset again reverts the copied fields and notifies only those that
 * changed. Validation through IDataErrorInfo flags a blank recipient name or SKU and a missing
 * currency. Setting ServiceOption also fills ServerItem from the parenthesised part of the
 * option's name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace JSON.GTA.Logistics.SmartParcel
{
    /// <summary>
    /// Raises PropertyChanged for edits and reports validation through IDataErrorInfo. The static
    /// lists below are shared by every instance and act as the choice sets. Reset assigns each
    /// property the first entry of its list.
    /// </summary>
    public class SmartParcelOrders : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// The order of entries matters: Reset picks the first entry as the default battery
        /// packing.
        /// </summary>
        public static readonly List<MyTypes> BatterPackings = new List<MyTypes> { new MyTypes("无电池", "No Battery"), new MyTypes("电池在商品内", "Inside Equipment"), new MyTypes("电池在商品外", "Packaged with Equipment"), new MyTypes("只有电池", "Battery Only") };

        /// <summary>
        /// As with the packing list, the first entry here is the default battery type that Reset
        /// assigns.
        /// </summary>
        public static readonly List<MyTypes> BatteryTypes = new List<MyTypes> { new MyTypes("无电池", "No Battery"), new MyTypes("锂电池", "Lithium Ion Polymer"), new MyTypes("离合金电池", "Lithium Ion Alloy") };
        /// <summary>
        /// The first entry, USD, is the default invoice currency. The validation indexer only
        /// reports a missing currency when InvoiceCurrency is null, which Reset does not produce
        /// while this list is non-empty.
        /// </summary>
        public static readonly List<MyTypes> IncoiceCurrencies = new List<MyTypes>{ new MyTypes("", "USD"), new MyTypes("", "AUD"), new MyTypes("", "BGN"), new MyTypes("", "BRL"), new MyTypes("", "CAD"), new MyTypes("", "CHF"),
            new MyTypes("", "CNY"),
new MyTypes("", "CZK"),
new MyTypes("", "DKK"),
new MyTypes("", "EUR"),
new MyTypes("", "GBP"),
new MyTypes("", "HKD"),
new MyTypes("", "HRK"),
new MyTypes("", "HUF"),
new MyTypes("", "IDR"),
new MyTypes("", "ILS"),
new MyTypes("", "INR"),
new MyTypes("", "JPY"),
new MyTypes("", "KRW"),
new MyTypes("", "LTL"),
new MyTypes("", "MXN"),
new MyTypes("", "MYR"),
new MyTypes("", "NOK"),
new MyTypes("", "NZD"),
new MyTypes("", "PHP"),
new MyTypes("", "PLN"),
new MyTypes("", "RON"),
new MyTypes("", "RUB"),
new MyTypes("", "SEK"),
new MyTypes("", "SGD"),
new MyTypes("", "THB"),
new MyTypes("", "TRY"),
new MyTypes("", "ZAR")
            
        };
        /// <summary>
        /// Built by Reset with one OrderProduct per product in the source order, in the same order.
        /// </summary>
        private ObservableCollection<OrderProduct> _orderProduct;
        /// <summary>
        /// Backing delegate for the hand-written PropertyChanged accessors. It is marked so that
        /// subscribers are not serialized along with the order data.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        private string _referenceNo;
        private string _recipientName;
        private string _vendorid;
        private string _gstexemptioncode;
        private string _abnnumber;
        private string _address;
        private string _address2;
        private string _recipientTaxId;
        private string _city;
        private string _state;
        private string _postcode;
        private double _weight;
        private string _description;
        private double _invoiceValue;
        private Country2 _country;
        private MyTypes _batterPacking;
        private MyTypes _batteryType;
        private bool _dangerousGoods;
        private string _recipientCompany;
        private string _email;
        private string _phone;
        private string _facility;
        /// <summary>
        /// None of the fields from here through _instruction, nor Country, RecipientCompany,
        /// Facility, Gstexemptioncode or Abnnumber, are assigned by Reset. They keep whatever the
        /// caller set, even across a Reset.
        /// </summary>
        private ObservableCollection<ServerType> _serverOptions;
        private ServerType _serviceOption;
        private ObservableCollection<string> _serverItems;
        /// <summary>
        /// Backing field for ServerItem. ServiceOption can write it as well as callers.
        /// </summary>
        private string _sreverItem;
        private string _instruction;
        private string _sku;
        private int _quantity;
        private MyTypes _invoiceCurrency;

        /// <summary>
        /// Not touched by Reset, so a submitted flag survives reverting the fields.
        /// </summary>
        private bool _isSubmitted;

        /// <summary>
        /// Changing this field also drives HasErrorMessage; the setter notifies both names.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// The order is required, because Reset reads from Source straight away. A null argument
        /// throws before any state is set.
        /// </summary>
        public SmartParcelOrders(LogisticsOrder2 order)
        {
            if ((object)order == null)
                throw new ArgumentNullException("data");
            Source = order;
            Reset();
        }

        /// <summary>
        /// Copies the source order into the properties through their setters, so bound views are
        /// notified of each value that actually changes. The method can be called again later to
        /// discard edits to these fields. Anything Reset does not assign is left as it was.
        /// </summary>
        public void Reset()
        {
            ReferenceNo = Source.Number;
            RecipientName = Source.Receiver.Name;
            Address = Source.Receiver.Street1;
            Address2 = Source.Receiver.Street2;
            Phone = Source.Receiver.Tel;
            // If the receiver's Tel is null, empty or whitespace, the Mobile number is used
            // instead, even when Mobile is also blank.
            if (string.IsNullOrWhiteSpace(Phone))
            {
                Phone = Source.Receiver.Mobile;
            }

            City = Source.Receiver.City;
            State = Source.Receiver.Province;
            Postcode = Source.Receiver.Postcode;
            // When no declared weight is given, the weight is estimated from the order quantity at
            // 0.01 per unit. For example, Quantity 3 gives 0.03. Any non-zero declared weight is
            // used as is.
            Weight = Source.DeclareWeight == 0 ? Source.Quantity * 0.01 : Source.DeclareWeight;
            Description = Source.TradeName;
            InvoiceValue = Source.DeclareValue;
            BatterPacking = BatterPackings.FirstOrDefault();
            // BatteryType and BatterPacking are reset to the first list entries independently of
            // each other, and DangerousGoods is cleared.
            BatteryType = BatteryTypes.FirstOrDefault();
            InvoiceCurrency = IncoiceCurrencies.FirstOrDefault();
            DangerousGoods = false;
            Email = Source.Receiver.Email;
            RecipientTaxId = Source.DutyCpf;
            // Builds a comma-separated SKU list and a total quantity in a single pass over the
            // products. The order of the products is kept.
            var skuBuilder = new StringBuilder();
            var quantity = 0;
            var items = new List<OrderProduct>();

            foreach (var item in Source.Products)
            {
                // A comma is appended after every code, and the trailing one is removed below. For
                // codes A and B the builder holds "A,B," and ends up as "A,B".
                skuBuilder.Append(item.SkuCode + ",");
                quantity += item.Quantity;
                items.Add(new OrderProduct(item));
            }
            // This is the sum of the product quantities, not Source.Quantity, which the weight
            // estimate above uses.
            Quantity = quantity;


            // Skipped when there are no products. The SKU then stays empty, which the validation
            // indexer reports as an error.
            if (skuBuilder.Length > 0)
                skuBuilder.Remove(skuBuilder.Length - 1, 1);
            Sku = skuBuilder.ToString();
            // A list longer than 128 characters is cut to its first 127. A list of exactly 128
            // characters is kept whole.
            Sku = Sku.Length > 128 ? Sku.Substring(0, 127) : Sku;
            OrderProduct = new ObservableCollection<OrderProduct>(items);
            // Only orders whose Source is an eBay package get transaction IDs. For any other
            // source the products keep whatever OrderProduct gave them.
            var package = Source.Source as Ebay.Entity.EbayPackage;
            if (package != null)
            {
                // Matches products to package products by position. PackageProduct must therefore
                // have at least as many entries as OrderProduct, in the same order, or the
                // indexing throws.
                for (int i = 0; i < OrderProduct.Count; i++)
                {
                    OrderProduct[i].TransactionID = package.PackageProduct[i].EbayItem.TransactionID;
                }
            }

            // The shop's tax number is looked up on every Reset, even for order types that do not
            // use it.
            var taxNumber = BLL.SettingBLL.CreateInstance().GetTax(Source.CurrentShop.ShopId);
            // Picks the vendor ID from the EU tax type: the order's IOSS number, the shop tax
            // number, or an empty string. Any other type leaves Vendorid unchanged from its
            // previous value.
            switch (Source.AlreadyTaxedType)
            {
                case Entity.EUOrderType.EuropeNotTransferVat:
                    Vendorid = Source.IossNum;
                    break;
                case Entity.EUOrderType.EuropeForm:
                    Vendorid = taxNumber;
                    break;
                case Entity.EUOrderType.EuropeIossNoForm:
                    Vendorid = taxNumber;
                    break;
                case Entity.EUOrderType.EurpopeCommonNoForm:
                    Vendorid = "";
                    break;
            }
        }

        /// <summary>
        /// The order this object was built from. Reset reads from it, and replacing it has no
        /// effect until Reset is called again.
        /// </summary>
        public LogisticsOrder2 Source { get; set; }

        /// <summary>
        /// The setter compares collections by reference and raises a notification only when a
        /// different collection is assigned. Adding to or removing from the collection is reported
        /// by the ObservableCollection itself, not through this class.
        /// </summary>
        public ObservableCollection<OrderProduct> OrderProduct
        {
            get
            {
                return this._orderProduct;
            }
            set
            {
                if ((this._orderProduct != value))
                {
                    this._orderProduct = value;
                    this.OnPropertyChanged("Order");
                }
            }
        }

        /// <summary>
        /// Custom accessors that store subscribers in the non-serialized _propertyChanged field.
        /// Delegate.Combine and Delegate.Remove create a new delegate each time, and removing a
        /// handler that was never added leaves the field as it was.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this._propertyChanged, value)));
            }
            remove
            {
                this._propertyChanged = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this._propertyChanged, value)));
            }
        }

        /// <summary>
        /// Does nothing when there are no subscribers. Otherwise it raises the event with this
        /// object as the sender.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if ((this._propertyChanged != null))
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public string ReferenceNo
        {
            get
            {
                return this._referenceNo;
            }
            set
            {
                // Strings compare by value here, so assigning an equal string does not raise a
                // notification. The other string properties follow the same pattern.
                if ((this._referenceNo != value))
                {
                    this._referenceNo = value;
                    this.OnPropertyChanged("ReferenceNo");
                }
            }
        }

        public string RecipientName
        {
            get
            {
                return this._recipientName;
            }
            set
            {
                if ((this._recipientName != value))
                {
                    this._recipientName = value;
                    this.OnPropertyChanged("RecipientName");
                }
            }
        }

        public string Vendorid
        {
            get
            {
                return this._vendorid;
            }
            set
            {
                if ((this._vendorid != value))
                {
                    this._vendorid = value;
                    this.OnPropertyChanged("Vendorid");
                }
            }
        }

        public string Gstexemptioncode
        {
            get
            {
                return this._gstexemptioncode;
            }
            set
            {
                if ((this._gstexemptioncode != value))
                {
                    this._gstexemptioncode = value;
                    this.OnPropertyChanged("Gstexemptioncode");
                }
            }
        }

        public string Abnnumber
        {
            get
            {
                return this._abnnumber;
            }
            set
            {
                if ((this._abnnumber != value))
                {
                    this._abnnumber = value;
                    this.OnPropertyChanged("Abnnumber");
                }
            }
        }

        public string Address
        {
            get
            {
                return this._address;
            }
            set
            {
                if ((this._address != value))
                {
                    this._address = value;
                    this.OnPropertyChanged("Address");
                }
            }
        }

        public string Address2
        {
            get
            {
                return this._address2;
            }
            set
            {
                if ((this._address2 != value))
                {
                    this._address2 = value;
                    this.OnPropertyChanged("Address2");
                }
            }
        }

        public string RecipientTaxId
        {
            get
            {
                return this._recipientTaxId;
            }
            set
            {
                if ((this._recipientTaxId != value))
                {
                    this._recipientTaxId = value;
                    this.OnPropertyChanged("RecipientTaxId");
                }
            }
        }

        public string City
        {
            get
            {
                return this._city;
            }
            set
            {
                if ((this._city != value))
                {
                    this._city = value;
                    this.OnPropertyChanged("City");
                }
            }
        }

        public string State
        {
            get
            {
                return this._state;
            }
            set
            {
                if ((this._state != value))
                {
                    this._state = value;
                    this.OnPropertyChanged("State");
                }
            }
        }

        public string Postcode
        {
            get
            {
                return this._postcode;
            }
            set
            {
                if ((this._postcode != value))
                {
                    this._postcode = value;
                    this.OnPropertyChanged("Postcode");
                }
            }
        }

        public double Weight
        {
            get
            {
                return this._weight;
            }
            set
            {
                // An exact double comparison: any difference, however small, raises a
                // notification.
                if ((this._weight != value))
                {
                    this._weight = value;
                    this.OnPropertyChanged("Weight");
                }
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                if ((this._description != value))
                {
                    this._description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        public double InvoiceValue
        {
            get
            {
                return this._invoiceValue;
            }
            set
            {
                if ((this._invoiceValue != value))
                {
                    this._invoiceValue = value;
                    this.OnPropertyChanged("InvoiceValue");
                }
            }
        }

        public Country2 Country
        {
            get
            {
                return this._country;
            }
            set
            {
                // The casts to object force a reference comparison. A different but equal-looking
                // Country2 instance still counts as a change and is notified. BatterPacking,
                // BatteryType, ServiceOption and InvoiceCurrency behave the same way.
                if (((object)this._country != (object)value))
                {
                    this._country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }

        public MyTypes BatterPacking
        {
            get
            {
                return this._batterPacking;
            }
            set
            {
                if (((object)this._batterPacking != (object)value))
                {
                    this._batterPacking = value;
                    this.OnPropertyChanged("BatterPacking");
                }
            }
        }

        public MyTypes BatteryType
        {
            get
            {
                return this._batteryType;
            }
            set
            {
                if (((object)this._batteryType != (object)value))
                {
                    this._batteryType = value;
                    this.OnPropertyChanged("BatteryType");
                }
            }
        }

        public bool DangerousGoods
        {
            get
            {
                return this._dangerousGoods;
            }
            set
            {
                if ((this._dangerousGoods != value))
                {
                    this._dangerousGoods = value;
                    this.OnPropertyChanged("DangerousGoods");
                }
            }
        }

        public string RecipientCompany
        {
            get
            {
                return this._recipientCompany;
            }
            set
            {
                if ((this._recipientCompany != value))
                {
                    this._recipientCompany = value;
                    this.OnPropertyChanged("RecipientCompany");
                }
            }
        }

        public string Email
        {
            get
            {
                return this._email;
            }
            set
            {
                if ((this._email != value))
                {
                    this._email = value;
                    this.OnPropertyChanged("Email");
                }
            }
        }

        public string Phone
        {
            get
            {
                return this._phone;
            }
            set
            {
                if ((this._phone != value))
                {
                    this._phone = value;
                    this.OnPropertyChanged("Phone");
                }
            }
        }

        public string Facility
        {
            get
            {
                return this._facility;
            }
            set
            {
                if ((this._facility != value))
                {
                    this._facility = value;
                    this.OnPropertyChanged("Facility");
                }
            }
        }

        public ObservableCollection<ServerType> ServerOptions
        {
            get
            {
                return this._serverOptions;
            }
            set
            {
                if ((this._serverOptions != value))
                {
                    this._serverOptions = value;
                    this.OnPropertyChanged("ServerOptions");
                }
            }
        }

        public ServerType ServiceOption
        {
            get
            {
                return this._serviceOption;
            }
            set
            {
                // The new option is stored and notified before its name is parsed, so the
                // ServerItem update comes after the ServiceOption notification.
                if (((object)this._serviceOption != (object)value))
                {
                    this._serviceOption = value;
                    this.OnPropertyChanged("ServiceOption");
                    // Splits on both parentheses and takes the part after the first opening one.
                    // "Express (EX1)" gives ["Express ", "EX1", ""], so ServerItem becomes "EX1".
                    // A null option throws here, after it has already been stored.
                    var temp = ServiceOption.Name.Split(new[] { '(', ')' });
                    // A name without parentheses yields a single element, and ServerItem then
                    // keeps its previous value.
                    if (temp != null && temp.Length > 1)
                    {
                        ServerItem = temp[1];
                    }
                }
            }
        }

        public ObservableCollection<string> ServerItems
        {
            get
            {
                return this._serverItems;
            }
            set
            {
                if ((this._serverItems != value))
                {
                    this._serverItems = value;
                    this.OnPropertyChanged("ServerItems");
                }
            }
        }

        public string ServerItem
        {
            get
            {
                return this._sreverItem;
            }
            set
            {
                if ((this._sreverItem != value))
                {
                    this._sreverItem = value;
                    this.OnPropertyChanged("ServerItem");
                }
            }
        }

        public string Instruction
        {
            get
            {
                return this._instruction;
            }
            set
            {
                if ((this._instruction != value))
                {
                    this._instruction = value;
                    this.OnPropertyChanged("Instruction");
                }
            }
        }

        public string Sku
        {
            get
            {
                return this._sku;
            }
            set
            {
                if ((this._sku != value))
                {
                    this._sku = value;
                    this.OnPropertyChanged("Sku");
                }
            }
        }

        public int Quantity
        {
            get
            {
                return this._quantity;
            }
            set
            {
                if ((this._quantity != value))
                {
                    this._quantity = value;
                    this.OnPropertyChanged("Quantity");
                }
            }
        }

        public MyTypes InvoiceCurrency
        {
            get
            {
                return this._invoiceCurrency;
            }
            set
            {
                if (((object)this._invoiceCurrency != (object)value))
                {
                    this._invoiceCurrency = value;
                    this.OnPropertyChanged("InvoiceCurrency");
                }
            }
        }

        public bool IsSubmitted
        {
            get
            {
                return this._isSubmitted;
            }
            set
            {
                if ((this._isSubmitted != value))
                {
                    this._isSubmitted = value;
                    this.OnPropertyChanged("IsSubmitted");
                }
            }
        }

        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }
            set
            {
                if ((this._errorMessage != value))
                {
                    this._errorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage has no setter or field of its own, so it is notified here
                    // whenever ErrorMessage changes.
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public bool HasErrorMessage
        {
            // True only when ErrorMessage contains at least one non-whitespace character.
            get { return !string.IsNullOrWhiteSpace(ErrorMessage); }
        }

        #region IDataErrorInfo 成员



        /// <summary>
        /// Collects the per-field messages for the three validated fields, drops the blank ones and
        /// joins the rest with newlines. The result is empty when all three pass.
        /// </summary>
        public string Error
        {
            get {
                // Uses the indexer below, so these three names must match the case labels there.
                var names = new[] { this["RecipientName"], this["InvoiceCurrency"], this["Sku"] };
                return string.Join(Environment.NewLine,names.Where(e=>!string.IsNullOrWhiteSpace(e)));
            }

        }

        /// <summary>
        /// Per-field validation for data binding. Only RecipientName, InvoiceCurrency and Sku are
        /// checked. Any other name, including null, yields an empty string, which means no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName != null)
                {
                    switch (columnName)
                    {
                        case "RecipientName":
                            if (string.IsNullOrWhiteSpace(RecipientName))
                            {
                                return Properties.Resources.NotNull;
                            }
                            break;
                        case "InvoiceCurrency":
                            // Only null fails. Any currency entry passes, since the object is not
                            // inspected further.
                            if (InvoiceCurrency == null)
                            {
                                return Properties.Resources.NotNull;
                            }
                            break;
                        case "Sku":
                            if (string.IsNullOrWhiteSpace(Sku))
                            {
                                return Properties.Resources.NotNull;
                            }
                            break;
                    }
                }
                // Reached when the field is valid or unknown. An empty string signals "no error"
                // to IDataErrorInfo consumers.
                return string.Empty;
            }
        }

        #endregion
    }
}
