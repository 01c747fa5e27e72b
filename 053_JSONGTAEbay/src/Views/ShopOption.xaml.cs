/*
 * Dialog for a shop's display name and data folder. The private ViewModel starts from the shop's
 * nickname and validates it through IDataErrorInfo: not blank, at most 50 characters, not used by
 * another shop. Save writes it through AccountBLL only when it changed. Errors from Save are
 * shown, and the window then stays open.
 */
using System;
using System.ComponentModel;
using System.Windows;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// eBay 网店选项：网店别名、网店数据目录
    /// </summary>
    public partial class ShopOption : BaseWindow
    {
        private readonly ViewModel _viewModel;

        private class ViewModel : IDataErrorInfo, INotifyPropertyChanged
        {
            private readonly OnlineShop _currentShop;
            private string _displayShopName;

            public ViewModel(OnlineShop shop)
            {
                if (shop == null) throw new ArgumentNullException("shop");
                _currentShop = shop;
                // Starts from the current nickname, so Save can tell whether it was changed.
                _displayShopName = shop.Nickname;
            }

            public string DisplayShopName
            {
                get { return _displayShopName; }
                set
                {
                    if (_displayShopName != value)
                    {
                        _displayShopName = value;
                        var handler = PropertyChanged;
                        if (handler != null) handler(this, new PropertyChangedEventArgs("DisplayShopName"));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            internal void OpenShopDataPath()
            {
                ProcessHelper.OpenDirectory(_currentShop.GetShopDBPath(true));
            }

            internal void Save()
            {
                // An unchanged name is neither validated nor written.
                if (DisplayShopName == _currentShop.Nickname)
                    return;
                // Validated again here, because the bound error does not stop the Save button.
                var error = this["DisplayShopName"];
                if (!string.IsNullOrEmpty(error))
                    throw new Exception(error);
                // A false result from the update becomes an exception, so Save_Click shows it and
                // keeps the dialog open.
                if (!new AccountBLL().UpdateShopForNickname(_currentShop, DisplayShopName))
                    throw new Exception(lang.UpdateShopNicknameFailure);
            }

            public string Error
            {
                get { return this["DisplayShopName"]; }
            }

            public string this[string columnName]
            {
                get
                {
                    if (columnName == "DisplayShopName")
                    {
                        // Checks run in order, so only the first problem is reported. The
                        // duplicate check calls AccountBLL each time this indexer is read, so each
                        // binding validation pays for a lookup.
                        if (string.IsNullOrWhiteSpace(DisplayShopName)) return lang.DisplayShopNameEmpty;
                        if (DisplayShopName.Length > 50) return lang.DisplayShopNameTooLong;
                        if (new AccountBLL().ExistForShopNickname(_currentShop, DisplayShopName)) return lang.RepeatShopNickname;
                    }
                    return string.Empty;
                }
            }
        }

        public ShopOption(OnlineShop shop)
        {
            InitializeComponent();
            _viewModel = new ViewModel(shop);
            this.Title = string.Format(lang.ShopOptionTitleFormat, shop.Nickname);
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// 旧平台入口（SettingCommand）给出的 ONLINE_SHOP：按编号取关联店铺
        /// </summary>
        public ShopOption(ONLINE_SHOP shop)
            : this(AppContext.FindShop(shop.SHOP_ID))
        {
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.Save();
                // Closes only after a successful save, or when nothing changed.
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void OpenShopDataPath_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.OpenShopDataPath();
        }
    }
}
