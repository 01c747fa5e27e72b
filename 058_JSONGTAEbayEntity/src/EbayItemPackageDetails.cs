/*
 * Carries the package size, weight and packaging fields of a listing. Each setter calls
 * OnPropertyChanged from the VerifyObject base only when the value actually changes. Copy builds a
 * new instance field by field through those setters, so the copy has its own event and none of the
 * source's subscribers.
 */
using System;
using JSON.GTA.Verification;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayItemPackageDetails : VerifyObject<EbayItemPackageDetails>
    {
        private EbayMeasurementSystemCode _measurementUnit;
        public EbayMeasurementSystemCode MeasurementUnit
        {
            get { return _measurementUnit; }
            set
            {
                if (_measurementUnit != value)
                {
                    _measurementUnit = value;
                    OnPropertyChanged("MeasurementUnit");
                }
            }
        }
        /// <summary>
        /// Decimal equality ignores scale. Assigning 2.50m while 2.5m is stored counts as no
        /// change, so nothing is raised and the stored value stays 2.5m. The same holds for the
        /// other decimal sizes and weights.
        /// </summary>
        private decimal _packageDepth;
        public decimal PackageDepth
        {
            get { return _packageDepth; }
            set
            {
                if (_packageDepth != value)
                {
                    _packageDepth = value;
                    OnPropertyChanged("PackageDepth");
                }
            }
        }
        private decimal _packageLength;
        public decimal PackageLength
        {
            get { return _packageLength; }
            set
            {
                if (_packageLength != value)
                {
                    _packageLength = value;
                    OnPropertyChanged("PackageLength");
                }
            }
        }
        private decimal _packageWidth;
        public decimal PackageWidth
        {
            get { return _packageWidth; }
            set
            {
                if (_packageWidth != value)
                {
                    _packageWidth = value;
                    OnPropertyChanged("PackageWidth");
                }
            }
        }
        /// <summary>
        /// Stored as given; its meaning is left to whoever reads the object.
        /// </summary>
        private bool _shippingIrregular;
        public bool ShippingIrregular
        {
            get { return _shippingIrregular; }
            set
            {
                if (_shippingIrregular != value)
                {
                    _shippingIrregular = value;
                    OnPropertyChanged("ShippingIrregular");
                }
            }
        }
        private string _shippingPackage;
        public string ShippingPackage
        {
            get { return _shippingPackage; }
            set
            {
                if (_shippingPackage != value)
                {
                    _shippingPackage = value;
                    OnPropertyChanged("ShippingPackage");
                }
            }
        }
        private Decimal _weightMajor;
        public Decimal WeightMajor
        {
            get { return _weightMajor; }
            set
            {
                if (_weightMajor != value)
                {
                    _weightMajor = value;
                    OnPropertyChanged("WeightMajor");
                }
            }
        }
        private Decimal _weightMinor;
        public Decimal WeightMinor
        {
            get { return _weightMinor; }
            set
            {
                if (_weightMinor != value)
                {
                    _weightMinor = value;
                    OnPropertyChanged("WeightMinor");
                }
            }
        }

        /** <summary>
        返回物流对象的一个副本
        </summary>*/
        public static EbayItemPackageDetails Copy(EbayItemPackageDetails package)
        {
            // Requires a non-null package. The object initialiser runs every setter, but values
            // equal to the defaults (0, false, null) skip their notification. The new instance
            // starts with no subscribers, so any events raised here reach nobody.
            return new EbayItemPackageDetails
            {
                MeasurementUnit = package.MeasurementUnit,
                PackageDepth = package.PackageDepth,
                PackageLength = package.PackageLength,
                PackageWidth = package.PackageWidth,
                ShippingIrregular = package.ShippingIrregular,
                ShippingPackage = package.ShippingPackage,
                WeightMajor = package.WeightMajor,
                WeightMinor = package.WeightMinor
            };
        }
    }
}
