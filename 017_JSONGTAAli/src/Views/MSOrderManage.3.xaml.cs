/*
 * Runs the logistics actions of the order page for the selected orders: applying rows imported
 * from Excel, importing postal tracking numbers, fetching tracking numbers and logistics info,
 * printing labels and submitting logistics. Most click handlers record the function use, check
 * that orders are selected and not archived, and narrow them through GetManualDatas, where null
 * means the user cancelled. Background work runs through ThreadProxy or TaskEngine. While it runs,
 * the IsWaiting flag and WaitMessage on the shared _msOrderBLL drive the busy display, and the
 * completion callback clears them and usually calls RefreshCollection. Background printing reports
 * its progress back through OnWaitMessage, which passes it to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using LogisticsOrderInfo = JSON.GTA.Logistics.LogisticsOrderInfo;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using LogisticsHelper = JSON.GTA.Logistics.LogisticsHelper;
using LogisticsOrderProduct = JSON.GTA.Logistics.LogisticsOrderProduct;

namespace JSON.GTA.Ali.Views
{
	public partial class MSOrderManage : Page, IComponentConnector, IStyleConnector
	{
		/// <summary>
		/// logisticsInfo and listObjectColumn are parallel by index, so listObjectColumn needs at
		/// least as many entries as logisticsInfo has rows.
		/// </summary>
		private void ExcelImport(MSScanningEditorLogistics[] logisticsInfo, MSOrderManage.ObjectColum[] listObjectColumn, bool isReplaceQuantity)
		{
			// When called from a worker thread, the method re-invokes itself synchronously on the
			// dispatcher and returns, so everything below runs on the UI thread.
			if (!Application.Current.IsUIThread())
			{
				Application.Current.Dispatcher.Invoke(new Action<MSScanningEditorLogistics[], MSOrderManage.ObjectColum[], bool>(this.ExcelImport), new object[]
				{
					logisticsInfo,
					listObjectColumn,
					isReplaceQuantity
				});
				return;
			}
			int num = logisticsInfo.Length;
			// Collects the distinct non-blank shipping-way names so each name is mapped to a known
			// logistics way once, not once per row.
			string[] array = (from m in listObjectColumn
			where !string.IsNullOrWhiteSpace(m.shippingWay)
			select m.shippingWay).Distinct<string>().ToArray<string>();
			Dictionary<string, MemberAliLogisticsWay> dictionary = null;
			// With no named shipping ways the dictionary stays null, and every row keeps its
			// existing LogisticsID.
			if (array.Count<string>() >= 1)
			{
				dictionary = LogisticsHelper.MappingLogisitcs(array, Enumerable.ToArray<MemberAliLogisticsWay>(LogisticsBLL.EnsureInstance().AllLogisticses), true);
			}
			for (int i = 0; i < num; i++)
			{
				// Progress is one-based; the third of ten rows shows 3/10.
				this._msOrderBLL.WaitMessage = string.Format("录入信息{0}/{1}", i + 1, num);
				if (dictionary != null)
				{
					// The names are distinct, so at most one matches the row. The Dictionary
					// indexer throws if the mapping returned no entry for that name.
					for (int j = 0; j < array.Length; j++)
					{
						if (listObjectColumn[i].shippingWay == array[j])
						{
							logisticsInfo[i].LogisticsID = dictionary[array[j]].SeqId;
						}
					}
				}
				logisticsInfo[i].SetLocalRemark(listObjectColumn[i].LocalRemark, isReplaceQuantity);
			}
			// The batch-input dialog opens only after every row has its logistics way and local
			// remark set.
			MSBatchInputLogistics msbatchInputLogistics = new MSBatchInputLogistics(this._msOrderBLL, logisticsInfo);
			msbatchInputLogistics.ShowDialog();
		}

		private void InputOrderLogisticsInfoForImport_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.InputOrderLogisticsInfoForImport, null);
			if (this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())
			{
				LogisticsBLL logisticsBLL = LogisticsBLL.EnsureInstance();
				// The remembered logistics way falls back to China Post air mail when none is set
				// or it is no longer in the loaded list.
				if (this._lastLogistics == null || !logisticsBLL.AllLogisticses.Contains(this._lastLogistics))
				{
					this._lastLogistics = logisticsBLL.GetChinaPostAirMail();
				}
				// Groups orders by shop and keeps only those from displayed Ali shops; orders from
				// any other shop are dropped from the import.
				Dictionary<OnlineShop, AliOrder[]> dictionary = (from i in this.NotArchiveOrder
				group i by i.CurrentShop).ToDictionary((IGrouping<OnlineShop, AliOrder> x) => x.Key, (IGrouping<OnlineShop, AliOrder> x) => x.ToArray<AliOrder>());
				List<AliOrder> list = new List<AliOrder>();
				foreach (KeyValuePair<OnlineShop, AliOrder[]> current in dictionary.Where((KeyValuePair<OnlineShop, AliOrder[]> i) => i.Key.IsDisplay && i.Key.ShopType == ShopType.Ali))
				{
					list.AddRange(current.Value);
				}
				ChinaPostSelectAccount chinaPostSelectAccount = new ChinaPostSelectAccount(logisticsBLL.AllLogisticses, this._lastLogistics, null);
				chinaPostSelectAccount.Owner = Window.GetWindow(this);
				bool? flag = chinaPostSelectAccount.ShowDialog();
				bool flag2 = true;
				// Only a dialog result of true continues; false or null (closed) does nothing.
				if (flag.GetValueOrDefault() == flag2 & flag.HasValue)
				{
					// The chosen way is remembered as the default for the next import.
					this._lastLogistics = (MemberAliLogisticsWay)chinaPostSelectAccount.SelectedShippingWay;
					// The import runs on a worker thread with the chosen account, number type,
					// fill type and way, and DefaultCallback handles completion.
					ThreadProxy.Execute<ChinaPostAccount, ChinaPostNumberType, ChinaPostNumberFillType, MemberAliLogisticsWay, AliOrder[]>(new Action<ChinaPostAccount, ChinaPostNumberType, ChinaPostNumberFillType, MemberAliLogisticsWay, AliOrder[]>(this._msOrderBLL.ImportPostLogisticsNumbers), chinaPostSelectAccount.SelectedAccount, chinaPostSelectAccount.SelectedNumberType, chinaPostSelectAccount.SelectedFillType, this._lastLogistics, list.ToArray(), new Action<ThreadProxyCallbackResult>(this.DefaultCallback), null);
				}
			}
		}

		private void SetLogisticsWay_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.SetLogisticsWay, null);
			new Logistics
			{
				Owner = Window.GetWindow(this)
			}.ShowDialog();
		}

		private void GetLogisticsInfo_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.GetTrackNumberForOrder, null);
			if (this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())
			{
				AliOrder[] aliOrders = this.GetManualDatas(this.NotArchiveOrder);
				if (aliOrders == null)
				{
					return;
				}
				this._msOrderBLL.IsWaiting = true;
				this._msOrderBLL.WaitMessage = "正在获取选中订单运单号，请稍后...";
				// The completion callback clears the wait state, shows any error, and refreshes
				// the list in both cases.
				ThreadProxy.Execute(delegate
				{
					this._msOrderBLL.RefreshLogistics(aliOrders);
				}, delegate(ThreadProxyCallbackResult result)
				{
					this._msOrderBLL.IsWaiting = false;
					this._msOrderBLL.WaitMessage = string.Empty;
					if (result.HasError)
					{
						MessageBoxHelper.ShowMessage(result.Error.Message);
					}
					this.RefreshCollection();
				}, null);
			}
		}

		/// <summary>
		/// Called from background printing, so the message is marshalled synchronously onto the UI
		/// thread.
		/// </summary>
		public void OnWaitMessage(string waitMessage)
		{
			Application.Current.Dispatcher.Invoke(new Action(delegate
			{
				this._msOrderBLL.WaitMessage = waitMessage;
			}), new object[0]);
		}

		private void NewPrintLabels_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.BatchPrintOnNew, null);
			if (this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())
			{
				// IsPrint filters the orders first. A null from GetManualDatas cancels silently,
				// while an empty result shows the no-selection message.
				AliOrder[] aliOrders = this.IsPrint(this.NotArchiveOrder);
				aliOrders = this.GetManualDatas(aliOrders);
				if (aliOrders == null)
				{
					return;
				}
				if (!aliOrders.IsEmptyAndGreaterThanZero<AliOrder>())
				{
					MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
					return;
				}
				this._msOrderBLL.IsWaiting = true;
				this._msOrderBLL.WaitMessage = "正在生成打印，请稍后...";
				// Hooks this page's progress reporting into the printing logic only when no
				// wait-message callback is set there yet.
				if (LogisticsNew.BLL.LogisticsBLL.CreateInstance().PrintWaitMessage == null)
				{
					LogisticsNew.BLL.LogisticsBLL.CreateInstance().PrintWaitMessage = new Action<string>(this.OnWaitMessage);
				}
				// On the worker thread, builds print models and prints them. The out dictionary
				// maps failed package codes to error messages, and NewMethod turns that into {
				// successful orders, failure details }.
				ThreadProxy.Execute<object[]>(delegate
				{
					Dictionary<string, string> dictionary;
					List<PrintManagerModel> models = this._msOrderBLL.Print(aliOrders);
					LogisticsNew.BLL.LogisticsBLL.CreateInstance().Print(models, out dictionary);
					return NewMethod( aliOrders, dictionary);
				}, delegate(ThreadProxyCallbackResult result)
				{
					NewMethod1(result);
				}, null);
			}
		}

		/// <summary>
		/// Handles print completion on the callback: clears the wait state, shows any error, and
		/// otherwise unpacks the two-element array built by NewMethod.
		/// </summary>
		private void NewMethod1(ThreadProxyCallbackResult result)
		{
			this._msOrderBLL.IsWaiting = false;
			this._msOrderBLL.WaitMessage = string.Empty;
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
				return;
			}
			if (result.Result != null)
			{
				object[] array = result.Result as object[];
				bool autoPrintMarkForm = ((AliShopSetting)AppContext.CurrentShop.Setting).AutoPrintMarkForm;
				AliOrder[] array2 = array[0] as AliOrder[];
				List<PrintFailedOrderDetail> list = array[1] as List<PrintFailedOrderDetail>;
				if (array2 != null && array2.Any<AliOrder>())
				{
					MessageBoxHelper.ShowMessage("生成打印标签完成");
				}
				// When the current shop's AutoPrintMarkForm setting is on and some orders
				// succeeded, both lists go to SeslectMarksForPrinted, and the failure dialog here
				// is skipped.
				if (array2 != null && array2.Any<AliOrder>() && autoPrintMarkForm)
				{
					this.SeslectMarksForPrinted(array2, list);
					return;
				}
				// Otherwise any failed packages are listed in a dialog. This happens even when no
				// order succeeded.
				if (list.Any<PrintFailedOrderDetail>())
				{
					ShowPrintFailedOrder showPrintFailedOrder = new ShowPrintFailedOrder(list);
					showPrintFailedOrder.ShowDialog();
				}
			}
		}

		/// <summary>
		/// An order counts as failed if any of its packages has no preferred channel (id &lt;= 0),
		/// a blank tracking number, or a code in failPackIds; all other orders, matched by ID, are
		/// successes. For example, an order with packages A (channel 5, tracking set) and B
		/// (channel 0) fails even when the printer reported no failures.
		/// </summary>
		private static object[] NewMethod(AliOrder[] aliOrders, Dictionary<string, string> failPackIds)
		{
			IEnumerable<AliOrder> failOrder = aliOrders.Where(s => s.OrderPacketInfoList.Contains(p => p.PreferredChannelId <= 0 || string.IsNullOrWhiteSpace(p.TrackingNumber) || failPackIds.Keys.Contains(p.PackageCode)));
			IEnumerable<AliOrder> queryResult = aliOrders.Where(s => !failOrder.Contains(f => f.ID == s.ID));
			AliOrder[] printSuccessOrders = (queryResult == null) ? null : queryResult.ToArray<AliOrder>();
			List<PrintFailedOrderDetail> list = new List<PrintFailedOrderDetail>();
			// Detail rows come only from packages the printer reported. Orders that fail only for
			// a missing channel or tracking number get no row.
			if (failPackIds.Count > 0)
			{
				foreach (AliOrder current in failOrder)
				{
					foreach (OrderPacketInfo current2 in current.OrderPacketInfoList)
					{
						if (failPackIds.Keys.Contains(current2.PackageCode))
						{
							// A merged package lists all its contained order IDs comma-separated,
							// and Channel reads as provider-channel name.
							list.Add(new PrintFailedOrderDetail
							{
								OrderId = string.Join<long>(",", current2.ContainOrders.Keys),
								PacketId = current2.PackageCode,
								TrackNumber = current2.TrackingNumber,
								Channel = current2.ThirdpartyLogistics + "-" + current2.LogisticsChannelName,
								ErrorMessage = failPackIds[current2.PackageCode]
							});
						}
					}
				}
			}
			return new object[]
			{
				printSuccessOrders,
				list
			};
		}

		private void QuickLogisticsSubmit_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.QuickLogisticSubmit, null);
			if (this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())
			{
				// Orders carrying the system mark with SeqId 283817 need the user to confirm, with
				// their count shown, before submitting continues.
				IEnumerable<AliOrder> enumerable = from s in this.NotArchiveOrder
				where s.SystemMarks != null && s.SystemMarks.Contains(m => m.SeqId == 283817)
				select s;
				if (enumerable.IsEmptyAndGreaterThanZero<AliOrder>() && !MessageBoxHelper.ConfirmYesNo("提示", string.Format("您有 {0} 笔合并订单已被买家部分取消，是否继续提交物流？", enumerable.Count<AliOrder>()), null))
				{
					return;
				}
				// Orders still in PLACE_ORDER_SUCCESS (unpaid) are reported with an option to copy
				// their IDs, then excluded from the submission.
				AliOrder[] array = (from s in this.NotArchiveOrder
				where s.OrderState == AliOrderState.PLACE_ORDER_SUCCESS
				select s).ToArray<AliOrder>();
				if (array.IsEmptyAndGreaterThanZero<AliOrder>())
				{
					string text = string.Join<long>(",", from s in array
					select s.OrderID);
					if (MessageBoxHelper.ShowDialogWindow("提示", "未付款订单不能提交物流，已自动过滤，订单号：" + text, new string[]
					{
						"确定",
						"复制订单号"
					}, "确定", "复制订单号") == "复制订单号" && ClipboardUtility.SetText(text))
					{
						MessageBoxHelper.ShowMessage("复制成功");
					}
				}
				IEnumerable<AliOrder> source = from s in this.NotArchiveOrder
				where s.OrderState != AliOrderState.PLACE_ORDER_SUCCESS
				select s;
				AliOrder[] array2;
				if (source == null)
				{
					array2 = null;
				}
				else
				{
					array2 = source.ToArray<AliOrder>();
				}
				AliOrder[] array3 = array2;
				// If every selected order was unpaid, nothing is submitted and no further message
				// appears.
				if (!array3.IsEmptyAndGreaterThanZero<AliOrder>())
				{
					return;
				}
				AliOrder[] aliOrders = this.GetManualDatas(array3);
				if (aliOrders == null)
				{
					return;
				}
				this._msOrderBLL.IsWaiting = true;
				this._msOrderBLL.WaitMessage = "正在准备需要提交的数据，请稍后...";
				// SubmitLogistics runs on a worker thread with false as its second argument, and
				// OnSubmitLogisticsCompleted receives the resulting list.
				ThreadProxy.Execute<List<LogisticsOrderInfo>>(() => this._msOrderBLL.SubmitLogistics(aliOrders, false), new Action<ThreadProxyCallbackResult>(this.OnSubmitLogisticsCompleted), null);
			}
		}

		/// <summary>
		/// Each submitted item's Source is cast to OrderPacketInfo and paired with its submit
		/// result before saving. A Source of any other type makes the cast throw.
		/// </summary>
		public void UpdateLogisticsInfos(LogisticsOrderInfo[] submitedDatas)
		{
			this._msOrderBLL.IsWaiting = true;
			this._msOrderBLL.WaitMessage = "正在保存提交结果，请稍后...";
			ThreadProxy.Execute(delegate
			{
				this._msOrderBLL.UpdateLogisticsInfos(submitedDatas.Select((LogisticsOrderInfo d) => new KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>((OrderPacketInfo)d.Source, d.Result)).ToList<KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>>(), true);
			}, delegate(ThreadProxyCallbackResult saveResult)
			{
				this._msOrderBLL.IsWaiting = false;
				this._msOrderBLL.WaitMessage = string.Empty;
				// The batch submit time is recorded even when saving reported an error.
				this._msOrderBLL.SetBatchSubmitTime();
				if (saveResult.HasError)
				{
					MessageBoxHelper.ShowMessage(saveResult.Error.Message);
				}
				this.RefreshCollection();
			}, null);
		}

		/// <summary>
		/// Reloads each distinct trade order locally, borrowing the package list from OwnOrder when
		/// its own list is empty. It lets the quick-submit logic select orders, then copies the
		/// chosen package's channel and goods flags onto each logistics item.
		/// </summary>
		public void RefreshLogistics(LogisticsOrderInfo[] logistics, bool isUpdate)
		{
			List<long> list = logistics.Select((LogisticsOrderInfo o) => o.TradeOrderId).Distinct<long>().ToList<long>();
			List<AliOrder> list2 = new List<AliOrder>();
			foreach (long current in list)
			{
				AliOrder orderForLocal = this._msOrderBLL.GetOrderForLocal(current);
				if (orderForLocal != null && (orderForLocal.OrderPacketInfoList == null || orderForLocal.OrderPacketInfoList.Length == 0))
				{
					orderForLocal.OrderPacketInfoList = orderForLocal.OwnOrder.OrderPacketInfoList;
				}
				if (orderForLocal != null)
				{
					list2.Add(orderForLocal);
				}
			}
			List<AliOrder> list3 = this._quickOnlineSubmitBLL.SelectedLogistics(list2, isUpdate);
			if (list3 != null)
			{
				LogisticsOrderInfo[] array = logistics;
				for (int i = 0; i < array.Length; i++)
				{
					LogisticsOrderInfo item = array[i];
					// A merged order matches either by its own ID or by any of its child order
					// IDs.
					AliOrder aliOrder = list3.FirstOrDefault((AliOrder o) => o.OrderID == item.TradeOrderId || o.ChildOrderIds.Contains(item.TradeOrderId));
					if (aliOrder != null)
					{
						// The package is found by PackageId, with the order's first package as the
						// fallback.
						OrderPacketInfo orderPacketInfo = aliOrder.OrderPacketInfoList.FirstOrDefault((OrderPacketInfo p) => p.PackageCode == item.PackageId);
						if (orderPacketInfo == null)
						{
							orderPacketInfo = aliOrder.OrderPacketInfoList.FirstOrDefault<OrderPacketInfo>();
						}
						item.LogisticsServiceId = orderPacketInfo.PreferredChannelId;
						// Every declared product of the item gets the same package-level flags.
						foreach (LogisticsOrderProduct current2 in item.DeclareProducts)
						{
							current2.IsAneroidMarkup = orderPacketInfo.IsAneroidMarkup;
							current2.IsContainsBattery = orderPacketInfo.IsContainsBattery;
							current2.IsBreakable = orderPacketInfo.IsBreakable;
							current2.ContainsSpecialGoods = orderPacketInfo.ContainsSpecialGoods;
							current2.IsOnlyBattery = orderPacketInfo.IsOnlyBattery;
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks only that orders are selected; neither the archive check nor function recording
		/// happens here.
		/// </summary>
		private void SubmitLogisticsForOnline_Click(object sender, RoutedEventArgs e)
		{
			if (this.CheckIsSelectOrders())
			{
				this.GetSelectedItems();
			}
		}

		private void GetLogisticsInfoForOnlie_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.RefreshLogisticsInfo, null);
			this.getLogisticsInfo();
		}

		private void getLogisticsInfo()
		{
			if (this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())
			{
				AliOrder[] array = this.GetManualDatas(this.NotArchiveOrder);
				if (array == null)
				{
					return;
				}
				// Queues a GTATask that runs refreshLogistics with the chosen orders; its
				// TaskCompleted handler refreshes the list afterwards.
				GTATask gTATask = new GTATask("开始获取物流信息", new Action<AliOrder[], GTATask>(this.refreshLogistics), true, false, new object[]
				{
					array
				});
				gTATask.TaskCompleted += new RunWorkerCompletedEventHandler(this.Task_TaskCompleted1);
				TaskEngine.AddTask(gTATask);
			}
		}

		private void Task_TaskCompleted1(object sender, RunWorkerCompletedEventArgs e)
		{
			this.RefreshCollection();
		}
	}
}
