/*
 * Shows a modal window where one Ali shop's product and order settings are edited. The constructor
 * fills the combo boxes, builds the nested ViewModel from the shop's AliShopSetting and sets it as
 * DataContext, so edits land in ViewModel properties that raise PropertyChanged. Save runs
 * ViewModel.UpdateSetting on a BackgroundWorker. That call writes the fields into the current
 * shop's setting, or into every associated Ali shop's setting when the global "consistent" flags
 * are on, persists each through AccountBLL, then validates and stores the display names. Helper
 * dialogs for countries, keywords and order download options write their results back into the
 * same ViewModel before Save.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ShopOption.xaml 的交互逻辑
    /// 货品设置
    /// </summary>
    public partial class ShopOption : BaseWindow
    {
        /// <summary>
        /// 阿里巴巴网店设置控制器
        /// </summary>
        private ViewModel _viewModel;

        /// <summary>
        /// 当前网店
        /// </summary>
        private OnlineShop _shop;
        /// <summary>
        /// Only calls InitializeComponent, so the public constructor chains here to make the XAML
        /// controls exist before it sets their ItemsSource.
        /// </summary>
        private ShopOption()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 初始化 <see cref="ShopOption"/> 类的新实例。
        /// </summary>
        public ShopOption(OnlineShop shop,bool sourceViewFocus = false)
            : this()
        {
            // The shop is kept for the helper dialogs, BannedWordManager and TortActionSetting,
            // which are built with it later.
            _shop = shop;
            // Every member of ProductPictureSize is offered here, while the hand-built arrays
            // below offer only the members they name.
            this.cbxPictureSize.ItemsSource = Enum.GetValues(typeof(ProductPictureSize));
            this.comCallAndPhone.ItemsSource = Enum.GetValues(typeof(CallAndPhone));
            this.cmbMergeType.ItemsSource = Enum.GetValues(typeof(AutoMergeType));
            // Only All and Assign are selectable for the pay-amount submit mode.
            this.comPayAmountSubmit.ItemsSource = new[] { PayAmountSubmit.All, PayAmountSubmit.Assign };
            this.cbxLogisticsShowType.ItemsSource = new[] { LogisticsShowType.Chinese, LogisticsShowType.ChineseEnglish, LogisticsShowType.ChineseSpanish, LogisticsShowType.ChineseFrench, LogisticsShowType.Custom };
            // Not and All are left out of the archive choices; the ViewModel constructor turns a
            // stored Not or All into Month6, so the loaded value is always one of these items.
            this.cbxAutoArchive.ItemsSource = new[] { SeparateOrderTime.Day10, SeparateOrderTime.Month1, SeparateOrderTime.Month3, SeparateOrderTime.Month6, SeparateOrderTime.Year1, SeparateOrderTime.Year2, SeparateOrderTime.Year5 };
            this.cbxOrderPictureSize.ItemsSource = Enum.GetValues(typeof(ProductPictureSize));
            // Throws ArgumentNullException for a null shop and ArgumentException when shop.Setting
            // is not an AliShopSetting, so the window is never built for other shop types.
            _viewModel = new ViewModel(shop);
            // The inner format yields "nickname(identity)", for example "abc(123)", which is then
            // placed into the localized title format.
            Title = string.Format(Lang.ShopOptionTitleFormat, string.Format("{0}({1})", shop.Nickname, shop.ShopIdentity));
            // Set after the ViewModel is fully loaded, so bindings read the stored values on their
            // first pass.
            DataContext = _viewModel;
            // With the null-conditional, a missing DeclareSetter compares null against the enum,
            // which is false, so the pay panel stays enabled; only the SBSNoEU way disables it.
            if (JSON.GTA.BLL.SettingBLL.CreateInstance().DeclareSetter?.DecalreEUWay == DeclareSetterInfo.DecalreTexedType.SBSNoEU)
            {
                spPay.IsEnabled = false;
            }
            // Lets a caller open the window already scrolled to its bottom section.
            if (sourceViewFocus)
            {
                scrollViewer.ScrollToEnd();
            }
        }

        /// <summary>
        /// 确定按钮事件，保存货品设置
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // A fresh worker is made for each click and released in the completion handler, so the
            // save runs off the UI thread.
            var bWorker = new System.ComponentModel.BackgroundWorker();
            bWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            bWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            bWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread; an exception from UpdateSetting is caught by BackgroundWorker
        /// and handed to the completion handler as e.Error instead of reaching the caller.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在保存数据，请不要关闭...";
            _viewModel.UpdateSetting();
        }
        /// <summary>
        /// Raised once DoWork finishes; because the worker was started from a click handler, this
        /// runs back on the UI thread, where DialogResult and message boxes may be used.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _viewModel.IsWaiting = false;
            var bWorker = sender as BackgroundWorker;
            // Removing a newly created delegate works because delegates compare equal when target
            // and method match, which drops the worker's references to this window.
            bWorker.DoWork -= new DoWorkEventHandler(backgroundWorker_DoWork);
            bWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            bWorker.Dispose();
            if (e.Error == null)
            {
                // Setting DialogResult closes the modal window and tells the caller the settings
                // were saved.
                DialogResult = true;
            }
            else
            {
                // The window stays open after a failure; shop settings already written by
                // UpdateShopSetting stay saved even if the later name update threw.
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
        }

        /// <summary>
        /// 打开店铺数据目录
        /// </summary>
        private void OpenShopDataPath_Click(object sender, RoutedEventArgs e)
        {
            // Opens the folder held in ShopPath, which the ViewModel took from GetShopDBPath when
            // it was built.
            _viewModel.OpenShopDataPath();
        }

        /// <summary>
        /// 取消按钮事件
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing with false skips UpdateSetting, so no shop setting is written; keywords
            // already sent to the server by the keyword dialog stay saved.
            DialogResult = false;
        }
        //设置侵权关键词
        private void SetTrotKeywords_Click(object sender, RoutedEventArgs e)
        {
            // The keyword list is fetched from the member API each time; when the call returns
            // null, the null-conditional leaves the property null.
            _viewModel.OfWordcquireData = ApiClient.GetMemberClient().AInfrinGementOfWordcquireData()?.ToArray();
            string strKeywords;

            // A null or empty list gives an empty text box; otherwise each keyword goes on its own
            // line.
            if (_viewModel.OfWordcquireData != null && _viewModel.OfWordcquireData.Any())
                strKeywords = string.Join(Environment.NewLine, _viewModel.OfWordcquireData);
            else
                strKeywords = string.Empty;
            // ShowInputDialog returns true when the user confirms, and strKeywords then holds the
            // edited text through the ref parameter.
            if (InputDialog.ShowInputDialog("请输入侵权关键字，每个请单独一行", true, ref strKeywords))
            {
                // Splitting on both '\r' and '\n' turns each CRLF into an empty piece, which the
                // whitespace filter drops; trimming runs before Distinct, so "a\r\n b \r\na"
                // splits into "a", "", " b ", "", "a" and ends as ["a", "b"]; Distinct is
                // case-sensitive.
                var newArray = strKeywords.Split('\r', '\n').Where(tmp => !(string.IsNullOrWhiteSpace(tmp))).Select(tmp => tmp.Trim()).Distinct().ToArray();
                // The cleaned list goes to the server at once, whether or not the window is later
                // saved or cancelled.
                ApiClient.GetMemberClient().SaveGementOfWordcquireData(newArray.ToList());
                // The ViewModel copy is replaced too, so a later Save also writes the same list
                // into setting.OfWordcquireData.
                _viewModel.OfWordcquireData = newArray;
            }
        }
        /// <summary>
        /// Opens BannedWordManager for this shop and passes it a callback that, when invoked, shows
        /// TortActionSetting for the same shop modally.
        /// </summary>
        void TortActionSetting_Click(object sender, RoutedEventArgs e)
        {
            var mentWordSource = new BannedWordManager(_shop, () =>
             {
                 var p = new TortActionSetting(_shop);
                 p.ShowDialog();
             });
            mentWordSource.ShowDialog();
        }

        //联动菜单用到的
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The current country codes are passed in, and pop.Countrys is read back only when the
            // dialog returns true.
            var pop = new CountrySearch(_viewModel.CountryCodes);
            var result = pop.ShowDialog();
            if (result == true)
            {
                // Assigning a new array runs the CountryCodes setter, which also rebuilds
                // CountryText.
                _viewModel.CountryCodes = pop.Countrys;
            }
        }
        /// <summary>
        /// When the box becomes checked the user must confirm the warning about returned orders;
        /// setting IsChecked back to false raises Unchecked, not Checked, so this handler does not
        /// run again.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox.IsChecked == true && !MessageBoxHelper.ConfirmSecondsYes("提示", "勾选后买家申请退货订单停留在当前状态下，可能导致\r\n错误发货，是否勾选？", this, 3))
            {
                checkBox.IsChecked = false;
            }
        }

        /// <summary>
        /// Same confirm-or-revert pattern as the returned-order box, here warning that frozen
        /// orders may stay in their state and cause product loss.
        /// </summary>
        private void CheckBox_Checked1(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox.IsChecked == true && !MessageBoxHelper.ConfirmSecondsYes("提示", "勾选后冻结订单停留在当前状态下，可能导致货品损失，\r\n是否勾选？", this, 3))
            {
                checkBox.IsChecked = false;
            }
        }

        /// <summary>
        /// The sub-window edits a Clone, so a cancelled edit leaves the ViewModel's setting
        /// untouched; only a true result replaces it with win.Setting.
        /// </summary>
        private void SyncOrderSetting_Click(object sender, RoutedEventArgs e)
        {
            MsHighSpeedDownloadOrder win = new MsHighSpeedDownloadOrder(_viewModel.DownloadOrderSetting.Clone());
            // Owner is set to the window that contains this control, so the sub-window stays above
            // it.
            win.Owner = Window.GetWindow(this);
            var result = win.ShowDialog();
            if (result == true)
            {
                _viewModel.DownloadOrderSetting = win.Setting;
            }
        }

        /// <summary>
        /// When the sync box is clicked and no download setting exists, or its ShopIds fail
        /// IsEmptyAndGreaterThanZero, the download order dialog opens so shops can be chosen.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.DownloadOrderSetting == null || !_viewModel.DownloadOrderSetting.ShopIds.IsEmptyAndGreaterThanZero())
            {
                MsHighSpeedDownloadOrder win = new MsHighSpeedDownloadOrder(_viewModel.DownloadOrderSetting.Clone());
                win.Owner = Window.GetWindow(this);
                var result = win.ShowDialog();
                if (result == true)
                {
                    _viewModel.DownloadOrderSetting = win.Setting;
                }
                else
                {
                    // A cancelled setup clears IsSyncOrder, so Save writes sync off, and the
                    // message says shops must be chosen for automatic sync.
                    _viewModel.IsSyncOrder = false;
                    MessageBoxHelper.ShowMessage("需设置自动同步的店铺");
                }
            }
        }

        #region 内部类
        /// <summary>
        /// 视图模型，设计记住，一定要继承自INotifyPropertyChanged
        /// </summary>
        private class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// 当前网店
            /// </summary>
            private OnlineShop _currentShop;

            /// <summary>
            /// 初始化 <see cref="JSON.GTA.Ali.Views.ShopOption.ViewModel"/> 类的新实例。
            /// </summary>
            /// <param name="shop">需要配置的网店。</param>
            /// <exception cref="System.ArgumentNullException">shop</exception>
            /// <exception cref="System.ArgumentException">shop</exception>
            public ViewModel(OnlineShop shop)
            {
                // Validates the shop, then copies every edited value from its AliShopSetting and
                // from the global AliSetting into the properties, some of them remapped for
                // display.
                if (shop == null)
                {
                    throw new ArgumentNullException("shop");
                }
                // _currentShop is later compared with each shop during save and used in the
                // nickname checks.
                _currentShop = shop;
                // The as-cast yields null for any non-Ali setting, which is reported as
                // ArgumentException with lang.InvalidShopMessage.
                var setting = shop.Setting as AliShopSetting;
                if (setting == null)
                {
                    throw new ArgumentException(lang.InvalidShopMessage, "shop");
                }
                this.DisplayShopName = _currentShop.Nickname;
                this.ShopPath = _currentShop.GetShopDBPath(true);
                this.AutoPrintMarkForm = setting.AutoPrintMarkForm;
                this.AutoQuickLogisticMessage = setting.AutoQuickLogisticMessage;
                this.AutoSyncProduct = setting.AutoSyncProduct;
                this.AutoRepeatProduct = setting.AutoRepeatProduct;
                this.PublishSynchronization = setting.PublishSynchronization;
                // TortField.None is shown and later saved as TortField.All, so opening and
                // confirming the dialog turns Default into All.
                if (setting.TortFields == TortField.None)
                {
                    this.TortFields = TortField.All;
                }
                else
                {
                    this.TortFields = setting.TortFields;
                }
                this.TortKeywords = setting.TortKeywords;
                this.IsAutoRemoveTort = setting.IsAutoRemoveTort;
                // Both "apply to all shops" flags come from the global AliSetting.Current, not
                // from the shop, and are written back there on save.
                this.AllShopProductSettingConsistent = AliSetting.Current.AllShopForProduct;
                // Picks the OrderItems entry whose Unit and Value both match the stored pair; with
                // no match the property is null, and save then keeps the stored unit and value.
                this.OrderDefaultReadDate = DateTimeSpan.OrderItems.Where(m => m.Unit == setting.OrderDefaultLoadUnit && m.Value == setting.OrderDefaultLoadValue).FirstOrDefault();
                this.OrderProductImgSize = setting.OrderProductImgSize;
                this.OrderSortFiled = setting.OrderSortFiled;
                this.IsSearchOnlineOrder = setting.IsSearchOnlineOrder;
                this.AllShopOrderSettingConsistent = AliSetting.Current.AllShopForOrder;
                this.DeclareSetting = setting.DeclareSetting;
                this.IsFilterWarehouse = setting.IsFilterWarehouse;
                this.IsOpenWarehouse = setting.IsOpenWarehouse;
                this.IsPayAmountSubmit = setting.IsPayAmountSubmit;
                this.CallAndPhoneSetting = setting.CallAndPhoneSetting;
                this.MergeProduct = setting.MergeProduct;
                // Only MergeProductName maps to true; save turns the bool back into
                // MergeProductName or Nonjoinder, so any other stored MergeProduct value becomes
                // Nonjoinder after saving.
                this.IsMergeProduct = MergeProduct == MergeProductEnum.MergeProductName ? true : false;
                // The InfringementOfWordCheck setter also sets InfringementOfWord, but only when
                // the bool changes; assigning false to the field that starts false leaves
                // InfringementOfWord at its default until the box is toggled.
                if(setting.InfringementOfWord == InfringementOfWordEnum.Server)
                {
                    this.InfringementOfWordCheck = true;
                }
                else
                {
                    this.InfringementOfWordCheck = false;
                }
                this.ProductSourceViewSetting = setting.ProductSourceViewSetting;
                this.IncludeRiskControlForWaitSend = setting.IncludeRiskControlForWaitSend;
                this.IsVisibilitySalesReturnForWaitSend = setting.IsVisibilitySalesReturnForWaitSend;
                this.IsVisibilityVirtualDeliver = setting.IsVisibilityVirtualDeliver;
                this.SelectedLogisticsShowType = setting.LogisticsType;
                // The archive combo lists neither Not nor All, so either one is shown, and later
                // saved, as Month6.
                if (setting.SelectedArchiveTime == SeparateOrderTime.Not || setting.SelectedArchiveTime == SeparateOrderTime.All)
                {
                    this.SelectedArchiveTime = SeparateOrderTime.Month6;
                }
                else
                {
                    this.SelectedArchiveTime = setting.SelectedArchiveTime;
                }
                this.WarnningFate = setting.WarnningFate;
                this.IsWarnning = setting.IsWarnning;
                this.IsAbnormalNameMark = setting.IsAbnormalNameMark;
                this.IsZipAbnormalMark = setting.IsZipAbnormalMark;
                this.IsMergeableMark = setting.IsMergeableMark;
                this.IsSelectGroup = setting.IsSelectGroup;
                this.IsAddressMark = setting.IsAddressMark;
                this.PictureSize = setting.PictureSize;
                // A null stored MinPrice is shown as "1", and saving then stores "1".
                this.MinPrice = setting.MinPrice == null ? "1" : setting.MinPrice;
                this.OrderPictureSize = setting.OrderPictureSize;
                this.DisplayShopName2 = this._currentShop.DisplayName;
                // Starts from the locally stored list; the keyword dialog replaces it with the
                // list fetched from the server.
                this.OfWordcquireData = setting.OfWordcquireData;
                this.IsMinPrice = setting.IsMinPrice;
                this.PayAmountSubmitEnum = setting.PayAmountSubmitEnum;
                // Goes through the CountryCodes setter, which also builds CountryText for the
                // initial display.
                this.CountryCodes = setting.CountryCodes;
                this.IsSyncOrder = setting.IsSyncOrder;
                // This object is edited only through clones in the download order dialog and is
                // written back to the setting on save.
                this.DownloadOrderSetting = setting.DownloadOrderSetting;
                this.IsVisibilityFreezeForWaitSend = setting.IsVisibilityFreezeForWaitSend;
                this.AutoMerge = setting.AutoMerge;
            }
            /// <summary>
            /// 获取或设置一个值，该值表示是否处于等待状态。
            /// </summary>
            public bool IsWaiting
            {
                get
                {
                    return this._isWaiting;
                }

                set
                {
                    // Notifies only on an actual change; for the array properties the comparison
                    // is by reference, so a new array with the same items still notifies.
                    if (this._isWaiting != value)
                    {
                        // Set from the worker thread in DoWork and cleared on the UI thread after
                        // the save completes.
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            /// <summary>
            /// 获取或设置等待信息。
            /// </summary>
            public string WaitMessage
            {
                get
                {
                    return this._waitMessage;
                }

                set
                {
                    // String comparison here is by value, so assigning the same message text
                    // raises no event.
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }
            /// <summary>
            /// 是否立刻支付
            /// </summary>
            public PayAmountSubmit PayAmountSubmitEnum
            {
                get
                {
                    return _payAmountSubmitEnum;
                }

                set
                {
                    if (_payAmountSubmitEnum != value)
                    {
                        _payAmountSubmitEnum = value;
                        OnPropertyChanged("PayAmountSubmitEnum");
                    }
                }
            }

            /// <summary>
            /// 获取或设置连动设置。
            /// </summary>
            public string[] CountryCodes
            {
                get
                {
                    return _countryCodes;
                }

                set
                {
                    // Arrays compare by reference, so the country dialog's new array always
                    // triggers a CountryText rebuild, even with the same codes.
                    if (this._countryCodes != value)
                    {
                        this._countryCodes = value;
                        this.OnPropertyChanged("CountryCodes");
                        // Display names come from the CountryCodeBll catalogue in catalogue order,
                        // joined with "、"; selected codes with no catalogue entry are skipped.
                        if (this._countryCodes.IsEmptyAndGreaterThanZero())
                        {
                            // The count is taken on the selected codes, and Take(4) applies after
                            // filtering; with five codes the text shows the first four matching
                            // catalogue names, with the remaining codes kept but not shown.
                            if (this._countryCodes.Count() > 4)
                            {
                                CountryText = String.Join("、", JSON.GTA.BLL.CountryCodeBll.EnsureInstance().CountryCodes.Where(o => this._countryCodes.Contains(i => i == o.Code)).Take(4).Select(o => o.CnName));
                            }
                            else
                            {
                                // With four or fewer codes every matching catalogue name is shown.
                                CountryText = String.Join("、", JSON.GTA.BLL.CountryCodeBll.EnsureInstance().CountryCodes.Where(o => this._countryCodes.Contains(i => i == o.Code)).Select(o => o.CnName));
                            }
                        }
                        else
                            CountryText = string.Empty;
                    }
                }
            }
            /// <summary>
            /// 联动菜单显示Text
            /// </summary>
            public string CountryText
            {
                get
                {
                    return _countryText;
                }

                set
                {
                    if (this._countryText != value)
                    {
                        this._countryText = value;
                        this.OnPropertyChanged("CountryText");
                    }
                }
            }
            /// <summary>
            /// 侵权关键字
            /// </summary>
            public string[] OfWordcquireData
            {
                get
                {
                    return _ofWordcquireData;
                }

                set
                {
                    // The keyword dialog always assigns a new array, so this notifies after each
                    // confirmed edit.
                    if (this._ofWordcquireData != value)
                    {
                        this._ofWordcquireData = value;
                        this.OnPropertyChanged("OfWordcquireData");
                    }
                }
            }
            /// <summary>
            /// 获取或设置一个值，该值表示是否自动下载货品。
            /// </summary>
            public bool AutoSyncProduct
            {
                get
                {
                    return this._autoSyncProduct;
                }

                set
                {
                    if (this._autoSyncProduct != value)
                    {
                        this._autoSyncProduct = value;
                        this.OnPropertyChanged("AutoSyncProduct");
                    }
                }
            }
            /// <summary>
            /// 自动合并类型
            /// </summary>
            public AutoMergeType AutoMerge
            {
                get
                {
                    return this._autoMerge;
                }

                set
                {
                    if (this._autoMerge != value)
                    {
                        this._autoMerge = value;
                        this.OnPropertyChanged("AutoMerge");
                    }
                }
            }
            /// <summary>
            /// 获取或设置一个值，该值表示是否判断重复的货品
            /// </summary>
            public bool AutoRepeatProduct
            {
                get
                {
                    return this._autoRepeatProduct;
                }

                set
                {
                    if (this._autoRepeatProduct != value)
                    {
                        this._autoRepeatProduct = value;
                        this.OnPropertyChanged("AutoRepeatProduct");
                    }
                }
            }
            /// <summary>
            /// 自动发布功能：多平台货品铺货与订单处理
            /// </summary>
            public bool PublishSynchronization
            {
                get
                {
                    return this._publishSynchronization;
                }

                set
                {
                    if (this._publishSynchronization != value)
                    {
                        this._publishSynchronization = value;
                        this.OnPropertyChanged("PublishSynchronization");
                    }
                }
            }

            /// <summary>
            /// 获取或设置显示的网店名。
            /// </summary>
            public string DisplayShopName
            {
                get
                {
                    return this._displayShopName;
                }

                set
                {
                    if (this._displayShopName != value)
                    {
                        // Null becomes empty and surrounding spaces are trimmed before storage, so
                        // the length and duplicate checks in the indexer see the trimmed name; "
                        // abc " is stored as "abc".
                        this._displayShopName = value == null ? string.Empty : value.Trim();
                        this.OnPropertyChanged("DisplayShopName");
                    }
                }
            }
            /// <summary>
            /// 获取或设置显示的网店名。
            /// </summary>
            public string DisplayShopName2
            {
                get
                {
                    return this._displayShopName2;
                }

                set
                {
                    if (this._displayShopName2 != value)
                    {
                        // Unlike DisplayShopName, this second name is stored untrimmed and has no
                        // validation rule in the indexer.
                        this._displayShopName2 = value;
                        this.OnPropertyChanged("DisplayShopName2");
                    }
                }
            }

            /// <summary>
            /// 获取网店路径。
            /// </summary>
            public string ShopPath
            {
                get
                {
                    return this._shopPath;
                }

                // The private setter means only the constructor fills this path.
                private set
                {
                    if (this._shopPath != value)
                    {
                        this._shopPath = value;
                        this.OnPropertyChanged("ShopPath");
                    }
                }
            }
            /// <summary>
            /// 获取或设置侵权关键字字段。
            /// </summary>
            public TortField TortFields
            {
                get
                {
                    return this._tortFields;
                }

                set
                {
                    // The constructor never leaves None here, since a stored None is shown as All.
                    if (this._tortFields != value)
                    {
                        this._tortFields = value;
                        this.OnPropertyChanged("TortFields");
                    }
                }
            }

            /// <summary>
            /// 获取或设置侵权关键字。
            /// </summary>
            public string[] TortKeywords
            {
                get
                {
                    return this._tortKeywords;
                }

                set
                {
                    if (this._tortKeywords != value)
                    {
                        this._tortKeywords = value;
                        this.OnPropertyChanged("TortKeywords");
                    }
                }
            }
            /// <summary>
            /// 获取或设置一个值，该值表示是否自动移除侵权产品，如果为False不从货品库删除产品只标记为侵权产品。
            /// </summary>
            public bool IsAutoRemoveTort
            {
                get
                {
                    return this._isAutoRemoveTort;
                }

                set
                {
                    if (this._isAutoRemoveTort != value)
                    {
                        this._isAutoRemoveTort = value;
                        this.OnPropertyChanged("IsAutoRemoveTort");
                    }
                }
            }
            /// <summary>
            /// 货品设置是否同步应用到其它网店。
            /// </summary>
            public bool AllShopProductSettingConsistent
            {
                get
                {
                    return _allShopProductSettingConsistent;
                }

                set
                {
                    // When true, save copies the product fields to every associated Ali shop
                    // instead of only the current one.
                    if (this._allShopProductSettingConsistent != value)
                    {
                        this._allShopProductSettingConsistent = value;
                        this.OnPropertyChanged("AllShopProductSettingConsistent");
                    }
                }
            }
            /// <summary>
            /// 订单设置同步应用到其它网店
            /// </summary>
            public bool AllShopOrderSettingConsistent
            {
                get
                {
                    return this._allShopOrderSettingConsistent;
                }

                set
                {
                    // When true, save copies the order fields to every associated Ali shop instead
                    // of only the current one.
                    if (this._allShopOrderSettingConsistent != value)
                    {
                        this._allShopOrderSettingConsistent = value;
                        this.OnPropertyChanged("AllShopOrderSettingConsistent");
                    }
                }
            }
            /// <summary>
            /// 获取或设置一个值，该值表示是否通过网店订单ID获取订单。
            /// </summary>
            public bool IsSearchOnlineOrder
            {
                get
                {
                    return this._isSearchOnlineOrder;
                }

                set
                {
                    if (this._isSearchOnlineOrder != value)
                    {
                        this._isSearchOnlineOrder = value;
                        this.OnPropertyChanged("IsSearchOnlineOrder");
                    }
                }
            }

            /// <summary>
            /// 获取或设置默认订单时间范围。
            /// </summary>
            public DateTimeSpan OrderDefaultReadDate
            {
                get
                {
                    return this._orderDefaultReadDate;
                }

                set
                {
                    // May be null when the stored unit and value match no OrderItems entry; save
                    // then leaves the stored unit and value alone.
                    if (this._orderDefaultReadDate != value)
                    {
                        this._orderDefaultReadDate = value;
                        this.OnPropertyChanged("OrderDefaultReadDate");
                    }
                }
            }
            /// <summary>
            /// 订单货品图片尺寸
            /// </summary>
            public OrderProductImgSizes OrderProductImgSize
            {
                get
                {
                    return this._orderProductImgSize;
                }

                set
                {
                    if (this._orderProductImgSize != value)
                    {
                        this._orderProductImgSize = value;
                        this.OnPropertyChanged("OrderProductImgSize");
                    }
                }
            }
            /// <summary>
            /// 获取或设置一个值，该值表示获取订单默认货品图片大小。
            /// </summary>
            public ProductPictureSize OrderPictureSize
            {
                get
                {
                    return this._orderPictureSize;
                }

                set
                {
                    if (this._orderPictureSize != value)
                    {
                        this._orderPictureSize = value;
                        this.OnPropertyChanged("OrderPictureSize");
                    }
                }
            }
            /// <summary>
            /// 订单默认排序字段
            /// </summary>
            public OrderSortFiled OrderSortFiled
            {
                get
                {
                    return this._orderSortFiled;
                }

                set
                {
                    if (this._orderSortFiled != value)
                    {
                        this._orderSortFiled = value;
                        this.OnPropertyChanged("OrderSortFiled");
                    }
                }
            }
            /// <summary>
            /// 获取或设置默认报关配置。
            /// </summary>
            public DefaultDeclare DeclareSetting
            {
                get
                {
                    return this._declareSetting;
                }

                set
                {
                    if (this._declareSetting != value)
                    {
                        this._declareSetting = value;
                        this.OnPropertyChanged("DeclareSetting");
                    }
                }
            }
            /// <summary>
            /// 货名类型
            /// </summary>
            public LogisticsShowType SelectedLogisticsShowType
            {
                get => _SelectedLogisticsShowType;
                set
                {
                    if (_SelectedLogisticsShowType != value)
                    {
                        _SelectedLogisticsShowType = value;
                        OnPropertyChanged("SelectedLogisticsShowType");
                    }
                }
            }
            /// <summary>
            /// 存档时间，当前时间 - 订单时间 > 存档时间 自动存档
            /// </summary>
            public SeparateOrderTime SelectedArchiveTime
            {
                get => _selectedArchiveTime;
                set
                {
                    if (_selectedArchiveTime != value)
                    {
                        // Per the summary, an order is archived once its age exceeds this span;
                        // only the listed SeparateOrderTime members can be chosen here.
                        _selectedArchiveTime = value;
                        OnPropertyChanged("SelectedArchiveTime");
                    }
                }
            }

            /// <summary>
            /// 合并货品相关设置
            /// </summary>
            public MergeProductEnum MergeProduct
            {
                get => _mergeProduct;
                set
                {
                    if (_mergeProduct != value)
                    {
                        // Loaded only to derive IsMergeProduct; save writes the setting from
                        // IsMergeProduct, not from this value.
                        _mergeProduct = value;
                        OnPropertyChanged("MergeProduct");
                    }
                }
            }

            public bool IsMergeProduct
            {
                get => _isMergeProduct;
                set
                {
                    if (_isMergeProduct != value)
                    {
                        // This bool is what save converts back into MergeProductEnum.
                        _isMergeProduct = value;
                        OnPropertyChanged("IsMergeProduct");
                    }
                }
            }

            public bool InfringementOfWordCheck
            {
                get => _infringementOfWordCheck;
                set
                {
                    if (_infringementOfWordCheck != value)
                    {
                        // True maps to Server and false to Locality; save stores
                        // InfringementOfWord, not this bool.
                        _infringementOfWordCheck = value;
                        OnPropertyChanged("InfringementOfWordCheck");
                        if (InfringementOfWordCheck == true)
                            this.InfringementOfWord = InfringementOfWordEnum.Server;
                        else
                            this.InfringementOfWord = InfringementOfWordEnum.Locality;
                    }
                }
            }

            public InfringementOfWordEnum InfringementOfWord
            {
                get => _InfringementOfWord;
                set
                {
                    if (_InfringementOfWord != value)
                    {
                        // Changed by the InfringementOfWordCheck setter and written to the setting
                        // on save.
                        _InfringementOfWord = value;
                        OnPropertyChanged("InfringementOfWord");
                    }
                }
            }
            /// <summary>
            /// 来电弹屏设置
            /// </summary>
            public CallAndPhone CallAndPhoneSetting
            {
                get => _callAndPhoneSetting;
                set
                {
                    if (_callAndPhoneSetting != value)
                    {
                        _callAndPhoneSetting = value;
                        OnPropertyChanged("CallAndPhoneSetting");
                    }
                }
            }
            public bool IsAddPhoneCountry
            {
                get => _isAddPhoneCountry;
                set
                {
                    if (_isAddPhoneCountry != value)
                    {
                        _isAddPhoneCountry = value;
                        OnPropertyChanged("IsAddPhoneCountry");
                    }
                }
            }
            public ProductSourceView ProductSourceViewSetting
            {
                get => _productSourceViewSetting;
                set
                {
                    if (_productSourceViewSetting != value)
                    {
                        _productSourceViewSetting = value;
                        OnPropertyChanged("ProductSourceViewSetting");
                    }
                }
            }

            /// <summary>
            /// 自动打印标记单
            /// </summary>
            public bool AutoPrintMarkForm
            {
                get
                {
                    return this._autoPrintMarkForm;
                }

                set
                {
                    if (this._autoPrintMarkForm != value)
                    {
                        this._autoPrintMarkForm = value;
                        this.OnPropertyChanged("AutoPrintMarkForm");
                    }
                }
            }

            /// <summary>
            /// 获取或设置一个值，该值表示是否自动发送快递物流信息到买家平台。
            /// </summary>
            public bool AutoQuickLogisticMessage
            {
                get
                {
                    return this._autoQuickLogisticMessage;
                }

                set
                {
                    if (this._autoQuickLogisticMessage != value)
                    {
                        this._autoQuickLogisticMessage = value;
                        this.OnPropertyChanged("AutoQuickLogisticMessage");
                    }
                }
            }
            /// <summary>
            /// 是否风控订单。
            /// </summary>
            public bool IncludeRiskControlForWaitSend
            {
                get
                {
                    return this._includeRiskControlForWaitSend;
                }

                set
                {
                    if (this._includeRiskControlForWaitSend != value)
                    {
                        this._includeRiskControlForWaitSend = value;
                        this.OnPropertyChanged("IncludeRiskControlForWaitSend");
                    }
                }
            }
            /// <summary>
            /// 退款/退货订单是否可以客户处理界面可录入虚拟单号。
            /// </summary>
            public bool IsVisibilitySalesReturnForWaitSend
            {
                get
                {
                    return this._isVisibilitySalesReturnForWaitSend;
                }

                set
                {
                    if (this._isVisibilitySalesReturnForWaitSend != value)
                    {
                        this._isVisibilitySalesReturnForWaitSend = value;
                        this.OnPropertyChanged("IsVisibilitySalesReturnForWaitSend");
                    }
                }
            }
            /// <summary>
            /// 获取或设置：是否冻结订单是否可以客户处理界面可录入虚拟单号。
            /// </summary>
            public bool IsVisibilityFreezeForWaitSend
            {
                get
                {
                    return this._isVisibilityFreezeForWaitSend;
                }

                set
                {
                    if (this._isVisibilityFreezeForWaitSend != value)
                    {
                        this._isVisibilityFreezeForWaitSend = value;
                        this.OnPropertyChanged("IsVisibilityFreezeForWaitSend");
                    }
                }
            }
            /// <summary>
            /// 获取或设置一个值，该值表示是否自动获取库存信息。
            /// </summary>
            public bool IsFilterWarehouse
            {
                get
                {
                    return this._isFilterWarehouse;
                }

                set
                {
                    if (this._isFilterWarehouse != value)
                    {
                        this._isFilterWarehouse = value;
                        this.OnPropertyChanged("IsFilterWarehouse");
                    }
                }
            }
            /// <summary>
            /// 获取或设置一个值，该值表示是否自动获取可用库存信息。
            /// </summary>
            public bool IsOpenWarehouse
            {
                get
                {
                    return this._isOpenWarehouse;
                }

                set
                {
                    if (this._isOpenWarehouse != value)
                    {
                        this._isOpenWarehouse = value;
                        this.OnPropertyChanged("IsOpenWarehouse");
                    }
                }
            }
            /// <summary>
            /// 是否拉取金额
            /// </summary>
            public bool IsPayAmountSubmit
            {
                get
                {
                    return this._isPayAmountSubmit;
                }

                set
                {
                    // Saved together with PayAmountSubmitEnum in the order section.
                    if (this._isPayAmountSubmit != value)
                    {
                        this._isPayAmountSubmit = value;
                        this.OnPropertyChanged("IsPayAmountSubmit");
                    }
                }
            }
            /// <summary>
            /// 是否允许在客户处理界面录入虚拟单号
            /// </summary>
            public bool IsVisibilityVirtualDeliver
            {
                get
                {
                    return this._isVisibilityVirtualDeliver;
                }

                set
                {
                    if (this._isVisibilityVirtualDeliver != value)
                    {
                        this._isVisibilityVirtualDeliver = value;
                        this.OnPropertyChanged("IsVisibilityVirtualDeliver");
                    }
                }
            }

            /// <summary>
            /// 是否允许在客户处理界面客处理的可否处理待发货的退货/换货/维修
            /// </summary>
            public bool IsVisibilitySalesReturn
            {
                get
                {
                    return this._isVisibilitySalesReturn;
                }

                set
                {
                    if (this._isVisibilitySalesReturn != value)
                    {
                        this._isVisibilitySalesReturn = value;
                        this.OnPropertyChanged("IsVisibilitySalesReturn");
                    }
                }
            }
            public int WarnningFate
            {
                get => _warnningFate;
                set
                {
                    // An int copied straight to and from the setting, with no range check here.
                    if (_warnningFate != value)
                    {
                        _warnningFate = value;
                        OnPropertyChanged("WarnningFate");
                    }
                }
            }
            /// <summary>
            /// 风险提示 1.跟踪订单时间默认值-订单跟踪超时可能造成电商平台订单损失的概率
            /// 2.缺货比例默认值-该商品没有库存可能造成电商平台订单损失的概率
            /// 3.非法关键词概率-
            /// </summary>
            public bool IsWarnning
            {
                get => _isWarnning;
                set
                {
                    if (_isWarnning != value)
                    {
                        _isWarnning = value;
                        OnPropertyChanged("IsWarnning");
                    }
                }
            }
            /// <summary>
            /// 订单页面是否可以合并标记
            /// </summary>
            public bool IsMergeableMark
            {
                get => _isMergeableMark;
                set
                {
                    if (_isMergeableMark != value)
                    {
                        _isMergeableMark = value;
                        OnPropertyChanged("IsMergeableMark");
                    }
                }
            }
            /// <summary>
            /// 是否标记姓名异常
            /// </summary>
            public bool IsAbnormalNameMark
            {
                get => _iSAbnormalNameMark;
                set
                {
                    if (_iSAbnormalNameMark != value)
                    {
                        _iSAbnormalNameMark = value;
                        OnPropertyChanged("IsAbnormalNameMark");
                    }
                }
            }
            /// <summary>
            /// 是否开启郵編合規校驗
            /// </summary>
            public bool IsZipAbnormalMark
            {
                get => _isZipAbnormalMark;
                set
                {
                    if (_isZipAbnormalMark != value)
                    {
                        _isZipAbnormalMark = value;
                        OnPropertyChanged("IsZipAbnormalMark");
                    }
                }
            }

            /// <summary>
            /// 是否开启地址不齐备标记
            /// </summary>
            public bool IsAddressMark
            {
                get => _isAddressMark;
                set
                {
                    if (_isAddressMark != value)
                    {
                        _isAddressMark = value;
                        OnPropertyChanged("IsAddressMark");
                    }
                }
            }

            /// <summary>
            /// 多拆开合并按买家留言
            /// </summary>
            public bool IsSelectGroup
            {
                get => isSelectGroup;

                set
                {
                    if (isSelectGroup != value)
                    {
                        isSelectGroup = value;
                        OnPropertyChanged("IsSelectGroup");
                    }
                }
            }

            /// <summary>
            /// 获取或设置获取货品默认图片尺寸。
            /// </summary>
            public ProductPictureSize PictureSize
            {
                get
                {
                    return this._pictureSize;
                }

                set
                {
                    if (this._pictureSize != value)
                    {
                        this._pictureSize = value;
                        this.OnPropertyChanged("PictureSize");
                    }
                }
            }
            public string MinPrice
            {
                get
                {
                    return this._minPrice;
                }

                set
                {
                    // Kept as text and saved unvalidated in the product section.
                    if (this._minPrice != value)
                    {
                        this._minPrice = value;
                        this.OnPropertyChanged("MinPrice");
                    }
                }
            }
            public bool IsMinPrice
            {
                get
                {
                    return this._isMinPrice;
                }

                set
                {
                    if (this._isMinPrice != value)
                    {
                        // Unlike the other fields, this one is written for every shop the save
                        // touches, whichever flags are set.
                        this._isMinPrice = value;
                        this.OnPropertyChanged("IsMinPrice");
                    }
                }
            }

            public bool IsSyncOrder
            {
                get
                {
                    return this._isSyncOrder;
                }

                set
                {
                    if (this._isSyncOrder != value)
                    {
                        // The sync box handler clears this when no download shops are configured.
                        this._isSyncOrder = value;
                        this.OnPropertyChanged("IsSyncOrder");
                    }
                }
            }
            public MSHighSpeedDownloadOrderSettingViews DownloadOrderSetting
            {
                get
                {
                    return this._downloadOrderSetting;
                }

                set
                {
                    // Replaced only by the result of a confirmed download order dialog.
                    if (this._downloadOrderSetting != value)
                    {
                        this._downloadOrderSetting = value;
                        this.OnPropertyChanged("DownloadOrderSetting");
                    }
                }
            }
            /// <summary>
            /// 更新网店设置。
            /// </summary>
            private void UpdateShopSetting()
            {
                // With either flag on, every associated Ali shop is updated, and the current shop
                // always gets both sections; with product on and order off, other shops get
                // product fields only. An exception stops the loop, leaving earlier shops saved
                // and the global flags unchanged.
                if (AllShopProductSettingConsistent || AllShopOrderSettingConsistent)
                {
                    foreach (var shop in AppContext.AssociatedShops.Where(s => s.ShopType == ShopType.Ali))
                    {
                        UpdateShopSetting(shop, AllShopProductSettingConsistent, AllShopOrderSettingConsistent);
                    }
                }
                else
                {
                    UpdateShopSetting(_currentShop, AllShopProductSettingConsistent, AllShopOrderSettingConsistent);
                }
                // The global flags are stored only after all shop updates succeed, so the next
                // opening reloads them from AliSetting.Current.
                AliSetting.Current.AllShopForProduct = AllShopProductSettingConsistent;
                AliSetting.Current.AllShopForOrder = AllShopOrderSettingConsistent;
                AliSetting.Current.Save();
            }

            /// <summary>
            /// 更新网店设置
            /// </summary>
            /// <param name="shop">需要更新的网店。</param>
            /// <param name="allShopProductSettingConsistent">货品设置是否同步应用到其它网店。</param>
            /// <param name="allShopOrderSettingConsistent">订单设置是否同步应用到其它网店。</param>
            private void UpdateShopSetting(OnlineShop shop, bool allShopProductSettingConsistent, bool allShopOrderSettingConsistent)
            {
                // A direct cast; callers pass only shops filtered to ShopType.Ali or the current
                // shop, which the constructor checked.
                var setting = (AliShopSetting)shop.Setting;
                // The current shop always gets the product fields; other shops get them only when
                // product settings are shared.
                if (allShopProductSettingConsistent || shop == this._currentShop)
                {
                    setting.IsAutoRemoveTort = IsAutoRemoveTort;
                    setting.TortFields = TortFields;
                    setting.TortKeywords = TortKeywords;
                    setting.AutoSyncProduct = AutoSyncProduct;
                    setting.AutoRepeatProduct = AutoRepeatProduct;
                    setting.PublishSynchronization = PublishSynchronization;
                    setting.PictureSize = PictureSize;
                    setting.MinPrice = MinPrice;
                }
                // Order fields go to the current shop always and to other shops only when order
                // settings are shared; arrays such as CountryCodes and TortKeywords are assigned
                // by reference, so every updated shop's setting holds the same array instance.
                if (allShopOrderSettingConsistent || shop == this._currentShop)
                {
                    // A null range means no matching entry, so the stored unit and value stay as
                    // they were.
                    if (this.OrderDefaultReadDate != null)
                    {
                        setting.OrderDefaultLoadUnit = this.OrderDefaultReadDate.Unit;
                        setting.OrderDefaultLoadValue = this.OrderDefaultReadDate.Value;
                    }
                    setting.OrderPictureSize = this.OrderPictureSize;
                    setting.OrderProductImgSize = this.OrderProductImgSize;
                    setting.OrderSortFiled = this.OrderSortFiled;
                    setting.IsSearchOnlineOrder = this.IsSearchOnlineOrder;
                    setting.DeclareSetting = this.DeclareSetting;
                    setting.OfWordcquireData = this.OfWordcquireData;
                    setting.CallAndPhoneSetting = this.CallAndPhoneSetting;
                    // true becomes MergeProductName, false becomes Nonjoinder.
                    setting.MergeProduct = this.IsMergeProduct ? MergeProductEnum.MergeProductName : MergeProductEnum.Nonjoinder;
                    setting.InfringementOfWord = this.InfringementOfWord;
                    setting.ProductSourceViewSetting = this.ProductSourceViewSetting;

                    setting.AutoPrintMarkForm = this.AutoPrintMarkForm;
                    setting.AutoQuickLogisticMessage = this.AutoQuickLogisticMessage;
                    setting.IncludeRiskControlForWaitSend = this.IncludeRiskControlForWaitSend;
                    setting.IsVisibilitySalesReturnForWaitSend = this.IsVisibilitySalesReturnForWaitSend;
                    setting.IsVisibilityFreezeForWaitSend = this.IsVisibilityFreezeForWaitSend;
                    setting.IsVisibilityVirtualDeliver = this.IsVisibilityVirtualDeliver;
                    setting.LogisticsType = this.SelectedLogisticsShowType;
                    setting.SelectedArchiveTime = this.SelectedArchiveTime;

                    setting.WarnningFate = this.WarnningFate;
                    setting.IsWarnning = this.IsWarnning;
                    setting.IsSelectGroup = this.IsSelectGroup;
                    setting.IsAbnormalNameMark = this.IsAbnormalNameMark;
                    setting.IsZipAbnormalMark = this.IsZipAbnormalMark;
                    setting.IsMergeableMark = this.IsMergeableMark;
                    setting.IsAddressMark = this.IsAddressMark;

                    setting.IsFilterWarehouse = this.IsFilterWarehouse;
                    setting.IsOpenWarehouse = this.IsOpenWarehouse;
                    setting.IsPayAmountSubmit = this.IsPayAmountSubmit;
                    setting.PayAmountSubmitEnum = this.PayAmountSubmitEnum;
                    setting.CountryCodes = this.CountryCodes;
                    setting.IsSyncOrder = this.IsSyncOrder;
                    setting.DownloadOrderSetting = this.DownloadOrderSetting;
                    setting.AutoMerge = this.AutoMerge;
                }
                // Written outside both sections, so IsMinPrice is copied to every shop updated in
                // this pass.
                setting.IsMinPrice = this.IsMinPrice;
                //设置货品/订单同步设置
                if (!new JSON.GTA.BLL.AccountBLL().UpdateShopForSetting(shop, setting))
                {
                    // A failed AccountBLL update throws, and the completion handler shows the
                    // message while the window stays open.
                    throw new Exception("保存网店设置失败。");
                }
                // The setting object was changed in place; it is assigned back to the shop only
                // after the store succeeded.
                shop.Setting = setting;
            }
            /// <summary>
            /// 更新网店显示名
            /// </summary>
            private void UpdateShopDisplayName()
            {
                //如果显示名没有变化，则不更新
                if (DisplayShopName != _currentShop.Nickname || DisplayShopName2 != _currentShop.DisplayName)
                {
                    // The indexer returns an empty string when the name is valid, or else the
                    // first failing message: blank, too long or duplicate. This check also runs
                    // when only DisplayShopName2 changed.
                    string tmp = this["DisplayShopName"];
                    if (string.IsNullOrEmpty(tmp))
                    {
                        if (!new JSON.GTA.BLL.AccountBLL().UpdateShopForName(this._currentShop, this.DisplayShopName, this.DisplayShopName2))
                        {
                            throw new Exception("更新网店别名失败！");
                        }
                    }
                    else
                    {
                        // The validation message becomes the exception text, which the completion
                        // handler shows.
                        throw new Exception(tmp);
                    }
                }
            }
            /// <summary>
            /// 更新设置，包括网店显示名、网店设置
            /// </summary>
            public void UpdateSetting()
            {
                // Settings are saved before the name, so a name that fails validation still leaves
                // the new settings stored.
                UpdateShopSetting();
                UpdateShopDisplayName();
            }

            /// <summary>
            /// 打开存储目录。
            /// </summary>
            internal void OpenShopDataPath()
            {
                // ShopPath was fixed in the constructor from GetShopDBPath.
                ProcessHelper.OpenDirectory(this.ShopPath);
            }


            /// <summary>
            /// 属性值变化发生时，此事件被触发。
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raised from every property setter after its field changes, so bindings refresh only
            /// changed values.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Joins the messages of the validated columns, here only DisplayShopName, skipping
            /// empty ones; a valid name gives an empty string.
            /// </summary>
            public string Error
            {
                get
                {
                    return string.Join(Environment.NewLine, new[] { this["DisplayShopName"] }.Where(item => !string.IsNullOrEmpty(item)));
                }
            }
            /// <summary>
            /// 获取指定列的错误信息。
            /// </summary>
            /// <value>
            /// 具体列的错误信息。
            /// </value>
            public string this[string columnName]
            {
                get
                {
                    // Only DisplayShopName has rules; any other column returns empty, so the other
                    // fields are never flagged by IDataErrorInfo.
                    switch (columnName)
                    {
                        case "DisplayShopName":
                            // Blank or whitespace-only names fail first, before the length and
                            // duplicate checks.
                            if (string.IsNullOrWhiteSpace(this.DisplayShopName))
                            {
                                return Lang.DispalyShopNameEmptyMessage;
                            }
                            // Up to 50 characters pass; a 51-character name fails.
                            if (this.DisplayShopName.Length > 50)
                            {
                                return Lang.InvalidLengthDispalyShopNameMessage;
                            }
                            //检查网店别名是否已经存在
                            if (new JSON.GTA.BLL.AccountBLL().ExistForShopNickname(_currentShop, DisplayShopName))
                            {
                                return Lang.RepeatShopNickName;
                            }
                            // The duplicate check calls AccountBLL each time this column is
                            // validated, after the cheaper checks pass.
                            break;
                    }
                    return string.Empty;
                }
            }
            private bool _isWaiting;

            private string _waitMessage;

            private PayAmountSubmit _payAmountSubmitEnum;

            /// <summary>
            /// CountryText is derived from this array in the CountryCodes setter and is not saved.
            /// </summary>
            private string[] _countryCodes;
            private string _countryText;
            private string[] _ofWordcquireData;
            private bool _autoSyncProduct;
            private AutoMergeType _autoMerge;
            private bool _autoRepeatProduct;
            private bool _publishSynchronization;
            private string _displayShopName;


            /// <summary>
            /// 显示的网店名。
            /// </summary>
            private string _displayShopName2;

            private string _shopPath;

            private TortField _tortFields;

            private string[] _tortKeywords;

            private bool _isAutoRemoveTort;

            private bool _allShopProductSettingConsistent;

            private bool _allShopOrderSettingConsistent;

            private bool _isSearchOnlineOrder;

            private DateTimeSpan _orderDefaultReadDate;
            /// <summary>
            /// 订单货品图片尺寸
            /// </summary>
            private OrderProductImgSizes _orderProductImgSize;

            private ProductPictureSize _orderPictureSize;

            private OrderSortFiled _orderSortFiled;

            private DefaultDeclare _declareSetting;
            /// <summary>
            /// 货名设置
            /// </summary>
            private LogisticsShowType _SelectedLogisticsShowType;
            /// <summary>
            /// 存档设置
            /// </summary>
            private SeparateOrderTime _selectedArchiveTime;

            private MergeProductEnum _mergeProduct;

            /// <summary>
            /// This bool, not _mergeProduct, decides what save writes to the setting.
            /// </summary>
            private bool _isMergeProduct;

            /// <summary>
            /// Kept in step with _InfringementOfWord by the InfringementOfWordCheck setter.
            /// </summary>
            private bool _infringementOfWordCheck;

            /// <summary>
            /// 阿里侵权关键词
            /// </summary>
            private InfringementOfWordEnum _InfringementOfWord;

            private CallAndPhone _callAndPhoneSetting;

            private bool _isAddPhoneCountry;

            private ProductSourceView _productSourceViewSetting;

            private bool _autoPrintMarkForm;

            private bool _autoQuickLogisticMessage;

            private bool _includeRiskControlForWaitSend;

            private bool _isVisibilitySalesReturnForWaitSend;

            private bool _isVisibilityFreezeForWaitSend;

            private bool _isFilterWarehouse;

            private bool _isOpenWarehouse;

            private bool _isPayAmountSubmit;
            private bool _isVisibilityVirtualDeliver;
            private bool _isVisibilitySalesReturn;

            private int _warnningFate;

            private bool _isWarnning;

            /// <summary>
            /// 订单页面是否可以合并标记
            /// </summary>
            private bool _isMergeableMark;

            private bool _iSAbnormalNameMark;

            private bool _isZipAbnormalMark;
            private bool _isAddressMark;

            private bool isSelectGroup;
            private ProductPictureSize _pictureSize;
            private string _minPrice;
            private bool _isMinPrice;
            private bool _isSyncOrder;
            private MSHighSpeedDownloadOrderSettingViews _downloadOrderSetting;
        }
        #endregion


    }
}
