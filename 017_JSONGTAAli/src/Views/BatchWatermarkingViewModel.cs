/*
 * Bindable state for the batch watermark dialog: a waiting flag, a wait message, the shop and the
 * shop's default watermark setting. The constructor gets the WatermarkTemplateDefaultBLL for the
 * shop and, when it holds a SettingDefault, takes a Clone of it. Otherwise the freshly created
 * empty WatermarkSettingDefault stays in place.
 */
using System;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.WatermarkTemplate;
using System.ComponentModel;

namespace JSON.GTA.Ali.Views
{
    public class BatchWatermarkingViewModel : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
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
                    // Turning waiting off also clears WaitMessage, which raises a second change
                    // notification.
                    if (!_isWaiting)
                        WaitMessage = null;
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

        public OnlineShop Shop;

        /// <summary>
        /// Created up front so that SettingDefault is not null after construction, even when the
        /// BLL has no default. This lets BatchWatermarking read WatermarkTemplateId directly.
        /// </summary>
        private WatermarkSettingDefault _settingDefault = new WatermarkSettingDefault();
        public WatermarkSettingDefault SettingDefault
        {
            get { return _settingDefault; }
            set
            {
                if (_settingDefault != value)
                {
                    _settingDefault = value;
                    OnPropertyChanged("SettingDefault");
                }
            }
        }
        /// <summary>
        /// BatchWatermarking goes through this instance's _datasBLL.Datas to resolve the chosen
        /// template.
        /// </summary>
        public WatermarkTemplateDefaultBLL _bll { get; set; }

        public BatchWatermarkingViewModel(OnlineShop shop)
        {
            this.Shop = shop;
            this._bll = WatermarkTemplateDefaultBLL.EnsureInstance(shop);
            if (_bll.SettingDefault != null)
            {
                // The dialog binds to the object returned by Clone, not to the BLL's own
                // SettingDefault instance.
                SettingDefault = _bll.SettingDefault.Clone();
            }
        }
    }
}
