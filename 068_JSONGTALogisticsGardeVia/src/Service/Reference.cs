namespace JSON.GTA.Logistics.GardeVia.Service {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OrderRequest", Namespace="http://schemas.datacontract.org/2004/07/xml")]
    [System.SerializableAttribute()]
    public class OrderRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private JSON.GTA.Logistics.GardeVia.Service.OrderDetail[] OrderDetailsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cmemoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ctypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string electrleField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string occodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string pcurrencycodeField;
        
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
        private string rcontentField;
        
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
        private string servercodeField;
        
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
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public JSON.GTA.Logistics.GardeVia.Service.OrderDetail[] OrderDetails {
            get {
                return this.OrderDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this.OrderDetailsField, value) != true)) {
                    this.OrderDetailsField = value;
                    this.RaisePropertyChanged("OrderDetails");
                }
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
        public string electrle {
            get {
                return this.electrleField;
            }
            set {
                if ((object.ReferenceEquals(this.electrleField, value) != true)) {
                    this.electrleField = value;
                    this.RaisePropertyChanged("electrle");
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
        public string servercode {
            get {
                return this.servercodeField;
            }
            set {
                if ((object.ReferenceEquals(this.servercodeField, value) != true)) {
                    this.servercodeField = value;
                    this.RaisePropertyChanged("servercode");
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OrderDetail", Namespace="http://schemas.datacontract.org/2004/07/GlobalMail.Model.parcel")]
    [System.SerializableAttribute()]
    public class OrderDetail : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CnNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CustomcCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EnNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal MaterialQuantityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MaterialRefNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProducingAreaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal WeightField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CnName {
            get {
                return this.CnNameField;
            }
            set {
                if ((object.ReferenceEquals(this.CnNameField, value) != true)) {
                    this.CnNameField = value;
                    this.RaisePropertyChanged("CnName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CustomcCode {
            get {
                return this.CustomcCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.CustomcCodeField, value) != true)) {
                    this.CustomcCodeField = value;
                    this.RaisePropertyChanged("CustomcCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EnName {
            get {
                return this.EnNameField;
            }
            set {
                if ((object.ReferenceEquals(this.EnNameField, value) != true)) {
                    this.EnNameField = value;
                    this.RaisePropertyChanged("EnName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal MaterialQuantity {
            get {
                return this.MaterialQuantityField;
            }
            set {
                if ((this.MaterialQuantityField.Equals(value) != true)) {
                    this.MaterialQuantityField = value;
                    this.RaisePropertyChanged("MaterialQuantity");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MaterialRefNo {
            get {
                return this.MaterialRefNoField;
            }
            set {
                if ((object.ReferenceEquals(this.MaterialRefNoField, value) != true)) {
                    this.MaterialRefNoField = value;
                    this.RaisePropertyChanged("MaterialRefNo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Price {
            get {
                return this.PriceField;
            }
            set {
                if ((this.PriceField.Equals(value) != true)) {
                    this.PriceField = value;
                    this.RaisePropertyChanged("Price");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProducingArea {
            get {
                return this.ProducingAreaField;
            }
            set {
                if ((object.ReferenceEquals(this.ProducingAreaField, value) != true)) {
                    this.ProducingAreaField = value;
                    this.RaisePropertyChanged("ProducingArea");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Weight {
            get {
                return this.WeightField;
            }
            set {
                if ((this.WeightField.Equals(value) != true)) {
                    this.WeightField = value;
                    this.RaisePropertyChanged("Weight");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="createOrderResponse", Namespace="http://schemas.datacontract.org/2004/07/wcf.gardevia.com.Model")]
    [System.SerializableAttribute()]
    public class createOrderResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private JSON.GTA.Logistics.GardeVia.Service.error[] _errorsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ackField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private JSON.GTA.Logistics.GardeVia.Service.error[] errorsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private JSON.GTA.Logistics.GardeVia.Service.ShipmentInfo[] shipmentInfosField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public JSON.GTA.Logistics.GardeVia.Service.error[] _errors {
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
        public bool ack {
            get {
                return this.ackField;
            }
            set {
                if ((this.ackField.Equals(value) != true)) {
                    this.ackField = value;
                    this.RaisePropertyChanged("ack");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public JSON.GTA.Logistics.GardeVia.Service.error[] errors {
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public JSON.GTA.Logistics.GardeVia.Service.ShipmentInfo[] shipmentInfos {
            get {
                return this.shipmentInfosField;
            }
            set {
                if ((object.ReferenceEquals(this.shipmentInfosField, value) != true)) {
                    this.shipmentInfosField = value;
                    this.RaisePropertyChanged("shipmentInfos");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="error", Namespace="http://schemas.datacontract.org/2004/07/wcf.gardevia.com")]
    [System.SerializableAttribute()]
    public class error : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ColumnField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IndexField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Column {
            get {
                return this.ColumnField;
            }
            set {
                if ((object.ReferenceEquals(this.ColumnField, value) != true)) {
                    this.ColumnField = value;
                    this.RaisePropertyChanged("Column");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Index {
            get {
                return this.IndexField;
            }
            set {
                if ((this.IndexField.Equals(value) != true)) {
                    this.IndexField = value;
                    this.RaisePropertyChanged("Index");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageField, value) != true)) {
                    this.MessageField = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
