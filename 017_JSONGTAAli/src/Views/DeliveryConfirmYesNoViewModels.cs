/*
 * Holds a DeliveryConfig that is loaded from and saved to the application settings as JSON. The
 * mode flag from the constructor picks the key, DeliveryType_MarkSham or DeliveryType. Save
 * repeats the same choice so loading and saving use one key. The property setters raise
 * PropertyChanged only when the value actually changes.
 */
using System;
using JSON.GTA.ControlLibrary;

using Newtonsoft.Json;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using System.ComponentModel;

namespace JSON.GTA.Ali.Views
{
    public class DeliveryConfirmYesNoViewModels : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private DeliveryConfig _data;
        public DeliveryConfig Data
        {
            get { return _data; }
            set
            {

                // Data, IsWaiting and WaitMessage all skip the notification when the new value
                // equals the current one.
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        public DeliveryConfirmYesNoViewModels(bool isSham)
        {
            IsSham = isSham;
           SettingKeys settingKeys;
            if (IsSham)
            {
                 settingKeys = SettingKeys.DeliveryType_MarkSham;
            }
            else
            {
                 settingKeys = SettingKeys.DeliveryType;
            }
            // A new config is assigned first, so Data has a default when nothing, or only
            // whitespace, is stored under the key.
            Data = new Entity.DeliveryConfig();
            
            var d = SettingBLL.CreateInstance().GetSetting(settingKeys);
            if (!string.IsNullOrWhiteSpace(d))
            {
                // The stored JSON replaces the default entirely; fields missing from it take
                // DeliveryConfig's own defaults.
                Data = JsonConvert.DeserializeObject<DeliveryConfig>(d);
            }
        }

        /// <summary>
        /// 获取或设置
        /// </summary>
        public bool IsSham { get; private set; } 

        private bool _isWaiting;

        /// <summary>
        /// 获取或设置正在加载中。
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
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

        public void Save()
        {
            try
            {
                SettingKeys settingKeys;
                if (IsSham)
                {
                    settingKeys = SettingKeys.DeliveryType_MarkSham;
                    // In sham mode, the flag is forced onto the data before serialising, so the
                    // JSON stored under that key carries IsMarkSham set to true.
                    Data.IsMarkSham = true;
                }
                else
                {
                    settingKeys = SettingKeys.DeliveryType;
                }
                SettingBLL.CreateInstance().SaveSetting(settingKeys, JsonConvert.SerializeObject(Data));
            }
            catch (Exception ex)
            {
                // Any failure while serialising or saving is shown to the user and swallowed, so
                // callers of Save never see the exception.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
    }
}
