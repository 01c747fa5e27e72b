/*
 * Wraps one LogisticsOrder2 as an editable, bindable copy for the CreateOrder grid. Reset copies
 * the receiver and declaration fields and rebuilds the products from Source, and every setter
 * raises PropertyChanged only when the value really changes. IDataErrorInfo reports a blank Name.
 * Helper.Submit reads Error, sets ErrorMessage on failure and sets IsSubmitted on success, which
 * CreateOrder uses to remove submitted rows.
 */
namespace JSON.GTA.Logistics.Fooing {
    using JSON.GTA.Logistics.Fooing.Properties;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    public class FooingOrder : INotifyPropertyChanged, IDataErrorInfo {

        /// <summary>
        /// Source is fixed here, and every later Reset reads from it.
        /// </summary>
        public FooingOrder(LogisticsOrder2 order) {
            if(order == null) {
                throw new System.ArgumentNullException("data");
            }
            this.Source = order;
            this.Reset();
        }

        /// <summary>
        /// Requires Source.Receiver and its Country to be non-null. ShippingMethod, Company,
        /// IsSubmitted and ErrorMessage are left as they are.
        /// </summary>
        public void Reset() {
            this.OrderId = this.Source.Number;
            this.WeightCustome = this.Source.DeclareWeight;
            this.GoodsQuantity = this.Source.Quantity;
            this.Declare_value = this.Source.DeclareValue;
            this.Name = this.Source.Receiver.Name;
            this.PostCode = this.Source.Receiver.Postcode;
            this.Phone = this.Source.Receiver.Tel;
            this.Mobile = this.Source.Receiver.Mobile;
            // Country becomes the Country2Collection.Current entry with the same Code, or null
            // when none matches; in that case Helper.Submit sends a null country.
            this.Country = Country2Collection.Current.FirstOrDefault((p) => { return p.Code == this.Source.Receiver.Country.Code; });
            this.Province = this.Source.Receiver.Province;
            this.City = this.Source.Receiver.City;
            this.Email = this.Source.Receiver.Email;
            this.Address = this.Source.Receiver.Street;

            // Products are rebuilt as fresh OrderProduct copies, which discards edits. If Source
            // has no products, ContainProduct keeps its previous value, which is null on a new
            // order.
            if(this.Source.Products != null && this.Source.Products.Count() > 0) {
                OrderProduct[] result = this.Source.Products.Select((p) => new OrderProduct(p)).ToArray();
                this.ContainProduct = new ObservableCollection<OrderProduct>(result);
            }
        }

        /// <summary>
        /// The event uses an explicit backing field so that NonSerialized can be placed on the
        /// delegate list.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                this._propertyChanged += value;
            }
            remove {
                this._propertyChanged -= value;
            }
        }
        /// <summary>
        /// Property names are passed as literals, so renaming a property means updating its string,
        /// or bindings stop refreshing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName) {
            if(this._propertyChanged != null) {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Helper.Submit writes the returned logistics result into Source.NewLogistics.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        ObservableCollection<OrderProduct> _containProduct;
        public ObservableCollection<OrderProduct> ContainProduct {
            get { return this._containProduct; }
            set {
                if(this._containProduct != value) {
                    this._containProduct = value;
                    this.OnPropertyChanged("ContainProduct");
                }
            }
        }

        #region --Custome Properties--
        string orderId;
        public string OrderId {
            get { return this.orderId; }
            set {
                if(this.orderId != value) {
                    this.orderId = value;
                    this.OnPropertyChanged("OrderId");
                }
            }
        }

        MyTypes shippingMethod;
        /// <summary>
        /// Helper.Submit refuses the order while this is null and sends its Value as productCode.
        /// </summary>
        public MyTypes ShippingMethod {
            get { return this.shippingMethod; }
            set {
                if(this.shippingMethod != value) {
                    this.shippingMethod = value;
                    this.OnPropertyChanged("ShippingMethod");
                }
            }
        }

        double weightCustome = 0d;
        /// <summary>
        /// Sent as the order weight; CreateOrder's bulk edits round it to 2 decimals.
        /// </summary>
        public double WeightCustome {
            get { return this.weightCustome; }
            set {
                if(this.weightCustome != value) {
                    this.weightCustome = value;
                    this.OnPropertyChanged("WeightCustome");
                }
            }
        }

        int goodsQuantity;
        public int GoodsQuantity {
            get { return this.goodsQuantity; }
            set {
                if(this.goodsQuantity != value) {
                    this.goodsQuantity = value;
                    this.OnPropertyChanged("GoodsQuantity");
                }
            }
        }

        double declare_value;
        public double Declare_value {
            get { return this.declare_value; }
            set {
                if(this.declare_value != value) {
                    this.declare_value = value;
                    this.OnPropertyChanged("Declare_value");
                }
            }
        }

        #endregion

        #region --Receiver Sets--
        string name;
        public string Name {
            get { return this.name; }
            set {
                if(this.name != value) {
                    this.name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }


        string postCode;
        public string PostCode {
            get { return this.postCode; }
            set {
                if(this.postCode != value) {
                    this.postCode = value;
                    this.OnPropertyChanged("PostCode");
                }
            }
        }

        string phone;
        public string Phone {
            get { return this.phone; }
            set {
                if(this.phone != value) {
                    this.phone = value;
                    this.OnPropertyChanged("Phone");
                }
            }
        }

        string mobile;
        public string Mobile {
            get { return this.mobile; }
            set {
                if(this.mobile != value) {
                    this.mobile = value;
                    this.OnPropertyChanged("Mobile");
                }
            }
        }

        Country2 country;
        public Country2 Country {
            get { return this.country; }
            set {
                if(this.country != value) {
                    this.country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }


        string province;
        public string Province {
            get { return this.province; }
            set {
                if(this.province != value) {
                    this.province = value;
                    this.OnPropertyChanged("Province");
                }
            }
        }


        string city;
        public string City {
            get { return this.city; }
            set {
                if(this.city != value) {
                    this.city = value;
                    this.OnPropertyChanged("City");
                }
            }
        }


        string company;
        /// <summary>
        /// Reset never fills this, so it stays null unless edited, but it is still sent as company.
        /// </summary>
        public string Company {
            get { return this.company; }
            set {
                if(this.company != value) {
                    this.company = value;
                    this.OnPropertyChanged("Company");
                }
            }
        }


        string address;
        public string Address {
            get { return this.address; }
            set {
                if(this.address != value) {
                    this.address = value;
                    this.OnPropertyChanged("Address");
                }
            }
        }

        string email;
        public string Email {
            get { return this.email; }
            set {
                if(this.email != value) {
                    this.email = value;
                    this.OnPropertyChanged("Email");
                }
            }
        }


        #endregion

        #region --Inner--
        bool _isSubmitted;
        /// <summary>
        /// Set by Helper.Submit on success. A submitted order is skipped by later submits and
        /// removed by CreateOrder.
        /// </summary>
        public bool IsSubmitted {
            get { return this._isSubmitted; }
            set {
                if(this._isSubmitted != value) {
                    this._isSubmitted = value;
                    this.OnPropertyChanged("IsSubmitted");
                }
            }
        }

        string _errorMessage;
        public string ErrorMessage {
            get { return this._errorMessage; }
            set {
                if(this._errorMessage != value) {
                    this._errorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is computed from ErrorMessage, so its change must be raised
                    // here for bindings to update.
                    this.OnPropertyChanged("HasErrorMessage");
                }
            }
        }
        public bool HasErrorMessage {
            get { return !string.IsNullOrWhiteSpace(this.ErrorMessage); }
        }

        /// <summary>
        /// Only Name is validated; any other column returns an empty string, which means valid.
        /// </summary>
        public string this[string columnName] {
            get {
                switch(columnName) {
                    case "Name":
                        if(string.IsNullOrWhiteSpace(name))
                            return Resources.NotNull;
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Joins the non-blank column messages with newlines. With Name filled the result is empty,
        /// which Submit treats as valid.
        /// </summary>
        public string Error {
            get {
                var arr = new string[] {
                    this["Name"]
                };
                return string.Join(Environment.NewLine, arr.Where((e) => !string.IsNullOrWhiteSpace(e)));
            }
        }
        #endregion
    }
}
