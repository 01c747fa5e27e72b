/*
 * Editor argument for listing upgrades: gallery type, super-size photo display and a set of
 * listing features. Choosing a site refreshes the shop's base eBay details and rebuilds
 * FeatureDetails from the features that site reports as enabled. Each feature is wrapped in a
 * FeatureDetailsClass with its own IsSelected flag. ToString lists the gallery type, photo display
 * and selected features one per line, and validation only requires a site.
 */
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class ChargeServiceArgument : INotifyPropertyChanged, IDataErrorInfo
    {
        public ChargeServiceArgument(ONLINE_SHOP currentShop)
        {
            this.CurrentShop = currentShop;
            // Assigns a static field, so each new instance replaces the BLL that every existing
            // instance uses.
            _eBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances((JSON.GTA.Entity.OnlineShop)currentShop);
        }

        public ONLINE_SHOP CurrentShop { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Static and shared by all instances; both SelectedSiteId and GetFeatureDetails read it.
        /// </summary>
        private static EbayBaseDetailsBLL _eBayBaseDetailsBLL;
        private int? _selectedSiteId;
        public int? SelectedSiteId
        {
            get { return _selectedSiteId; }
            // Unlike the other setters, this one refreshes only when the site actually changes.
            // The int cast needs a non-null site ID. Rebuilding FeatureDetails discards any
            // IsSelected choices made for the previous site.
            set
            {
                if (_selectedSiteId != value)
                {
                    _selectedSiteId = value;
                    OnPropertyChanged("SelectedSiteId");
                    //refresh base details of the site
                    _eBayBaseDetailsBLL.Refresh((JSON.GTA.Entity.OnlineShop)this.CurrentShop, (int)SelectedSiteId, false);
                    //get Featureed Listing Details
                    List<FeatureDetailsClass> tempListingFeatureDetails = new List<FeatureDetailsClass>();
                    foreach (EbayListingEnhancementsCode featureDetailsItems in GetFeatureDetails())
                        tempListingFeatureDetails.Add(new FeatureDetailsClass(featureDetailsItems));
                    this.FeatureDetails = tempListingFeatureDetails.ToArray(); ;
                }
            }
        }


        /// <summary>
        /// Reads the first entry of ListingFeatureDetails by reflection. It returns each property
        /// whose value prints as "Enabled" and whose name parses as an EbayListingEnhancementsCode
        /// member. A property with any other value, or whose name matches no member, is skipped.
        /// Results come back in the order GetProperties yields the properties.
        /// </summary>
        private EbayListingEnhancementsCode[] GetFeatureDetails()
        {
            //first get the type
            Type type = _eBayBaseDetailsBLL.Data.ListingFeatureDetails[0].GetType();

            // get all the Properities 
            System.Reflection.PropertyInfo[] ppias = type.GetProperties();
            List<EbayListingEnhancementsCode> selectedFeatureDetails = new List<EbayListingEnhancementsCode>();

            // foreach property we get the property value
            foreach (System.Reflection.PropertyInfo ppi in ppias)
            {
                string v2 = ppi.GetValue(_eBayBaseDetailsBLL.Data.ListingFeatureDetails[0], null).ToString();
                if (v2 == "Enabled")
                {
                    EbayListingEnhancementsCode parseValue;
                    // This TryParse overload matches the name case-sensitively; a name that does
                    // not match is dropped instead of causing an exception.
                    if (Enum.TryParse(ppi.Name, out parseValue))
                        selectedFeatureDetails.Add(parseValue);
                }
            }



            return selectedFeatureDetails.ToArray();
        }


        private EbayGalleryTypeCode? _galleryType;
        public EbayGalleryTypeCode? GalleryType
        {
            get { return _galleryType; }
            set
            {
                if (_galleryType != value)
                {
                    _galleryType = value;
                    OnPropertyChanged("GalleryType");
                }
            }
        }


        private bool _isSelectedPhotoDisplay;
        public bool IsSelectedPhotoDisplay
        {
            get { return _isSelectedPhotoDisplay; }
            // The flag maps to PhotoDisplay: true sets SuperSize and false sets None. PhotoDisplay
            // has no public setter, so outside code can change it only through this flag.
            set
            {
                if (_isSelectedPhotoDisplay != value)
                {
                    _isSelectedPhotoDisplay = value;
                    OnPropertyChanged("IsSelectedPhotoDisplay");
                    if (value)
                        PhotoDisplay = EbayPhotoDisplayCode.SuperSize;
                    else
                        PhotoDisplay = EbayPhotoDisplayCode.None;

                }
            }
        }


        public EbayPhotoDisplayCode PhotoDisplay { get; private set; }



        private EbayListingEnhancementsCode[] _listingEnhancement;
        public EbayListingEnhancementsCode[] ListingEnhancement
        {
            get { return _listingEnhancement; }
            set
            {
                if (_listingEnhancement != value)
                {
                    _listingEnhancement = value;
                    OnPropertyChanged("ListingEnhancement");
                }
            }
        }

        private FeatureDetailsClass[] _featureDetails;
        /// <summary>
        /// Null until a site is selected; ToString enumerates it, so ToString needs a site first.
        /// </summary>
        public FeatureDetailsClass[] FeatureDetails
        {
            get { return _featureDetails; }
            private set
            {
                if (_featureDetails != value)
                {
                    _featureDetails = value;
                    OnPropertyChanged("FeatureDetails");
                }
            }
        }


        /// <summary>
        /// A null GalleryType prints as an empty string and is filtered out. For example,
        /// GalleryType null, the photo flag off and one selected feature give "None" and that
        /// feature's name on two lines.
        /// </summary>
        public override string ToString()
        {
            List<string> strs = new List<string>();
            strs.Add(GalleryType.ToString());
            strs.Add(PhotoDisplay.ToString());
            var selectedFeatures = from f in FeatureDetails
                                   where f.IsSelected
                                   select f.FeatureDetail;
            foreach (EbayListingEnhancementsCode detail in selectedFeatures.ToArray())
                strs.Add(detail.ToString());

            return string.Join(Environment.NewLine,
                from l in strs
                where !string.IsNullOrWhiteSpace(l)
                select l);
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Only SelectedSiteId is validated, so the argument counts as valid once a site is chosen,
        /// whatever the other settings are.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new[]{
                    this["SelectedSiteId"],
                };

                return string.Join(Environment.NewLine,
                    from e in errors
                    where !string.IsNullOrWhiteSpace(e)
                    select e);
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedSiteId":
                        if (SelectedSiteId == null)
                            return lang.EmptyValueMessage;
                        break;
                }
                return string.Empty;
            }
        }

        #endregion



        /// <summary>
        /// Pairs one enabled feature code with a selection flag so that each feature can be chosen
        /// on its own; only the chosen ones reach ToString.
        /// </summary>
        public class FeatureDetailsClass
        {
            public FeatureDetailsClass(EbayListingEnhancementsCode featureDetail)
            {
                this.FeatureDetail = featureDetail;
            }

            public EbayListingEnhancementsCode FeatureDetail { get; private set; }

            private bool _isSelected;
            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    if (_isSelected != value)
                    {
                        _isSelected = value;
                        OnPropertyChanged("IsSelected");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
