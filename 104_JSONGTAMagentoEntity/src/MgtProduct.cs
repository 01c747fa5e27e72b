/*
 * Holds one Magento product as an editable, bindable model. Each setter stores a value only when
 * it differs, then raises PropertyChanged under the property's own name, so bound views refresh
 * only on real changes. Validation runs through IDataErrorInfo: the indexer checks one field, and
 * Error gathers the indexer results for ten fields plus the Error of every tier price, group
 * price, image, option and source. The ICrossPlatform members tag the product as Magento, keep the
 * object it came from, and expose ProductId as the online id.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Magento.Entity
{
    public class MgtProduct : INotifyPropertyChanged, IDataErrorInfo, ICrossPlatform
    {
        private int _id;

        public int Id
        {
            get { return _id; }
            set { if (_id != value) { _id = value; OnPropertyChanged("Id"); } }
        }

        /// <summary>
        /// Nullable, and read by GetProductOnlineId. While it is null, the online id is an empty
        /// string.
        /// </summary>
        private int? _productId;
        public int? ProductId
        {
            get { return _productId; }
            set { if (_productId != value) { _productId = value; OnPropertyChanged("ProductId"); } }
        }

        private string _image;
        public string Image
        {
            get { return _image; }
            set { if (_image != value) { _image = value; OnPropertyChanged("Image"); } }
        }

        private string _sku;
        public string Sku
        {
            get { return _sku; }
            set { if (_sku != value) { _sku = value; OnPropertyChanged("Sku"); } }
        }

        private string _subject;
        public string Subject
        {
            get { return _subject; }
            set { if (_subject != value) { _subject = value; OnPropertyChanged("Subject"); } }
        }

        private MgtProductType _productType;
        public MgtProductType ProductType
        {
            get { return _productType; }
            set { if (_productType != value) { _productType = value; OnPropertyChanged("ProductType"); } }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { if (_description != value) { _description = value; OnPropertyChanged("Description"); } }
        }

        private string _shortDescription;
        public string ShortDescription
        {
            get { return _shortDescription; }
            set { if (_shortDescription != value) { _shortDescription = value; OnPropertyChanged("ShortDescription"); } }
        }

        private double? _weight;
        public double? Weight
        {
            get { return _weight; }
            set { if (_weight != value) { _weight = value; OnPropertyChanged("Weight"); } }
        }

        /// <summary>
        /// New instances start enabled. Together with the Visibility and Stock defaults below, a
        /// fresh product is visible in category and search and in stock without any setter being
        /// called.
        /// </summary>
        private MgtProductStatus _status = MgtProductStatus.Enabled;
        public MgtProductStatus Status
        {
            get { return _status; }
            set { if (_status != value) { _status = value; OnPropertyChanged("Status"); } }
        }

        private string _uriKey;
        public string UriKey
        {
            get { return _uriKey; }
            set { if (_uriKey != value) { _uriKey = value; OnPropertyChanged("UriKey"); } }
        }

        private MgtProductVisibility _visibility = MgtProductVisibility.CategoryAndSearch;
        public MgtProductVisibility Visibility
        {
            get { return _visibility; }
            set { if (_visibility != value) { _visibility = value; OnPropertyChanged("Visibility"); } }
        }

        /// <summary>
        /// Array setters compare references, not contents. Changing an element inside the same
        /// array raises no notification; assign a new array to get one. This holds for every array
        /// property in this class.
        /// </summary>
        private MgtProductSource[] _sources;
        public MgtProductSource[] Sources
        {
            get { return _sources; }
            set { if (_sources != value) { _sources = value; OnPropertyChanged("Sources"); } }
        }

        private double? _price;
        public double? Price
        {
            get { return _price; }
            set { if (_price != value) { _price = value; OnPropertyChanged("Price"); } }
        }

        private double? _specialPrice;
        public double? SpecialPrice
        {
            get { return _specialPrice; }
            set { if (_specialPrice != value) { _specialPrice = value; OnPropertyChanged("SpecialPrice"); } }
        }

        /// <summary>
        /// Validation does not check these two dates, so nothing ensures the start comes before the
        /// end.
        /// </summary>
        private DateTime? _specialFormDate;
        public DateTime? SpecialFromDate
        {
            get { return _specialFormDate; }
            set { if (_specialFormDate != value) { _specialFormDate = value; OnPropertyChanged("SpecialFromDate"); } }
        }

        private DateTime? _specialToDate;
        public DateTime? SpecialToDate
        {
            get { return _specialToDate; }
            set { if (_specialToDate != value) { _specialToDate = value; OnPropertyChanged("SpecialToDate"); } }
        }

        private MgtProductTaxClass _taxClassId;
        public MgtProductTaxClass TaxClassId
        {
            get { return _taxClassId; }
            set { if (_taxClassId != value) { _taxClassId = value; OnPropertyChanged("TaxClassId"); } }
        }

        private MgtProductTierPrice[] _tierPrice;
        public MgtProductTierPrice[] TierPrice
        {
            get { return _tierPrice; }
            set { if (_tierPrice != value) { _tierPrice = value; OnPropertyChanged("TierPrice"); } }
        }


        private MgtProductGroupPrice[] _groupPrice;
        public MgtProductGroupPrice[] GroupPrice
        {
            get { return _groupPrice; }
            set { if (_groupPrice != value) { _groupPrice = value; OnPropertyChanged("GroupPrice"); } }
        }

        private string _metaTitle;
        public string MetaTitle
        {
            get { return _metaTitle; }
            set { if (_metaTitle != value) { _metaTitle = value; OnPropertyChanged("MetaTitle"); } }
        }

        private string _metaKeyword;
        public string MetaKeyword
        {
            get { return _metaKeyword; }
            set { if (_metaKeyword != value) { _metaKeyword = value; OnPropertyChanged("MetaKeyword"); } }
        }

        private string _metaDescription;
        public string MetaDescription
        {
            get { return _metaDescription; }
            set { if (_metaDescription != value) { _metaDescription = value; OnPropertyChanged("MetaDescription"); } }
        }

        /// <summary>
        /// Keeps Image in step with the list. After a change, Image holds the first element's Uri,
        /// or null when the array is null or empty.
        /// </summary>
        private MgtProductAttributeMedia[] _images;
        public MgtProductAttributeMedia[] Images
        {
            get { return _images; }
            set
            {
                if (_images != value)
                {
                    _images = value;

                    if (_images != null && _images.Length > 0)
                    {
                        // Set through the property rather than the field, so Image raises its own
                        // notification before Images does.
                        Image = _images[0].Uri;
                    }
                    else
                    {
                        Image = null;
                    }

                    OnPropertyChanged("Images");
                }
            }
        }

        private int? _quantity;
        public int? Quantity
        {
            get { return _quantity; }
            set { if (_quantity != value) { _quantity = value; OnPropertyChanged("Quantity"); } }
        }

        private MgtProductStock _stock = MgtProductStock.InStock;
        public MgtProductStock Stock
        {
            get { return _stock; }
            set { if (_stock != value) { _stock = value; OnPropertyChanged("Stock"); } }
        }

        private int[] _categoryIds;
        public int[] CategoryIds
        {
            get { return _categoryIds; }
            set { if (_categoryIds != value) { _categoryIds = value; OnPropertyChanged("CategoryIds"); } }
        }

        private int[] _websiteIds;
        public int[] WebsiteIds
        {
            get { return _websiteIds; }
            set { if (_websiteIds != value) { _websiteIds = value; OnPropertyChanged("WebsiteIds"); } }
        }

        private int[] _relateds;
        public int[] Relateds
        {
            get { return _relateds; }
            set { if (_relateds != value) { _relateds = value; OnPropertyChanged("Relateds"); } }
        }

        private int[] _upSells;
        public int[] UpSells
        {
            get { return _upSells; }
            set { if (_upSells != value) { _upSells = value; OnPropertyChanged("UpSells"); } }
        }

        private int[] _crossSells;
        public int[] CrossSells
        {
            get { return _crossSells; }
            set { if (_crossSells != value) { _crossSells = value; OnPropertyChanged("CrossSells"); } }
        }

        private MgtProductOption[] _options;
        public MgtProductOption[] Options
        {
            get { return _options; }
            set { if (_options != value) { _options = value; OnPropertyChanged("Options"); } }
        }

        /// <summary>
        /// Get or set data load status.
        /// </summary>
        public MgtProductLocalStatus LocalStatus { get; set; }

        /// <summary>
        /// A plain auto-property. It raises no notification and is not part of the Error text.
        /// </summary>
        public string ErrorMessage { get; set; }

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Validation
        /// <summary>
        /// Messages appear in a fixed order: the ten field checks first, then the child errors by
        /// collection. Every entry in the child arrays must be non-null, since each entry's Error
        /// is read directly.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> rs = new List<string>();
                rs.Add(this["Subject"]);
                rs.Add(this["Description"]);
                rs.Add(this["ShortDescription"]);
                rs.Add(this["Sku"]);
                rs.Add(this["Weight"]);
                rs.Add(this["Price"]);
                rs.Add(this["Quantity"]);
                rs.Add(this["UriKey"]);
                rs.Add(this["MetaTitle"]);
                rs.Add(this["MetaDescription"]);

                if (this.TierPrice != null)
                {
                    foreach (MgtProductTierPrice tp in this.TierPrice)
                    {
                        rs.Add(tp.Error);
                    }
                }

                if (this.GroupPrice != null)
                {
                    foreach (MgtProductGroupPrice gp in this.GroupPrice)
                    {
                        rs.Add(gp.Error);
                    }
                }

                if (this.Images != null)
                {
                    foreach (MgtProductAttributeMedia img in this.Images)
                    {
                        rs.Add(img.Error);
                    }
                }

                if (this.Options != null)
                {
                    foreach (MgtProductOption opt in this.Options)
                    {
                        rs.Add(opt.Error);
                    }
                }

                if (this.Sources != null)
                {
                    foreach (MgtProductSource source in this.Sources)
                    {
                        rs.Add(source.Error);
                    }
                }

                // The indexer returns String.Empty for valid fields and child Error strings may be
                // blank. Removing these leaves only real messages, so a fully valid product yields
                // String.Empty.
                rs.RemoveAll(item => String.IsNullOrWhiteSpace(item));

                return rs.Count == 0 ? String.Empty : String.Join(Environment.NewLine, rs);
            }
        }

        /// <summary>
        /// Returns only the first failing rule for the named field. Names not listed here, and any
        /// valid field, give String.Empty.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Subject":
                        // Required, and at most 255 characters: a 256-character name fails with
                        // the length message.
                        if (String.IsNullOrWhiteSpace(Subject))
                        {
                            return lang.ProductNameNotEmpty;
                        }
                        if (Subject.Length > 255)
                        {
                            return lang.ProductNameLessThan255;
                        }
                        break;
                    case "Description":
                        if (String.IsNullOrWhiteSpace(Description))
                        {
                            return lang.ProductDescriptionNotEmpty;
                        }
                        break;
                    case "ShortDescription":
                        if (String.IsNullOrWhiteSpace(ShortDescription))
                        {
                            return lang.ProductShortDescriptionNotEmpty;
                        }
                        break;
                    case "Sku":
                        if (String.IsNullOrWhiteSpace(Sku))
                        {
                            return lang.ProductSkuNotEmpty;
                        }
                        // Required, and limited to 64 characters.
                        if (Sku.Length > 64)
                        {
                            return lang.ProductSkuLessThan64;
                        }
                        break;
                    case "Weight":
                        // Lifted comparison on a nullable gives false for null, so an unset weight
                        // passes. Only 0 or a negative value fails. Price and Quantity follow the
                        // same rule.
                        if (Weight <= 0 && Weight != null)
                        {
                            return lang.ProductWeightGreaterThanZero;
                        }
                        break;
                    case "Price":
                        if (Price <= 0 && Price != null)
                        {
                            return lang.ProductPriceGreaterThanZero;
                        }
                        break;
                    case "Quantity":
                        if (Quantity <= 0 && Quantity != null)
                        {
                            return lang.ProductQuantityNotEmpty;
                        }
                        break;
                    case "UriKey":
                        // Optional field: blank passes, and only a value longer than 255
                        // characters fails. MetaTitle and MetaDescription use the same rule.
                        if (!String.IsNullOrWhiteSpace(UriKey) && UriKey.Length > 255)
                        {
                            return lang.ProductUriKeyLessThan255;
                        }
                        break;
                    case "MetaTitle":
                        if (!String.IsNullOrWhiteSpace(MetaTitle) && MetaTitle.Length > 255)
                        {
                            return lang.ProductMetaTitleLessThan255;
                        }
                        break;
                    case "MetaDescription":
                        if (!String.IsNullOrWhiteSpace(MetaDescription) && MetaDescription.Length > 255)
                        {
                            return lang.ProductMetaDescriptionLessThan255;
                        }
                        break;
                }

                return String.Empty;
            }
        }
        #endregion

        public DateTime UpdateTime { get; set; }

        #region ICrossPlatform
        /// <summary>
        /// Fixed to Magento for every instance; it has no setter.
        /// </summary>
        public ShopType ShopType
        {
            get { return ShopType.Magento; }
        }

        public object Source { get; set; }

        public ShopType? FromShopType { get; set; }

        /// <summary>
        /// The interface exposes the source shop as an int?. Values are cast to and from ShopType,
        /// and null stays null in both directions.
        /// </summary>
        int? ICrossPlatform.FromShopType { get { return (int?)FromShopType; } set { FromShopType = (ShopType?)value; } }

        /// <summary>
        /// Nullable ToString returns an empty string when ProductId has no value.
        /// </summary>
        public string GetProductOnlineId()
        {
            return ProductId.ToString();
        }
        #endregion
    }
}
