/*
 * Backs the rule manager window with three rule counters, the selected rule kind and the selected
 * enable-status filter. Changing the kind or the status refreshes listView2 for review and order
 * rules, or listView1 for logistics rules. Rules are loaded on a background thread through
 * ThreadProxy, and the callbacks clear the waiting state and then call ReCount. GetOrderRules can
 * chain into Refresh, so one call reloads both order rules and logistics channel rules. The
 * constructor sets Owner before anything else because selecting a counter touches the owner's list
 * views.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
	public partial class OrderRuleManager
	{
		/// <summary>
		/// Enable-status filter choices; the list filters read the selected value to accept all
		/// rules, only enabled rules, or only disabled rules.
		/// </summary>
		private enum Categorie : int
		{
			[Display(Name = "全部")]
			All = 0,

			[Display(Name = "已启用")]
			Enabled = 1,

			[Display(Name = "未启用")]
			NotEnabled = 2,
		}

		/// <summary>
		/// Rule kinds; the window's handlers branch on the selected kind to pick a list view, a
		/// dialog or a loader.
		/// </summary>
		private enum RuleEnum : byte
		{
			[Display(Name = "审单规则")]
			SingleTrialRule = 0,
			[Display(Name = "物流规则")]
			LogisticsRule = 1,
			[Display(Name = "订单规则")]
			OrderRule = 2,
		}

		/// <summary>
		///  规则管理统计
		/// </summary>
		private class RuleManagerCount : INotifyPropertyChanged
		{
			/// <summary>
			/// Handlers are kept in this field and the event exposes it through explicit add and
			/// remove accessors.
			/// </summary>
			[NonSerialized()]
			private PropertyChangedEventHandler _propertyChanged;

			public event PropertyChangedEventHandler PropertyChanged
			{
				add { _propertyChanged += value; }
				remove { _propertyChanged -= value; }
			}

			protected virtual void OnPropertyChanged(string propertyName)
			{
				// The handler is copied to a local so that the null check and the call both use
				// the same delegate.
				var handler = _propertyChanged;
				if (handler != null)
					handler(this, new PropertyChangedEventArgs(propertyName));
			}

			private int _count;

			/// <summary>
			/// The rule kind is fixed at construction; only Count changes afterwards.
			/// </summary>
			public RuleManagerCount(RuleEnum ruleState)
			{
				this.RuleState = ruleState;
			}

			public RuleEnum RuleState { get; private set; }

			public int Count
			{
				get { return _count; }
				set
				{
					// PropertyChanged is raised only when the value actually differs.
					if (_count != value)
					{
						_count = value;
						this.OnPropertyChanged("Count");
					}
				}
			}
		}

		private class ViewModel : INotifyPropertyChanged
		{
			#region 通知

			[NonSerialized()]
			private PropertyChangedEventHandler _propertyChanged;

			public event PropertyChangedEventHandler PropertyChanged
			{
				add { _propertyChanged += value; }
				remove { _propertyChanged -= value; }
			}

			protected virtual void OnPropertyChanged(string propertyName)
			{
				var handler = _propertyChanged;
				if (handler != null)
					handler(this, new PropertyChangedEventArgs(propertyName));
			}
			#endregion

			#region 单审统计

			/// <summary>
			/// Holds one counter per RuleEnum value, built in the constructor; ReCount finds each
			/// entry by its RuleState.
			/// </summary>
			private List<RuleManagerCount> _counts;

			public List<RuleManagerCount> Counts
			{
				get { return _counts; }
				set
				{
					if (_counts != value)
					{
						_counts = value;
						this.OnPropertyChanged("Counts");
					}
				}
			}
			private RuleManagerCount _selectedCount;
			public RuleManagerCount SelectedCount
			{
				get { return _selectedCount; }
				set
				{
					if (_selectedCount != value)
					{
						_selectedCount = value;
						this.OnPropertyChanged("SelectedCount");
						// Review rules and order rules share listView2, while logistics rules use
						// listView1, so only the view showing the new kind is refreshed.
						switch (this.SelectedCount.RuleState)
						{
							case RuleEnum.SingleTrialRule:
							case RuleEnum.OrderRule:
								this.Owner.listView2.Refresh();
								break;
							case RuleEnum.LogisticsRule:
								this.Owner.listView1.Refresh();
								break;
							default:
								break;
						}
					}
				}
			}

			/// <summary>
			/// All three status choices are offered by default.
			/// </summary>
			private Categorie[] _categorie = new[] { Categorie.All, Categorie.Enabled, Categorie.NotEnabled };
			public Categorie[] Categories
			{
				get { return this._categorie; }
				set
				{
					if (this._categorie != value)
					{
						this._categorie = value;
						this.OnPropertyChanged("Categories");
					}
				}
			}

			private Categorie _selectedStatus;
			public Categorie SelectedStatus
			{
				get { return _selectedStatus; }
				set
				{
					if (_selectedStatus != value)
					{
						_selectedStatus = value;
						this.OnPropertyChanged("SelectedStatus");
						// Reading SelectedCount here requires a counter to be selected already,
						// which the constructor does.
						switch (this.SelectedCount.RuleState)
						{
							case RuleEnum.SingleTrialRule:
							case RuleEnum.OrderRule:
								this.Owner.listView2.Refresh();
								break;
							case RuleEnum.LogisticsRule:
								this.Owner.listView1.Refresh();
								break;
							default:
								break;
						}
					}
				}
			}
			#endregion


			#region Loading
			private bool _isWaiting;
			public bool IsWaiting
			{
				get { return _isWaiting; }
				set
				{
					if (_isWaiting != value)
					{
						_isWaiting = value;
						this.OnPropertyChanged("IsWaiting");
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
						this.OnPropertyChanged("WaitMessage");
					}
				}
			}
			#endregion

			/// <summary>
			/// Order-rule data source; GetOrderRules reloads it and ReCount counts its rules.
			/// </summary>
			public JSON.GTA.BLL.OrderRuleBLL _orderRuleBLL { get; set; }
			public JSON.GTA.BLL.OrderLogisticsRuleBLL _logisticsRuleBLL { get; set; }

			private OrderRuleManager Owner;
			/// <summary>
			/// Order matters here: Owner first, then Counts, then SelectedCount, whose setter
			/// refreshes Owner's list views. With isLogistiRule true the logistics counter (index
			/// 1) starts selected; otherwise the review-rule counter (index 0).
			/// </summary>
			public ViewModel(OrderRuleManager _owner, bool isLogistiRule)
			{
				this.Owner = _owner;


				//设置统计数据信息
				this.Counts = new List<RuleManagerCount> {
					new  RuleManagerCount(RuleEnum.SingleTrialRule),
                    new RuleManagerCount(RuleEnum.LogisticsRule),
                    new RuleManagerCount(RuleEnum.OrderRule)
				};
				if (isLogistiRule)
				{
					this.SelectedCount = this.Counts[1];
				}
				else
				{
					this.SelectedCount = this.Counts[0];
				}

				_orderRuleBLL = JSON.GTA.BLL.OrderRuleBLL.Current;
				GetOrderRules(true);

				this._logisticsRuleBLL = JSON.GTA.BLL.OrderLogisticsRuleBLL.CreateInstances();
			}

			/// <summary>
			/// tag travels through ThreadProxy and comes back as result.Tag. With the default false
			/// only ReCount runs after loading; with true, Refresh also loads logistics channel
			/// rules.
			/// </summary>
			public void GetOrderRules(bool tag = false)
			{
				this.IsWaiting = true;
				this.WaitMessage = "正在加载规则数据，请稍后...";
				// The waiting flag is set before the background work starts and cleared in the
				// callback on success and on error alike.
				ThreadProxy.Execute(() => { this._orderRuleBLL.RefreshRules(); }, result =>
				{
					this.IsWaiting = false;
					if (result.HasError)
					{
						UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
					}
					else
					{
						this.ReCount();
						if (ConvertExt.ToBoolean(result.Tag) == true)
						{
							this.Refresh();
						}
					}
				}, tag);
			}

			public void Refresh()
			{
				this.IsWaiting = true;
				this.WaitMessage = "正在加载数据，请稍后...";
				ThreadProxy.Execute(() => { return _logisticsRuleBLL.GetChannelRuleDatas(); },
					(result) =>
					{
						this.IsWaiting = false;
						this.WaitMessage = string.Empty;
						if (result.HasError)
						{
							UserInterfaceFactory.Message.ShowMessage("加载物流规则数据失败！" + result.Error.Message);
						}
						else
						{
							// The channel rules are replaced only when the result is a List of
							// LogistucsChannelRuleModel; any other result leaves them and the
							// counts as they were.
							if (result.Result is List<LogistucsChannelRuleModel>)
							{
								var taogogos = result.Result as List<LogistucsChannelRuleModel>;
								this._logisticsRuleBLL.ChannelRules = new System.Collections.ObjectModel.ObservableCollection<LogistucsChannelRuleModel>(taogogos);
								this.ReCount();
							}
						}
					});
			}

			/// <summary>
			/// Review rules are Ali rules with ExamineFilter and order rules are Ali rules with
			/// TOneFilter, while logistics rules are counted without a filter. For example, two Ali
			/// ExamineFilter rules, one Ali TOneFilter rule and three rules from another shop give
			/// counts of 2 and 1.
			/// </summary>
			public void ReCount()
			{
				Counts.FirstOrDefault(i => i.RuleState == RuleEnum.SingleTrialRule).Count = _orderRuleBLL.OrderRules.Where(o => o.OrderFilter.ShopType == ShopType.Ali && o.FilterType == FilterType.ExamineFilter).Count();
				Counts.FirstOrDefault(i => i.RuleState == RuleEnum.OrderRule).Count = _orderRuleBLL.OrderRules.Where(o => o.OrderFilter.ShopType == ShopType.Ali && o.FilterType == FilterType.TOneFilter).Count();
				Counts.FirstOrDefault(i => i.RuleState == RuleEnum.LogisticsRule).Count = _logisticsRuleBLL.ChannelRules.Count();
			}
		}
	}
}
