/*
 * Edits two options of one online shop: whether products sync automatically, and the shop's
 * display name. The nested view model copies both values from the shop and its Magento setting
 * object and serves as the window's data context. On save, a background worker calls SaveAll. That
 * call writes only the values that changed, through the settings and shop business classes, and
 * reports a failure by throwing. The completion handler shows the exception message, or closes the
 * dialog with true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Magento.Entity;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.Verification;
using JSON.GTA.BLL;
using System.ComponentModel;
using System.Diagnostics;

namespace JSON.GTA.Magento.Views
{
    /// <summary>
    /// 编辑网店选项
    /// </summary>
    public partial class ShopOption : BaseWindow
    {
        /// <summary>
        /// Holds editable copies of the shop values, so the bound fields can change without
        /// touching the shop until SaveAll runs.
        /// </summary>
        class ViewModel : VerifyObject<ViewModel>
        {
            private ONLINE_SHOP _shop;
            private MgtShopSetting _shopSetting;
            private bool _autoSyncProduct;
            private string _displayShopName;

            /// <summary>
            /// Throws if the shop is null or its Setting is not a MgtShopSetting, so later members
            /// can use both fields without null checks.
            /// </summary>
            public ViewModel(ONLINE_SHOP shop)
            {
                if (shop == null) { throw new ArgumentNullException("shop"); }
                _shop = shop;
                _shopSetting = shop.Setting as MgtShopSetting;
                if (_shopSetting == null) { throw new ArgumentException(lang.InvalidShopMessage, "shop"); }

                this.AutoSyncProduct = _shopSetting.AutoSyncProduct;
                this.DisplayShopName = _shop.SHOP_NAME;
            }

            /// <summary>
            /// 自动同步产品
            /// </summary>
            public bool AutoSyncProduct
            {
                get { return _autoSyncProduct; }
                set
                {
                    // Raises the change event only for a new value, so setting the same value
                    // again does not notify the bindings.
                    if (_autoSyncProduct != value)
                    {
                        _autoSyncProduct = value;
                        OnPropertyChanged("AutoSyncProduct");
                    }
                }
            }

            /// <summary>
            /// 显示用的网店名称
            /// </summary>
            [Required(ErrorMessageResourceName="DispalyShopNameEmptyMessage", ErrorMessageResourceType=typeof(Lang))]
            [StringLength(50, ErrorMessageResourceName="InvalidLengthDispalyShopNameMessage", ErrorMessageResourceType=typeof(Lang))]
            public string DisplayShopName
            {
                get { return _displayShopName; }
                set
                {
                    if (_displayShopName != value)
                    {
                        _displayShopName = value;
                        OnPropertyChanged("DisplayShopName");
                    }
                }
            }

            /// <summary>
            /// Persists only when the edited flag differs from the stored one. The setting object
            /// is updated before EnsureSettings is called, and a false result becomes an exception.
            /// </summary>
            private void SaveAutoSyncProduct()
            {
                if (_shopSetting.AutoSyncProduct != this.AutoSyncProduct)
                {
                    _shopSetting.AutoSyncProduct = this.AutoSyncProduct;
                    if (!ShopSettingBll.EnsureSettings(_shop, _shopSetting))
                    {
                        throw new Exception("保存是否自动同步失败！");
                    }
                }
            }

            /// <summary>
            /// Skips saving when the name is unchanged. Otherwise it runs the Required and
            /// StringLength rules first and throws the resulting message if validation fails.
            /// </summary>
            private void SaveShopInfo()
            {
                if (this.DisplayShopName != _shop.SHOP_NAME)
                {
                    // An empty or null string from the validation indexer means the property
                    // passed its attribute checks.
                    string errorInfo = this["DisplayShopName"];
                    if (string.IsNullOrEmpty(errorInfo))
                    {
                        Shop shopBll = new Shop();
                        if (!shopBll.ChangeDisplayName(_shop, this.DisplayShopName))
                        {
                            throw new Exception("更新网店别名失败！");
                        }
                    }
                    else
                    {
                        throw new Exception(errorInfo);
                    }
                }
            }

            /// <summary>
            /// Saves the auto-sync flag first. If the name save then throws, the flag change has
            /// already been persisted.
            /// </summary>
            public void SaveAll()
            {
                SaveAutoSyncProduct();
                SaveShopInfo();
            }

            /// <summary>
            /// Hands the shop's database path to the shell, which opens it with its default
            /// handler.
            /// </summary>
            internal void OpenShopDataPath()
            {
                Process.Start(_shop.GetShopDBPath(true));
            }
        }

        private ViewModel _viewModel;
        /// <summary>
        /// Only the public constructor uses this, so every instance has a view model.
        /// </summary>
        private ShopOption() {InitializeComponent();}
        public ShopOption(ONLINE_SHOP shop)
            : this()
        {
            _viewModel = new ViewModel(shop);
            // The title uses the stored shop name, not the edited display name.
            this.Title = string.Format(Lang.ShopOptionTitleFormat, shop.SHOP_NAME);
            this.DataContext = this._viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Runs the save off the UI thread. An exception thrown in SaveAll is captured in
            // e.Error instead of crashing the window.
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            backgroundWorker.RunWorkerAsync();
        }

        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this._viewModel.SaveAll();
        }

        /// <summary>
        /// Detaches the handlers and disposes the worker. It then either shows the error and leaves
        /// the window open for correction, or closes it with success.
        /// </summary>
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker backgroundWorker = (BackgroundWorker)sender;
            backgroundWorker.DoWork -= new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            backgroundWorker.Dispose();

            if (e.Error != null)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            else
            {
                this.DialogResult = true;
            }
        }

        private void OpenShopDataPath_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.OpenShopDataPath();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
