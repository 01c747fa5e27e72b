/*
 * A WPF view model for the dialog that creates or edits an Ali logistics rule: an order filter
 * (order total and shipping-cost ranges, countries, order marks, store codes, appointed logistics)
 * plus the platform logistics way, tracking URL and remark. The constructor builds empty
 * collections, then either loads them from an existing rule's JSON filter and its child
 * UcLogisticParmAndWayViewModel, or selects a default platform logistics way. Commands edit the
 * collections through selection dialogs, and IDataErrorInfo validates the range and required
 * fields for binding. SaveRule writes the collections back into the filter, checks country limits
 * for some carriers, serializes everything into the rule and hands persistence to ThreadProxy. The
 * window closes through RequestClose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using Newtonsoft.Json;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.BLL;
using System.Windows.Controls;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Derives from LogisticsRule and uses its OnPropertyChanged to notify bindings; the
    /// IDataErrorInfo members below supply the per-field messages shown next to inputs.
    /// </summary>
    public class FrmLogisticsRuleDetailViewModel : LogisticsRule, IDataErrorInfo
    {

        /// <summary>
        /// Child view model for the carrier company and its submit/print parameters. SaveRule also
        /// checks its Error, and its ConvertToLogisticsRule produces the rule object that is
        /// finally saved.
        /// </summary>
        private UcLogisticParmAndWayViewModel _ucLogisticParmAndWayViewModel;
        public UcLogisticParmAndWayViewModel UcLogisticParmAndWayViewModel
        {
            get
            {
                return _ucLogisticParmAndWayViewModel;
            }
            set
            {
                if (_ucLogisticParmAndWayViewModel != value)
                {
                    _ucLogisticParmAndWayViewModel = value;
                    this.OnPropertyChanged("UcLogisticParmAndWayViewModel");
                }
            }
        }
        /// <summary>
        /// Raised by CancelCommand, which checks it for null first, and by the save callback after
        /// a successful save, which does not check.
        /// </summary>
        public event Action RequestClose;
        /// <summary>
        /// Starts as a fresh AliOrderFilterRule and is replaced by the deserialized filter when an
        /// existing rule is edited. The four range properties read and write its TotalAmount and
        /// ShippingCosts directly, and SaveRule serializes it back into the rule.
        /// </summary>
        public AliOrderFilterRule AliOrderFilterRule { get; private set; }
        /// <summary>
        /// Filled once in the constructor with only the IsSystem logistics ways; PlatformLogistics
        /// is chosen from this list.
        /// </summary>
        public ObservableCollection<MemberAliLogisticsWay> PlatformLogisticsList { get; private set; }
        /// <summary>
        /// Both the min and max notifications are raised so the paired validation refreshes. For
        /// example, with max at 30, setting min to 50 makes both the min and the max cross-check
        /// messages appear at once.
        /// </summary>
        public double? TotalAmountMinValue
        {
            get
            {
                return AliOrderFilterRule.TotalAmount.MinValue;
            }
            set
            {
                AliOrderFilterRule.TotalAmount.MinValue = value;
                this.OnPropertyChanged("TotalAmountMinValue");
                this.OnPropertyChanged("TotalAmountMaxValue");
            }
        }
        /// <summary>
        /// Same paired notification as the min setter, so fixing one side clears the other side's
        /// message.
        /// </summary>
        public double? TotalAmountMaxValue
        {
            get
            {
                return AliOrderFilterRule.TotalAmount.MaxValue;
            }
            set
            {
                AliOrderFilterRule.TotalAmount.MaxValue = value;
                this.OnPropertyChanged("TotalAmountMaxValue");
                this.OnPropertyChanged("TotalAmountMinValue");
            }
        }
        /// <summary>
        /// Shipping-cost counterpart of the total-amount range, with the same paired notifications.
        /// </summary>
        public double? ShippingCostsMinValue
        {
            get
            {
                return AliOrderFilterRule.ShippingCosts.MinValue;
            }
            set
            {
                AliOrderFilterRule.ShippingCosts.MinValue = value;
                this.OnPropertyChanged("ShippingCostsMinValue");
                this.OnPropertyChanged("ShippingCostsMaxValue");
            }
        }
        public double? ShippingCostsMaxValue
        {
            get
            {
                return AliOrderFilterRule.ShippingCosts.MaxValue;
            }
            set
            {
                AliOrderFilterRule.ShippingCosts.MaxValue = value;
                this.OnPropertyChanged("ShippingCostsMaxValue");
                this.OnPropertyChanged("ShippingCostsMinValue");
            }
        }

        private MemberAliLogisticsWay _platformLogistics;
        /// <summary>
        /// Also decides whether a tracking URL is required, which in turn drives the TrackingURL
        /// validation.
        /// </summary>
        public MemberAliLogisticsWay PlatformLogistics
        {
            get
            {
                return _platformLogistics;
            }
            set
            {
                if (_platformLogistics != value)
                {
                    _platformLogistics = value;
                    this.OnPropertyChanged("PlatformLogistics");
                    // HasTrackingURL becomes true only when ServiceName starts with "other",
                    // ignoring case (IndexOf returns 0). For example "Other_Express" gives true
                    // and "xOther" gives false.
                    this.HasTrackingURL = _platformLogistics.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0;
                }
            }
        }

        private bool _hasTrackingURL = false;
        /// <summary>
        /// Drives the TrackingURL rule in the indexer: the URL is required only while this is true.
        /// </summary>
        public bool HasTrackingURL
        {
            get
            {
                return _hasTrackingURL;
            }
            set
            {
                if (_hasTrackingURL != value)
                {
                    _hasTrackingURL = value;
                    this.OnPropertyChanged("HasTrackingURL");
                    // TrackingURL is re-announced so that its validation message updates when the
                    // requirement switches on or off.
                    this.OnPropertyChanged("TrackingURL");
                }
            }
        }

        private string _trackingURL;
        /// <summary>
        /// Loaded from the child view model's PlatformTrackingWebsite and written to
        /// rule.PlatformTrackingWebsite on save.
        /// </summary>
        public string TrackingURL
        {
            get
            {
                return _trackingURL;
            }
            set
            {
                if (_trackingURL != value)
                {
                    _trackingURL = value;
                    this.OnPropertyChanged("TrackingURL");
                }
            }
        }

        private string _logisticsRemark;
        /// <summary>
        /// Loaded from the child view model's PlatformLogisticsRemark and written to
        /// rule.PlatformLogisticsRemark on save.
        /// </summary>
        public string LogisticsRemark
        {
            get
            {
                return _logisticsRemark;
            }
            set
            {
                if (_logisticsRemark != value)
                {
                    _logisticsRemark = value;
                    this.OnPropertyChanged("LogisticsRemark");
                }
            }
        }

        private bool IsWaiting = false;
        public bool IsWaitting
        {
            get
            {
                return IsWaiting;
            }
            set
            {
                if (IsWaiting != value)
                {
                    IsWaiting = value;
                    this.OnPropertyChanged("IsWaitting");
                }
            }
        }


        private ICommand _saveRuleCommand;
        /// <summary>
        /// 增加规则
        /// </summary>
        public ICommand SaveRuleCommand
        {
            get
            {
                // Created lazily once. Any exception thrown inside SaveRule is shown in full,
                // stack trace included. Failures during the later persistence step come back
                // through SaveOrUpdateRuleBackCall instead.
                return _saveRuleCommand ?? (_saveRuleCommand = new DelegateCommand
                 {
                     ExecuteCommand = (x) =>
                     {
                         try
                         {
                             SaveRule();

                         }
                         catch (Exception ex)
                         {
                             MessageBoxHelper.ShowDialogMessage(ex.ToString()); ;
                         }
                     }
                 });
            }
        }
        ///取消
        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // Closes without saving. Edits already made to the collections stay only in this
                // view model.
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        if (RequestClose != null)
                        {
                            RequestClose();
                        }
                    }
                });
            }
        }

        private ICommand _removeCommand;
        /// <summary>
        /// 移除
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                return _removeCommand ?? (_removeCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        // The parameter is the StackPanel of the item being removed. Its
                        // DataContext type picks the collection: CountryCode goes to
                        // FilterCountries, MemberMark to Marks, MemberAliLogisticsWay to
                        // AppointedLogisticsList, and string to StoreCodes. Any other parameter is
                        // ignored.
                        StackPanel stackpanel = x as StackPanel;
                        if (stackpanel != null)
                        {
                            if (stackpanel.DataContext is CountryCode)
                            {
                                CountryCode remainCountryCode = stackpanel.DataContext as CountryCode;
                                FilterCountries.Remove(remainCountryCode);
                            }
                            if (stackpanel.DataContext is MemberMark)
                            {
                                MemberMark remarkMark = stackpanel.DataContext as MemberMark;
                                Marks.Remove(remarkMark);
                            }
                            if (stackpanel.DataContext is MemberAliLogisticsWay)
                            {
                                MemberAliLogisticsWay remarkMark = stackpanel.DataContext as MemberAliLogisticsWay;
                                AppointedLogisticsList.Remove(remarkMark);
                            }
                            if (stackpanel.DataContext is string)
                            {
                                this.StoreCodes.Remove(stackpanel.DataContext.ToString());
                            }
                        }
                    }
                });
            }
        }

        private ICommand _addCountryCommand;
        /// <summary>
        /// 增加国家
        /// </summary>
        public ICommand AddCountryCommand
        {
            get
            {
                return _addCountryCommand ?? (_addCountryCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        // The dialog receives the current list. On OK the whole collection is
                        // replaced by a new instance, so the setter notifies bindings. On cancel
                        // nothing changes.
                        var dialog = new SelectCountry(FilterCountries);
                        if (dialog.ShowDialog() == true)
                        {
                            FilterCountries = new ObservableCollection<CountryCode>(dialog.CountryList);
                        }
                    }
                });
            }
        }

        private ICommand _removeAllCountrysCommand;
        /// <summary>
        /// 移除全部国家
        /// </summary>
        public ICommand RemoveAllCountrysCommand
        {
            get
            {
                return _removeAllCountrysCommand ?? (_removeAllCountrysCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        // Clears the existing instance, and ObservableCollection raises its own
                        // change notification.
                        FilterCountries.Clear();
                    }
                });
            }
        }

        private ICommand _addMarkCommand;
        /// <summary>
        /// 增加标记
        /// </summary>
        public ICommand AddMarkCommand
        {
            get
            {
                return _addMarkCommand ?? (_addMarkCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        // Marks are offered for AppContext.CurrentShop. The chosen set replaces
                        // the current marks rather than being merged with them.
                        var window = new SelectMarks(AppContext.CurrentShop, true, false, null) { Title = "请选择将要筛选的标记" };
                        var dialogResult = window.ShowDialog();
                        if (dialogResult == true)
                        {
                            Marks = new ObservableCollection<MemberMark>(window.GetSelectedMarks());
                        }
                    }
                });
            }
        }

        private ICommand _removeAllMarksCommand;
        /// <summary>
        /// 移除所有标记
        /// </summary>
        public ICommand RemoveAllMarksCommand
        {
            get
            {
                return _removeAllMarksCommand ?? (_removeAllMarksCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        Marks.Clear();
                    }
                });
            }
        }

        private ICommand _addStoreCodeCommand;
        /// <summary>
        /// 增加商家编码
        /// </summary>
        public ICommand AddStoreCodeCommand
        {
            get
            {
                return _addStoreCodeCommand ?? (_addStoreCodeCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        var input = string.Empty;
                        // The input is split on both CR and LF with empty entries removed, so
                        // Windows and Unix line breaks both give one code per line. Entries are
                        // not trimmed, so " A" and "A" stay distinct.
                        if (InputDialog.ShowInputDialog("请输入商家编码(每个单独一行)", true, ref input))
                        {
                            var codes = input.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var item in codes)
                            {
                                // Duplicates are skipped both against earlier codes and within the
                                // same input, because Contains sees items added earlier in the
                                // loop. For example, input "A\nB\nA" adds only A and B.
                                if (!StoreCodes.Contains(item))
                                {
                                    this.StoreCodes.Add(item);
                                }
                            }
                        }
                    }
                });
            }
        }

        private ICommand _removeAllStoreCodesCommand;
        /// <summary>
        /// 移除所有商家编码
        /// </summary>
        public ICommand RemoveAllStoreCodesCommand
        {
            get
            {
                return _removeAllStoreCodesCommand ?? (_removeAllStoreCodesCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        this.StoreCodes.Clear();
                    }
                });
            }
        }


        private ICommand _addAppointedLogisticsCommand;
        /// <summary>
        /// 增加指定物流
        /// </summary>
        public ICommand AddAppointedLogisticsCommand
        {
            get
            {
                return _addAppointedLogisticsCommand ?? (_addAppointedLogisticsCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        // Same replace-on-OK pattern as the country dialog. The selection is later
                        // saved by DisplayName.
                        var window = new SelectLogistics(AppointedLogisticsList);
                        var dialogResult = window.ShowDialog();
                        if (dialogResult == true)
                        {
                            AppointedLogisticsList = new ObservableCollection<MemberAliLogisticsWay>(window.LogisticsList);
                        }
                    }
                });
            }
        }

        private ICommand _removeAllAppointedLogisticsCommand;
        /// <summary>
        /// 移除所有指定物流
        /// </summary>
        public ICommand RemoveAllAppointedLogisticsCommand
        {
            get
            {
                return _removeAllAppointedLogisticsCommand ?? (_removeAllAppointedLogisticsCommand = new DelegateCommand
                {
                    ExecuteCommand = (x) =>
                    {
                        AppointedLogisticsList.Clear();
                    }
                });
            }
        }

        /// <summary>
        /// The collection properties below are replaced wholesale by the Add dialogs and cleared in
        /// place by the RemoveAll commands. The setters notify only when the instance changes.
        /// </summary>
        private ObservableCollection<CountryCode> _filterCountries;

        public ObservableCollection<CountryCode> FilterCountries
        {
            get
            {
                return _filterCountries;
            }
            set
            {
                if (_filterCountries != value)
                {
                    _filterCountries = value;
                    this.OnPropertyChanged("FilterCountries");
                }
            }
        }

        private ObservableCollection<MemberMark> _marks;

        public ObservableCollection<MemberMark> Marks
        {
            get
            {
                return _marks;
            }
            set
            {
                if (_marks != value)
                {
                    _marks = value;
                    this.OnPropertyChanged("Marks");
                }
            }
        }

        private ObservableCollection<string> _storeCodes;

        public ObservableCollection<string> StoreCodes
        {
            get
            {
                return _storeCodes;
            }
            set
            {
                if (_storeCodes != value)
                {
                    _storeCodes = value;
                    this.OnPropertyChanged("StoreCodes");
                }
            }
        }


        private ObservableCollection<MemberAliLogisticsWay> _appointedLogisticsList;

        public ObservableCollection<MemberAliLogisticsWay> AppointedLogisticsList
        {
            get
            {
                return _appointedLogisticsList;
            }
            set
            {
                if (_appointedLogisticsList != value)
                {
                    _appointedLogisticsList = value;
                    this.OnPropertyChanged("AppointedLogisticsList");
                }
            }
        }


        /// <summary>
        /// Joins the messages for six properties, one per line, skipping blank ones. The result is
        /// an empty string when every check passes, and SaveRule relies on that.
        /// </summary>
        public string Error
        {
            get
            {
                string[] userMessage = { this["TotalAmountMinValue"], this["TotalAmountMaxValue"], this["ShippingCostsMinValue"], this["ShippingCostsMaxValue"], this["PlatformLogistics"], this["TrackingURL"] };
                return string.Join(Environment.NewLine, userMessage.Where<string>(e => { return !string.IsNullOrWhiteSpace(e); }));
            }
        }

        /// <summary>
        /// Returns an empty string for a valid value or for any property name not listed here.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "TotalAmountMaxValue":
                        // The maximum order total must be strictly positive while the minimum may
                        // be zero. Range cross-checks run only when both values are set; for
                        // example max 20 with min 30 gives the "max below min" message.
                        if (TotalAmountMaxValue != null && TotalAmountMaxValue.Value <= 0)
                            return "最大价格必须大于零";
                        if (TotalAmountMaxValue != null && TotalAmountMinValue != null && TotalAmountMaxValue < TotalAmountMinValue)
                            return "最大价格不能小于最小价格";
                        break;
                    case "TotalAmountMinValue":
                        // A comparison between double? values is false when either side is null,
                        // so the second check only triggers when both bounds are set.
                        if (TotalAmountMinValue != null && TotalAmountMinValue < 0)
                            return "最小价格必须大于或等于零";
                        if (TotalAmountMaxValue != null && TotalAmountMaxValue < TotalAmountMinValue)
                            return "最小价格不能大于最大价格";
                        break;
                    case "ShippingCostsMaxValue":
                        // Unlike the order total, a maximum shipping cost of zero is accepted.
                        if (ShippingCostsMaxValue != null && ShippingCostsMaxValue < 0)
                            return "最大运费必须大于或等于零";
                        if (ShippingCostsMaxValue != null && ShippingCostsMinValue != null && ShippingCostsMaxValue < ShippingCostsMinValue)
                            return "最大运费不能小于最小价格";
                        break;
                    case "ShippingCostsMinValue":
                        if (ShippingCostsMinValue != null && ShippingCostsMinValue < 0)
                            return "最小运费必须大于或等于零";
                        if (ShippingCostsMaxValue != null && ShippingCostsMaxValue < ShippingCostsMinValue)
                            return "最小运费不能大于最大价格";
                        break;
                    case "PlatformLogistics":
                        if (PlatformLogistics == null)
                            return "物流方式不能为空";
                        break;
                    case "TrackingURL":
                        // The URL is required only while HasTrackingURL is true, meaning the
                        // selected way's ServiceName starts with "other".
                        if (HasTrackingURL == true)
                        {
                            if (string.IsNullOrWhiteSpace(TrackingURL))
                                return "物流追踪地址不能为空";
                        }
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The collections are created first so that the loading steps and the commands always have
        /// instances to add to.
        /// </summary>
        public FrmLogisticsRuleDetailViewModel(Dispatcher dispatcher, ShopType shopType, LogisticsRule rule)
        {
            FilterCountries = new ObservableCollection<CountryCode>();
            Marks = new ObservableCollection<MemberMark>();
            StoreCodes = new ObservableCollection<string>();
            AppointedLogisticsList = new ObservableCollection<MemberAliLogisticsWay>();

            PlatformLogisticsList = new ObservableCollection<MemberAliLogisticsWay>();
            LogisticsBLL.EnsureInstance().Logisticses.Where(p => p.IsSystem).ToList().ForEach(p => PlatformLogisticsList.Add(p));

            this.AliOrderFilterRule = new AliOrderFilterRule();
            if (rule != null)
            {
                LogisticsRule r = rule as LogisticsRule;
                // The stored filter is JSON, and it replaces the default AliOrderFilterRule. The
                // loops below read the same Items formats that SaveRule writes back.
                this.AliOrderFilterRule = JsonConvert.DeserializeObject<AliOrderFilterRule>(r.OrderFilterRule);
                // Country items are codes, resolved to CountryCode objects through the
                // CountryCodeBll indexer.
                AliOrderFilterRule.Country.Items.ToList().ForEach(p => FilterCountries.Add(CountryCodeBll.EnsureInstance()[p]));
                AliOrderFilterRule.OrderMark.Items.ToList().ForEach(p =>
                {
                    // Mark items are SeqId strings. Each is parsed with int.Parse, which throws on
                    // non-numeric text, and the parsed value is matched against
                    // MarkBLL.Instance.Items.
                    var mark = MarkBLL.Instance.Items.FirstOrDefault(mark1 => mark1.SeqId == int.Parse(p));
                    Marks.Add(mark);
                });

                // Appointed logistics are matched by DisplayName against AllLogisticses, not only
                // the system ones. A name with no match is left out of the list.
                List<MemberAliLogisticsWay> logistics = LogisticsBLL.EnsureInstance().AllLogisticses.ToList();
                AliOrderFilterRule.AppointedLogistics.Items.ToList().ForEach(p =>
                {
                    var logis = logistics.FirstOrDefault(m => m.DisplayName == p);
                    if (logis != null)
                    {
                        AppointedLogisticsList.Add(logis);
                    }
                });

                AliOrderFilterRule.StoreCode.Items.ToList().ForEach(p => StoreCodes.Add(p));

                // The child view model loads the carrier part from the same rule. Its remark and
                // tracking website are then copied into this view model's own properties.
                UcLogisticParmAndWayViewModel = new UcLogisticParmAndWayViewModel(dispatcher, shopType, r);
                LogisticsRemark = UcLogisticParmAndWayViewModel.PlatformLogisticsRemark;
                TrackingURL = UcLogisticParmAndWayViewModel.PlatformTrackingWebsite;

                // Selects the platform way whose ServiceName equals the stored one. If several
                // match, the last one wins. If none match, the property stays null and validation
                // reports it as required.
                foreach (var item in PlatformLogisticsList)
                {
                    if (item.ServiceName == UcLogisticParmAndWayViewModel.PlatformLogisticsWay)
                    {
                        PlatformLogistics = item;
                    }
                }
            }
            else
            {
                // A new rule gets an empty child view model, and the first system logistics way is
                // selected by default.
                UcLogisticParmAndWayViewModel = new UcLogisticParmAndWayViewModel(dispatcher, shopType, null);
                PlatformLogistics = PlatformLogisticsList.FirstOrDefault();
            }

        }

        /// <summary>
        /// 保存或更新规则
        /// </summary>
        private void SaveRule()
        {
            // Error is a string, so Count() counts its characters. Any message from this view
            // model or from the child blocks saving, and both texts are shown together.
            if (Error.Count() > 0 || UcLogisticParmAndWayViewModel.Error.Count() > 0)
            {
                MessageBoxHelper.ShowDialogMessage(Error.ToString() + Environment.NewLine + UcLogisticParmAndWayViewModel.Error.ToString());
                return;
            }
            // Writes the collections back into the filter in the formats the constructor reads:
            // country codes, logistics display names, mark SeqIds as strings, and raw store codes.
            AliOrderFilterRule.Country.Items = FilterCountries.Select(p => p.Code).ToArray();
            AliOrderFilterRule.AppointedLogistics.Items = AppointedLogisticsList.Select(p => p.DisplayName).ToArray();
            AliOrderFilterRule.OrderMark.Items = Marks.Select(p => p.SeqId.ToString()).ToArray();
            AliOrderFilterRule.StoreCode.Items = StoreCodes.ToArray();

            var rule = UcLogisticParmAndWayViewModel.ConvertToLogisticsRule();

            // This check runs after Country.Items has been refreshed from FilterCountries, because
            // it reads those items. A true result means a message was shown and nothing is saved.
            if (SpecialLogisticsDeal(AliOrderFilterRule, UcLogisticParmAndWayViewModel.Company)) return;

            // The filter, submit parameters and print parameters are each stored as JSON text on
            // the rule.
            rule.OrderFilterRule = JsonConvert.SerializeObject(AliOrderFilterRule);
            rule.LogisticsSubmitParameter = JsonConvert.SerializeObject(UcLogisticParmAndWayViewModel.LogisticsParameter);
            rule.LogisticsPrintParameter = JsonConvert.SerializeObject(UcLogisticParmAndWayViewModel.PrintParameter);
            rule.UpdateTime = DateTime.Now;
            rule.LogisticsCompany = (int)UcLogisticParmAndWayViewModel.Company;
            rule.PlatformLogisticsRemark = this.LogisticsRemark;
            // PlatformLogistics is known to be set here, because validation above rejects a null
            // value.
            rule.PlatformLogisticsWay = this.PlatformLogistics.ServiceName;
            rule.PlatformTrackingWebsite = this.TrackingURL;

            // SaveOrUpdateRule is passed the rule through ThreadProxy.Execute, and
            // SaveOrUpdateRuleBackCall receives its outcome, including any error.
            ThreadProxy.Execute<LogisticsRule, bool>(SaveOrUpdateRule, rule, SaveOrUpdateRuleBackCall, null);
        }

        private bool SaveOrUpdateRule(LogisticsRule rule)
        {
            try
            {
                // A positive SeqId marks an existing rule, which is updated. Otherwise the rule is
                // inserted as an Ali rule with a creation time, and counts as saved only when
                // InsertRule returns 1.
                if (rule.SeqId > 0)
                {
                    return ApiClient.GetLogisticsClient().UpdateRule(rule);
                }

                rule.ShopType = ShopType.Ali;
                rule.CreateTime = DateTime.Now;

                return ApiClient.GetLogisticsClient().InsertRule(rule) == 1;
            }
            catch (Exception ex)
            {
                // Rethrows with only the original message, so the callback shows that text rather
                // than the exception type or stack.
                throw new Exception(ex.Message);
            }
        }

        private void SaveOrUpdateRuleBackCall(ThreadProxyCallbackResult result)
        {
            // On error the message is shown and the window stays open for another attempt. On
            // success RequestClose is raised.
            if (result.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(result.Error.Message);
                return;
            }
            RequestClose();
        }

        /// <summary>
        /// 特殊物流处理
        /// </summary>
        /// <param name="aliOrderFilterRule"></param>
        /// <param name="company"></param>
        /// <returns></returns>
        private bool SpecialLogisticsDeal(Entity.AliOrderFilterRule aliOrderFilterRule, LogisticsCompany company)
        {
            // Returns true when the chosen company does not allow the filter's countries; the
            // caller then stops saving. For CPacket and DutchWebsterChange, at least one country
            // is required and each code must equal "RU", ignoring case. For CPacketSubmit, at
            // least one country is required and each code must be found, case-sensitively, by
            // Contains in the text "RU,UA,BY". Every other company passes.
            switch (company)
            {
                case JSON.GTA.Logistics.LogisticsCompany.CPacket:
                    if (aliOrderFilterRule.Country == null || AliOrderFilterRule.Country.Items.Length < 1)
                    {
                        MessageBoxHelper.ShowDialogMessage(string.Format("{0}仅支持俄罗斯的订单", DisplayHelper.GetDisplayName(company)));
                        return true;
                    }
                    foreach (var item in aliOrderFilterRule.Country.Items)
                    {
                        if (item.ToUpper() != "RU")
                        {
                            MessageBoxHelper.ShowDialogMessage(string.Format("{0}仅支持俄罗斯的订单", DisplayHelper.GetDisplayName(company)));
                            return true;
                        }
                    }
                    break;
                case JSON.GTA.Logistics.LogisticsCompany.CPacketSubmit:
                    if (aliOrderFilterRule.Country == null || AliOrderFilterRule.Country.Items.Length < 1)
                    {
                        MessageBoxHelper.ShowDialogMessage("俄速通仅支持俄罗斯、白俄罗斯和乌克兰的订单！");
                        return true;
                    }
                    var countryCodes = "RU,UA,BY";
                    foreach (var item in aliOrderFilterRule.Country.Items)
                    {
                        if (!countryCodes.Contains(item))
                        {
                            MessageBoxHelper.ShowDialogMessage("俄速通仅支持俄罗斯、白俄罗斯和乌克兰的订单！");
                            return true;
                        }
                    }
                    break;
                case JSON.GTA.Logistics.LogisticsCompany.DutchWebsterChange:
                    if (aliOrderFilterRule.Country == null || AliOrderFilterRule.Country.Items.Length < 1)
                    {
                        MessageBoxHelper.ShowDialogMessage(string.Format("{0}仅支持俄罗斯的订单", DisplayHelper.GetDisplayName(company)));
                        return true;
                    }
                    foreach (var item in aliOrderFilterRule.Country.Items)
                    {
                        if (item.ToUpper() != "RU")
                        {
                            MessageBoxHelper.ShowDialogMessage(string.Format("{0}仅支持俄罗斯的订单", DisplayHelper.GetDisplayName(company)));
                            return true;
                        }
                    }
                    break;
                default:
                    return false;
            }
            return false;
        }
    }
}
