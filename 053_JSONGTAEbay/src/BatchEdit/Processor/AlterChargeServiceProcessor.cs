using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.BatchEdit.Model;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    /// <summary>
    /// 更改运费服务选项处理器。
    /// </summary>
    class AlterChargeServiceProcessor : ProcessorBase<ChargeServiceInfo, ChargeServiceArgument>
    {

        /// <summary>
        /// 实例化<see cref="AlterChargeServiceProcessor"/>类。
        /// </summary>
        /// <param name="currentShop"></param>
        public AlterChargeServiceProcessor(OnlineShop currentShop)
        {
            // Sets gallery type, photo display and listing upgrades on listings of the selected
            // site only.
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// 获取当前平台。
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Title属性。
        /// </summary>
        public override string Title
        {
            get { return lang.AlterChargeService; }
        }

        /// <summary>
        /// 当在派生类中重写时，获取模版的键值。
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "AlterChargeServiceProcessor"; }
        }
        /// <summary>
        /// 获取更改运费服务选项处理器参数。
        /// </summary>
        /// <returns>更改运费服务选项处理器参数。</returns>
        protected override ChargeServiceArgument GetArgumentDefault()
        {
            return new ChargeServiceArgument(this.CurrentShop);
        }

        /// <summary>
        /// 处理值。
        /// </summary>
        /// <param name="value">值。</param>
        /// <param name="argument">处理参数。</param>
        /// <returns>返回处理后的值。</returns>
        protected override ChargeServiceInfo Process(ChargeServiceInfo value, ChargeServiceArgument argument)
        {
            // Listings on other sites are returned untouched. GalleryType must be set before
            // processing, because reading .Value on a null nullable throws
            // InvalidOperationException. Validation checks only the site.
            if (value.SiteID == argument.SelectedSiteId)
            {
                value.GalleryType = argument.GalleryType.Value;
                // Replaces the whole upgrade list with the checked entries; if none are checked,
                // the list is cleared.
                value.ListingEnhancement = argument.FeatureDetails.Where(f => f.IsSelected).Select(f => f.FeatureDetail).ToArray();
                // PhotoDisplay follows IsSelectedPhotoDisplay: SuperSize when checked, None when
                // unchecked.
                value.PhotoDisplay = argument.PhotoDisplay;
                return value;
            }
            return value;
        }   
    }

    /// <summary>
    /// 更改运费服务选项参数类。
    /// </summary>
    class ChargeServiceArgument : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Shared by all instances. Each constructor call reassigns it, and SelectedSiteId and
        /// GetFeatureDetails read whichever value was set last.
        /// </summary>
        private static EbayBaseDetailsBLL _eBayBaseDetailsBLL;


        /// <summary>
        /// 实例化更改运费服务选项参数类。
        /// </summary>
        /// <param name="currentShop">当前平台。</param>
        public ChargeServiceArgument(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;

            _eBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances(currentShop);
        }

        /// <summary>
        /// 获取当前平台。
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private int? _selectedSiteId;

        /// <summary>
        /// 获取或设置所选的SiteId。
        /// </summary>
        public int? SelectedSiteId
        {
            get { return _selectedSiteId; }
            set
            {
                if (_selectedSiteId != value)
                {
                    _selectedSiteId = value;
                    OnPropertyChanged("SelectedSiteId");
                    // Order matters: the base details are refreshed for the new site before the
                    // feature list is rebuilt from them. Rebuilding creates new items, so earlier
                    // checkmarks are lost on each site change.
                    _eBayBaseDetailsBLL.Refresh(this.CurrentShop, this.SelectedSiteId.Value, false);
                    List<FeatureDetailsClass> featureDetails = new List<FeatureDetailsClass>();
                    foreach (var item in GetFeatureDetails())
                    {
                        featureDetails.Add(new FeatureDetailsClass(item));
                    }
                    this.FeatureDetails = featureDetails.ToArray();
                }
            }
        }

        /// <summary>
        /// Reads the first ListingFeatureDetails entry by reflection. A property is kept when its
        /// value prints as "Enabled" and its name parses as an enum member, so names unknown to the
        /// enum are skipped. The list must have at least one entry, and every property value must
        /// be non-null, since ToString is called on each value.
        /// </summary>
        private EbayListingEnhancementsCode[] GetFeatureDetails()
        {
            
            PropertyInfo[] infos = _eBayBaseDetailsBLL.Data.ListingFeatureDetails[0].GetType().GetProperties();
            List<EbayListingEnhancementsCode> l = new List<EbayListingEnhancementsCode> { };
            foreach (PropertyInfo info in infos)
            {
                EbayListingEnhancementsCode result;
                if (info.GetValue(_eBayBaseDetailsBLL.Data.ListingFeatureDetails[0], null).ToString() == "Enabled"
                    && Enum.TryParse<EbayListingEnhancementsCode>(info.Name,out result))
                {
                    l.Add(result);
                }
            }
            return l.ToArray();
        }

        private EbayGalleryTypeCode? _galleryType;
  
        /// <summary>
        /// 画廊类型。
        /// </summary>
        public EbayGalleryTypeCode? GalleryType
        {
            get { return _galleryType; }
            set
            {
                if (_galleryType != value)
                {
                    _galleryType = value;
                    this.OnPropertyChanged("GalleryType");
                }
            }
        }

        private bool _isSelectedPhotoDisplay = false;

        /// <summary>
        /// 是否指定画廊类型。
        /// </summary>
        public bool IsSelectedPhotoDisplay
        {
            get { return _isSelectedPhotoDisplay; }
            set
            {
                if (_isSelectedPhotoDisplay != value)
                {
                    _isSelectedPhotoDisplay = value;
                    this.OnPropertyChanged("IsSelectedPhotoDisplay");

                    // PhotoDisplay has a private setter and raises no change event of its own. It
                    // changes only through this toggle, and it only changes when the toggle value
                    // actually changes.
                    if (value)
                    {
                        this.PhotoDisplay = EbayPhotoDisplayCode.SuperSize;
                    }
                    else
                    {
                        this.PhotoDisplay = EbayPhotoDisplayCode.None;
                    }
                }
            }
        }

        /// <summary>
        /// 画廊类型。
        /// </summary>
        public EbayPhotoDisplayCode PhotoDisplay { get; private set; }

        private EbayListingEnhancementsCode[] _listingEnhancement;

        /// <summary>
        /// 获取或设置 Item 的其他列表修饰功能设置。
        /// </summary>
        public EbayListingEnhancementsCode[] ListingEnhancement
        {
            get { return _listingEnhancement; }
            set
            {
                // Compares array references, so assigning a new array with the same contents still
                // notifies.
                if (_listingEnhancement != value)
                {
                    _listingEnhancement = value;
                    this.OnPropertyChanged("ListingEnhancement");
                }
            }
        }

        private FeatureDetailsClass[] _featureDetails;
        /// <summary>
        /// 获取或设置 Item 的其他列表修饰功能设置。
        /// </summary>
        public FeatureDetailsClass[] FeatureDetails
        {
            get { return _featureDetails; }
            private set
            {
                if (_featureDetails != value)
                {
                    _featureDetails = value;
                    this.OnPropertyChanged("FeatureDetails");
                }
            }
        }

        /// <summary>
        /// 获取此实例的字符串描述。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            List<string> l = new List<string>();
            l.Add(this.GalleryType.ToString());
            l.Add(this.PhotoDisplay.ToString());
            // FeatureDetails stays null until a site is chosen, so a site must be set before this
            // is called. A null GalleryType prints as an empty string and is dropped with the
            // other blank entries.
            foreach (var item in this.FeatureDetails.Where(f => f.IsSelected).Select(f => f.FeatureDetail).ToArray())
            {
                l.Add(item.ToString());
            }
            return string.Join(Environment.NewLine, l.Where(l1 => !string.IsNullOrWhiteSpace(l1)));
        }

        /// <summary>
        /// 运费服务选项参数的特色详细选项和是否选中。
        /// </summary>
        public class FeatureDetailsClass
        {
            private bool _isSelected;
            /// <summary>
            /// 实例化运费服务选项参数的特色详细选项和是否选中。
            /// </summary>
            /// <param name="featureDetail">特色详细选项。</param>
            public FeatureDetailsClass(EbayListingEnhancementsCode featureDetail)
            {
                this.FeatureDetail = featureDetail;
            }

            /// <summary>
            /// 特色详细选项。
            /// </summary>
            public EbayListingEnhancementsCode FeatureDetail { get; private set; }

            /// <summary>
            /// 是否选中。
            /// </summary>
            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    if (_isSelected != value)
                    {
                        _isSelected = value;
                        this.OnPropertyChanged("IsSelected");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        #region IDataErrorInfo
        public string Error
        {
            get
            {
                string[] properties = new string[]
                        {
                            this["SelectedSiteId"]
                        };

                return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedSiteId":
                        // Only the site is validated; the gallery type and the upgrades may be
                        // left empty.
                        if (this.SelectedSiteId == null)
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                }

                return string.Empty;
            }
        }
        #endregion
    }
}
