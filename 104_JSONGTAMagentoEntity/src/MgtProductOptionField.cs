/*
 * Holds one value or setting of a product option, such as title, price, SKU, character limit, sort
 * order, file extension and image size, and raises PropertyChanged on real changes. Validation
 * through IDataErrorInfo covers only Title and Sku. Whether a blank title counts as an error is
 * fixed by the constructor argument, which the owning option sets from its IsSelect flag. The
 * other properties are stored without any checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Magento.Entity
{
    public class MgtProductOptionField : INotifyPropertyChanged, IDataErrorInfo
    {
        private int? _valueId;
        public int? ValueId
        {
            get { return _valueId; }
            set { if (_valueId != value) { _valueId = value; OnPropertyChanged("ValueId"); } }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { if (_title != value) { _title = value; OnPropertyChanged("Title"); } }
        }

        private double _price;
        public double Price
        {
            get { return _price; }
            set { if (_price != value) { _price = value; OnPropertyChanged("Price"); } }
        }

        private MgtPriceType _priceType;
        public MgtPriceType PriceType
        {
            get { return _priceType; }
            set { if (_priceType != value) { _priceType = value; OnPropertyChanged("PriceType"); } }
        }

        private string _sku;
        public string Sku
        {
            get { return _sku; }
            set { if (_sku != value) { _sku = value; OnPropertyChanged("Sku"); } }
        }

        private int? _maxCharacters;
        public int? MaxCharacters
        {
            get { return _maxCharacters; }
            set { if (_maxCharacters != value) { _maxCharacters = value; OnPropertyChanged("MaxCharacters"); } }
        }

        private int? _sortOrder;
        public int? SortOrder
        {
            get { return _sortOrder; }
            set { if (_sortOrder != value) { _sortOrder = value; OnPropertyChanged("SortOrder"); } }
        }

        private string _fileExtension;
        public string FileExtension
        {
            get { return _fileExtension; }
            set { if (_fileExtension != value) { _fileExtension = value; OnPropertyChanged("FileExtension"); } }
        }

        private int? _imageSizeX;
        public int? ImageSizeX
        {
            get { return _imageSizeX; }
            set { if (_imageSizeX != value) { _imageSizeX = value; OnPropertyChanged("ImageSizeX"); } }
        }

        private int? _imageSizeY;
        public int? ImageSizeY
        {
            get { return _imageSizeY; }
            set { if (_imageSizeY != value) { _imageSizeY = value; OnPropertyChanged("ImageSizeY"); } }
        }

        /// <summary>
        /// Set only in the constructor and never changed afterwards. It makes Title required for
        /// the lifetime of the field.
        /// </summary>
        private bool _isTitleNotEmpty;

        /// <summary>
        /// The only constructor. Every field must be created with an explicit choice about whether
        /// its title is required.
        /// </summary>
        public MgtProductOptionField(bool isTitleNotEmpty)
        {
            this._isTitleNotEmpty = isTitleNotEmpty;
        }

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
        public string Error
        {
            get
            {
                // Checks Title before Sku, and joins the non-blank messages with new lines. When
                // both pass, the result is an empty string.
                List<string> rs = new List<string>(new[] { this["Title"], this["Sku"] });

                return String.Join(Environment.NewLine, rs.Where(tmp => !String.IsNullOrWhiteSpace(tmp)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "Title")
                {
                    // A blank title is an error only when the title is required. Otherwise an
                    // empty or null title passes.
                    if (_isTitleNotEmpty && String.IsNullOrWhiteSpace(Title))
                    {
                        return lang.ProductOptionTitleNotEmpty;
                    }
                    // The null check is needed because a field whose title is not required can
                    // reach this point with a null Title. Whether required or not, 256 characters
                    // or more fail.
                    if (Title != null && Title.Length > 255)
                    {
                        return lang.ProductOptionTitleLessThan255;
                    }
                }

                // Sku is optional. Only a value longer than 64 characters gives an error.
                if (columnName == "Sku" && Sku != null && Sku.Length > 64)
                {
                    return lang.ProductSkuLessThan64;
                }

                return String.Empty;
            }
        }
        #endregion
    }
}
