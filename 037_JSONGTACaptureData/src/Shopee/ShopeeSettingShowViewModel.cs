/*
 * View model for a Shopee settings screen. On construction it loads the saved settings JSON
 * through SettingBLL and deserializes it into Data, keeping a new empty ShopeeSetting when nothing
 * is stored. It raises PropertyChanged when Data is replaced. It also exposes all values of
 * several enums as arrays, so they can be bound as choice lists.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.CaptureData.Shopee
{
    public class ShopeeSettingShowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The attribute keeps subscribed handlers out of binary serialization of this object; it
        /// can only target a field, so the event uses this explicit backing delegate with its own
        /// add and remove.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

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

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private ShopeeSetting _data = new ShopeeSetting();

        public ShopeeSetting Data
        {
            get
            {
                return _data;
            }
            set
            {
                // Assigning the instance already held raises no notification.
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ShopeeSettingShowViewModel()
        {
            // A blank or whitespace-only result leaves the default settings object in place.
            // Otherwise the deserialized object goes through the Data setter, whose notification
            // has no listeners yet during construction.
            var json = SettingBLL.CreateInstance().GetSetting(SettingKeys.ShopeeSettings);
            if (!string.IsNullOrWhiteSpace(json))
            {
                this.Data = JsonConvert.DeserializeObject<ShopeeSetting>(json);
            }
        }

        /// <summary>
        /// 导入价格类型
        /// </summary>
        public ShopeeImportPriceEnum[] ImportPrices { get { return Enum.GetValues(typeof(ShopeeImportPriceEnum)).OfType<ShopeeImportPriceEnum>().ToArray(); } }

        /// <summary>
        /// 尾数设置
        /// </summary>
        public ShopeeTailSetEnum[] TailSets { get { return Enum.GetValues(typeof(ShopeeTailSetEnum)).OfType<ShopeeTailSetEnum>().ToArray(); } }

        /// <summary>
        /// 库存设置
        /// </summary>
        public ShopeeModifyWayEnum[] ModifyWays { get { return Enum.GetValues(typeof(ShopeeModifyWayEnum)).OfType<ShopeeModifyWayEnum>().ToArray(); } }

        /// <summary>
        /// Like the getters above, this builds a new array holding every value of the enum each
        /// time it is read.
        /// </summary>
        public ProductCondition[] ProductConditions { get { return Enum.GetValues(typeof(ProductCondition)).OfType<ProductCondition>().ToArray(); } }
        
        public TranslatePropertyType[] TranslatePropertys { get { return Enum.GetValues(typeof(TranslatePropertyType)).OfType<TranslatePropertyType>().ToArray(); } }
    }
}
