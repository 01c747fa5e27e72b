/*
 * Holds the summary of an eBay listing for display: identifiers, title, first picture, prices,
 * times, quantities, site, local and online status, SKUs and variations, each raising
 * PropertyChanged when set to a different value. Copy fills an instance from an
 * EbayItemBusinessProduct through those setters and joins the variation SKUs into MergeSku. For
 * multi-attribute listings it also replaces the price range with the lowest and highest variation
 * prices. Assigning Variation asks each variation to Verify, passing whether ItemID is blank at
 * that moment, and Compare matches instances by SeqID alone.
 */
using System;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
namespace JSON.GTA.Ebay.Entity
{
    public class EbayProductBasicInfo : INotifyPropertyChanged, ICrossPlatform
    {
        /// <summary>
        /// Explicit backing field so that NonSerialized applies; formatters that honor it skip the
        /// subscribers.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged = null;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _seqID;
        public int SeqID
        {
            get { return _seqID; }
            // Every setter in this class follows one pattern: compare, store, then raise the
            // literal property name, so assigning an equal value raises nothing.
            set { if (_seqID != value) { _seqID = value; OnPropertyChanged("SeqID"); } }
        }

        private string _itemID;
        public string ItemID
        {
            get { return _itemID; }
            set { if (_itemID != value) { _itemID = value; OnPropertyChanged("ItemID"); } }
        }

        private string _picturesUrl;
        public string PicturesUrl
        {
            get { return _picturesUrl; }
            set { if (_picturesUrl != value) { _picturesUrl = value; OnPropertyChanged("PicturesUrl"); } }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { if (_title != value) { _title = value; OnPropertyChanged("Title"); } }
        }

        private double _buyItNowPrice;
        public double BuyItNowPrice
        {
            get { return _buyItNowPrice; }
            // Doubles compare by exact value, so assigning 9.99 over 9.99 raises nothing, while
            // any difference, however small, raises the event.
            set { if (_buyItNowPrice != value) { _buyItNowPrice = value; OnPropertyChanged("BuyItNowPrice"); } }
        }

        private double _highPrice;
        public double HighPrice
        {
            get { return _highPrice; }
            set { if (_highPrice != value) { _highPrice = value; OnPropertyChanged("HighPrice"); } }
        }

        private double _startPrice;
        public double StartPrice
        {
            get { return _startPrice; }
            set { if (_startPrice != value) { _startPrice = value; OnPropertyChanged("StartPrice"); } }
        }

        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get { return _startTime; }
            set { if (_startTime != value) { _startTime = value; OnPropertyChanged("StartTime"); } }
        }

        private DateTime? _endTime;
        public DateTime? EndTime
        {
            get { return _endTime; }
            set { if (_endTime != value) { _endTime = value; OnPropertyChanged("EndTime"); } }
        }

        private int _quantity;
        public int Quantity
        {
            get { return _quantity; }
            set { if (_quantity != value) { _quantity = value; OnPropertyChanged("Quantity"); } }
        }

        private int _quantityAvailable;
        public int QuantityAvailable
        {
            get { return _quantityAvailable; }
            set { if (_quantityAvailable != value) { _quantityAvailable = value; OnPropertyChanged("QuantityAvailable"); } }
        }

        private string _site;
        public string Site
        {
            get { return _site; }
            set { if (_site != value) { _site = value; OnPropertyChanged("Site"); } }
        }

        private DateTime _updateTiem;
        public DateTime UpdateTime
        {
            get { return _updateTiem; }
            set { if (_updateTiem != value) { _updateTiem = value; OnPropertyChanged("UpdateTime"); } }
        }

        private ProductLocalStatus _localStatus;
        public ProductLocalStatus LocalStatus
        {
            get { return _localStatus; }
            set { if (_localStatus != value) { _localStatus = value; OnPropertyChanged("LocalStatus"); } }
        }

        private ProductOnLineStatus _listingStatus;
        public ProductOnLineStatus ListingStatus
        {
            get { return _listingStatus; }
            set { if (_listingStatus != value) { _listingStatus = value; OnPropertyChanged("ListingStatus"); } }
        }

        private EbayListingTypeCode _listingType;
        public EbayListingTypeCode ListingType
        {
            get { return _listingType; }
            set { if (_listingType != value) { _listingType = value; OnPropertyChanged("ListingType"); } }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { if (_errorMessage != value) { _errorMessage = value; OnPropertyChanged("ErrorMessage"); } }
        }

        private string _currency;
        public string Currency
        {
            get { return _currency; }
            set { if (_currency != value) { _currency = value; OnPropertyChanged("Currency"); } }
        }

        private string _sku;
        public string Sku
        {
            get { return _sku; }
            set { if (_sku != value) { _sku = value; OnPropertyChanged("Sku"); } }
        }

        /// <summary>
        /// Mutli属性下合并Sku
        /// </summary>
        private string _mergeSku;
        public string MergeSku
        {
            get { return _mergeSku; }
            set { if (_mergeSku != value) { _mergeSku = value; OnPropertyChanged("MergeSku"); } }
        }

