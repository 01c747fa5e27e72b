/*
 * Edits a shop's tort word settings and the account's tort word list. The constructor loads fields
 * from the shop's AliShopSetting and fetches the word list from the member API; the dialog binds
 * to the properties and sets DetectionTypes from its list box. Update checks the selection and the
 * secondary password, then saves the word list through the API, copies the fields onto ShopSetting
 * and persists it with AccountBLL, returning whether the dialog may close.
 */
using System.ComponentModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using System;
using System.Web.Security;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 产品 侵权设置
    /// </summary>
    public class TortActionSettingsViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// The shop's live setting, taken by an as cast, so Update's assignments change it
        /// directly.
        /// </summary>
        private AliShopSetting _shopSetting;
        public AliShopSetting ShopSetting
        {
            get { return _shopSetting; }
            set
            {
                if (_shopSetting != value)
                {
                    _shopSetting = value;
                    OnPropertyChanged("ShopSetting");
                }
            }
        }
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

        /// <summary>
        /// Word list bound to the dialog; loaded from the API in the constructor and sent back on
        /// Update.
        /// </summary>
        private string[] _wordcquireData;
        /// <summary>
        /// 侵权词库
        /// </summary>
        public string[] WordcquireData
        {
            get { return _wordcquireData; }
            set
            {

                if (_wordcquireData != value)
                {
                    _wordcquireData = value;
                    OnPropertyChanged("WordcquireData");
                }
            }

        }

        private TortField _tortFields;
        /// <summary>
        /// 检测范围
        /// </summary>
        public TortField TortFields
        {
            get { return _tortFields; }
            set
            {
                if (_tortFields != value)
                {
                    _tortFields = value;
                    OnPropertyChanged("TortFields");
                }
            }
        }

        private bool _isAutoRemoveTort;
        /// <summary>
        /// 保存时，自动去除侵权词
        /// </summary>
        public bool IsAutoRemoveTort
        {
            get { return _isAutoRemoveTort; }
            set
            {
                if (_isAutoRemoveTort != value)
                {
                    _isAutoRemoveTort = value;
                    OnPropertyChanged("IsAutoRemoveTort");
                }
            }
        }

        /// <summary>
        /// 发布商品的时候如果出现侵权词
        /// </summary>
        private TortActionType _selectTortActionType;
        public TortActionType SelectTortActionType
        {
            get { return _selectTortActionType; }
            set
            {
                if (_selectTortActionType != value)
                {
                    _selectTortActionType = value;
                    OnPropertyChanged("SelectTortActionType");
                }
            }
        }
        /// <summary>
        /// Secondary password typed by the user; Update compares only its hash.
        /// </summary>
        private string _validateCode;
        public string ValidateCode
        {
            get { return _validateCode; }
            set
            {
                if (_validateCode != value)
                {
                    _validateCode = value;
                    OnPropertyChanged("ValidateCode");
                }
            }
        }

        /// <summary>
        /// Set by the code-behind from the list box selection; Update requires it to pass
        /// IsEmptyAndGreaterThanZero unless the type is NoCheck.
        /// </summary>
        private DetectionType[] _detectionTypes;
        /// <summary>
        /// 检测类型
        /// </summary>
        public DetectionType[] DetectionTypes
        {
            get { return _detectionTypes; }
            set
            {
                if (_detectionTypes != value)
                {
                    _detectionTypes = value;
                    OnPropertyChanged("DetectionTypes");
                }
            }
        }


        public OnlineShop Shop;
        /// <summary>
        /// 产品 侵权设置
        /// </summary>
        public TortActionSettingsViewModels(OnlineShop _shop)
        {
            this.Shop = _shop;
            ShopSetting = _shop.Setting as AliShopSetting;
            TortFields = ShopSetting.TortFields;
            DetectionTypes = ShopSetting.DetectionTypes;
            IsAutoRemoveTort = ShopSetting.IsAutoRemoveTort;
            SelectTortActionType = ShopSetting.SelectTortActionType;
            // The fetched list is written onto ShopSetting right away; if the API returns null, ?.
            // leaves null there and WordcquireData keeps its default.
            ShopSetting.OfWordcquireData = ApiClient.GetMemberClient().AInfrinGementOfWordcquireData()?.ToArray();
            if (ShopSetting.OfWordcquireData != null)
            {
                WordcquireData = ShopSetting.OfWordcquireData;
            }


        }

        /// <summary>
        /// Returns true only after the shop setting is saved; each false path has already shown a
        /// message.
        /// </summary>
        public bool Update()
        {
            if (SelectTortActionType != TortActionType.NoCheck && !DetectionTypes.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("至少选择一组检测的侵权词");
                return false;
            }
            // An empty code stays empty; otherwise the MD5 hex string from FormsAuthentication is
            // compared case-insensitively, so letter case of the stored hash does not matter.
            string checkCode = string.IsNullOrEmpty(ValidateCode) ? string.Empty : FormsAuthentication.HashPasswordForStoringInConfigFile(ValidateCode, "MD5");
            // With no secondary password on the account the check is skipped and any input passes.
            if (string.IsNullOrEmpty(AppContext.AccountSecondaryPassword) || System.String.Compare(checkCode, AppContext.AccountSecondaryPassword, true) == 0)
            {
                MemberClient apiClient = ApiClient.GetMemberClient();
                // The word list is saved to the API before the shop setting, so it is kept even if
                // the update below fails; null is sent as an empty list.
                apiClient.SaveGementOfWordcquireData(WordcquireData?.ToList() ?? new System.Collections.Generic.List<string>());
                ShopSetting.TortFields = TortFields;
                ShopSetting.IsAutoRemoveTort = IsAutoRemoveTort;
                ShopSetting.OfWordcquireData = WordcquireData;
                ShopSetting.SelectTortActionType = SelectTortActionType;
                ShopSetting.DetectionTypes = DetectionTypes;
                // Persists the shop's setting object; a false result shows a message and keeps the
                // dialog open.
                bool isUpdateSuccess = new AccountBLL().UpdateShopForSetting(Shop, ShopSetting);
                if (!isUpdateSuccess)
                {
                    MessageBoxHelper.ShowMessage("保存失败");
                }
                return isUpdateSuccess;
            }
            else
            {
                MessageBoxHelper.ShowMessage("二次密码输入错误！");
                return false;
            }


        }


    }
}
