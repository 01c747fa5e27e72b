/*
 * Holds the message detail settings as one process-wide object, loaded lazily from a JSON file in
 * the settings folder and written back by Save. Replacing MsgDetailsSettings raises both
 * PropertyChanged and CurrentSettingChanged, so bound views and other listeners can react.
 */
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 1688消息配置信息
    /// </summary>
    [Serializable]
    public class MsgDetailSettingBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Both event stores are excluded from serialization, so subscribers are not written out
        /// with the settings.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if(_propertyChanged != null)
            {
                _propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static MsgDetailSettingBLL _current;
        public static MsgDetailSettingBLL Current
        {
            get
            {
                // Load errors are swallowed. A missing or unreadable file leaves _current null,
                // and a default instance is created instead; it is not written to disk until Save
                // is called.
                if (_current == null)
                {
                    try
                    {
                        _current = SerializeHelper.Deserialize<MsgDetailSettingBLL>(_settingFileName, SerializeType.Json);
                    }
                    catch
                    {
                    }
                    if (_current == null)
                        _current = new MsgDetailSettingBLL();
                }
                return _current;
            }
        }

        private static string _settingFileName { get { return System.IO.Path.Combine(AppUtility.SettingsPath, "Ali.MsgDetailSetting"); } }

        private MsgDetailsSetting _msgDetailsSettings;

        public MsgDetailSettingBLL()
        {
            MsgDetailsSettings = new MsgDetailsSetting();
        }

        public void Save()
        {
            SerializeHelper.Serialize(this, _settingFileName, SerializeType.Json);
        }

        /// <summary>
        /// 配置改变事件
        /// </summary>
        [field: NonSerialized]
        public event EventHandler CurrentSettingChanged;

        public MsgDetailsSetting MsgDetailsSettings
        {
            get { return _msgDetailsSettings; }
            set
            {
                // Events fire only when the new value differs by the != check, so assigning the
                // same reference raises nothing.
                if(this._msgDetailsSettings != value)
                {
                    this._msgDetailsSettings = value;
                    this.OnPropertyChanged("MsgDetailsSettings");
                    if (this.CurrentSettingChanged != null)
                    {
                        this.CurrentSettingChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
