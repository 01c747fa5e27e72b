using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.Ralvivan
{
    /// <summary>
    /// Editable declaration line for an order product, with the default unit and quantity below; it
    /// raises change notifications per property and validates itself through IDataErrorInfo so a
    /// bound view can show errors per field.
    /// </summary>
    public class RusOrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Subscriptions are routed to the backing field so the attribute above can apply to the
        /// handler list rather than to an event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Passes this instance as sender and the given property name, which must match the
        /// property's name exactly for bindings to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _eName;
        [Display(Name = "英文品名")]
        public string EName
        {
            get { return _eName; }
            set
            {
                // Notification fires only on a real change; strings compare by value, so assigning
                // an equal string raises nothing.
                if (_eName != value)
                {
                    _eName = value;
                    OnPropertyChanged("EName");
                }
            }
        }

        private string _name;
        [Display(Name = "中文品名")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// New items start with unit "PCE" and one piece, so DeclarePieces passes its 1 to 999
        /// check before any edit.
        /// </summary>
        private string _declareUnitCode = "PCE";
        [Display(Name = "单位")]
        public string DeclareUnitCode
        {
            get { return _declareUnitCode; }
            set
            {
                if (_declareUnitCode != value)
                {
                    _declareUnitCode = value;
                    OnPropertyChanged("DeclareUnitCode");
                }
            }
        }

        private int declarePieces = 1;
        [Display(Name = "数量")]
        public int DeclarePieces
        {
            get { return declarePieces; }
            set
            {
                if (declarePieces != value)
                {
                    declarePieces = value;
                    OnPropertyChanged("DeclarePieces");
                }
            }
        }

        private double _unitPrice;
        [Display(Name = "单价($)")]
        public double UnitPrice
        {
            get { return _unitPrice; }
            set
            {
                if (_unitPrice != value)
                {
                    _unitPrice = value;
                    OnPropertyChanged("UnitPrice");
                }
            }
        }

        private string _declareNote;
        [Display(Name = "备注")]
        public string DeclareNote
        {
            get { return _declareNote; }
            set
            {
                if (_declareNote != value)
                {
                    _declareNote = value;
                    OnPropertyChanged("DeclareNote");
                }
            }
        }

        #region Implementation of IDataErrorInfo

        public string Error
        {
            get
            {
                // Joins the indexer messages for five properties in a fixed order and skips the
                // empty ones. For example, a blank EName together with DeclarePieces of 0 gives
                // two lines, while a fully valid item gives an empty string.
                return string.Join(Environment.NewLine, new[] { this["EName"], this["Name"], this["DeclarePieces"], this["UnitPrice"], this["DeclareNote"] }.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the message for the first rule the named property breaks, or an empty string
        /// when it has none.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "EName":
                        // EName is required: null, empty or whitespace fails before the length
                        // check can run on it.
                        if (string.IsNullOrWhiteSpace(EName)) return lang.DeclareENameNotNull;
                        if (EName.Length > 200) return lang.DeclareENameNoMoreThan200Characters;
                        break;
                    case "Name":
                        // Name may be null or blank; only its length is limited.
                        if (Name != null && Name.Length > 200) return lang.DeclareNameNoMoreThan200Characters;
                        break;
                    case "DeclarePieces":
                        // Accepts 1 through 999, so both 0 and 1000 fail.
                        if (DeclarePieces <= 0 || DeclarePieces > 999) return lang.DeclarePiecesMustBeGreaterThan0AndLessThan1000;
                        break;
                    case "UnitPrice":
                        // A price of exactly 0 is rejected.
                        if (UnitPrice <= 0) return lang.DeclareUnitPriceMustBeGreaterThan0;
                        break;
                    case "DeclareNote":
                        if (DeclareNote != null && DeclareNote.Length > 256) return lang.DeclareNoteNoMoreThan256Characters;
                        break;
                }
                // DeclareUnitCode and any unknown name reach here and always count as valid.
                return string.Empty;
            }
        }

        #endregion
    }
}
