/*
 * Holds the text, size, count and price fields of one product entry as mutable properties, and
 * tells listeners when any of them changes. Each setter compares the new value with its backing
 * field, stores it only when it differs, then calls OnPropertyChanged with the property's own
 * name. OnPropertyChanged passes that name to every handler added through the PropertyChanged
 * event. No value is checked for range or format.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.DHGate.Entity
{
    public class DHOrderProduct2 : INotifyPropertyChanged
    {
        /// <summary>
        /// Custom accessors store subscriptions in the explicit field below, because the
        /// NonSerialized attribute can go on a field but not directly on an event declaration.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// Keeps the delegate and its subscribers out of the output of serializers that honour this
        /// attribute.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Every setter goes through here, so the name passed must match the property exactly:
        /// listeners such as data bindings find the property by that string.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null and nothing is raised; otherwise each handler
            // gets this object as sender and new event args that carry the name.
            if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private double _grossweight;
        public double Grossweight
        {
            get { return _grossweight; }
            set
            {
                // A plain double comparison: 0 then 1.5 raises one Grossweight notice and a second
                // 1.5 raises none, but NaN never equals itself, so each NaN assignment raises
                // again.
                if (_grossweight != value)
                {
                    _grossweight = value;
                    OnPropertyChanged("Grossweight");
                }
            }
        }

        private double _height;
        public double Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        private string _itemcode;
        public string Itemcode
        {
            get { return _itemcode; }
            set
            {
                // Strings compare by content, case-sensitively and ordinally: changing "A1" to
                // "a1" raises a notice, null to null does not, and null to an empty string does.
                if (_itemcode != value)
                {
                    _itemcode = value;
                    OnPropertyChanged("Itemcode");
                }
            }
        }

        private double _length;
        public double Length
        {
            get { return _length; }
            set
            {
                if (_length != value)
                {
                    _length = value;
                    OnPropertyChanged("Length");
                }
            }
        }

        private string _prodCategoryName;
        public string ProdCategoryName
        {
            get { return _prodCategoryName; }
            set
            {
                if (_prodCategoryName != value)
                {
                    _prodCategoryName = value;
                    OnPropertyChanged("ProdCategoryName");
                }
            }
        }

        private string _productAttrVal;
        public string ProductAttrVal
        {
            get { return _productAttrVal; }
            set
            {
                if (_productAttrVal != value)
                {
                    _productAttrVal = value;
                    OnPropertyChanged("ProductAttrVal");
                }
            }
        }

        /// <summary>
        /// A 64-bit count with no lower bound, so zero or negative values are stored and announced
        /// like any other.
        /// </summary>
        private long _productCount;
        public long ProductCount
        {
            get { return _productCount; }
            set
            {
                if (_productCount != value)
                {
                    _productCount = value;
                    OnPropertyChanged("ProductCount");
                }
            }
        }

        private string _productImage;
        public string ProductImage
        {
            get { return _productImage; }
            set
            {
                if (_productImage != value)
                {
                    _productImage = value;
                    OnPropertyChanged("ProductImage");
                }
            }
        }

        private string _productName;
        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (_productName != value)
                {
                    _productName = value;
                    OnPropertyChanged("ProductName");
                }
            }
        }

        private string _productRemark;
        public string ProductRemark
        {
            get { return _productRemark; }
            set
            {
                if (_productRemark != value)
                {
                    _productRemark = value;
                    OnPropertyChanged("ProductRemark");
                }
            }
        }

        private string _productUrl;
        public string ProductUrl
        {
            get { return _productUrl; }
            set
            {
                if (_productUrl != value)
                {
                    _productUrl = value;
                    OnPropertyChanged("ProductUrl");
                }
            }
        }

        private string _skuCode;
        public string SkuCode
        {
            get { return _skuCode; }
            set
            {
                if (_skuCode != value)
                {
                    _skuCode = value;
                    OnPropertyChanged("SkuCode");
                }
            }
        }

        private double _targetprice;
        public double Targetprice
        {
            get { return _targetprice; }
            set
            {
                if (_targetprice != value)
                {
                    _targetprice = value;
                    OnPropertyChanged("Targetprice");
                }
            }
        }

        private double _width;
        public double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    // If the property is renamed, this literal must change with it, or listeners
                    // watching Width stop seeing updates.
                    OnPropertyChanged("Width");
                }
            }
        }
    }

}