        private UploadMessageType _endStatus;
        public UploadMessageType EndStatus
        {
            get { return _endStatus; }
            set { if (_endStatus != value) { _endStatus = value; OnPropertyChanged("EndStatus"); } }
        }

        /// <summary>
        /// 比较源对象是否相同
        /// </summary>
        /// <param name="product1"></param>
        /// <param name="product2"></param>
        /// <returns></returns>
        public static bool Compare(EbayProductBasicInfo product1, EbayProductBasicInfo product2)
        {
            // Both arguments must be non-null, so two null references give false, not true. Only
            // SeqID is compared, so two instances with equal SeqID but different titles or prices
            // count as the same.
            if (product1 == null || product2 == null) return false;
            return product1.SeqID == product2.SeqID;
        }

        private EbayItemVariation[] _variation;
        public EbayItemVariation[] Variation
        {
            get { return _variation; }
            set
            {
                // The array compares by reference: a new array raises the event even when it holds
                // the same elements, while changing elements inside the current array raises
                // nothing and runs no Verify.
                if (_variation != value)
                {
                    _variation = value;
                    OnPropertyChanged("Variation");
                    if (_variation != null && _variation.Count() > 0)
                    {
                        foreach (EbayItemVariation i in _variation)
                        {
                            // Verify receives true when ItemID is null or blank. ItemID is read
                            // only at this moment, so changing it later does not re-run Verify on
                            // the variations.
                            i.Verify(string.IsNullOrWhiteSpace(this.ItemID));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both arguments must be non-null. Values go through the target's setters, so the target
        /// raises PropertyChanged for each one that differs. Variation itself is not copied; only
        /// its SKUs, joined into MergeSku, and its price range reach the target.
        /// </summary>
        public static void Copy(EbayItemBusinessProduct source, EbayProductBasicInfo target)
        {
            target.BuyItNowPrice = source.BuyItNowPrice;
            target.EndTime = source.EndTime;
            target.ItemID = source.ItemID;
            // Only the first picture's FullURL is taken; when there is no picture, the target
            // keeps its earlier PicturesUrl.
            if (source.PictureDetails != null && source.PictureDetails.Picture != null && source.PictureDetails.Picture.Length > 0) { target.PicturesUrl = source.PictureDetails.Picture[0].FullURL; }
            target.Quantity = source.Quantity;
            target.QuantityAvailable = source.QuantityAvailable;
            target.SeqID = source.ProLoadSeqID;
            target.Site = source.Site.ToString();
            target.StartPrice = source.StartPrice;
            target.StartTime = source.StartTime;
            target.Title = source.Title;
            target.UpdateTime = source.LocalUpdateTime;
            target.LocalStatus = source.LocalStatus;
            target.ListingStatus = source.ListingStatus;
            target.ErrorMessage = source.ErrorMessage;
            target.Currency = source.Currency;
            target.ListingType = source.ListingType;
            target.Sku = source.SKU;
            target.MergeSku = GetVariationSku(source.Variation);
            // This overwrites the StartPrice copied above. Example: variation StatrPrice values 5,
            // 12 and 8 give HighPrice 12 and StartPrice 5. With no variations, or for any other
            // listing type, HighPrice is left as it was.
            if (source.ListingType == EbayListingTypeCode.Multiattribute)
            {
                if (source.Variation != null && source.Variation.Length > 0)
                {
                    target.HighPrice = source.Variation.Max(v => v.StatrPrice);
                    target.StartPrice = source.Variation.Min(v => v.StatrPrice);
                }
            }
        }

        /// <summary>
        /// Builds MergeSku. A null or empty array gives "", blank SKUs are skipped, and the rest
        /// are joined by ";" in array order. Example: "A1", " ", "B2" gives "A1;B2", and an array
        /// whose SKUs are all blank also gives "".
        /// </summary>
        private static string GetVariationSku(EbayItemVariation[] variation)
        {
            if (variation == null || variation.Length < 1) return "";
            List<string> skus = new List<string>();
            for (int i = 0; i < variation.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(variation[i].SKU)) skus.Add(variation[i].SKU);
            }
            if (skus.Count < 1) return "";
            return string.Join(";", skus.ToArray());
        }

        public string Subject { get; set; }

        /// <summary>
        /// Always returns an empty string, unlike PicturesUrl, which holds the first picture.
        /// </summary>
        public string Image
        {
            get { return string.Empty; }
        }

        public ShopType ShopType
        {
            get { return ShopType.Ebay; }
        }

        public object Source { get; set; }

        public ShopType? FromShopType { get; set; }

        /// <summary>
        /// The contract sees the nullable enum as a nullable int, and null maps to null in both
        /// directions.
        /// </summary>
        int? ICrossPlatform.FromShopType { get { return (int?)FromShopType; } set { FromShopType = (ShopType?)value; } }

        /// <summary>
        /// Returns an empty string whatever ItemID holds.
        /// </summary>
        public string GetProductOnlineId()
        {
            return string.Empty;
        }
    }
}
