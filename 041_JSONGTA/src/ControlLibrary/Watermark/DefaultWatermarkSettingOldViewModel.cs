/*
 * A view model for the older default-watermark dialog, holding the wait state, the default setting
 * being edited and the shop. The constructor gets the shop's WatermarkTemplateDefaultBLL from
 * EnsureInstance. If that BLL already has a default setting, the dialog works on the object
 * returned by Clone rather than on the BLL's own instance. DefaultWatermarkSetting stamps the shop
 * id and a watermark type onto the setting it is given, then passes it to the BLL. Each setter
 * compares the old and new value and raises PropertyChanged only when they differ.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary.Watermark
{
    public class DefaultWatermarkSettingOldViewModel : INotifyPropertyChanged
    {
        #region 界面绑定方法及数据

        /// <summary>
        /// NonSerialized keeps subscribed handlers out of any serialized copy of the view model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                    // Leaving the wait state also clears WaitMessage, so going from true to false
                    // raises IsWaiting and then WaitMessage.
                    if (!_isWaiting)
                    {
                        WaitMessage = null;
                    }
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// The field starts as a new empty setting, so the bindings have an object even when the
        /// BLL holds no saved default.
        /// </summary>
        private WatermarkTemplate.WatermarkSettingDefault _settingDefault=new WatermarkTemplate.WatermarkSettingDefault();
        public WatermarkTemplate.WatermarkSettingDefault SettingDefault
        {
            get { return _settingDefault; }
            set
            {
                // This is a reference comparison, so assigning a different object with equal
                // contents still notifies.
                if (_settingDefault != value)
                {
                    _settingDefault = value;
                    OnPropertyChanged("SettingDefault");
                }
            }
        }

        public WatermarkTemplateDefaultBLL _bll { get; set; }
        #endregion
        public OnlineShop Shop;

        public DefaultWatermarkSettingOldViewModel(OnlineShop shop)
        {
            Shop = shop;
            this._bll = WatermarkTemplateDefaultBLL.EnsureInstance(shop);
            // Without a saved default, the empty setting created at field initialisation stays in
            // place.
            if (_bll.SettingDefault != null)
            {
                this.SettingDefault = _bll.SettingDefault.Clone();
            }
        }

        public void DefaultWatermarkSetting(WatermarkTemplate.WatermarkSettingDefault SettingDefault)
        {
            // The dialog passes this view model's own SettingDefault here, so these assignments
            // also change the bound object.
            SettingDefault.ShopId = this.Shop.ShopId;
            // 下拉框里只有普通水印模板
            SettingDefault.WatermarkType = WatermarkTemplate.WatermarkType.CaiNiao;
            this._bll.DefaultWatermarkSetting(SettingDefault);
        }
    }
}
