/*
 * Holds the application's user settings (translator, shop mode, login settings, translate
 * provider), loaded once from a settings file named by Key and written back by Save. Current
 * deserializes the file on first access, falls back to defaults when reading fails, and keeps the
 * instance for the rest of the process; Default returns the same object. Bindable properties raise
 * PropertyChanged only when their value changes, while AliShopModelValue is an unsaved copy of the
 * shop mode taken at load.
 */
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using JSON.Translators;

namespace JSON.GTA.BLL
{
    [Serializable()]
    public class GTASetting : INotifyPropertyChanged
    {
        public static GTASetting Current
        {
            get
            {
                if (_current == null)
                {
                    // Any exception from reading the file is caught, and the null check below then
                    // supplies a default instance.
                    try
                    {
                        _current = Utilities.SerializeHelper.Deserialize<GTASetting>(AppUtility.GetSettingFileName(Key));
                        _current.AliShopModelValue = _current.AliShopModel;
                        // A stored Undefined mode becomes Single in both the saved property and
                        // the copy, whereas a default instance starts as Muilt from the field
                        // initializer.
                        if (_current.AliShopModelValue == AliShopModelType.Undefined)
                        {
                            _current.AliShopModelValue = AliShopModelType.Single;
                            _current.AliShopModel = AliShopModelType.Single;
                        }
                    }
                    catch
                    {
                    }
                    if (_current == null)
                    {
                        _current = new GTASetting();
                    }
                }
                return _current;
            }
        }

        /// <summary>
        /// 插件（109 的翻译）读取设置的入口，与 Current 是同一份设置
        /// </summary>
        public static GTASetting Default
        {
            get { return Current; }
        }

        /// <summary>
        /// 商品详情翻译接口类型
        /// </summary>
        private TranslatorType _selectedTranslator = JSON.Translators.TranslatorType.Default;

        /// <summary>
        /// 速卖通店铺模式
        /// </summary>
        private AliShopModelType _aliShopModel = AliShopModelType.Muilt;

        private LoginSetter _loginModel;

        private string _useTranslateProvider;

        #region 构造、保存和读取

        private GTASetting()
        {
            // Copies the starting shop mode, Muilt from the field initializer, so
            // AliShopModelValue matches AliShopModel on a default instance.
            AliShopModelValue = AliShopModel;
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public void Save()
        {
            // Writes to the same file name that Current reads; _current is not reset, so this
            // object stays the current settings.
            SerializeHelper.Serialize<GTASetting>(this, AppUtility.GetSettingFileName(Key));
        }

        #endregion

        public const string Key = "GTASetting";

        [NonSerialized]
        private static GTASetting _current;

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Setter

        /// <summary>
        /// 商品详情翻译接口类型
        /// </summary>
        public TranslatorType SelectedTranslator
        {
            get { return _selectedTranslator; }
            set
            {
                // Setters compare before assigning, so bindings get no notification when the same
                // value is set again.
                if (_selectedTranslator != value)
                {
                    _selectedTranslator = value;
                    OnPropertyChanged("SelectedTranslator");
                }
            }
        }

        /// <summary>
        /// 速卖通店铺模式
        /// </summary>
        public AliShopModelType AliShopModel
        {
            get { return _aliShopModel; }
            set
            {
                if (_aliShopModel != value)
                {
                    _aliShopModel = value;
                    OnPropertyChanged("AliShopModel");
                }
            }
        }

        /// <summary>
        /// 登录设置
        /// </summary>
        public LoginSetter LoginModel
        {
            get { return _loginModel; }
            set
            {
                if (_loginModel != value)
                {
                    _loginModel = value;
                    OnPropertyChanged("LoginModel");
                }
            }
        }

        /// <summary>
        /// 使用的翻译插件（按插件标题）
        /// </summary>
        public string USETranslateProvider
        {
            get { return _useTranslateProvider; }
            set
            {
                if (_useTranslateProvider != value)
                {
                    _useTranslateProvider = value;
                    OnPropertyChanged("USETranslateProvider");
                }
            }
        }

        #endregion

        #region 不需Binding的辅助字段

        /// <summary>
        /// 速卖通店铺模式
        /// </summary>
        [XmlIgnore]
        public AliShopModelType AliShopModelValue { get; set; }

        #endregion
    }
}
