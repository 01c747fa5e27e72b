/*
 * Prepares a shipping template for editing. The constructor loads eBay base details for the
 * template's site and splits the shipping services into domestic and international lists. It then
 * turns the template's single shipping type into separate domestic and international types, marks
 * options that ship worldwide, and finally sets Template from ShipPingTemplate.Copy. Setting
 * EBayDetails also strips the Worldwide entry from its location list. Properties raise
 * PropertyChanged on change, and saving goes through ProBLL.
 */
namespace JSON.GTA.Ebay.ViewModel
{
    using JSON.GTA.Ebay.BLL;
    using JSON.GTA.Ebay.Entity;
    using JSON.GTA.Entity;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Collections.Generic;
    using AppContext = JSON.GTA.AppContext;

    public class ShippingTemplateViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 产品BLL
        /// </summary>
        public ProductBLL ProBLL { get; private set; }

        /// <summary>
        /// ebay 基础数据DLL
        /// </summary>
        private static EbayBaseDetailsBLL _eBayBaseDetailsBLL;

        #region 私有变量

        /// <summary>
        /// Keeps handler delegates out of serialization, which would otherwise try to serialize
        /// every subscriber.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private int _shippingServiceCount = 1;  //送货服务个数

        private ShipPingTemplate _template;

        /// <summary>
        /// 国内送货方式
        /// </summary>
        private EbayShippingTypeCode _shippingType;

        /// <summary>
        /// 国际送货方式
        /// </summary>
        private EbayShippingTypeCode _internationalShipping;

        /// <summary>
        /// eBayDetail
        /// </summary>
        private EbayGeteBayDetails _eBayDetails;

        /// <summary>
        ///国内配送服务
        /// </summary>
        private EbayShippingServiceDetails[] _shippingService;

        /// <summary>
        /// 国际配送服务
        /// </summary>
        private EbayShippingServiceDetails[] _internationShippingService;

        /// <summary>
        /// 不配送地区
        /// </summary>
        private string[] _excludeShippingLocation;

        #endregion 私有变量

        #region 构造函数

        public ShippingTemplateViewModel(ShipPingTemplate template)
        {
            ProBLL = ProductBLL.CreateInstance(AppContext.CurrentShop);

            // The field is static, so every ShippingTemplateViewModel shares it, and each new
            // instance overwrites it with the current shop's instance.
            _eBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances(AppContext.CurrentShop);
            // Refresh runs before Data is read, and everything below is built from that Data.
            _eBayBaseDetailsBLL.Refresh(AppContext.CurrentShop, template.Site.SiteID, false);
            // Assigned through the property, whose setter removes the Worldwide location. The
            // lists below keep only international services with an ID above 50000 and domestic
            // ones with an ID below 50000. A service with an ID of exactly 50000, or with a flag
            // that disagrees with its ID range, lands in neither list.
            EBayDetails = _eBayBaseDetailsBLL.Data;

            //读取国际配送
            InternationShippingService = (from sp in EBayDetails.ShippingServiceDetails
                                          where sp.InternationalService == true
                                          && sp.ShippingServiceID > 50000
                                          select sp).ToArray();

            //读取国内配送
            ShippingService = (from sp in EBayDetails.ShippingServiceDetails
                               where sp.InternationalService == false
                               && sp.ShippingServiceID < 50000
                               select sp).ToArray();

            //送国配送   
            if (template.ShippingType == EbayShippingTypeCode.Flat)
            {
                // Flat and Calculated set both directions to the same type.
                ShippingType = EbayShippingTypeCode.Flat;
                InternationalShipping = EbayShippingTypeCode.Flat;
            }
            else if (template.ShippingType == EbayShippingTypeCode.Calculated)
            {
                ShippingType = EbayShippingTypeCode.Calculated;
                InternationalShipping = EbayShippingTypeCode.Calculated;
            }
            else if (template.ShippingType == EbayShippingTypeCode.CalculatedDomesticFlatInternational)
            {
                // Combined codes are split: CalculatedDomesticFlatInternational gives Calculated
                // at home and Flat abroad, and FlatDomesticCalculatedInternational gives the
                // reverse. Any other code leaves both properties at the enum's default value.
                ShippingType = EbayShippingTypeCode.Calculated;
                InternationalShipping = EbayShippingTypeCode.Flat;
            }
            else if (template.ShippingType == EbayShippingTypeCode.FlatDomesticCalculatedInternational)
            {
                ShippingType = EbayShippingTypeCode.Flat;
                InternationalShipping = EbayShippingTypeCode.Calculated;
            }

            //处理全球运送
            if (template.InternationalShippingServiceOption != null)
            {
                // Options whose ShipToLocation includes the Worldwide entry are marked
                // GlobalShipping. This changes the option objects of the template passed in,
                // before Copy is called.
                EbayShippingLocationDetails location;
                foreach (EbayItemInternationalShippingServiceOptions item in template.InternationalShippingServiceOption)
                {
                    location = IsContainsWorlduide(item.ShipToLocation);
                    if (location != null)
                    {
                        // The flag is only ever set to true here and never cleared, so options
                        // already marked keep their mark.
                        item.GlobalShipping = true;
                    }
                }
            }

            Template = ShipPingTemplate.Copy(template);
        }

