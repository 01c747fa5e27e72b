/*
 * Holds the default Cainiao watermark setting of one shop, one instance per shop in a locked
 * static cache. The constructor reads the shop's default through WatermarkTemplateApi. After a
 * successful change, SettingDefault is fetched again, which raises PropertyChanged. A migration
 * also reloads the settings list of the shared WatermarkTemplateDatasBLL.
 */
using JSON.GTA.Entity;
using JSON.GTA.WatermarkTemplate;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 菜鸟水印默认设置BLL类
    /// </summary>
    public class WatermarkTemplateDefaultBLL : INotifyPropertyChanged
    {
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null) this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        JSON.GTA.WatermarkTemplate.WatermarkTemplateApi _api;
        public OnlineShop OnlineShop;
        WatermarkSettingDefault _settingDefault;
        public JSON.GTA.WatermarkTemplate.WatermarkSettingDefault SettingDefault
        {
            get
            {
                return _settingDefault;
            }
            set
            {
                if (this._settingDefault != value)
                {
                    this._settingDefault = value;
                    OnPropertyChanged("SettingDefault");
                }
            }
        }
        public WatermarkTemplateDatasBLL _datasBLL { get; set; }
        /// <summary>
        /// OnlineShop is assigned before the default is fetched because GetDefaultWatermarkSetting
        /// reads its ShopId.
        /// </summary>
        public WatermarkTemplateDefaultBLL(OnlineShop shop)
        {
            this._api = new WatermarkTemplateApi();
            // Takes the shared data instance, creating it and loading all its lists on first use.
            this._datasBLL = WatermarkTemplateDatasBLL.EnsureInstance();
            this.OnlineShop = shop;
            this.SettingDefault = this.GetDefaultWatermarkSetting();
        }

       /// <summary>
       /// Keyed by OnlineShop equality; the shown code never removes entries.
       /// </summary>
       public static readonly Dictionary< OnlineShop, WatermarkTemplateDefaultBLL> _instances = new  Dictionary< OnlineShop, WatermarkTemplateDefaultBLL>();

            
        /// <summary>
        /// Lookup and insert share one lock, so concurrent callers for the same shop get the same
        /// instance.
        /// </summary>
        public static WatermarkTemplateDefaultBLL EnsureInstance(OnlineShop shop)
        {
            WatermarkTemplateDefaultBLL value;
            lock (_instances)
            {
                if (!_instances.TryGetValue(shop, out value))
                {
                    value = new WatermarkTemplateDefaultBLL(shop);
                    _instances[shop] = value;
                }
            }
            return value;
        }


        /// <summary>
        /// 设置默认水印
        /// </summary>
        /// <param name="SettingDefault"></param>
        /// <returns></returns>
        public bool DefaultWatermarkSetting(WatermarkTemplate.WatermarkSettingDefault SettingDefault)
        {
            // SettingDefault is re-read from the API rather than set to the argument, so it
            // reflects what was stored.
            if (this._api.DefaultWatermarkSetting(SettingDefault))
            {
                this.SettingDefault = this.GetDefaultWatermarkSetting();
                return true;
            }
            return false;

        }

        public bool MigrationSetting(JSON.GTA.Utilities.WatermarkSetting setting, WatermarkTemplate.WatermarkSettingDefault WatermarkTemplateId)
        {
            // On success the shared settings list is reloaded before the default is re-read; a
            // failure changes neither.
            if (this._api.MigrationSetting(setting, WatermarkTemplateId))

            {
                this._datasBLL.load();
                this.SettingDefault = this.GetDefaultWatermarkSetting();
                return true;
            }
            return false;

        }

        /// <summary>
        /// 获取店铺设置的默认水印设置
        /// </summary>
        /// <initial>2018-12-14 11:38</initial>
        /// <returns></returns>
        public WatermarkSettingDefault GetDefaultWatermarkSetting()
        {
            // Reads the shop's ShopId, so OnlineShop must already be set.
            return this._api.GetDefaultWatermarkSetting(this.OnlineShop.ShopId);
        }



    }
}
