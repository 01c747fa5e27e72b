/*
 * Backs the order management screen for the current shop. It keeps a fixed set of order categories
 * with live counts, a search snapshot and a custom filter condition, and these three together
 * decide which orders pass Filter. It also wraps order, message and logistics operations from the
 * business layer. Counting runs through ReCount, which is triggered when loading ends, when the
 * order collection changes outside a wait or download, when IsWaiting or IsDownloading turns
 * false, and when the category changes during a download. Most long operations set IsWaiting and
 * WaitMessage, hand the work to ThreadProxy.Execute, a BackgroundWorker or a GTATask, and clear
 * the wait in a callback; the synchronous ones clear it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.BLL;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Tasks;
using JSON.Libraries.ExcelTemplate;
using System.Threading;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Security;
using System.ComponentModel;
using System.Collections;
using JSON.GTA.Logistics;
using JSON.GTA.Service.Contract;
using JSON.GTA.ComponentModel;

namespace JSON.GTA.Ali.ViewModels
{
	/// <summary>
	/// 提供订单管理界面的视图模型类
	/// </summary>
	public class OrderManageViewModel : INotifyPropertyChanged
	{
		#region 变量

		/// <summary>
		/// 当需要手工确认时的委托句柄
		/// </summary>
		private readonly Func<Dictionary<AliOrder, string>, AliOrder[]> _handOrderConfirm;
		/// <summary>
		/// Receives an order array for the view to select. It is called only from
		/// DownloadSelectCallback, which passes the orders that were just fetched again online.
		/// </summary>
		private readonly Action<AliOrder[]> _setSelectedItems;
		/// <summary>
		/// Message business object for the current shop. The four methods that mark messages as
		/// read or refresh message counts all use it.
		/// </summary>
		private readonly MessageBLL _messageBLL;
		#endregion

		#region 构造函数

		/// <summary>
		/// Both delegates are required. The categories, the search info and the filter condition
		/// must exist before ItemsLoaded runs, because ReCount reads Categories, SearchValue and
		/// SelectFilterItem.
		/// </summary>
		public OrderManageViewModel(Func<Dictionary<AliOrder, string>, AliOrder[]> handOrderConfirm, Action<AliOrder[]> setSelectedItems)
		{
			// Null delegates are rejected at construction, so a later background callback never
			// has to handle a missing delegate.
			if (setSelectedItems == null) throw new ArgumentNullException("setSelectedItems");
			if (handOrderConfirm == null) throw new ArgumentNullException("handOrderConfirm");
			_handOrderConfirm = handOrderConfirm;
			_setSelectedItems = setSelectedItems;
			Categories =Category. CreateCategories();
			// First throws if no category has this name. CreateCategories always includes
			// Exception, so the screen opens on the exception category.
			SelectedCategory = Categories.First(item => item.CategoryName == CategoryName.Exception);
			// The SearchInfo constructor calls Reset, so the search snapshot starts empty and
			// every order passes the search part of the filter.
			SearchValue = new SearchInfo();
			//初始化订单
			CurrentShop = AppContext.CurrentShop;
			// The order and message business objects are both obtained per shop through
			// EnsureInstance, using the same CurrentShop.
			OrderBLL = Order.EnsureInstance(CurrentShop);
			_messageBLL = MessageBLL.EnsureInstance(CurrentShop);
			//初始化筛选
			FilterBLL = CustomFilterBLL.CreateInstances();
			// The value is assigned through the property, so PropertyChanged and
			// SelectedFilterChanged are raised when it differs from the unset backing field.
			SelectFilterItem = OrderFilterConditions.Empty;
			//打印模板初始化
			this.ReportTemplatesBLL = ReportTemplatesBLL.EnsureInstance(ShopType.Online, "Orders");
			//是否正在下载订单列表
			this.IsWaiting = OrderBLL.IsLoadingData;
			// While the business object is still loading orders, counting waits for its
			// LoadedOrders event. Otherwise the items are already present and are counted straight
			// away in the else branch.
			if (this.IsWaiting)
			{
				OrderBLL.LoadedOrders += OrderBLL_LoadedOrders;
				this.WaitMessage = Lang.LoadOrderWaitMessage;
			}
			else
			{
				// Orders are already loaded, so they are counted now and collection changes are
				// tracked from here on.
				ItemsLoaded();
			}
			//初始化Excel模板
			ExcelTemplates = JSON.GTA.BLL.ExcelTemplate.GetByShop(CurrentShop);
		}
		#endregion

		#region 属性

		/// <summary>
		/// 获取订单业务类实例
		/// </summary>
		public Order OrderBLL { get; private set; }
		/// <summary>
		/// 获取当前的店铺
		/// </summary>
		public ONLINE_SHOP CurrentShop { get; private set; }
		/// <summary>
		/// 过滤功能
		/// </summary>
		public CustomFilterBLL FilterBLL { get; private set; }
		/// <summary>
		/// 物流方式集合
		/// </summary>
		public static ObservableCollection<JSON.GTA.Ali.Entity.Logistics> Logisticses
		{
			// This property is static. It resolves the logistics list from AppContext.CurrentShop
			// on every read, not from the CurrentShop of this instance.
			get { return LogisticsBLL.EnsureInstance(AppContext.CurrentShop).Logisticses; }
		}
		/// <summary>
		/// 获取Excel模板
		/// </summary>
		public IList<ExcelTemplateInfo> ExcelTemplates { get; private set; }
		#endregion

		#region  Items_CollectionChanged

		/// <summary>
		/// 订单加载完成事件
		/// </summary>
		void OrderBLL_LoadedOrders(object sender, EventArgs e)
		{
			// ItemsLoaded runs before IsWaiting is cleared, so the collection handler is attached
			// before the IsWaiting setter performs its own extra ReCount.
			ItemsLoaded();
			IsWaiting = false;
		}
		/// <summary>
		/// 订单加载完成后处理的方法
		/// </summary>
		private void ItemsLoaded()
		{
			// Counts once and then subscribes. Each call adds another CollectionChanged
			// subscription, and the shown code reaches it from only one of two exclusive paths:
			// the constructor or the load-completed handler.
			ReCount();
			OrderBLL.Items.CollectionChanged += Items_CollectionChanged;
		}
		/// <summary>
		/// 订单集合改变系统调用这个方法
		/// </summary>
		void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Changes made during a wait or a download are ignored here. The IsWaiting and
			// IsDownloading setters run one ReCount when they turn false, which replaces a
			// separate recount for every changed item.
			if (!IsWaiting && !IsDownloading)
			{
				//订单改变重新计算
				ReCount();
				//刷新SelectedItem
				RefreshSelectedItem(e.OldItems, e.NewItems);
			}
		}
		#endregion

		#region 重新计算

		/// <summary>
		/// 刷新SelectedItem
		/// </summary>
		private void RefreshSelectedItem(IList oldItems, IList newItems)
		{
			//原先选定的项被替换过了
			if (oldItems != null && newItems != null && SelectedItem != null && oldItems.Contains(SelectedItem))
			{
				//刷新新订单
				foreach (AliOrder item in newItems)
				{
					// A replace notification carries both lists. When the old list holds the
					// selected instance, the new instance with the same ID becomes SelectedItem.
					// Example: if the selected order with ID 7 is replaced by a fresh object with
					// ID 7, SelectedItem switches to the fresh object.
					if (item.ID == SelectedItem.ID)
					{
						SelectedItem = item;
						// Only the first new item with a matching ID is taken.
						break;
					}
				}
			}
		}
		/// <summary>
		/// 重新为每个分类的订单数量进行计数
		/// </summary>
		public List<long> ReCount()
		{
			//保存匹配查询条件的订单号
			List<long> searchOrderIds = new List<long>();
			//累计订单统计
			var counters = new Int32[7];
			// Items can be null before loading. In that case every counter stays zero, and every
			// category count is set to zero.
			if (OrderBLL.Items != null)
			{
				//重新计算计数器
				foreach (var order in OrderBLL.Items)
				{
					// The search snapshot is applied first. An order that matches it is recorded
					// even if the custom filter rejects it, so the returned list reflects the
					// search alone.
					if (this.SearchValue.Filter(order))
					{
						//保存匹配查询条件的订单号
						searchOrderIds.Add(order.OrderID);

						// Counts respect the search and the custom filter but ignore the selected
						// category. Index 6 is the value of CategoryName.All.
						if (OrderFilterConditions.Filter(order, this.SelectFilterItem))
						{
							//全部
							counters[6]++;
							//判断是不是异常
							if (IsException(order))
							{
								//异常
								counters[(Byte)CategoryName.Exception]++;
							}
							else
							{
								// A non-exception order is counted under the numeric value of its
								// local state, so that value must be a valid index from 0 to 6.
								// Example: an order that passes both filters, has no exception
								// mark and has a local state of value 1 adds one to counters[6]
								// and to counters[1], and the WaitSend category then shows that
								// count.
								counters[(Byte)order.LocalState]++;
							}
						}
					}
				}
			}
			//刷新分类
			foreach (Category item in Categories)
			{
				// Every CategoryName value lies between 0 and 6, so each category receives the
				// counter at its own value. An exception order is counted only under Exception and
				// All.
				if ((Byte)item.CategoryName <= 6)
				{
					item.Count = counters[(Byte)item.CategoryName];
				}
			}
			// The returned IDs are those of the orders that match the search, in collection order.
			return searchOrderIds;
		}
		/// <summary>
		/// 获取或者设置选定的筛选条件
		/// </summary>
		public OrderFilterConditions SelectFilterItem
		{
			get { return _selectFilterItem; }
			set
			{
				// Only a real change notifies: first through PropertyChanged, then through
				// SelectedFilterChanged with null event arguments. ReCount is not called here.
				if (_selectFilterItem != value)
				{
					_selectFilterItem = value;
					OnPropertyChanged("SelectFilterItem");
					OnSelectedFilterChanged(null);
				}
			}
		}
		private OrderFilterConditions _selectFilterItem;
		/// <summary>
		/// 获取筛选条件
		/// </summary>
		private string RecordFilter { get; set; }
		/// <summary>
		/// 当选定的筛选条件改变时发生
		/// </summary>
		public event EventHandler SelectedFilterChanged;
		protected virtual void OnSelectedFilterChanged(EventArgs e)
		{
			if (SelectedFilterChanged != null) SelectedFilterChanged(this, e);
		}
		#endregion

		#region 筛选

		/// <summary>
		/// 筛选方法
		/// </summary>
		public bool Filter(object item)
		{
			// Takes object so it can act as a collection view predicate. A non-order item is
			// rejected, and an order must satisfy the selected category, the search snapshot and
			// the custom filter condition.
			var order = item as AliOrder;
			return order != null && (SelectedCategory.Filter(order) && SearchValue.Filter(order) && OrderFilterConditions.Filter(order, SelectFilterItem));
		}
		#endregion

		#region 其它属性

		/// <summary>
		/// 获取搜索项目
		/// </summary>
		public AliOrderState[] SearchOrderStatusItems { get { return SearchInfo.SearchOrderStatusItems; } }
		/// <summary>
		/// 获取搜索时间类型
		/// </summary>
		public AliOrderDateType[] SearchDateTypeItems { get { return SearchInfo.SearchDateTypeItems; } }
		#endregion

		#region PropertyChanged notify

		/// <summary>
		/// A property of an object has Changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raised PropertyChanged event 
		/// </summary>
		protected void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region 查询处理

		/// <summary>
		/// 获取搜索信息
		/// </summary>
		public SearchInfo SearchValue { get; private set; }
		/// <summary>
		/// 订单查询
		/// </summary>
		public class SearchInfo : INotifyPropertyChanged, IDataErrorInfo
		{
			/// <summary>
			/// Builds the fixed list of eleven options with fuzzy search first, then calls Reset.
			/// Reset selects the first option and initialises the filter snapshot.
			/// </summary>
			public SearchInfo()
			{
				SearchOptionList = new SearchOption[]{
					new FuzzySearchOption(),
					new OrderIdSearchOption(),
					new PackageCodeSearchOption(),
					new TrackingNumberSearchOption(),
					new ProductNameSearchOption(),
					new StoreCodeSearchOption(),
					new BuyerNameSearchOption(),
					new ContactNameSearchOption(),
					new BuyerLogisticsWaySearchOption(),
					new CountrySearchOption(),
					new LocalRemarkSearchOption(),
				};
				// Reset ends with Search, so the snapshot fields are set before any Filter call.
				Reset();
			}
			#region INotifyPropertyChanged 成员

			public event PropertyChangedEventHandler PropertyChanged;
			protected void OnPropertyChanged(String propertyName)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
			#endregion

			#region 关键词

			private string _keyword;
			public string Keyword
			{
				get { return _keyword; }
				set
				{
					// Only the edited text changes here. The options see the new text only when
					// Search is called.
					if (_keyword != value)
					{
						_keyword = value;
						OnPropertyChanged("Keyword");
					}
				}
			}
			#endregion

			#region SearchOptionList

			private SearchOption _selectedOption;

			public SearchOption[] SearchOptionList { get; private set; }
			public SearchOption SelectedOption
			{
				get { return _selectedOption; }
				set
				{
					// Changing the option does not call Search. Filter always consults the
					// currently selected option, using whatever keyword that option received on
					// its own last Search call.
					if (_selectedOption != value)
					{
						_selectedOption = value;
						OnPropertyChanged("SelectedOption");
					}
				}
			}
			#endregion

			#region 搜索项目

			private AliOrderState _orderStatus;
			/// <summary>
			/// 订单状态
			/// </summary>
			public AliOrderState OrderStatus
			{
				get { return _orderStatus; }
				set
				{
					// Like DateType, BeginDate and EndDate, this holds only the edited value.
					// Filter reads the copy that Search last took.
					if (_orderStatus != value)
					{
						_orderStatus = value;
						OnPropertyChanged("OrderStatus");
					}

				}
			}
			private AliOrderDateType _dateType;
			/// <summary>
			/// 搜索日期类型
			/// </summary>
			public AliOrderDateType DateType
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
			/// <summary>
			/// 开始时间
			/// </summary>
			private string _beginDate;
			/// <summary>
			/// The date is kept as text, so invalid input can be shown and validated through
			/// IDataErrorInfo before Search parses it.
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
			/// <summary>
			/// 结束时间
			/// </summary>
			private string _endDate;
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
			#endregion

			#region 搜索枚举项

			/// <summary>
			/// 获取 订单状态 搜索项目的枚举项
			/// </summary>
			public static readonly AliOrderState[] SearchOrderStatusItems;
			/// <summary>
			/// 获取 订单日期类型 搜索项目的枚举项
			/// </summary>
			public static readonly AliOrderDateType[] SearchDateTypeItems;
			#endregion

			#region 封装访问方法

			/// <summary>
			/// 重置所有搜索条件
			/// </summary>
			public void Reset()
			{
				// FirstOrDefault yields the fuzzy option, because that option comes first in the
				// constructor's list.
				SelectedOption = SearchOptionList.FirstOrDefault();
				Keyword = string.Empty;

				// All turns the state check off, and null dates turn the date check off. After the
				// Search below, an order passes whenever the option filter accepts it, and an
				// empty keyword lets every order through.
				OrderStatus = AliOrderState.All;
				DateType = AliOrderDateType.CreateOrderTime;

				BeginDate = null;
				EndDate = null;

				// This Search always succeeds, because null dates produce no validation errors.
				Search();
			}
			/// <summary>
			/// 搜索时间默认格式
			/// </summary>
			public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
			/// <summary>
			/// 搜索项
			/// </summary>
			private AliOrderState _fOrderStatus;
			/// <summary>
			/// These flags record whether the date text parsed. When a flag is false, the matching
			/// bound is not applied by CompareDate.
			/// </summary>
			private bool _fHasBeginDate;
			private bool _fHasEndDate;
			private AliOrderDateType _fDateType;
			private DateTime _fBeginDate;
			private DateTime _fEndDate;
			/// <summary>
			/// 根据设置条件搜索
			/// </summary>
			public bool Search()
			{
				//先验证
				if (string.IsNullOrWhiteSpace(this.Error))
				{
					//设置查询条件
					SelectedOption.Search(Keyword);
					// The values are copied into the snapshot only after validation passes. If
					// validation fails, false is returned, neither the option nor the snapshot is
					// touched, and the previous search stays in force.
					_fOrderStatus = OrderStatus;
					_fDateType = DateType;
					// A parseable date is written back in DateTimeFormat, which raises
					// PropertyChanged again with the normalised text. Unparseable text cannot
					// reach this line because Error would be non-empty. Empty text leaves the
					// bound off.
					_fHasBeginDate = DateTime.TryParse(BeginDate, out _fBeginDate);
					if (_fHasBeginDate)
					{
						//赋值一个固定格式的时间方便用户的阅读
						BeginDate = _fBeginDate.ToString(DateTimeFormat);
					}
					_fHasEndDate = DateTime.TryParse(EndDate, out _fEndDate);
					if (_fHasEndDate)
					{
						//赋值一个固定格式的时间方便用户的阅读
						EndDate = _fEndDate.ToString(DateTimeFormat);
					}
					return true;
				}
				return false;
			}
			/// <summary>
			/// 筛选订单
			/// </summary>
			public bool Filter(AliOrder value)
			{
				// The state and date checks use the snapshot fields, and the option check uses the
				// selected option's stored keyword. A null order never matches.
				return value != null && (CompareOrderState(value) && CompareDate(value) && SelectedOption.Filter(value));
			}

			private bool CompareDate(AliOrder value)
			{
				// Without any bound, every order passes. With a bound, the order date selected by
				// the snapshot date type is compared, and a date type not listed in the switch
				// rejects every order.
				bool bolCompare = true;
				if (_fHasBeginDate || _fHasEndDate)
				{
					switch (_fDateType)
					{
						case AliOrderDateType.CreateOrderTime:
							bolCompare = CompareDate(value.OrderBeginDate);
							break;
						case AliOrderDateType.OrderPayTime:
							bolCompare = CompareDate(value.OrderPayTime);
							break;
						case AliOrderDateType.SendGoodsTime:
							bolCompare = CompareDate(value.SendGoodsTime);
							break;
						case AliOrderDateType.OrderExpiredTime:
							bolCompare = CompareDate(value.ExpiredDate);
							break;
						default:
							bolCompare = false;
							break;
					}
				}
				return bolCompare;
			}
			/// <summary>
			/// 比较日期类型
			/// </summary>
			private bool CompareDate(DateTime? value)
			{
				// Both bounds are inclusive. An order that lacks the chosen date fails whenever
				// any bound is set. Example: with begin 10:00 and end 12:00, an order at 12:00
				// passes, one at 12:01 fails, and one with no date fails.
				if (value.HasValue)
				{
					if (_fHasBeginDate && !(_fBeginDate <= value))
					{
						return false;
					}
					if (_fHasEndDate)
					{
						return _fEndDate >= value;
					}
					return true;
				}
				return false;
			}
			/// <summary>
			/// 比较订单状态
			/// </summary>
			private bool CompareOrderState(AliOrder value)
			{
				// All accepts every state. Any other value needs an exact match, with two
				// exceptions: InIssue also accepts orders whose InIssue flag is set, and InFrozen
				// also accepts orders whose InFrozen flag is set, whatever their OrderState.
				// Example: filtering on InFrozen lets through an order in another state if its
				// InFrozen flag is true.
				if (_fOrderStatus != AliOrderState.All)
				{
					if (value.OrderState != _fOrderStatus)
					{
						if (_fOrderStatus == AliOrderState.InIssue && value.InIssue)
						{
							return true;
						}
						if (_fOrderStatus == AliOrderState.InFrozen && value.InFrozen)
						{
							return true;
						}
						return false;
					}
				}
				return true;
			}
			#endregion

			#region IDataErrorInfo 成员

			public string Error
			{
				get
				{
					// Joins the two field messages on separate lines and drops blank ones, so
					// Search treats an empty result as valid. A begin date later than the end date
					// is reported by both fields, so that text can appear twice.
					string[] errors = new string[] { this["BeginDate"], this["EndDate"] };
					return string.Join(Environment.NewLine, errors.Where(item => !string.IsNullOrWhiteSpace(item)));
				}
			}
			public string this[string columnName]
			{
				get
				{
					// Blank input is not an error. Unparseable text gets the invalid-format
					// message, filled with the current time. A parseable bound that conflicts with
					// the other parseable bound gets the range message. If the other bound does
					// not parse, the range check is skipped.
					string result = string.Empty;
					switch (columnName)
					{
						case "BeginDate":
							if (!string.IsNullOrWhiteSpace(BeginDate))
							{
								DateTime value;
								if (DateTime.TryParse(BeginDate, out value))
								{
									DateTime end;
									if (DateTime.TryParse(EndDate, out end))
									{
										if (value > end)
										{
											return Lang.EndTimeMustBeGreaterThanStartTime;
										}
									}
								}
								else
								{
									return string.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
								}
							}
							break;
						case "EndDate":
							if (!string.IsNullOrWhiteSpace(EndDate))
							{
								DateTime value;
								if (DateTime.TryParse(EndDate, out value))
								{
									DateTime begin;
									if (DateTime.TryParse(BeginDate, out begin))
									{
										if (begin > value)
										{
											return Lang.EndTimeMustBeGreaterThanStartTime;
										}
									}
								}
								else
								{
									return string.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
								}
							}
							break;
					}
					return result;
				}
			}
			#endregion

			#region 搜索选项

			public abstract class SearchOption
			{
				/// <summary>
				/// Builds the tooltip from the name. When isMultiple is true, it adds a note about
				/// separating several values.
				/// </summary>
				public SearchOption(string name, bool isMultiple)
					: this(name, isMultiple ? string.Format("请输入{0}，多个{0}请用逗号、分号、空格隔开", name) : "请输入" + name)
				{
				}
				public SearchOption(string name, string toolTip)
				{
					Name = name;
					ToolTip = toolTip;
				}
				public string Name { get; private set; }
				public string ToolTip { get; private set; }
				/// <summary>
				/// Search parses and stores the keyword inside the option, and Filter uses only
				/// that stored state, so Search must run before Filter reflects new input.
				/// </summary>
				public abstract void Search(string keyword);
				public abstract bool Filter(AliOrder order);
				/// <summary>
				/// Tokens that are not whole numbers are dropped, and null is returned when no
				/// token parses. Example: "12, abc 34" gives 12 and 34, while "abc" gives null,
				/// which OrderIdSearchOption treats as no filter.
				/// </summary>
				protected long[] GetNumberArray(string keyword)
				{
					string[] keywords = GetStringArray(keyword);
					if (keywords != null)
					{
						List<long> array = new List<long>();
						long value;
						foreach (string item in keywords)
						{
							if (long.TryParse(item, out value))
							{
								array.Add(value);
							}
						}
						if (array.Count > 0)
						{
							return array.ToArray();
						}
					}
					return null;
				}
				protected string[] GetStringArray(string keyword)
				{
					if (!string.IsNullOrWhiteSpace(keyword))
					{
						// Splits on ASCII and full-width commas and semicolons, spaces, tabs and
						// line breaks, and drops empty pieces. Null or blank input gives null.
						return keyword.Split(new Char[] { ',', ';', ' ', '\r', '\n', '\t', '，', '；' }, StringSplitOptions.RemoveEmptyEntries);
					}
					return null;
				}
				public override string ToString()
				{
					// The name serves as the option's display text wherever the option is shown
					// without a template.
					return this.Name;
				}
			}
			/// <summary>
			/// 模糊搜索搜索项
			/// </summary>
			private class FuzzySearchOption : SearchOption
			{
				public FuzzySearchOption()
					: base("模糊搜索", "请输入关键字(可搜索产品名称、买家名称、收件人姓名、运单号、包裹号、国家、买家所选物流、商家编码、本地备注)")
				{

				}

				private String _keyword;
				public override void Search(string keyword)
				{
					// A null keyword leaves the previous keyword in place. Reset passes an empty
					// string, which clears it.
					if (keyword != null)
					{
						_keyword = keyword.Trim();
					}
				}
				public override bool Filter(AliOrder order)
				{
					// The whole trimmed keyword is matched as one case-insensitive substring
					// against nine fields, through the other options' static matchers. Order IDs
					// are not part of this search.
					if (string.IsNullOrWhiteSpace(_keyword)) return true;
					return ProductNameSearchOption.Filter(order, _keyword)
						|| BuyerNameSearchOption.Filter(order, _keyword)
						|| ContactNameSearchOption.Filter(order, _keyword)
						|| TrackingNumberSearchOption.Filter(order, _keyword)
						|| PackageCodeSearchOption.Filter(order, _keyword)
						|| CountrySearchOption.Filter(order, _keyword)
						|| LocalRemarkSearchOption.Filter(order, _keyword)
						|| StoreCodeSearchOption.Filter(order, _keyword)
						|| BuyerLogisticsWaySearchOption.Filter(order, _keyword);
				}

			}
			/// <summary>
			/// 订单编号搜索项
			/// </summary> 
			public class OrderIdSearchOption : SearchOption
			{
				public OrderIdSearchOption()
					: base("订单号", "请输入订单号，多个订单号请用逗号、分号、空格隔开，如果无法找到订单，将会自动同步")
				{
				}
				/// <summary>
				/// Null when the last keyword contained no number; in that case Filter lets every
				/// order pass.
				/// </summary>
				public long[] OrderIds { get; private set; }
				public override void Search(string keyword)
				{
					this.OrderIds = GetNumberArray(keyword);
				}
				public override bool Filter(AliOrder val)
				{
					if (this.OrderIds != null && this.OrderIds.Length > 0)
					{
						// A merged order is matched only through its child order IDs. A merged
						// order whose children are null never matches.
						if (val.MergeFlag)
						{
							if (val.ChildOrders != null)
							{
								foreach (AliOrder order in val.ChildOrders)
								{
									if (Filter(OrderIds, order.OrderID))
									{
										return true;
									}
								}
							}
							return false;
						}
						else
						{
							return Filter(OrderIds, val.OrderID);
						}
					}
					return true;
				}
				private bool Filter(long[] orderIds, long? orderId)
				{
					// An order whose ID is null never matches.
					return orderId.HasValue && orderIds.Contains(orderId.Value);
				}

			}
			/// <summary>
			/// 包裹号搜索项
			/// </summary>
			private class PackageCodeSearchOption : SearchOption
			{
				public PackageCodeSearchOption()
					: base("包裹号", true)
				{

				}
				private string[] _stringArray;
				public override void Search(string keyword)
				{
					_stringArray = GetStringArray(keyword);
				}
				public override bool Filter(AliOrder order)
				{
					// Each token is tried in turn and the first match wins. When there are no
					// tokens, the option does not filter.
					if (_stringArray != null && _stringArray.Length > 0)
					{
						foreach (String item in _stringArray)
						{
							if (Filter(order, item))
							{
								return true;
							}
						}
						return false;
					}
					return true;
				}
				public static bool Filter(AliOrder order, string keyword)
				{
					if (order.OrderPacketInfoList != null)
					{
						foreach (OrderPacketInfo packet in order.OrderPacketInfoList)
						{
							// The match is a case-insensitive substring of any packet's package
							// code, so a short token can match many orders.
							if (packet.PackageCode != null && packet.PackageCode.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
							{
								return true;
							}
						}
					}
					return false;
				}
			}
			/// <summary>
			/// 物流单号搜索项
			/// </summary>
			private class TrackingNumberSearchOption : SearchOption
			{
				public TrackingNumberSearchOption()
					: base("物流单号", true)
				{

				}
				private string[] _stringArray;
				public override void Search(string keyword)
				{
					_stringArray = GetStringArray(keyword);
				}
				public override bool Filter(AliOrder order)
				{
					// Uses the same token logic as the package code option, applied to tracking
					// numbers.
					if (_stringArray != null && _stringArray.Length > 0)
					{
						foreach (String item in _stringArray)
						{
							if (Filter(order, item))
							{
								return true;
							}
						}
						return false;
					}
					return true;
				}
				public static bool Filter(AliOrder order, string keyword)
				{
					if (order.OrderPacketInfoList != null)
					{
						foreach (OrderPacketInfo packet in order.OrderPacketInfoList)
						{
							if (packet.TrackingNumber != null && packet.TrackingNumber.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
							{
								return true;
							}
						}
					}
					return false;
				}
			}
			/// <summary>
			/// 产品名称搜索项
			/// </summary>
			private class ProductNameSearchOption : SearchOption
			{
				public ProductNameSearchOption()
					: base("产品名称", false)
				{

				}
				private string _keyword;
				public override void Search(string keyword)
				{
					if (keyword != null)
					{
						// Unlike the multi-value options, the keyword is only trimmed and is used
						// whole, not split into tokens.
						_keyword = keyword.Trim();
					}
				}
				public override bool Filter(AliOrder order)
				{
					if (string.IsNullOrWhiteSpace(_keyword)) return true;
					return Filter(order, _keyword);
				}
				public static bool Filter(AliOrder order, string keyword)
				{
					if (order.OrderProducts != null)
					{
						foreach (AliOrderProduct product in order.OrderProducts)
						{
							// The order matches if any one of its products has a name containing
							// the keyword.
							if (product.ProductName != null && product.ProductName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
							{
								return true;
							}
						}

					}
					return false;
				}

			}
			/// <summary>
			/// 商家编码
			/// </summary>
			private class StoreCodeSearchOption : SearchOption
			{
				public StoreCodeSearchOption()
					: base("商家编码", false)
				{

				}
				private string _keyword;
				public override void Search(string keyword)
				{
					if (keyword != null)
					{
						_keyword = keyword.Trim();
					}
				}
				public override bool Filter(AliOrder order)
				{
					// Applies the same test as the static overload below, using the stored
					// keyword.
					if (string.IsNullOrWhiteSpace(_keyword)) return true;
					if (order.OrderProducts != null)
					{
						foreach (AliOrderProduct product in order.OrderProducts)
						{
							if (product.StoreCode != null && product.StoreCode.IndexOf(_keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
							{
								return true;
							}
						}

					}
					return false;
				}
				public static bool Filter(AliOrder order, string keyword)
				{
					if (order.OrderProducts != null)
					{
						foreach (AliOrderProduct product in order.OrderProducts)
						{
							if (product.StoreCode != null && product.StoreCode.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
							{
								return true;
							}
						}

					}
					return false;
				}
			}
			/// <summary>
			/// 买家姓名搜索项
			/// </summary>
			private class BuyerNameSearchOption : SearchOption
			{
				public BuyerNameSearchOption()
					: base("买家名称", false)
				{

				}
				private string _keyword;
				public override void Search(string keyword)
				{
					if (keyword != null)
					{
						_keyword = keyword.Trim();
					}
				}
				public override bool Filter(AliOrder order)
				{
					if (string.IsNullOrWhiteSpace(_keyword)) return true;
					return Filter(order, _keyword);
				}
				public static bool Filter(AliOrder order, string keyword)
				{
					// An order without buyer info, or without a buyer name, never matches.
					return order.BuyerInfo != null && order.BuyerInfo.Name != null && order.BuyerInfo.Name.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
				}
			}
			/// <summary>
			/// 收货人
			/// </summary>
			private class ContactNameSearchOption : SearchOption
			{
				public ContactNameSearchOption()
					: base("收货人", false)
				{

				}
				private string _keyword;
				public override void Search(string keyword)
				{
					if (keyword != null)
					{
						_keyword = keyword.Trim();
					}
				}
				public override bool Filter(AliOrder order)
				{
					if (string.IsNullOrWhiteSpace(_keyword)) return true;
					return Filter(order, _keyword);
				}
				public static bool Filter(AliOrder order, string keyword)
				{
					return order.ContactName != null && order.ContactName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
				}
			}
			/// <summary>
			/// 本地备注
			/// </summary>
			private class LocalRemarkSearchOption : SearchOption
			{
				public LocalRemarkSearchOption()
					: base("本地备注", false)
				{

				}
				private string _keyword;
				public override void Search(string keyword)
				{
					if (keyword != null)
					{
						_keyword = keyword.Trim();
					}
				}
				public override bool Filter(AliOrder order)
				{
					if (string.IsNullOrWhiteSpace(_keyword)) return true;

					return Filter(order, _keyword);

				}
				public static bool Filter(AliOrder order, string keyword)
				{
					return order.LocalRemark != null && order.LocalRemark.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
				}
			}
			/// <summary>
			/// 收件人国家
			/// </summary>
			private class CountrySearchOption : SearchOption
			{
				public CountrySearchOption()
					: base("收件人国家", false)
				{

				}
				private string _keyword;
				public override void Search(string keyword)
				{
					if (keyword != null)
					{
						_keyword = keyword.Trim();
					}
				}
				public override bool Filter(AliOrder order)
				{
					if (string.IsNullOrWhiteSpace(_keyword)) return true;

					return Filter(order, _keyword);

				}
				public static bool Filter(AliOrder order, string keyword)
				{
					// Either the country text or the country code containing the keyword is
					// enough.
					return (order.Country != null && order.Country.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
						|| (order.CountryCode != null && order.CountryCode.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1);
				}
			}
			/// <summary>
			/// 买家所选物流
			/// </summary>
			private class BuyerLogisticsWaySearchOption : SearchOption
			{
				public BuyerLogisticsWaySearchOption()
					: base("买家所选物流", false)
				{

				}
				private string _keyword;
				public override void Search(string keyword)
				{
					if (keyword != null)
					{
						_keyword = keyword.Trim();
					}
				}
				public override bool Filter(AliOrder order)
				{
					if (string.IsNullOrWhiteSpace(_keyword)) return true;

					return Filter(order, _keyword);

				}
				public static bool Filter(AliOrder order, string keyword)
				{
					return order.LogisticsNames != null && order.LogisticsNames.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
				}
			}
			#endregion
		}
		#endregion

		#region 分类

		/// <summary>
		/// 确定订单是不是异常订单。订单的标记中含有异常标记时即为异常订单。
		/// </summary>
		private static bool IsException(AliOrder order)
		{
			// Null marks mean the order has no exception; a single mark with IsException set is
			// enough.
			if (order.Marks != null)
			{
				foreach (var item in order.Marks)
				{
					if (item.IsException) return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 订单分类
		/// </summary>
		public class Category : INotifyPropertyChanged
		{
			/// <summary>
			/// 创建指定名称的分类
			/// </summary>
			public Category(CategoryName name)
			{
				// All and Exception leave LocalState null. The other five categories each map to
				// one local state, and Filter relies on that mapping.
				this.CategoryName = name;

				switch (name)
				{
					case CategoryName.All:
						this.Title = Lang.OrderCategoryForAllTitle;
						break;
					case CategoryName.None:
						this.Title = Lang.OrderCategoryForNoneTitle;
						this.LocalState = AliOrderLocalState.None;
						break;
					case CategoryName.WaitSend:
						this.Title = Lang.OrderCategoryForWaitSendTitle;
						this.LocalState = AliOrderLocalState.WaitSend;
						break;
					case CategoryName.PackDelivery:
						this.Title = Lang.OrderCategoryForPackDeliveryTitle;
						this.LocalState = AliOrderLocalState.PackDelivery;
						break;
					case CategoryName.SendOff:
						this.Title = Lang.OrderCategoryForSendOffTitle;
						this.LocalState = AliOrderLocalState.SendOff;
						break;
					case CategoryName.Finish:
						this.Title = Lang.OrderCategoryForFinishTitle;
						this.LocalState = AliOrderLocalState.Finish;
						break;
					case CategoryName.Exception:
						this.Title = Lang.OrderCategoryForExceptionTitle;
						break;
				}
			}
			/// <summary>
			/// 分类名称
			/// </summary>
			public CategoryName CategoryName { get; private set; }
			/// <summary>
			/// 分类显示用的标题
			/// </summary>
			private string _title;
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
			/// 分类本地状态，当CategoryName类型为 异常 时，LocalState为Null
			/// </summary>
			public AliOrderLocalState? LocalState { get; private set; }
			/// <summary>
			/// 计数器
			/// </summary>
			private int _count;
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
			/// 确定订单是否满足此分类的筛选条件
			/// </summary>
			public bool Filter(AliOrder order)
			{
				if (order != null)
				{
					if (LocalState != null)
					{
						// State categories exclude exception orders. This matches ReCount, which
						// counts an exception order only under Exception and All.
						return order.LocalState == LocalState.Value && !IsException(order);
					}
					else
					{
						// Without a local state, All accepts every order and Exception accepts
						// only orders that carry an exception mark.
						return this.CategoryName != CategoryName.Exception || IsException(order);
					}

				}
				return false;
			}
			#region INotifyPropertyChanged 成员

			public event PropertyChangedEventHandler PropertyChanged;
			protected void OnPropertyChanged(String propertyName)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
			#endregion
			/// <summary>
			/// 创建分类
			/// </summary>
			public static Category[] CreateCategories()
			{
				// The array order is the display order. Each call returns new instances with zero
				// counts, which ReCount fills in.
				return new Category[]{
						new Category(CategoryName.All),
						new Category(CategoryName.Exception),
						new Category(CategoryName.None),
						new Category(CategoryName.WaitSend),
						new Category(CategoryName.PackDelivery),
						new Category(CategoryName.SendOff),
						new Category(CategoryName.Finish),
					};
			}
		}
		/// <summary>
		/// 分类名称
		/// </summary>
		public enum CategoryName : byte
		{
			/// <summary>
			/// 全部订单
			/// </summary>
			All = 6,
			/// <summary>
			/// 未处理订单
			/// </summary>
			None = 0,
			/// <summary>
			/// 待发货订单
			/// </summary>
			WaitSend = 1,
			/// <summary>
			/// 已打包订单
			/// </summary>
			PackDelivery = 2,
			/// <summary>
			/// 已发货订单
			/// </summary>
			SendOff = 3,
			/// <summary>
			/// 已完成订单
			/// </summary>
			Finish = 4,
			/// <summary>
			/// 异常订单
			/// </summary>
			Exception = 5
		}
		#endregion

		#region 分类与选定项

		/// <summary>
		/// 获取当前选定的分类
		/// </summary>
		public Category SelectedCategory
		{
			get { return _selectedCagegory; }
			set
			{
				if (_selectedCagegory != value)
				{
					Category oldValue = _selectedCagegory;
					_selectedCagegory = value;
					OnPropertyChanged("SelectedCategory");
					// Listeners receive both the new and the old category.
					OnSelectedCategoryChanged(new JSON.GTA.ComponentModel.ChangedEventArgs<Category>(value, oldValue));

					// Collection changes are not recounted during a download, so a category change
					// recounts at that point.
					if (IsDownloading)
					{
						ReCount();
					}
				}
			}
		}
		private Category _selectedCagegory;
		/// <summary>
		/// 分类改变
		/// </summary>
		public event EventHandler<JSON.GTA.ComponentModel.ChangedEventArgs<OrderManageViewModel.Category>> SelectedCategoryChanged;
		protected virtual void OnSelectedCategoryChanged(JSON.GTA.ComponentModel.ChangedEventArgs<OrderManageViewModel.Category> e)
		{
			if (SelectedCategoryChanged != null) SelectedCategoryChanged(this, e);
		}
		/// <summary>
		/// 获取所有的分类
		/// </summary>
		public Category[] Categories { get; private set; }
		private AliOrder _selectedItem;
		/// <summary>
		/// 获取订单的引用
		/// </summary>
		public AliOrder SelectedItem
		{
			get
			{
				return _selectedItem;
			}
			set
			{
				if (_selectedItem != value)
				{
					this._selectedItem = value;
					OnPropertyChanged("SelectedItem");
				}
			}
		}
		#endregion

		#region 下载订单处理

		/// <summary>
		/// 下载订单
		/// </summary>
		/// <param name="begin">开始时间</param>
		/// <param name="end">结束时间</param>
		/// <param name="states">状态</param>
		/// <param name="isSyncMsgCount">是否同步未读消息数量</param>
		public void Download(DateTime? begin, DateTime? end, AliOrderState[] states, bool isSyncMsgCount)
		{
			// Only one download runs at a time; a call made while IsDownloading is true is
			// ignored.
			if (!this.IsDownloading)
			{
				// The task calls GetOnlineOrders with these four arguments, and the task itself is
				// appended as the last argument.
				var task = new GTATask(Lang.DownloadOrderTaskTitle,
					new Action<DateTime?, DateTime?, AliOrderState[], bool, GTATask>(GetOnlineOrders),
					true,
					false, begin, end, states, isSyncMsgCount);
				TaskEngine.AddTask(task);

				// Completion clears IsDownloading, and that setter then recounts.
				task.TaskCompleted += task_TaskCompleted;
				// Set after the task is queued. It suppresses recounting on each collection change
				// until the download completes.
				this.IsDownloading = true;
			}
		}
		/// <summary>
		/// 从网络上获取订单
		/// </summary>
		private void GetOnlineOrders(DateTime? begin, DateTime? end, AliOrderState[] states, bool isSyncMsgCount, GTATask task)
		{
			OrderBLL.DownloadOrders(begin, end, states, isSyncMsgCount, task);
		}
		/// <summary>
		/// 下载任务完成后订单
		/// </summary>
		void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			IsDownloading = false;
		}
		#endregion

		#region 状态管理

		public bool IsDownloading
		{
			get { return _isDownloading; }
			set
			{
				if (_isDownloading != value)
				{
					_isDownloading = value;
					OnPropertyChanged("IsDownloading");

					// On the change to false, one ReCount covers every change that
					// Items_CollectionChanged skipped.
					if (!value)
					{
						//下载完成后
						ReCount();
					}
				}
			}
		}
		/// <summary>
		/// 当前是否正在等待下载完成
		/// </summary>
		private bool _isWaiting;
		/// <summary>
		/// 获取或者设置是否正在读取订单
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

					// Ending a wait also clears the message and recounts, for the same reason as
					// IsDownloading.
					if (!value)
					{
						this.WaitMessage = string.Empty;
						//下载完成后
						ReCount();
					}
				}
			}
		}
		/// <summary>
		/// 等待消息
		/// </summary>
		private string _waitMessage;
		/// <summary>
		/// 获取或者设置等待的消息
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
		/// <summary>
		/// 下载单个订单
		/// </summary>
		/// <param name="order">要下载的订单</param>
		public void DownloadSingle(AliOrder order)
		{
			// The wait is shown before the work is handed off, and DownloadSingleCallback ends it.
			IsWaiting = true;
			WaitMessage = Lang.DownloadOrderMessage;
			ThreadProxy.Execute<AliOrder, AliOrder>(
				OrderBLL.GetOnlineOrder, order,
				DownloadSingleCallback, null);
		}
		/// <summary>
		/// 下载单个订单完成后的回调方法
		/// </summary>
		private void DownloadSingleCallback(ThreadProxyCallbackResult result)
		{
			IsWaiting = false;
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
			else
			{
				// On success, the order returned by GetOnlineOrder becomes SelectedItem.
				SelectedItem = result.Result as AliOrder;
			}
		}
		/// <summary>
		/// 下载选中的订单
		/// </summary>
		public void DownloadSelect(AliOrder[] datas)
		{
			IsWaiting = true;
			WaitMessage = Lang.DownloadOrderMessage;
			ThreadProxy.Execute<AliOrder[], AliOrder[]>(
				downloadSelect, datas,
				DownloadSelectCallback, null);
		}
		/// <summary>
		/// 下载选中订单完成后回调方法
		/// </summary>
		private void DownloadSelectCallback(ThreadProxyCallbackResult result)
		{
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
			else
			{
				// The refreshed array goes to the view through the delegate given to the
				// constructor.
				_setSelectedItems((AliOrder[])result.Result);
			}
			IsWaiting = false;
		}
		/// <summary>
		/// 下载所选项
		/// </summary>
		/// <param name="datas">所有选中的项</param>
		private AliOrder[] downloadSelect(AliOrder[] datas)
		{
			// Replaces each element of the caller's array in place with the order fetched online,
			// and updates the progress text as it goes. Example: for three orders, the message is
			// formatted with 1 and 3, then 2 and 3, then 3 and 3.
			for (int i = 0; i < datas.Length; i++)
			{
				WaitMessage = string.Format(Lang.DownloadOrderProgress, i + 1, datas.Length);
				datas[i] = OrderBLL.GetOnlineOrder(datas[i]);
			}
			return datas;
		}
		/// <summary>
		/// 从服务器加载或者下载订单
		/// </summary>
		/// <param name="orderIds">订单列表</param>
		public void LoadOrDownloadTheOrders(Int64[] orderIds)
		{
			// Both null and empty arrays are rejected with ArgumentNullException.
			if (orderIds == null || orderIds.Length == 0) throw new ArgumentNullException("orderIds");
			IsWaiting = true;
			WaitMessage = Lang.DownloadOrderMessage;
			ThreadProxy.Execute<Int64[], string>(loadOrDownloadTheOrders, orderIds, DownloadTheOrdersCallback, null);

		}
		/// <summary>
		/// 下载指定的订单完成后
		/// </summary>
		void DownloadTheOrdersCallback(ThreadProxyCallbackResult obj)
		{
			// The summary built by loadOrDownloadTheOrders is shown before the wait is cleared.
			MessageBoxHelper.ShowMessage("同步指定订单完成", (string)obj.Result);
			IsWaiting = false;
		}
		/// <summary>
		/// 加载或者下载指定的订单
		/// </summary>
		private string loadOrDownloadTheOrders(Int64[] orderIds)
		{
			List<Int64> errors = new List<long>();
			int success = 0;
			for (int i = 0; i < orderIds.Length; i++)
			{
				// Each ID is tried on its own; a failure records that ID and the loop moves on.
				try
				{
					WaitMessage = string.Format("正在加载第{0}/{1}个订单...", i + 1, orderIds.Length);
					OrderBLL.LoadOrDownloadTheOrder(orderIds[i]);
					success++;
				}
				catch
				{
					errors.Add(orderIds[i]);
				}
			}
			// Example: five IDs with one failure give the success count 4, then the failed ID. If
			// every ID fails, only the ID list is shown; if none fails, only the count is shown.
			StringBuilder value = new StringBuilder();
			if (success > 0)
			{
				value.AppendFormat("已经成功加载到<B>{0}</B>个订单", success);
			}
			if (errors.Count > 0)
			{
				if (value.Length > 0) value.Append("，");
				value.AppendFormat("加载出错的订单号：{1}", success, string.Join<Int64>(",", errors));
			}
			return value.ToString();
		}
		#endregion

		#region 订单操作

		/// <summary>
		/// 设置指定的订单的订单状态，并同时更新分类的数量
		/// </summary>
		/// <param name="orders">订单列表</param>
		/// <param name="localState">要设置的状态</param>
		public void SetLocalState(IEnumerable<AliOrder> orders, AliOrderLocalState localState)
		{
			this.IsWaiting = true;
			this.WaitMessage = Lang.ShippingMarkWaitMessage;
			// Collection changes made while IsWaiting is true are not counted. The callback clears
			// the wait, and that setter brings the category counts up to date.
			ThreadProxy.Execute<IEnumerable<AliOrder>, AliOrderLocalState>(
				OrderBLL.SetLocalState, orders, localState,
				NoReturnValueAndSetShopWaitCallback, null);
		}
		/// <summary>
		/// 方法执行完成后执行，使用NoReturnValueCallback，并且将关闭当前的等待
		/// </summary>
		private void NoReturnValueAndSetShopWaitCallback(ThreadProxyCallbackResult result)
		{
			this.IsWaiting = false;
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
		}
		/// <summary>
		/// 方法执行完成后执行
		/// </summary>
		private void NoReturnValueCallback(ThreadProxyCallbackResult result)
		{
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
		}
		/// <summary>
		/// 外发成功
		/// </summary>
		public void SubmitSendOut(IEnumerable<AliOrder> orders)
		{
			IsWaiting = true;
			this.WaitMessage = Lang.OrderUploadSendOutMessage;
			ThreadProxy.Execute<IEnumerable<AliOrder>>(submitSendOut, orders, SubmitSendOutCallback, null);
		}
		/// <summary>
		/// 发货
		/// </summary>
		private void submitSendOut(IEnumerable<AliOrder> orders)
		{
			OrderBLL.SubmitSendOut(orders, _handOrderConfirm);
		}
		/// <summary>
		/// 外部成功完成后回调
		/// </summary>
		private void SubmitSendOutCallback(ThreadProxyCallbackResult result)
		{
			IsWaiting = false;
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
			else
			{
				MessageBoxHelper.ShowMessage(Lang.SubmitSendOutFinishMessage);
			}
		}
		/// <summary>
		/// 根据指定的模板导出数据至Excel文件
		/// </summary>
		/// <param name="templateInfo">Excel模板</param>
		/// <param name="destFile">Excel目标文件</param>
		/// <param name="orders">用来导出的订单集合</param>
		public void ExportDatas(JSON.Libraries.ExcelTemplate.TemplateInfo templateInfo, string destFile, IEnumerable<AliOrder> orders)
		{
			this.IsWaiting = true;
			this.WaitMessage = Lang.OrderExporttingWaitMessage;
			// OrderBLL.Export receives the template, the destination path and the orders, and
			// ExportDatasCallback reports the outcome.
			ThreadProxy.Execute<TemplateInfo, string, IEnumerable<AliOrder>>(OrderBLL.Export,
				templateInfo, destFile, orders, ExportDatasCallback, null);
		}
		private void ExportDatasCallback(ThreadProxyCallbackResult result)
		{
			this.IsWaiting = false;
			if (result.HasError)
			{
				// Any IOException is shown with the Lang.FileIsOpen text instead of the
				// exception's own message.
				if (result.Error is System.IO.IOException)
				{
					MessageBoxHelper.ShowMessage(Lang.FileIsOpen);
				}
				else
				{
					MessageBoxHelper.ShowMessage(result.Error.Message);
				}
			}
		}
		/// <summary>
		/// 删除指定的订单
		/// </summary>
		/// <param name="orders">要删除的订单</param>
		public void Delete(AliOrder[] orders)
		{
			//启动后台线程异步
			BackgroundWorker backgroundWorker = new BackgroundWorker();
			// A new worker is created on each call. Its completion handler detaches both handlers
			// and disposes it.
			backgroundWorker.DoWork += new DoWorkEventHandler(deleteBackgroundWorker_DoWork);
			backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deleteBackgroundWorker_RunWorkerCompleted);
			backgroundWorker.RunWorkerAsync(orders);
			// The wait is set only after the worker has started.
			IsWaiting = true;
			WaitMessage = Lang.WaitDeleteMessage;
		}
		/// <summary>
		/// 删除完成后回调
		/// </summary>
		void deleteBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			IsWaiting = false;
			BackgroundWorker worker = (BackgroundWorker)sender;
			worker.DoWork -= deleteBackgroundWorker_DoWork;
			worker.RunWorkerCompleted -= deleteBackgroundWorker_RunWorkerCompleted;
			worker.Dispose();
			if (e.Error != null)
			{
				// After the wait is cleared and the worker is disposed, any failure from
				// ShiftDelete is rethrown from the completion handler.
				throw e.Error;
			}
		}
		/// <summary>
		/// 删除处理方法
		/// </summary>
		void deleteBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// The argument is the order array that Delete passed to RunWorkerAsync.
			this.OrderBLL.ShiftDelete(e.Argument as AliOrder[]);
		}

		private bool _isDownloading;
		#endregion

		/// <summary>
		/// Marks order messages as read, once per child for a merged order and once per order
		/// otherwise. Progress counts top-level orders only. The completion lambda ends the wait
		/// and reports any error.
		/// </summary>
		public void MarkReadSelectOrderMsg(AliOrder[] datas)
		{
			this.IsWaiting = true;
			ThreadProxy.Execute<AliOrder[]>(items =>
			{
				var count = 0;
				foreach (var item in items)
				{
					count++;
					WaitMessage = string.Format(Lang.MarkProgress, Lang.AliMsgSourcesOrderMsg, count, items.Length);
					if (item.MergeFlag)
					{
						if (item.ChildOrders != null)
						{
							foreach (var b in item.ChildOrders)
							{
								_messageBLL.MarkReadOrderMsg(b);
							}
						}
					}
					else
					{
						_messageBLL.MarkReadOrderMsg(item);
					}
				}
			}, datas, result =>
			{
				IsWaiting = false;
				if (result.HasError)
				{
					MessageBoxHelper.ShowMessage(result.Error.Message);
				}
			}, null);
		}

		/// <summary>
		/// Follows the same pattern as MarkReadSelectOrderMsg, but refreshes message counts; a
		/// merged order is refreshed through each of its children.
		/// </summary>
		public void UpdateSelectOrderMsgCount(AliOrder[] datas)
		{
			this.IsWaiting = true;
			ThreadProxy.Execute<AliOrder[]>(items =>
			{
				var count = 0;
				foreach (var item in items)
				{
					count++;
					WaitMessage = string.Format(Lang.SynchronizeProgress, Lang.AliMsgSourcesOrderMsg, count, items.Length);
					if (item.MergeFlag)
					{
						foreach (var order in item.ChildOrders)
						{
							_messageBLL.UpdateOrderMsgCount(order);
						}
					}
					else
					{
						_messageBLL.UpdateOrderMsgCount(item);
					}
				}
			}, datas, result =>
			{
				IsWaiting = false;
				if (result.HasError)
				{
					MessageBoxHelper.ShowMessage(result.Error.Message);
				}
			}, null);
		}

		public void UpdateSelectBuyerMsgCount(AliOrder[] datas)
		{
			this.IsWaiting = true;
			ThreadProxy.Execute<AliOrder[]>(items =>
			{
				// Buyers are sorted by login so that repeats sit next to each other. Each distinct
				// login is queried once, and the adjacent copies reuse its count. Example: logins
				// a, a, b lead to two UpdateBuyerMsgCount calls, and the second a copies the count
				// of the first.
				var buyers = items.Select(item => item.BuyerInfo).OrderBy(b => b.LoginId).ToArray();
				var count = 0;
				var loginId = string.Empty;
				var msgCount = 0;
				foreach (var item in buyers)
				{
					count++;
					WaitMessage = string.Format(Lang.SynchronizeProgress, Lang.AliMsgSourcesMsgCenter, count, buyers.Length);
					// Buyers without a login are skipped, but they still advance the progress
					// count.
					if (item != null && !string.IsNullOrEmpty(item.LoginId))
					{
						// Case is ignored when comparing a login with the previous one.
						if (string.Compare(item.LoginId, loginId, true) == 0)
						{
							item.MsgCount = msgCount;
						}
						else
						{
							_messageBLL.UpdateBuyerMsgCount(item);
							loginId = item.LoginId;
							msgCount = item.MsgCount;
						}
					}
				}
			}, datas, result =>
			{
				IsWaiting = false;
				if (result.HasError)
				{
					MessageBoxHelper.ShowMessage(result.Error.Message);
				}
			}, null);
		}

		public void MarkReadSelectBuyerMsg(AliOrder[] datas)
		{
			this.IsWaiting = true;
			ThreadProxy.Execute<AliOrder[]>(items =>
				{
					var count = 0;
					foreach (var item in items)
					{
						count++;
						WaitMessage = string.Format(Lang.MarkProgress, Lang.AliMsgSourcesMsgCenter, count, items.Length);
						// Each order's buyer is marked separately, even when several orders share
						// the same buyer.
						_messageBLL.MarkReadBuyerMsg(item.BuyerInfo);
					}
				}, datas, result =>
				{
					IsWaiting = false;
					if (result.HasError)
					{
						MessageBoxHelper.ShowMessage(result.Error.Message);
					}
				}, null);
		}

		public void UploadToServer(AliOrder[] orders, bool isCompleteCoverage)
		{
			IsWaiting = true;
			// SetMessage lets the business layer write progress into WaitMessage, and Callback
			// clears the wait and reports any error.
			ThreadProxy.Execute<AliOrder[], bool, Action<string>>(OrderBLL.UploadToServer,
			  orders, isCompleteCoverage, SetMessage, Callback, null);
		}
		/// <summary>
		/// 当线程执行完成后处理方法
		/// </summary>
		private void Callback(ThreadProxyCallbackResult result)
		{
			IsWaiting = false;
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
		}
		/// <summary>
		/// 下载所选的订单
		/// </summary>
		public void DownloadSelectFromServer(AliOrder[] aliOrder)
		{
			this.IsWaiting = true;
			ThreadProxy.Execute<AliOrder[], Action<string>>(OrderBLL.DownloadSelectFromServer,
				aliOrder, SetMessage, Callback, null);
		}
		/// <summary>
		/// 下载所有订单
		/// </summary>
		public void DownloadAllFromServer()
		{
			this.IsWaiting = true;
			// Uses the same progress and callback wiring as UploadToServer.
			ThreadProxy.Execute<Action<string>>(OrderBLL.DownloadAllFromServer, SetMessage, Callback, null);
		}
		/// <summary>
		/// 设置等待的消息
		/// </summary>
		public void SetMessage(string message)
		{
			WaitMessage = message;
		}
		#region 打印模板

		/// <summary>
		/// 获取打印模板的业务类
		/// </summary>
		public ReportTemplatesBLL ReportTemplatesBLL { get; private set; }
		#endregion
		/// <summary>
		/// 创建批量物流订单
		/// </summary>
		/// <param name="company">物流公司</param>
		/// <param name="orders">所选订单</param>
		public void CreateOrdersForLogistics(LogisticsCompany company, AliOrder[] orders)
		{
			// Runs synchronously on the calling thread. The finally block clears the wait even if
			// the call throws.
			IsWaiting = true;
			WaitMessage = string.Format("正在获取数据并提交到{0}……", DisplayHelper.GetDisplayName(company));
			try
			{
				// UDS is submitted without a license check. Every other company requires
				// OrderBLL.IsLicense; without it, nothing is submitted and no message is shown.
				if (company == LogisticsCompany.UDS || OrderBLL.IsLicense)
				{
					OrderBLL.CreateOrdersForLogistics(company, orders);
				}
			}
			finally
			{
				IsWaiting = false;
			}
		}
		/// <summary>
		/// 将物流公司的物流单号填充到订单中，批量跟踪
		/// </summary>
		/// <param name="company">物流公司</param>
		/// <param name="orders">所选订单</param>
		public void GetLogisticsInfo(LogisticsCompany company, AliOrder[] orders)
		{
			IsWaiting = true;
			try
			{
				// Synchronous; the progress text comes from the business layer through SetMessage.
				OrderBLL.GetLogisticsInfo(company, orders, SetMessage);
			}
			finally
			{
				IsWaiting = false;
			}
		}
		/// <summary>
		/// 从物流公司获取物流单打印数据
		/// </summary>
		/// <param name="company">物流公司</param>
		/// <param name="orders">所选订单</param>
		public bool? GetPrintLabelsForLogistics(LogisticsCompany company, ref AliOrder[] orders)
		{
			//获取所有包裹
			List<LogisticsPackage> packages = new List<LogisticsPackage>();
			List<AliOrder> tempOrders = new List<AliOrder>();
			//物流公司的字符串值
			string logisticsName = DisplayHelper.GetDisplayName(company);
			//将订单的包裹转换成物流公司的物流包裹
			foreach (var order in orders)
			{
				// Only packets whose ThirdpartyLogistics equals the company's display name become
				// logistics packages.
				foreach (var packet in order.OrderPacketInfoList)
				{
					//过滤订单的快递名字和当前指定的物流公司名字一样的订单，快递的字符串名字和物流的名字其实是一样的
					if (packet.ThirdpartyLogistics == logisticsName)
					{
						packages.Add(new LogisticsPackage(packet.PackageCode, packet.TrackingNumber, packet.PostAccountId));

					}
				}
			}
			// Returns null when no packet belongs to the company. Otherwise it returns true or
			// false, as reported by the business layer.
			if (packages.Count > 0)
			{
				//从第三方物流下载
				if (OrderBLL.GetPrintLabelsForLogistics(company, packages.ToArray()))
				{
					orders = tempOrders.ToArray();
					return true;
				}
				else
				{
					return false;
				}
			}
			return null;
		}

		/// <summary>
		/// 导入物流单号
		/// </summary>
		/// <param name="account">账户</param>
		/// <param name="numberType">快递单类型</param>
		/// <param name="fillType">单号填充类型</param>
		/// <param name="selectedShippingWay">物流挂号方式</param>
		/// <param name="orders">订单</param>
		public void ImportPostLogisticsNumbers(LogisticsAccount account, LogisticsNumberType numberType, LogisticsNumberFillType fillType, JSON.GTA.Ali.Entity.Logistics selectedShippingWay, AliOrder[] orders)
		{
			// The whole method runs synchronously. The finally block resets the wait and the
			// message whatever happens, including the empty-orders exception below.
			this.IsWaiting = true;
			this.WaitMessage = string.Format(Lang.AutoFillLogisticsNumber, 0);
			try
			{
				if (orders == null || orders.Length == 0)
				{
					throw new ArgumentNullException("orders");
				}
				// Without a license, nothing is imported and no completion message is shown.
				if (OrderBLL.IsLicense)
				{
					// Each packet's logistics names are compared, ignoring case, with this route's
					// display name.
					var defaultPost = LogisticsBLL.EnsureInstance(CurrentShop).GetChinaPostAirMail();
					List<OrderPacketInfo> packets = new List<OrderPacketInfo>();
					foreach (var item in orders)
					{
						if (item.OrderPacketInfoList == null)
						{
							continue;
						}
						// Empty takes packets with no tracking number. InternationalPost takes
						// packets on the default post route. EmptyAndInternationalPost needs both
						// conditions. All takes every packet. Any other fill type selects nothing.
						foreach (var packet in item.OrderPacketInfoList)
						{
							//根据快递单导入方式来筛选需要的订单
							switch (fillType)
							{
								//快递单发货方式和国际邮政物流方式
								case LogisticsNumberFillType.EmptyAndInternationalPost:
									if (string.Compare(packet.LogisticsNames, defaultPost.Display_Name, true) == 0 && string.IsNullOrWhiteSpace(packet.TrackingNumber))
									{
										packets.Add(packet);
									}
									break;
								//空的快递单
								case LogisticsNumberFillType.Empty:
									if (string.IsNullOrWhiteSpace(packet.TrackingNumber))
									{
										packets.Add(packet);
									}
									break;
								//国际邮政物流
								case LogisticsNumberFillType.InternationalPost:
									if (string.Compare(packet.LogisticsNames, defaultPost.Display_Name, true) == 0)
									{
										packets.Add(packet);
									}
									break;
								//所有快递单号
								case LogisticsNumberFillType.All:
									packets.Add(packet);
									break;
							}
						}
					}
					if (packets.Count > 0)
					{
						// Numbers are fetched into this queue in batches of at most ten and handed
						// out one per packet. Example: with 23 packets, batches of 10, 10 and 3
						// are requested at indices 0, 10 and 20.
						Queue<string> tempQueue = new Queue<string>();
						for (int i = 0; i < packets.Count; i++)
						{
							// Progress is the percentage of packets already handled; index 5 of 20
							// packets gives 25.
							this.WaitMessage = string.Format(Lang.AutoFillLogisticsNumber, (double)i * 100 / (double)packets.Count);
							// When the queue is empty and UseNumber returns false, this packet is
							// left unchanged and the next packet requests numbers again.
							if (tempQueue.Count > 0 || ImportLogisitcsNubmers.UseNumber(account, numberType, CurrentShop.SHOP_NAME, Math.Min(10, packets.Count - i), ref tempQueue))
							{
								// Only the tracking number, the route, the tracking site and the
								// account details change. Memo, weight, freight and declared value
								// are written back as they were.
								OrderBLL.UpdatePackageInfo(packets[i], tempQueue.Dequeue(), string.Empty, selectedShippingWay,
									packets[i].Memo, selectedShippingWay.TrackingWebsite, packets[i].Weight, packets[i].Freight, packets[i].DeclareValue,
									account.AccountKey, account.AccountName, account.AccountAddress, account.ReturnPostOffice);
							}
						}
					}
					// Shown once all selected packets are processed, even when none were selected.
					MessageBoxHelper.ShowMessage(Lang.ImportPostLogisticsNumbersCompleted);
				}
			}
			finally
			{
				this.IsWaiting = false;
				this.WaitMessage = string.Empty;
			}
		}
		/// <summary>
		/// 全部订单合并
		/// </summary>
		public void MergerAll(bool isSync)
		{
			// Merging is refused while a download is running.
			if (!IsDownloading)
			{
				// Cancel skips the merge. Otherwise the second argument is true for the
				// ignore-merged button and false for the full merge button.
				var result = MessageBoxHelper.ShowDialogWindow(Lang.ConfirmTitle, Confirms.IsIgnoreAlreadyMerged,
					new[] { Keywords.IgnroeMergedButton, Keywords.FullMergerButten, Keywords.CancelButton }, Keywords.IgnroeMergedButton,
					Keywords.CancelButton);
				//点击取消 返回Null值
				if (result != Keywords.CancelButton)
				{
					IsWaiting = true;
					WaitMessage = WaitMessage = Lang.AuotMergerOrderWaitMessage;
					ThreadProxy.Execute<bool, bool>(OrderBLL.MergerAll, isSync, result == Keywords.IgnroeMergedButton, DefaultCallback, null);
				}
			}
			else
			{
				MessageBoxHelper.ShowMessage(Lang.OrderDownloadingMessage);
			}
		}

		/// <summary>
		/// 合并所选订单
		/// </summary>
		public void MergerSelect(AliOrder[] orderList)
		{
			IsWaiting = true;
			WaitMessage = WaitMessage = Lang.MergerSelectedOrdersWaitMessage;
			ThreadProxy.Execute<AliOrder[]>(OrderBLL.Merger, orderList, DefaultCallback, null);
		}

		/// <summary>
		/// 拆分所选订单
		/// </summary>
		public void SplitSelect(AliOrder[] orderList)
		{
			this.IsWaiting = true;
			this.WaitMessage = Lang.SplitSelectedOrdersWaitMessage;
			ThreadProxy.Execute<AliOrder[]>(OrderBLL.SplitSelect, orderList, DefaultCallback, null);
		}

		/// <summary>
		/// Shared by the merge and split operations. It reports any error, then ends the wait and
		/// clears the message.
		/// </summary>
		private void DefaultCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
		{
			if (obj.HasError)
			{
				MessageBoxHelper.ShowMessage(obj.Error.Message);
			}
			IsWaiting = false;
			WaitMessage = string.Empty;
		}

		/// <summary>
		/// Synchronous. For each order, it collects online logistics records for the order, or for
		/// every child of a merged order, and matches them to packets. Matches it can settle alone
		/// are saved; the rest are returned for the user to choose from.
		/// </summary>
		public IList<OnlineLogisticsInfoViewModel.DataInfo> GetLogisticsInfoForOnlie(AliOrder[] orderList)
		{
			this.IsWaiting = true;
			try
			{
				var bll = new OnlineDeliveryBLL(CurrentShop);
				var result = new List<OnlineLogisticsInfoViewModel.DataInfo>();
				//因为要逐步读取物流信息，设置一个变量来计算每次执行的百分比
				double tempIndex = 0;
				foreach (var item in orderList)
				{
					// The percentage of orders already processed; the second of four orders shows
					// 25.
					WaitMessage = string.Format(Lang.AliLoadLogisticsInfosMessage, tempIndex / orderList.Length * 100);
					List<LogisticsInfo> loadFromAli = new List<LogisticsInfo>();
					if (item.MergeFlag)
					{
						foreach (var subOrder in item.ChildOrders)
						{
							var logisticsInfos = OrderBLL.GetOnlineLogisticsInfo(subOrder.OrderID);
							if (logisticsInfos != null && logisticsInfos.Length > 0)
							{
								loadFromAli.AddRange(logisticsInfos);
							}
						}
					}
					else
					{
						//从阿里巴巴加载物流信息
						LogisticsInfo[] logisticsInfo = OrderBLL.GetOnlineLogisticsInfo(item.OrderID);
						if (logisticsInfo != null && logisticsInfo.Length > 0)
						{
							loadFromAli.AddRange(logisticsInfo);
						}
					}
					if (loadFromAli.Count > 0 && item.OrderPacketInfoList != null)
					{
						foreach (var packet in item.OrderPacketInfoList)
						{
							//找当前订单PackageCode对应的LogisticsInfo
							var currentPacketInfo = loadFromAli.Where(l => packet.ContainOrders.Keys.Contains(l.OrderId)).ToArray();
							//找到有对应的Package
							if (currentPacketInfo.Length > 0)
							{
								LogisticsInfo fit = null;
								//如果只有一个LogistcsInfo，就取第一个
								if (currentPacketInfo.Length == 1)
								{
									fit = currentPacketInfo[0];
								}
								//否则迭代
								else
								{
									//优先根据存储的数据去找
									var getOnlineDelivery = bll.Read(packet.PackageID);
									//存在脱机ID
									if (getOnlineDelivery != null)
									{
										//比较脱机ID
										fit = currentPacketInfo.FirstOrDefault(item1 => item1.Id == getOnlineDelivery.WarehouseOrderId);
									}
								}
								// A settled match is saved at once and is left out of the result.
								if (fit != null)
								{
									//自动保存匹配值
									OnlineLogisticsInfoViewModel.SavePackage(OrderBLL, packet, fit);
								}
								else
								{
									//根据对应的订单编号加载对应的数据
									result.Add(new OnlineLogisticsInfoViewModel.DataInfo(packet, currentPacketInfo));
								}
							}
						}
					}
					tempIndex++;
				}
				return result;
			}
			finally
			{
				this.IsWaiting = false;
			}
		}
		/// <summary>
		/// 设置批量更新的进度
		/// </summary>
		private void SetProgressForBatchProductProperty(Double value)
		{
			// The P format shows the fraction as a percentage, so 0.5 appears as fifty percent,
			// written in the current culture's style.
			WaitMessage = string.Format("正在批量更新价格属性……({0:P})", value);
		}
		public void BatchProductProperty(AliOrder[] datas)
		{
			this.IsWaiting = true;
			try
			{
				// Synchronous; progress arrives as a fraction through
				// SetProgressForBatchProductProperty.
				OrderBLL.BatchProductProperty(datas, SetProgressForBatchProductProperty);
			}
			finally
			{
				this.IsWaiting = false;
			}
		}
		public AliOrder[] ExtendsBuyerAcceptGoodsTime(AliOrder[] orders, Int32 day)
		{
			this.IsWaiting = true;
			try
			{
				//初始化时间
				DateTime begin = DateTime.Now;
				//是否有错误的订单
				bool[] errors = new bool[orders.Length];
				for (int i = 0; i < orders.Length; i++)
				{
					WaitMessage = string.Format("正在延长第{0}/{1}个订单的买家收货时间……", i + 1, orders.Length);
					// Each flag holds the business layer's result for that order. Orders with a
					// true flag are fetched again afterwards.
					errors[i] = OrderBLL.ExtendsBuyerAcceptGoodsTime(orders[i], day);
				}
				if (errors.Contains(value => value))
				{
					// Waits until about two seconds have passed since the start before fetching
					// again. An elapsed time of 0 whole seconds sleeps twice, 1 sleeps once, and 2
					// or more does not sleep.
					var spaced = (int)(DateTime.Now - begin).TotalSeconds;
					while (spaced < 2)//距离延长操作不足2秒时等待
					{
						spaced++;
						//线程休眠一秒
						Thread.Sleep(1000);
					}
					// A new array is returned in which orders with a false flag keep their
					// original object.
					var refresh = new AliOrder[errors.Length];
					for (int i = 0; i < refresh.Length; i++)
					{
						WaitMessage = string.Format("延长买家收货时间完成，正在同步第{0}/{1}个订单的……", i + 1, refresh.Length);
						if (errors[i])
						{
							refresh[i] = OrderBLL.GetOnlineOrder(orders[i]);
						}
						else
						{
							refresh[i] = orders[i];
						}
					}
					return refresh;
				}
				// When no flag is true, the input array itself is returned unchanged.
				return orders;
			}
			finally
			{
				this.IsWaiting = false;
			}
		}
	}
}
