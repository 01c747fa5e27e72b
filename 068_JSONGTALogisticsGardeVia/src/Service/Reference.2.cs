namespace JSON.GTA.Logistics.GardeVia.Service {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ShipmentInfo", Namespace="http://schemas.datacontract.org/2004/07/wcf.gardevia.com.Model")]
    public class ShipmentInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cmemoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string costcodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctypenameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string occodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string pcurrencycodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string pnoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int pquantityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal ptvaluField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string raddr1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string raddr2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string raddr3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rccodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rcityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rcontactpersonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rcontentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rcountryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string returnAdd1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string returnAdd2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string returnAdd3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string returnCityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string returnCountryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string returnPostcodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rphoneField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rpostcodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rprovinceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string rreferenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string saddr1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string saddr2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string saddr3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string sccodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string scityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string scountryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string semailField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string snameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string sphoneField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string spostcodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string sprovinceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal totalweightField;
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedField;
        
        [global::System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string cmemo {
            get {
                return this.cmemoField;
            }
            set {
                if ((object.ReferenceEquals(this.cmemoField, value) != true)) {
                    this.cmemoField = value;
                    this.RaisePropertyChanged("cmemo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string costcode {
            get {
                return this.costcodeField;
            }
            set {
                if ((object.ReferenceEquals(this.costcodeField, value) != true)) {
                    this.costcodeField = value;
                    this.RaisePropertyChanged("costcode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctype {
            get {
                return this.ctypeField;
            }
            set {
                if ((object.ReferenceEquals(this.ctypeField, value) != true)) {
                    this.ctypeField = value;
                    this.RaisePropertyChanged("ctype");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ctypename {
            get {
                return this.ctypenameField;
            }
            set {
                if ((object.ReferenceEquals(this.ctypenameField, value) != true)) {
                    this.ctypenameField = value;
                    this.RaisePropertyChanged("ctypename");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string occode {
            get {
                return this.occodeField;
            }
            set {
                if ((object.ReferenceEquals(this.occodeField, value) != true)) {
                    this.occodeField = value;
                    this.RaisePropertyChanged("occode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pcurrencycode {
            get {
                return this.pcurrencycodeField;
            }
            set {
                if ((object.ReferenceEquals(this.pcurrencycodeField, value) != true)) {
                    this.pcurrencycodeField = value;
                    this.RaisePropertyChanged("pcurrencycode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pno {
            get {
                return this.pnoField;
            }
            set {
                if ((object.ReferenceEquals(this.pnoField, value) != true)) {
                    this.pnoField = value;
                    this.RaisePropertyChanged("pno");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int pquantity {
            get {
                return this.pquantityField;
            }
            set {
                if ((this.pquantityField.Equals(value) != true)) {
                    this.pquantityField = value;
                    this.RaisePropertyChanged("pquantity");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal ptvalu {
            get {
                return this.ptvaluField;
            }
            set {
                if ((this.ptvaluField.Equals(value) != true)) {
                    this.ptvaluField = value;
                    this.RaisePropertyChanged("ptvalu");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string raddr1 {
            get {
                return this.raddr1Field;
            }
            set {
                if ((object.ReferenceEquals(this.raddr1Field, value) != true)) {
                    this.raddr1Field = value;
                    this.RaisePropertyChanged("raddr1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string raddr2 {
            get {
                return this.raddr2Field;
            }
            set {
                if ((object.ReferenceEquals(this.raddr2Field, value) != true)) {
                    this.raddr2Field = value;
                    this.RaisePropertyChanged("raddr2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string raddr3 {
            get {
                return this.raddr3Field;
            }
            set {
                if ((object.ReferenceEquals(this.raddr3Field, value) != true)) {
                    this.raddr3Field = value;
                    this.RaisePropertyChanged("raddr3");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rccode {
            get {
                return this.rccodeField;
            }
            set {
                if ((object.ReferenceEquals(this.rccodeField, value) != true)) {
                    this.rccodeField = value;
                    this.RaisePropertyChanged("rccode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rcity {
            get {
                return this.rcityField;
            }
            set {
                if ((object.ReferenceEquals(this.rcityField, value) != true)) {
                    this.rcityField = value;
                    this.RaisePropertyChanged("rcity");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rcontactperson {
            get {
                return this.rcontactpersonField;
            }
            set {
                if ((object.ReferenceEquals(this.rcontactpersonField, value) != true)) {
                    this.rcontactpersonField = value;
                    this.RaisePropertyChanged("rcontactperson");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rcontent {
            get {
                return this.rcontentField;
            }
            set {
                if ((object.ReferenceEquals(this.rcontentField, value) != true)) {
                    this.rcontentField = value;
                    this.RaisePropertyChanged("rcontent");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rcountry {
            get {
                return this.rcountryField;
            }
            set {
                if ((object.ReferenceEquals(this.rcountryField, value) != true)) {
                    this.rcountryField = value;
                    this.RaisePropertyChanged("rcountry");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string returnAdd1 {
            get {
                return this.returnAdd1Field;
            }
            set {
                if ((object.ReferenceEquals(this.returnAdd1Field, value) != true)) {
                    this.returnAdd1Field = value;
                    this.RaisePropertyChanged("returnAdd1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string returnAdd2 {
            get {
                return this.returnAdd2Field;
            }
            set {
                if ((object.ReferenceEquals(this.returnAdd2Field, value) != true)) {
                    this.returnAdd2Field = value;
                    this.RaisePropertyChanged("returnAdd2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string returnAdd3 {
            get {
                return this.returnAdd3Field;
            }
            set {
                if ((object.ReferenceEquals(this.returnAdd3Field, value) != true)) {
                    this.returnAdd3Field = value;
                    this.RaisePropertyChanged("returnAdd3");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string returnCity {
            get {
                return this.returnCityField;
            }
            set {
                if ((object.ReferenceEquals(this.returnCityField, value) != true)) {
                    this.returnCityField = value;
                    this.RaisePropertyChanged("returnCity");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string returnCountry {
            get {
                return this.returnCountryField;
            }
            set {
                if ((object.ReferenceEquals(this.returnCountryField, value) != true)) {
                    this.returnCountryField = value;
                    this.RaisePropertyChanged("returnCountry");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string returnPostcode {
            get {
                return this.returnPostcodeField;
            }
            set {
                if ((object.ReferenceEquals(this.returnPostcodeField, value) != true)) {
                    this.returnPostcodeField = value;
                    this.RaisePropertyChanged("returnPostcode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rname {
            get {
                return this.rnameField;
            }
            set {
                if ((object.ReferenceEquals(this.rnameField, value) != true)) {
                    this.rnameField = value;
                    this.RaisePropertyChanged("rname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rphone {
            get {
                return this.rphoneField;
            }
            set {
                if ((object.ReferenceEquals(this.rphoneField, value) != true)) {
                    this.rphoneField = value;
                    this.RaisePropertyChanged("rphone");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rpostcode {
            get {
                return this.rpostcodeField;
            }
            set {
                if ((object.ReferenceEquals(this.rpostcodeField, value) != true)) {
                    this.rpostcodeField = value;
                    this.RaisePropertyChanged("rpostcode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rprovince {
            get {
                return this.rprovinceField;
            }
            set {
                if ((object.ReferenceEquals(this.rprovinceField, value) != true)) {
                    this.rprovinceField = value;
                    this.RaisePropertyChanged("rprovince");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rreference {
            get {
                return this.rreferenceField;
            }
            set {
                if ((object.ReferenceEquals(this.rreferenceField, value) != true)) {
                    this.rreferenceField = value;
                    this.RaisePropertyChanged("rreference");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string saddr1 {
            get {
                return this.saddr1Field;
            }
            set {
                if ((object.ReferenceEquals(this.saddr1Field, value) != true)) {
                    this.saddr1Field = value;
                    this.RaisePropertyChanged("saddr1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string saddr2 {
            get {
                return this.saddr2Field;
            }
            set {
                if ((object.ReferenceEquals(this.saddr2Field, value) != true)) {
                    this.saddr2Field = value;
                    this.RaisePropertyChanged("saddr2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string saddr3 {
            get {
                return this.saddr3Field;
            }
            set {
                if ((object.ReferenceEquals(this.saddr3Field, value) != true)) {
                    this.saddr3Field = value;
                    this.RaisePropertyChanged("saddr3");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sccode {
            get {
                return this.sccodeField;
            }
            set {
                if ((object.ReferenceEquals(this.sccodeField, value) != true)) {
                    this.sccodeField = value;
                    this.RaisePropertyChanged("sccode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string scity {
            get {
                return this.scityField;
            }
            set {
                if ((object.ReferenceEquals(this.scityField, value) != true)) {
                    this.scityField = value;
                    this.RaisePropertyChanged("scity");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string scountry {
            get {
                return this.scountryField;
            }
            set {
                if ((object.ReferenceEquals(this.scountryField, value) != true)) {
                    this.scountryField = value;
                    this.RaisePropertyChanged("scountry");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string semail {
            get {
                return this.semailField;
            }
            set {
                if ((object.ReferenceEquals(this.semailField, value) != true)) {
                    this.semailField = value;
                    this.RaisePropertyChanged("semail");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sname {
            get {
                return this.snameField;
            }
            set {
                if ((object.ReferenceEquals(this.snameField, value) != true)) {
                    this.snameField = value;
                    this.RaisePropertyChanged("sname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sphone {
            get {
                return this.sphoneField;
            }
            set {
                if ((object.ReferenceEquals(this.sphoneField, value) != true)) {
                    this.sphoneField = value;
                    this.RaisePropertyChanged("sphone");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string spostcode {
            get {
                return this.spostcodeField;
            }
            set {
                if ((object.ReferenceEquals(this.spostcodeField, value) != true)) {
                    this.spostcodeField = value;
                    this.RaisePropertyChanged("spostcode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sprovince {
            get {
                return this.sprovinceField;
            }
            set {
                if ((object.ReferenceEquals(this.sprovinceField, value) != true)) {
                    this.sprovinceField = value;
                    this.RaisePropertyChanged("sprovince");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal totalweight {
            get {
                return this.totalweightField;
            }
            set {
                if ((this.totalweightField.Equals(value) != true)) {
                    this.totalweightField = value;
                    this.RaisePropertyChanged("totalweight");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedLocal = this.PropertyChangedField;
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedOld;
                do {
                    PropertyChangedOld = PropertyChangedLocal;
                    System.ComponentModel.PropertyChangedEventHandler PropertyChangedNew = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(PropertyChangedOld, value)));
                    PropertyChangedLocal = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedField, PropertyChangedNew, PropertyChangedOld);
                }
                while (((System.ComponentModel.PropertyChangedEventHandler)(PropertyChangedLocal) != PropertyChangedOld));
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedLocal = this.PropertyChangedField;
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedOld;
                do {
                    PropertyChangedOld = PropertyChangedLocal;
                    System.ComponentModel.PropertyChangedEventHandler PropertyChangedNew = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(PropertyChangedOld, value)));
                    PropertyChangedLocal = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedField, PropertyChangedNew, PropertyChangedOld);
                }
                while (((System.ComponentModel.PropertyChangedEventHandler)(PropertyChangedLocal) != PropertyChangedOld));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChangedField;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductNameResponse", Namespace="http://schemas.datacontract.org/2004/07/wcf.gardevia.com.Model")]
    public class ProductNameResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] ProductListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private error[] _errorsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private error[] errorsField;
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedField;
        
        [global::System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] ProductList {
            get {
                return this.ProductListField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductListField, value) != true)) {
                    this.ProductListField = value;
                    this.RaisePropertyChanged("ProductList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public error[] _errors {
            get {
                return this._errorsField;
            }
            set {
                if ((object.ReferenceEquals(this._errorsField, value) != true)) {
                    this._errorsField = value;
                    this.RaisePropertyChanged("_errors");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public error[] errors {
            get {
                return this.errorsField;
            }
            set {
                if ((object.ReferenceEquals(this.errorsField, value) != true)) {
                    this.errorsField = value;
                    this.RaisePropertyChanged("errors");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedLocal = this.PropertyChangedField;
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedOld;
                do {
                    PropertyChangedOld = PropertyChangedLocal;
                    System.ComponentModel.PropertyChangedEventHandler PropertyChangedNew = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(PropertyChangedOld, value)));
                    PropertyChangedLocal = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedField, PropertyChangedNew, PropertyChangedOld);
                }
                while (((System.ComponentModel.PropertyChangedEventHandler)(PropertyChangedLocal) != PropertyChangedOld));
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedLocal = this.PropertyChangedField;
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedOld;
                do {
                    PropertyChangedOld = PropertyChangedLocal;
                    System.ComponentModel.PropertyChangedEventHandler PropertyChangedNew = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(PropertyChangedOld, value)));
                    PropertyChangedLocal = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedField, PropertyChangedNew, PropertyChangedOld);
                }
                while (((System.ComponentModel.PropertyChangedEventHandler)(PropertyChangedLocal) != PropertyChangedOld));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChangedField;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class OrderServiceClient : System.ServiceModel.ClientBase<IOrderService>, IOrderService {
        
        public OrderServiceClient() {
        }
        
        public OrderServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public OrderServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OrderServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OrderServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public createOrderResponse createOrderService(string UserName, string PassWord, OrderRequest[] swedenpackage) {
            return base.Channel.createOrderService(UserName, PassWord, swedenpackage);
        }
        
        public ProductNameResponse GetProductService() {
            return base.Channel.GetProductService();
        }
        
        public createOrderResponse ShipService(string UserName, string PassWord, OrderRequest[] orderRequests) {
            return base.Channel.ShipService(UserName, PassWord, orderRequests);
        }
    }
}