        private static EbayShippingLocationDetails IsContainsWorlduide(EbayShippingLocationDetails[] items)
        {
            if (items != null)
            {
                // An entry counts as worldwide only when both Description and ShippingLocation
                // equal "Worldwide" exactly. The first such entry is returned, or null when none
                // matches or items is null.
                return items.FirstOrDefault(sl => { return sl.Description == "Worldwide" && sl.ShippingLocation == "Worldwide"; });
            }
            return null;
        }

        #endregion 构造函数

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged 成员

        #region 属性

        /// <summary>
        /// 模板
        /// </summary>
        public ShipPingTemplate Template
        {
            get { return _template; }
            set
            {
                // Every setter below raises PropertyChanged only when the new value differs from
                // the stored one.
                if (_template != value)
                {
                    _template = value;
                    OnPropertyChanged("Template");
                }
            }
        }

        /// <summary>
        /// 国内送货方式
        /// </summary>
        public EbayShippingTypeCode ShippingType
        {
            get { return _shippingType; }
            set
            {
                if (_shippingType != value)
                {
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                }
            }
        }

        /// <summary>
        /// 国际送货服务
        /// </summary>
        public EbayShippingTypeCode InternationalShipping
        {
            get { return _internationalShipping; }
            set
            {
                if (_internationalShipping != value)
                {
                    _internationalShipping = value;
                    OnPropertyChanged("InternationalShipping");
                }
            }
        }

        /// <summary>
        /// 送货服务个数
        /// </summary>
        public int ShippingServiceCount
        {
            // Starts at 1 from its field initializer, and the constructor does not change it.
            get { return _shippingServiceCount; }
            set
            {
                if (_shippingServiceCount != value)
                {
                    _shippingServiceCount = value;
                    OnPropertyChanged("ShippingServiceCount");
                }
            }
        }

        /// <summary>
        /// 基础商品信息
        /// </summary>
        public EbayGeteBayDetails EBayDetails
        {
            get { return _eBayDetails; }
            set
            {
                // The Worldwide entry is removed only when a different details object is assigned.
                // Because the object's own ShippingLocationDetails array is replaced, anyone else
                // holding that object sees the trimmed list too.
                if (_eBayDetails != value)
                {
                    _eBayDetails = value;
                    OnPropertyChanged("EBayDetails");

                    // ebay 默认添加的全球配送不显示
                    EbayShippingLocationDetails location = IsContainsWorlduide(_eBayDetails.ShippingLocationDetails);
                    if (location != null)
                    {
                        // RemoveWorldwide reads _eBayDetails, which is why the field is assigned
                        // before this call.
                        _eBayDetails.ShippingLocationDetails = RemoveWorldwide(location);
                    }
                }
            }
        }

        /// <summary>
        /// 移除全球配送
        /// </summary>
        /// <param name="world"></param>
        /// <returns></returns>
        public EbayShippingLocationDetails[] RemoveWorldwide(EbayShippingLocationDetails world)
        {
            // Copies into a list so the original array is left intact. Remove drops only the first
            // element equal to world, so if world is absent the returned array has the same
            // content.
            List<EbayShippingLocationDetails> locations = new List<EbayShippingLocationDetails>(_eBayDetails.ShippingLocationDetails);
            locations.Remove(world);
            return locations.ToArray();
        }

        /// <summary>
        /// 国内配送服务
        /// </summary>
        public EbayShippingServiceDetails[] ShippingService
        {
            get { return _shippingService; }
            set
            {
                if (_shippingService != value)
                {
                    _shippingService = value;
                    OnPropertyChanged("ShippingService");
                }
            }
        }

        /// <summary>
        /// 国际配送服务
        /// </summary>
        public EbayShippingServiceDetails[] InternationShippingService
        {
            get { return _internationShippingService; }
            set
            {
                if (_internationShippingService != value)
                {
                    _internationShippingService = value;
                    OnPropertyChanged("InternationShippingService");
                }
            }
        }

        /// <summary>
        /// 不配送地区
        /// </summary>
        public string[] ExcludeShippingLocation
        {
            get { return _excludeShippingLocation; }
            set
            {
                if (_excludeShippingLocation != value)
                {
                    _excludeShippingLocation = value;
                    OnPropertyChanged("ExcludeShippingLocation");
                }
            }
        }

        #endregion 属性

        #region 公开方法

        /// <summary>
        /// 添加配送模板
        /// </summary>
        /// <returns>配送模板</returns>
        public bool AddShipPingTemplate(ShipPingTemplate template)
        {
            // Both save methods pass the argument straight to ProBLL and do not read Template, so
            // the caller chooses which template object is saved.
            return ProBLL.AddShipPingTemplate(template);
        }

        /// <summary>
        /// 修改配送模板
        /// </summary>
        /// <returns>配送模板</returns>
        public bool ModifyShipPingTemplate(ShipPingTemplate template)
        {
            return ProBLL.ModifyShipPingTemplate(template);
        }

        #endregion 公开方法
    }
}
