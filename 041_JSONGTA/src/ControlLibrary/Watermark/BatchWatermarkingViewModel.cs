/*
 * Backs the batch watermark dialog for one shop with a busy flag, a wait message and the chosen
 * watermark template, all bindable. The constructor gets the shop's WatermarkTemplateDefaultBLL
 * instance. When that shop has a saved default, it preselects the matching template from the
 * loaded template data. Each property setter raises PropertyChanged only when the new value
 * differs from the stored one, so bindings are not refreshed for repeated assignments.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.WatermarkTemplate;

namespace JSON.GTA.ControlLibrary.Watermark
{
    public class BatchWatermarkingViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Marked NonSerialized so the subscriber delegates are left out of binary serialization.
        /// </summary>
        [NonSerialized()]
        global::System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        bool _isWaiting;
        string _waitMessage;
        public OnlineShop Shop;
        WatermarlTemplat _selectTemplat;
        public WatermarkTemplateDefaultBLL _bll { set; get; }

        /// <summary>
        /// Custom accessors store subscriptions in the private delegate field that
        /// OnPropertyChanged invokes.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                    // Turning the busy flag off also clears WaitMessage, so a message from one
                    // wait never shows during the next.
                    if (!_isWaiting)
                    {
                        WaitMessage = null;
                    }
                }
            }
        }

        public String WaitMessage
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

        public WatermarlTemplat SelectTemplat
        {
            get { return _selectTemplat; }
            set
            {
                if (_selectTemplat != value)
                {
                    _selectTemplat = value;
                    OnPropertyChanged("SelectTemplat");
                }
            }
        }

        public BatchWatermarkingViewModel(OnlineShop shop)
        {
            Shop = shop;
            _bll = WatermarkTemplateDefaultBLL.EnsureInstance(shop);
            // A template matches only when both its Id and its WatermarkType equal the saved
            // default. With no match, or no saved default, SelectTemplat stays null and the dialog
            // starts with nothing chosen.
            if (_bll.SettingDefault != null)
                SelectTemplat = _bll._datasBLL.WatermarlTemplatDatas.FirstOrDefault(o => o.Id == _bll.SettingDefault.WatermarkTemplateId && o.WatermarkType == _bll.SettingDefault.WatermarkType);
        }

    }
}
