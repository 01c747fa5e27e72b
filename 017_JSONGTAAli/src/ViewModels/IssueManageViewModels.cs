/*
 * Holds the state and commands behind a screen for managing Ali issue records: loading and
 * downloading them, deleting, exporting, counting per category and filtering what is shown. The
 * loaded issues live in the shared IssueOrderBLL's Items collection. ReCount and Filter both read
 * that collection through SearchValue, the selected IssueCategory and the selected saved filter
 * from IssueFilterBLL. SearchInfo parses keyword and date input into private fields only when
 * Search succeeds, and Filter then reads those fields. Each SearchOption subclass turns a keyword
 * into one kind of match, and the fuzzy option ORs their static substring matchers together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// View model raising INotifyPropertyChanged for every bindable property it changes; a bound
    /// view is expected to call Filter per item and ReCount refreshes the per-category counts.
    /// </summary>
    public class IssueManageViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared instance created eagerly when the class is first used; CreateInstance hands it
        /// out.
        /// </summary>
        private static IssueManageViewModels _instance = new IssueManageViewModels();
        private Entity.IssueFilter _filter = null;
        public Entity.IssueFilterBLL filterBll { get; private set; }
        /// <summary>
        /// Returns the shared instance, creating a new one under the lock only if the field is
        /// null; the constructor stays public, so separate instances can still be built directly.
        /// </summary>
        public static IssueManageViewModels CreateInstance()
        {
            lock (_instance)
            {
                if (_instance == null)
                {
                    _instance = new IssueManageViewModels();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Builds the search state, takes the shared issue BLL, creates one category per
        /// CategoryName value and wires the saved-filter BLL before choosing the first saved
        /// filter.
        /// </summary>
        public IssueManageViewModels()
        {
            SearchValue = new SearchInfo();
            _issueBll = IssueOrderBLL.CreateInstance();
            Categories = IssueCategory.CreateCategory();
            // The initial category is the refund-confirmation one; First throws if CreateCategory
            // ever stops producing it.
            SelectedCategory = Categories.First(c => c.CategoryName == CategoryName.WAIT_SELLER_CONFIRM_REFUND);
            // Only shops whose type is Ali are kept, copied into a new observable collection at
            // construction time.
            Shops = new ObservableCollection<OnlineShop>(AppContext.AssociatedShops.WhereForThread(s => s.ShopType == ShopType.Ali));
            filterBll = Entity.IssueFilterBLL.Create();
            // Subscribed before the first filter is selected, so later changes in the filter BLL
            // re-select the current filter by id.
            filterBll.FilterConditionsChanged += FilterBll_FilterConditionsChanged;
            // Null when no saved filters exist; Filter then passes null to FilterIssueInfo.
            SelectFilterItem = filterBll.Filters.FirstOrDefault();
        }
        /// <summary>
        /// Re-selects a saved filter after the filter BLL reports a change, falling back to the
        /// first filter if the id is not found or no id was given.
        /// </summary>
        void FilterBll_FilterConditionsChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                // The sender must be a boxed Guid; any other non-null object makes this unboxing
                // cast throw.
                var model = (Guid)sender;
                SelectFilterItem = filterBll.Filters.FirstOrDefault(i => i.Id == model);
            }
            // Covers both a null sender and an id that no longer exists, e.g. after the selected
            // filter was removed.
            if (SelectFilterItem == null)
            {
                SelectFilterItem = filterBll.Filters.FirstOrDefault();
            }
        }
        public IssueOrderBLL _issueBll { get; private set; }
        /// <summary>
        /// Loads the issue list through the BLL and returns it without storing it; EndInitialize
        /// accepts that array and installs it as Items.
        /// </summary>
        public Entity.AliIssueInfo[] BeginInitialize()
        {
            try
            {
                IsWaiting = true;
                WaitMessage = Lang.InitializingMessage;
                return _issueBll.BeginInitialize(); ;
            }
            finally
            {
                // Runs even when the BLL call throws, so the wait indicator never stays on after a
                // failed load.
                IsWaiting = false;
            }
        }
        /// <summary>
        /// Replaces Items with a new collection holding the given issues, or an empty one for null,
        /// then refreshes the category counts.
        /// </summary>
        public void EndInitialize(Entity.AliIssueInfo[] issueInfos)
        {
            if (issueInfos != null)
            {
                _issueBll.Items = new ObservableCollection<AliIssueInfo>(issueInfos);
            }
            else
            {
                _issueBll.Items = new ObservableCollection<AliIssueInfo>();
            }
            // Counts must be recomputed because the whole collection was replaced.
            ReCount();
        }
        /// <summary>
        /// Queues one background download of issues for the given shops and statuses; while
        /// IsDowmloading is true, further calls do nothing.
        /// </summary>
        public void Dowmload(OnlineShop[] shops, AliIssueStatusEnum[] issueStatus)
        {
            if (!IsDowmloading)
            {
                GTATask task = new GTATask(Lang.DownloadIssueing, new Action<OnlineShop[], AliIssueStatusEnum[], GTATask>(GetDownloadIssue), true, false, shops, issueStatus);
                TaskEngine.AddTask(task);
                // The completion handler clears IsDowmloading and recounts, which is what lets the
                // next download start.
                task.TaskCompleted += task_TaskCompleted;
                IsDowmloading = true;
            }
        }

        /// <summary>
        /// Task body: passes the shops, statuses, this view model's error callback and the task
        /// itself to the BLL's list download.
        /// </summary>
        void GetDownloadIssue(OnlineShop[] shops, AliIssueStatusEnum[] issueStatus, GTATask task)
        {
            _issueBll.DownloadIssueInfoList(shops, issueStatus, null, null, DownloadError, task);
        }
        /// <summary>
        /// Error callback handed to the BLL; each reported message is shown in its own message box.
        /// </summary>
        public void DownloadError(string content)
        {
            MessageBoxHelper.ShowMessage(content);
        }
        /// <summary>
        /// Runs when the download task finishes, re-enabling downloads and refreshing counts from
        /// whatever the BLL added to Items.
        /// </summary>
        void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsDowmloading = false;
            ReCount();
        }
        /// <summary>
        /// Downloads the given issues one by one; a failure stops the loop, leaving later issues
        /// undone, and is rethrown to the caller.
        /// </summary>
        public void DownloadSelect(AliIssueInfo[] issues)
        {
            try
            {
                for (int index = 0; index < issues.Length; index++)
                {
                    _issueBll.DownloadIssue(issues[index]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // In finally so the counts reflect any issues downloaded before a failure.
                ReCount();
            }
        }

        /// <summary>
        /// Raised with the newly selected filter as sender and null event arguments.
        /// </summary>
        public event EventHandler FilterItemChange = null;
        /// <summary>
        /// Selected saved filter used by Filter; setting a different value notifies bindings,
        /// raises FilterItemChange and records a filter-tab use.
        /// </summary>
        public Entity.IssueFilter SelectFilterItem
        {
            get { return _filter; }
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    OnPropertyChanged("SelectFilterItem");
                    if (FilterItemChange != null)
                    {
                        FilterItemChange(value, null);
                    }
                    // Recorded only when the value actually changes, not on repeated assignment of
                    // the same filter.
                    FunctionRecord.Current.Record(GtaFunctions.TabFilter);
                }
            }
        }


        private bool _isDowmloading = false;
        /// <summary>
        /// True from the moment a download task is queued until its completion handler runs;
        /// Dowmload and SelectedCategory both read it.
        /// </summary>
        public bool IsDowmloading
        {
            get { return _isDowmloading; }
            set
            {
                if (_isDowmloading != value)
                {
                    _isDowmloading = value;
                    OnPropertyChanged("IsDowmloading");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isWaiting = false;
        /// <summary>
        /// Drives the busy indicator; BeginInitialize sets it only for the duration of its own
        /// call.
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

        private string _waitMessage = null;
        /// <summary>
        /// Text shown with the busy indicator, updated by BeginInitialize and by DeleteIssues as
        /// progress.
        /// </summary>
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

        private Entity.AliIssueInfo _selectItem = null;
        /// <summary>
        /// Currently selected issue; a real change raises PropertyChanged and then
        /// SelectItemChanged carrying both new and old values.
        /// </summary>
        public Entity.AliIssueInfo SelectItem
        {
            get { return _selectItem; }
            set
            {
                if (_selectItem != value)
                {
                    var old = _selectItem;
                    _selectItem = value;
                    OnPropertyChanged("SelectItem");
                    OnSelectItemChanged(new ChangedEventArgs<AliIssueInfo>(value, old));
                }
            }
        }

        /// <summary>
        /// Finds the order linked to an issue, preferring the order BLL's loaded items and falling
        /// back to an online lookup.
        /// </summary>
        public Entity.AliOrder GetConnectionAliOrder(BLL.Order orderBLL, long orderId)
        {
            if (orderBLL.Items != null)
            {
                // Searches the locally loaded orders by order id first, avoiding a remote call
                // when the order is already present.
                var orderitem = orderBLL.Items.FirstOrDefaultForThread(p => p.OrderID == orderId);
                if (orderitem != null)
                {
                    return orderitem;
                }
            }

            // Reached when Items is null or holds no order with this id.
            return orderBLL.GetOnlineOrderForIssue(orderId);
        }

        /// <summary>
        /// Raises SelectItemChanged for subscribers; virtual so a subclass can react before or
        /// instead of the event.
        /// </summary>
        protected virtual void OnSelectItemChanged(ChangedEventArgs<AliIssueInfo> e)
        {
            if (SelectItemChanged != null)
            {
                SelectItemChanged(this, e);
            }
        }
        public event EventHandler<ChangedEventArgs<Entity.AliIssueInfo>> SelectItemChanged;

        private ObservableCollection<OnlineShop> _shops;
        /// <summary>
        /// Ali shops available for selection, filled once in the constructor.
        /// </summary>
        public ObservableCollection<OnlineShop> Shops
        {
            get { return _shops; }
            set
            {
                if (_shops != value)
                {
                    _shops = value;
                    OnPropertyChanged("Shops");
                }
            }
        }

        /// <summary>
        /// Category tabs with their counts; the array order comes from
        /// IssueCategory.CreateCategory.
        /// </summary>
        public IssueCategory[] Categories { get; private set; }

        private IssueCategory _selectedCategory;
        /// <summary>
        /// Category used by Filter; changing it raises PropertyChanged and SelectCategoryChanged,
        /// and recounts only while a download is running.
        /// </summary>
        public IssueCategory SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                if (_selectedCategory != value)
                {
                    var old = _selectedCategory;
                    _selectedCategory = value;
                    OnPropertyChanged("SelectedCategory");
                    OnSelectCategoryChanged(new ChangedEventArgs<IssueCategory>(value, old));
                    // During a download Items keeps growing, so the counts are refreshed on a tab
                    // switch as well as when the task completes.
                    if (this.IsDowmloading)
                    {
                        ReCount();
                    }
                }
            }
        }


        protected virtual void OnSelectCategoryChanged(ChangedEventArgs<IssueCategory> e)
        {
            if (SelectCategoryChanged != null)
            {
                SelectCategoryChanged(this, e);
            }
        }
        public event EventHandler<ChangedEventArgs<IssueCategory>> SelectCategoryChanged;

        /// <summary>
        /// 获取订单查询信息。
        /// </summary>
        public SearchInfo SearchValue { get; private set; }


        /// <summary>
        /// Recomputes the count on each category from the issues that pass the current search,
        /// ignoring the selected category and saved filter.
        /// </summary>
        public void ReCount()
        {
            // One slot per CategoryName value, 0 to 7; slot 7 holds the total for the ALL
            // category.
            int[] counts = new int[8];
            if (_issueBll.Items != null)
            {
                foreach (var item in _issueBll.Items)
                {
                    // Only the search text and dates limit the counts, so each tab shows how many
                    // of its issues match the current search.
                    if (SearchValue.Filter(item))
                    {
                        counts[7]++;
                        // The local status byte is used directly as the slot index, so counting
                        // relies on the status numbering lining up with CategoryName; e.g.
                        // statuses 1, 1 and 6 give slot 1 = 2, slot 6 = 1 and slot 7 = 3.
                        counts[(byte)item.IssueLocalStatus]++;
                    }
                }
            }
            // Copies each slot onto the category with the same numeric name; with the counts
            // above, the ALL tab shows 3.
            foreach (var item in this.Categories)
            {
                if (((int)item.CategoryName) < 8)
                {
                    item.Count = counts[(int)item.CategoryName];
                }
            }
        }

        /// <summary>
        /// 时间搜索类型。
        /// </summary>
        public IssueDateType[] SearchDateTypeItems
        {
            // Exposes the shared list of date types for binding, in declaration order.
            get { return SearchInfo.SearchDateTypeItems; }
        }

        /// <summary>
        /// Decides whether one item is shown: it must be an issue that passes the selected
        /// category, the applied search and the selected saved filter, checked in that order and
        /// stopping at the first failure.
        /// </summary>
        public bool Filter(object item)
        {
            var value = item as Entity.AliIssueInfo;
            return value != null && SelectedCategory.Filter(value) && SearchValue.Filter(value) && filterBll.FilterIssueInfo(value, SelectFilterItem);
        }


        /// <summary>
        /// Which timestamp of an issue the date range is compared against.
        /// </summary>
        public enum IssueDateType
        {
            [Display(Name = "创建时间")]
            CreateDate,
            [Display(Name = "修改时间")]
            ModifyDate,
        }

        /// <summary>
        /// Search input for the issue list; edits stay in the properties until Search copies a
        /// validated snapshot into private fields, and only that snapshot affects Filter.
        /// </summary>
        public class SearchInfo : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// Format written back into BeginDate and EndDate after a successful parse, so the text
            /// boxes show normalized values.
            /// </summary>
            public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

            string _keyword;
            /// <summary>
            /// Every value of IssueDateType, built once by reflection over the enum.
            /// </summary>
            public static readonly IssueDateType[] SearchDateTypeItems = Enum.GetValues(typeof(IssueDateType)).Cast<IssueDateType>().ToArray();
            /// <summary>
            /// 关键字。
            /// </summary>
            public string Keyword
            {
                get { return _keyword; }
                set
                {
                    if (_keyword != value)
                    {
                        _keyword = value;
                        OnPropertyChanged("Keyword");
                    }
                }
            }

            IssueDateType _dateType;
            /// <summary>
            /// 时间搜索类型。
            /// </summary>
            public IssueDateType DateType
            {
                get { return _dateType; }
                set
                {
                    if (_dateType != value)
                    {
                        _dateType = value;
                        OnPropertyChanged("DateType");
                    }
                }
            }

            string _beginDate;
            /// <summary>
            /// 开始时间
            /// </summary>
            public string BeginDate
            {
                get { return _beginDate; }
                set
                {
                    if (_beginDate != value)
                    {
                        _beginDate = value;
                        OnPropertyChanged("BeginDate");
                    }
                }
            }

            string _endDate;
            /// <summary>
            /// 结束时间。
            /// </summary>
            public string EndDate
            {
                get { return _endDate; }
                set
                {
                    if (_endDate != value)
                    {
                        _endDate = value;
                        OnPropertyChanged("EndDate");
                    }
                }
            }
            /// <summary>
            /// 搜索选项
            /// </summary>
            public SearchOption[] SearchOptionList { get; private set; }
            SearchOption _selectedOption;
            /// <summary>
            /// Search option whose Search and Filter are used; Reset selects the first entry of
            /// SearchOptionList.
            /// </summary>
            public SearchOption SelectedOption
            {
                get { return _selectedOption; }
                set
                {
                    if (_selectedOption != value)
                    {
                        _selectedOption = value;
                        OnPropertyChanged("SelectedOption");
                    }
                }
            }

            /// <summary>
            /// Creates the eight options with fuzzy search first and then applies the default state
            /// through Reset.
            /// </summary>
            public SearchInfo()
            {
                SearchOptionList = new SearchOption[]
                {
                    new FuzzySearchOption(),
                    new SearchOptionByIssueId(),
                    new SearchOptionByOrderID(),
                    new SearchOptionByChildOrderID(),
                    new SearchOptionByProductID(),
                    new SearchOptionBySkuID(),
                    new SearchOptionBuyerName(),
                    new SearchOptionCountry()
                };
                // Reset ends with Search, so a new instance already has a cleared snapshot with no
                // date bounds.
                this.Reset();
            }

            /// <summary>
            /// Restores fuzzy search, an empty keyword, modified-date searching and no date bounds,
            /// then applies them.
            /// </summary>
            public void Reset()
            {
                SelectedOption = SearchOptionList.FirstOrDefault();
                Keyword = string.Empty;
                DateType = IssueDateType.ModifyDate;
                BeginDate = null;
                EndDate = null;
                // Applying the cleared values resets the option's keyword and the date snapshot
                // used by Filter.
                Search();
            }

            /// <summary>
            /// Applies the current input if it validates: the option parses the keyword and the
            /// date fields are parsed into the snapshot; returns false and keeps the previous
            /// snapshot when validation fails.
            /// </summary>
            public bool Search()
            {
                // Error is non-empty when either date is unparsable or the begin date is later
                // than the end date.
                if (string.IsNullOrWhiteSpace(Error))
                {
                    // Only the selected option receives the keyword; other options keep whatever
                    // they parsed earlier.
                    SelectedOption.Search(Keyword);
                    _fDateType = DateType;
                    // An empty or unparsable begin date leaves the lower bound off rather than
                    // failing.
                    _fHasBeginDate = DateTime.TryParse(BeginDate, out _fBeginDate);
                    if (_fHasBeginDate)
                    {
                        // Reassigning the property raises PropertyChanged with the normalized
                        // text.
                        BeginDate = _fBeginDate.ToString(DateTimeFormat);
                    }
                    _fHasEndDate = DateTime.TryParse(EndDate, out _fEndDate);
                    if (_fHasEndDate)
                    {
                        EndDate = _fEndDate.ToString(DateTimeFormat);
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Snapshot taken by the last successful Search; Filter and CompareDate read only these
            /// fields, never the editable properties.
            /// </summary>
            private bool _fHasBeginDate;
            private bool _fHasEndDate;
            private IssueDateType _fDateType;
            private DateTime _fBeginDate;
            private DateTime _fEndDate;

            /// <summary>
            /// Passes an issue when it lies within the applied date range and matches the selected
            /// option.
            /// </summary>
            public bool Filter(Entity.AliIssueInfo value)
            {
                return value != null && CompareDate(value) && SelectedOption.Filter(value);
            }

            /// <summary>
            /// Chooses which timestamp to test; with no bound set, every issue passes regardless of
            /// its dates.
            /// </summary>
            private bool CompareDate(Entity.AliIssueInfo value)
            {
                bool result = true;
                if (_fHasBeginDate || _fHasEndDate)
                {
                    switch (_fDateType)
                    {
                        case IssueDateType.CreateDate:
                            result = CompareDate(value.GmtCreate);
                            break;
                        case IssueDateType.ModifyDate:
                            result = CompareDate(value.GmtModified);
                            break;
                        // Any date type other than the two declared ones excludes every issue
                        // while a bound is set.
                        default:
                            result = false;
                            break;
                    }
                }
                return result;
            }

            /// <summary>
            /// Inclusive range test against whichever bounds are set; a missing timestamp fails
            /// whenever at least one bound is set, because this overload is only called then.
            /// </summary>
            private bool CompareDate(DateTime? value)
            {
                if (value != null)
                {
                    // Written as a negated comparison so the nullable value is compared through
                    // lifted operators.
                    if (_fHasBeginDate && !(_fBeginDate <= value))
                    {
                        return false;
                    }
                    if (_fHasEndDate)
                    {
                        return _fEndDate >= value;
                    }
                    else
                    {
                        return true;
                    }
                }
                // Reached only for a null timestamp.
                return false;
            }

            /// <summary>
            /// Combined validation text for both date fields, empty entries dropped and the rest
            /// joined with newlines; Search requires it to be blank.
            /// </summary>
            public string Error
            {
                get
                {
                    // Reuses the per-field indexer so the rules live in one place; a begin date
                    // after the end date yields the same message from both fields, so it appears
                    // twice.
                    string[] keys = new string[] { this["BeginDate"], this["EndDate"] };
                    return string.Join(Environment.NewLine, keys.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// Per-field validation for data binding; only BeginDate and EndDate are checked and
            /// every other name returns an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    string result = string.Empty;
                    switch (columnName)
                    {
                        case "BeginDate":
                            if (!string.IsNullOrWhiteSpace(BeginDate))
                            {
                                DateTime beginDate;
                                if (DateTime.TryParse(BeginDate, out beginDate))
                                {
                                    DateTime endDate;
                                    if (DateTime.TryParse(EndDate, out endDate))
                                    {
                                        // Order is only checked when both dates parse; an
                                        // unparsable end date is reported by the EndDate entry
                                        // instead.
                                        if (beginDate > endDate)
                                        {
                                            return Lang.EndTimeMustBeGreaterThanStartTime;
                                        }
                                    }
                                }
                                else
                                {
                                    // The invalid-format message is formatted with the current
                                    // time as its argument.
                                    return string.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
                                }
                            }
                            break;
                        case "EndDate":
                            if (!string.IsNullOrWhiteSpace(EndDate))
                            {
                                DateTime endDate;
                                // An unparsable end date is reported before any order check.
                                if (!DateTime.TryParse(EndDate, out endDate))
                                {
                                    return string.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
                                }
                                DateTime beginDate;
                                // Begin and end may be equal; only a begin strictly later than the
                                // end is rejected.
                                if (DateTime.TryParse(BeginDate, out beginDate))
                                {
                                    if (beginDate > endDate)
                                    {
                                        return Lang.EndTimeMustBeGreaterThanStartTime;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    return result;
                }
            }
            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion
        }

        /// <summary>
        /// Base for one way of matching issues: Search parses and stores a keyword, Filter tests an
        /// issue against what was stored.
        /// </summary>
        public abstract class SearchOption
        {
            public string Name { get; private set; }
            public string ToolTip { get; private set; }
            /// <summary>
            /// Options that accept several values get a tooltip from Lang.SearchMessage formatted
            /// with the name; single-value options get a fixed prompt built from the name.
            /// </summary>
            public SearchOption(string name, bool isMultiple) : this(name, isMultiple ? string.Format(Lang.SearchMessage, name) : "请输入" + name) { }
            public SearchOption(string name, string toolTip)
            {
                this.Name = name;
                this.ToolTip = toolTip;
            }
            /// <summary>
            /// Splits the keyword and keeps the parts that parse as long; e.g. "123, 456；abc" gives
            /// [123, 456], while "abc" alone gives null.
            /// </summary>
            protected long[] GetNumberArray(string keyword)
            {
                string[] values = GetStringArray(keyword);
                if (values != null)
                {
                    List<long> numbers = new List<long>();
                    long number;
                    foreach (string value in values)
                    {
                        if (long.TryParse(value, out number))
                        {
                            numbers.Add(number);
                        }
                    }
                    // An input with no numeric part returns null rather than an empty array, so
                    // the option then passes every issue.
                    if (numbers.Count > 0)
                    {
                        return numbers.ToArray();
                    }
                }
                return null;
            }
            /// <summary>
            /// Returns null for null, empty or whitespace-only input so callers can treat that as
            /// no constraint.
            /// </summary>
            protected string[] GetStringArray(string keyword)
            {
                if (!string.IsNullOrWhiteSpace(keyword))
                {
                    // Both ASCII and full-width comma and semicolon separate values, as do spaces,
                    // tabs and line breaks; empty parts are dropped.
                    return keyword.Split(new char[] { ',', ';', ' ', '\r', '\n', '\t', '，', '；' }, StringSplitOptions.RemoveEmptyEntries);
                }
                return null;
            }

            /// <summary>
            /// Called by SearchInfo.Search with the raw keyword.
            /// </summary>
            public abstract void Search(string keyword);
            public abstract bool Filter(Entity.AliIssueInfo issue);

            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Option that matches the keyword as a substring of any of several fields.
        /// </summary>
        private class FuzzySearchOption : SearchOption
        {
            private string _keyword;
            public FuzzySearchOption() : base("模糊搜索", "请输入关键字(可搜索产品名称、买家名称、国家、商家编码、纠纷号、订单号、产品号)") { }
            /// <summary>
            /// A null keyword leaves the previous keyword in place; Reset passes an empty string,
            /// which does clear it.
            /// </summary>
            public override void Search(string keyword)
            {
                if (keyword != null)
                {
                    _keyword = keyword.Trim();
                }
            }
            /// <summary>
            /// A blank keyword passes every issue; otherwise the issue passes if any one of the
            /// static field matchers finds the keyword.
            /// </summary>
            public override bool Filter(AliIssueInfo issue)
            {
                if (string.IsNullOrWhiteSpace(_keyword))
                {
                    return true;
                }
                // Short-circuits at the first field that matches, so later fields are not examined
                // for that issue.
                if (ProductNameSearchOption.Filter(issue, _keyword) ||
                    SearchOptionBuyerName.Filter(issue, _keyword) ||
                    SearchOptionCountry.Filter(issue, _keyword) ||
                    SearchOptionBySkuID.Filter(issue, _keyword) ||
                    SearchOptionByIssueId.Filter(issue, _keyword) ||
                    SearchOptionByOrderID.Filter(issue, _keyword) ||
                    SearchOptionByChildOrderID.Filter(issue, _keyword) ||
                    SearchOptionByProductID.Filter(issue, _keyword)
                    )
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Exact match on the issue id against one or more ids from the keyword.
        /// </summary>
        public class SearchOptionByIssueId : SearchOption
        {
            public SearchOptionByIssueId() : base("纠纷号", true) { }

            long[] IssueIDs { get; set; }
            public override void Search(string keyword)
            {
                IssueIDs = GetNumberArray(keyword);
            }
            public override bool Filter(AliIssueInfo issue)
            {
                // With no parsed ids every issue passes; otherwise the id must equal one of them.
                return (IssueIDs == null || IssueIDs.Length == 0) ? true : IssueIDs.Contains(issue.IssueID);
            }

            #region 模糊查找
            /// <summary>
            /// Substring match on the id's decimal text; e.g. keyword "45" matches id 123456.
            /// </summary>
            public static bool Filter(AliIssueInfo issue, string keyword)
            {
                if (issue.IssueID.ToString() != null)
                {
                    if (issue.IssueID.ToString().IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        return true;
                    }
                }

                return false;
            }
            #endregion
        }


        /// <summary>
        /// Exact match on the main order id against one or more ids from the keyword.
        /// </summary>
        public class SearchOptionByOrderID : SearchOption
        {
            public SearchOptionByOrderID() : base("主订单号", true) { }

            long[] orderIds { get; set; }
            public override void Search(string keyword)
            {
                orderIds = GetNumberArray(keyword);
            }
            public override bool Filter(AliIssueInfo issue)
            {
                // With no parsed ids every issue passes; otherwise the order id must equal one of
                // them.
                return (orderIds == null || orderIds.Length == 0) ? true : orderIds.Contains(issue.OrderID);
            }

            #region 模糊查找
            /// <summary>
            /// Substring match on the order id's decimal text, used by fuzzy search.
            /// </summary>
            public static bool Filter(AliIssueInfo issue, string keyword)
            {
                if (issue.OrderID.ToString() != null)
                {
                    if (issue.OrderID.ToString().IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        return true;
                    }
                }

                return false;
            }
            #endregion
        }



        /// <summary>
        /// Exact match on the child order id against one or more ids from the keyword.
        /// </summary>
        public class SearchOptionByChildOrderID : SearchOption
        {
            public SearchOptionByChildOrderID() : base("子订单号", true) { }

            long[] childOrderIds { get; set; }
            public override void Search(string keyword)
            {
                childOrderIds = GetNumberArray(keyword);
            }
            public override bool Filter(AliIssueInfo issue)
            {
                return (childOrderIds == null || childOrderIds.Length == 0) ? true : childOrderIds.Contains(issue.ChildOrderID);
            }

            #region 模糊查找
            /// <summary>
            /// Substring match on the child order id's decimal text, used by fuzzy search.
            /// </summary>
            public static bool Filter(AliIssueInfo issue, string keyword)
            {
                if (issue.ChildOrderID.ToString() != null)
                {
                    if (issue.ChildOrderID.ToString().IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        return true;
                    }
                }
                return false;
            }
            #endregion
        }

        /// <summary>
        /// Single-keyword substring match on the product name; fuzzy search uses its static
        /// matcher, and it does not appear in SearchOptionList.
        /// </summary>
        private class ProductNameSearchOption : SearchOption
        {
            private string _keyword;
            public ProductNameSearchOption() : base("产品名称", false) { }
            public override void Search(string keyword)
            {
                if (keyword != null)
                {
                    _keyword = keyword.Trim();
                }
            }
            public override bool Filter(AliIssueInfo issue)
            {
                if (string.IsNullOrWhiteSpace(_keyword))
                {
                    return true;
                }
                return Filter(issue, _keyword);
            }

            #region 模糊查找
            /// <summary>
            /// Case-insensitive under the current culture; an issue without a product name never
            /// matches.
            /// </summary>
            public static bool Filter(AliIssueInfo issue, string keyword)
            {
                if (issue.ProductName != null)
                {
                    if (issue.ProductName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        return true;
                    }
                }

                return false;
            }
            #endregion
        }

        /// <summary>
        /// Exact match on the product id against one or more ids from the keyword.
        /// </summary>
        public class SearchOptionByProductID : SearchOption
        {
            public SearchOptionByProductID() : base("产品号", true) { }

            long[] productIds { get; set; }
            public override void Search(string keyword)
            {
                productIds = GetNumberArray(keyword);
            }
            public override bool Filter(AliIssueInfo issue)
            {
                return (productIds == null || productIds.Length == 0) ? true : productIds.Contains(issue.ProductID);
            }

            #region 模糊查找
            /// <summary>
            /// Substring match on the product id's decimal text, used by fuzzy search.
            /// </summary>
            public static bool Filter(AliIssueInfo issue, string keyword)
            {
                if (issue.ProductID.ToString() != null)
                {
                    if (issue.ProductID.ToString().IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        return true;
                    }
                }

                return false;
            }
            #endregion
        }

        /// <summary>
        /// Single-keyword substring match on the SKU code; a blank keyword passes every issue.
        /// </summary>
        public class SearchOptionBySkuID : SearchOption
        {
            private string _keyword;
            public SearchOptionBySkuID() : base("商家编码", false) { }
            public override void Search(string keyword)
            {
                if (keyword != null)
                {
                    _keyword = keyword.Trim();
                }
            }
            public override bool Filter(AliIssueInfo issue)
            {
                if (string.IsNullOrWhiteSpace(_keyword))
                {
                    return true;
                }
                return Filter(issue, _keyword);
            }

            #region 模糊查找
            /// <summary>
            /// An issue without a SKU code never matches.
            /// </summary>
            public static bool Filter(AliIssueInfo issue, string keyWord)
            {
                if (issue.SkuCode != null)
                {
                    if (issue.SkuCode.IndexOf(keyWord, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        return true;
                    }
                }

                return false;
            }
            #endregion
        }

        /// <summary>
        /// Single-keyword substring match on the buyer name; a blank keyword passes every issue.
        /// </summary>
        private class SearchOptionBuyerName : SearchOption
        {
            private string _keyword;
            public SearchOptionBuyerName() : base("买家名称", false) { }
            public override void Search(string keyword)
            {
                if (keyword != null)
                {
                    _keyword = keyword.Trim();
                }
            }
            public override bool Filter(AliIssueInfo issue)
            {
                if (string.IsNullOrWhiteSpace(_keyword))
                {
                    return true;
                }
                return Filter(issue, _keyword);
            }

            #region 模糊查找
            public static bool Filter(AliIssueInfo issue, string keyword)
            {
                if (issue.BuyerName != null)
                {
                    if (issue.BuyerName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        return true;
                    }
                }

                return false;
            }
            #endregion
        }

        /// <summary>
        /// Single-keyword substring match on the recipient country; a blank keyword passes every
        /// issue.
        /// </summary>
        private class SearchOptionCountry : SearchOption
        {
            private string _keyword;
            public SearchOptionCountry() : base("收件人国家", false) { }
            public override void Search(string keyword)
            {
                if (keyword != null)
                {
                    _keyword = keyword.Trim();
                }
            }
            public override bool Filter(AliIssueInfo issue)
            {
                if (string.IsNullOrWhiteSpace(_keyword))
                {
                    return true;
                }
                return Filter(issue, _keyword);
            }

            #region 模糊查找
            public static bool Filter(AliIssueInfo issue, string keyword)
            {
                // Matches if either the country code or the country name contains the keyword,
                // case-insensitively.
                if ((issue.Country != null && issue.Country.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1) || (issue.CountryName != null && issue.CountryName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1))
                {
                    return true;
                }
                return false;
            }
            #endregion
        }

        /// <summary>
        /// Category identifiers whose numeric values double as slot indexes in ReCount; ALL is 7,
        /// the total slot.
        /// </summary>
        public enum CategoryName : byte
        {
            PROCESSING = 0,
            WAIT_SELLER_CONFIRM_REFUND = 1,
            AFTER_SALE_WARRANTY = 2,
            WAIT_SELLER_RECEIVE_GOODS = 3,
            CANCELED_ISSUE = 4,
            OTHERISSUESTATUS = 5,
            FINISH = 6,
            ALL = 7,

        }
        
        /// <summary>
        /// One category tab: a title, an optional local status it filters on, and a count that
        /// ReCount updates.
        /// </summary>
        public class IssueCategory : INotifyPropertyChanged
        {
            public CategoryName CategoryName { get; private set; }
            /// <summary>
            /// Maps the category to a title and, for every category except ALL, to the matching
            /// local issue status.
            /// </summary>
            public IssueCategory(CategoryName category)
            {
                this.CategoryName = category;
                switch (category)
                {

                    // ALL sets no IssueStatus, so its Filter accepts any non-null issue.
                    case CategoryName.ALL:
                        this.Title = Lang.AllIssueOrder;
                        break;
                    case CategoryName.WAIT_SELLER_RECEIVE_GOODS:
                        this.Title = Lang.WAITSELLERRECEIVEGOODS;
                        this.IssueStatus = Entity.AliIssueLocalStatusEnum.WAIT_SELLER_RECEIVE_GOODS;
                        break;
                    case CategoryName.WAIT_SELLER_CONFIRM_REFUND:
                        this.Title = Lang.WAITSELLERCONFIRMREFUND;
                        this.IssueStatus = Entity.AliIssueLocalStatusEnum.WAIT_SELLER_CONFIRM_REFUND;
                        break;
                    case CategoryName.OTHERISSUESTATUS:
                        this.Title = "其它纠纷";
                        this.IssueStatus = Entity.AliIssueLocalStatusEnum.OTHERISSUESTATUS;
                        break;
                    case CategoryName.PROCESSING:
                        this.Title = "纠纷处理中";
                        this.IssueStatus = Entity.AliIssueLocalStatusEnum.PROCESSING;
                        break;
                    case CategoryName.FINISH:
                        this.Title = "纠纷已结束";
                        this.IssueStatus = Entity.AliIssueLocalStatusEnum.FINISH;
                        break;
                    case CategoryName.CANCELED_ISSUE:
                        this.Title = Lang.CANCELEDISSUE;
                        this.IssueStatus = Entity.AliIssueLocalStatusEnum.CANCELED_ISSUE;
                        break;
                    case CategoryName.AFTER_SALE_WARRANTY:
                        this.Title = "售后宝处理中";
                        this.IssueStatus = Entity.AliIssueLocalStatusEnum.AFTER_SALE_WARRANTY;
                        break;
                    // A value outside the declared names leaves both Title and IssueStatus null.
                    default:
                        break;
                }
            }
            private string _title;
            /// <summary>
            /// 标题。
            /// </summary>
            public string Title
            {
                get { return _title; }
                set
                {
                    if (_title != value)
                    {
                        _title = value;
                        OnPropertyChanged("Title");
                    }
                }
            }
            /// <summary>
            /// 纠纷状态。
            /// </summary>
            public Entity.AliIssueLocalStatusEnum? IssueStatus { get; private set; }

            private int _count = 0;
            /// <summary>
            /// 新数量。
            /// </summary>
            public int Count
            {
                get { return _count; }
                set
                {
                    if (_count != value)
                    {
                        _count = value;
                        OnPropertyChanged("Count");
                    }
                }
            }

            /// <summary>
            /// 过滤纠纷。
            /// </summary>
            /// <param name="issueInfo"></param>
            /// <returns></returns>
            public bool Filter(Entity.AliIssueInfo issueInfo)
            {
                // Null issues never pass; with a status set, the issue's local status must equal
                // it exactly.
                if (issueInfo != null)
                {
                    if (this.IssueStatus != null)
                    {
                        return issueInfo.IssueLocalStatus == this.IssueStatus.Value;
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Builds one category per CategoryName value, eight in all, in tab order with ALL
            /// first; this order is the one bound views show.
            /// </summary>
            public static IssueCategory[] CreateCategory()
            {
                return new IssueCategory[] {
                    new IssueCategory(CategoryName.ALL),
                    new IssueCategory(CategoryName.WAIT_SELLER_CONFIRM_REFUND),
                    new IssueCategory(CategoryName.PROCESSING),
                    new IssueCategory(CategoryName.AFTER_SALE_WARRANTY),
                    new IssueCategory(CategoryName.WAIT_SELLER_RECEIVE_GOODS),
                    new IssueCategory(CategoryName.OTHERISSUESTATUS),
                    new IssueCategory(CategoryName.CANCELED_ISSUE),
                    new IssueCategory(CategoryName.FINISH)
                };
            }
            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion
        }

        //显示弹出对话框
        public void ShowMessage(string title, int succ, int fail, string wrongMess)
        {
            // Shows a summary box with the title and the success and failure counts; the failure
            // reason gets a second box only when it is not the empty string.
            MessageBoxHelper.ShowMessage(string.Format("{0},成功{1},失败{2}", title, succ, fail));
            if (wrongMess != string.Empty)
            {
                MessageBoxHelper.ShowMessage("失败原因:" + wrongMess);
            }
        }
        /// <summary>
        /// Deletes the given issues one at a time through the BLL, updating WaitMessage with
        /// progress; an exception is rethrown and later issues are skipped.
        /// </summary>
        public void DeleteIssues(Entity.AliIssueInfo[] issues)
        {
            try
            {
                for (int index = 0; index < issues.Length; index++)
                {
                    this._issueBll.DeleteIssue(issues[index]);
                    // Progress is one-based; after deleting the third of five issues the message
                    // gets 3 and 5.
                    WaitMessage = string.Format(Lang.DeleteIssueInfo, index + 1, issues.Length);

                }
                // Counts are refreshed only after all deletions succeed.
                ReCount();
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        //导出纠纷信息
        public void ImportIssueData(Entity.AliIssueInfo[] issueInfos, string fileName)
        {
            try
            {
                // Writes the given issues to the named file through the BLL and shows a
                // confirmation message.
                _issueBll.ImportIssueData(issueInfos, fileName);
                MessageBoxHelper.ShowMessage("成功导出纠纷信息");
            }
            catch (Exception ex)
            {
                // Failures are shown to the user and not passed on to the caller.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Callback for a thread-proxy operation: clears the busy state and message, then shows the
        /// error text if the result reports one; a null result changes nothing.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            if (result != null)
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }
        }
    }
}
