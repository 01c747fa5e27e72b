/*
 * Handles the order-management page's toolbar and command actions: opening dialogs for shipping,
 * warehousing, logistics entry, messaging and deletion, and running longer view-model work on
 * worker threads through ThreadProxy with a callback. Most handlers first record a usage entry,
 * then check the selection with CheckIsSelectOrders and CheckOrderIsNotArchive. Many actions then
 * use only the non-archived part of the selection. The handlers share _viewModel, _currentShop and
 * _lastLogistics. The Excel import reads the sheet twice, runs ExcelImport through ThreadProxy,
 * marshals back to the UI thread, and ends in a BatchInputLogistics dialog.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LogisticsInfo = JSON.GTA.Ali.ViewModels.LogisticsInfo;
using JSON.GTA.Entity.CaiNiao;
using Formats = JSON.GTA.Ali.BLL.Formats;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using LogisticsHelper = JSON.GTA.Logistics.LogisticsHelper;

namespace JSON.GTA.Ali.Views
{
	/// <summary>
	/// 订单管理
	/// </summary>
	public partial class OrderManage : Page
	{
		/// <summary>
		/// 给客户发送消息
		/// </summary>
		public void SendMessage(AliOrder[] aliOrder)
		{
			SendMessage2.ShowMessage(_viewModel.CurrentShop, true, Window.GetWindow(this), aliOrder, MsgSources.OrderMsg);
		}

		/// <summary>
		/// 出库操作
		/// </summary>
		public void OutInventoryDeal(AliOrder[] aliOrders)
		{
			// Opens a modal outbound dialog for the given orders with the page's current shop; the
			// call returns only after the dialog closes.
			OutInventory OutInventoryWindow = new OutInventory(_currentShop, aliOrders);
			OutInventoryWindow.ShowDialog();
		}

		private void SubmitSendOutForScan_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderManageOneForAll, null);
			// Setting Owner ties the modal dialog to the window that hosts this page.
			var dialog = new SubmitOrders(false)
			{
				Owner = Window.GetWindow(this)
			};
			dialog.ShowDialog();
		}

		/// <summary>
		/// 线下订单批量填写物流信息
		/// </summary>
		private void BatchInputLogistics_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderUnbuttonedAdditional, null);
			var batchInputLogistics = new BatchInputLogistics(_viewModel.OrderBLL)
			{
				Owner = Window.GetWindow(this)
			};
			batchInputLogistics.ShowDialog();
		}

		/// <summary>
		/// Maps Excel column display names to the property names that the import reads. The
		/// local-remark column passes true as the fifth argument, and its checked state later
		/// becomes the replace flag given to SetLocalRemark.
		/// </summary>
		private List<ExcelMappingColumn> GetExcelMappingColumn()
		{
			var pack = new LogisticsInfo(_viewModel.OrderBLL, false);
			var ob = new ObjectColum();
			return new List<ExcelMappingColumn>()
			{
				new ExcelMappingColumn("包裹号","PackageCode", null, true),
				new ExcelMappingColumn("物流单号","TrackingNumber"),
				new ExcelMappingColumn("物流方式","shippingWay"),
				new ExcelMappingColumn("包裹重量","Weight"),
				new ExcelMappingColumn("运费","Freight"),
				new ExcelMappingColumn("协议账号","PostAccountId"),
				new ExcelMappingColumn("协议名称", "PostAccountName"),
				new ExcelMappingColumn("协议地址","PostAccountAddress"),
				new ExcelMappingColumn("退件单位","ReturnPostOffice"),
				new ExcelMappingColumn("物流备注","Memo"),
				new ExcelMappingColumn("本地备注","LocalRemark", null, false, true)
			};
		}

		/// <summary>
		/// Must run on the UI thread because it updates WaitMessage and shows a modal dialog. datas
		/// and listObjectColumn are read from the same sheet, so index i in both arrays is the same
		/// row, and listObjectColumn must be at least as long as datas.
		/// </summary>
		private void ExcelImport(LogisticsInfo[] datas, ObjectColum[] listObjectColumn, bool isReplaceQuantity)
		{
			if (Application.Current.IsUIThread())
			{
				var dataCount = datas.Length;

				// Collects distinct non-blank shipping-way names so each is mapped once. For
				// example, rows "A", "A", blank and "B" give ["A", "B"].
				var shippingWay = listObjectColumn.Where(m => !string.IsNullOrWhiteSpace(m.shippingWay)).Select(m => m.shippingWay).Distinct().ToArray();
				Dictionary<string, MemberAliLogisticsWay> logistics = null;
				if (shippingWay.Count() >= 1)
				{
					logistics = LogisticsHelper.MappingLogisitcs(shippingWay, LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), true);
				}

				for (var i = 0; i < dataCount; i++)
				{
					// Shows progress as current/total; for example, the third of 10 rows shows
					// 3/10.
					_viewModel.WaitMessage = string.Format("录入信息{0}/{1}", (i + 1), dataCount);

					if (logistics != null)
					{
						// Compares the row's shipping way with each distinct name and sets
						// LogisticsID to the mapped way's SeqId on a match. A row with a blank
						// shipping way matches nothing and keeps its LogisticsID.
						for (var j = 0; j < shippingWay.Length; j++)
						{
							if (listObjectColumn[i].shippingWay == shippingWay[j])
							{
								datas[i].LogisticsID = logistics[shippingWay[j]].SeqId;
							}
						}
					}
					
					// Runs for every row, whether or not any shipping way was mapped.
					datas[i].SetLocalRemark(listObjectColumn[i].LocalRemark, isReplaceQuantity);
				}
				var batchInputLogistics = new BatchInputLogistics(_viewModel.OrderBLL, datas);

				batchInputLogistics.ShowDialog();
			}
			else
			{
				// Called from a worker thread, this re-invokes the method on the UI thread;
				// Dispatcher.Invoke blocks the worker until that call, including the modal dialog,
				// returns.
				Application.Current.Dispatcher.Invoke(new Action<LogisticsInfo[], ObjectColum[], bool>(ExcelImport), datas, listObjectColumn, isReplaceQuantity);
			}
		}

		/// <summary>
		/// 线下订单Execl文件批量导入物流信息
		/// </summary>
		private void ExeclImportLogistics_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderUnbuttonedAllExcel, null);
			// The busy state is cleared here on cancel or read error; on success this handler
			// leaves it set and passes the view model's callback to ThreadProxy.
			this._viewModel.IsWaiting = true;
			this._viewModel.WaitMessage = "批量导入物流信息...";

			// A null result is treated as a cancelled mapping. Item1 holds the column mappings
			// checked below, and Item2 is the source passed to GetTableSource.
			var obj = ImportExeclMapping.ShowDialog(GetExcelMappingColumn(), "ImportPackageInfoForExcel", null, Visibility.Collapsed);
			if (obj != null)
			{
				this._viewModel.IsWaiting = true;

				var importExcelBLL = new ImportExcelBLL();
				// The sheet is read as LogisticsInfo for the package fields and again as
				// ObjectColum for the shipping way and local remark; the two arrays line up by row
				// index.
				var datas = importExcelBLL.GetTableSource<LogisticsInfo>(obj.Item1, obj.Item2);

				// Copies each row into a new LogisticsInfo built with the page's OrderBLL.
				// Shipping way and local remark are not copied here; ExcelImport applies them from
				// objColum.
				var infos = new LogisticsInfo[datas.Length];
				for (var i = 0; i < datas.Length; i++)
				{
					infos[i] = new LogisticsInfo(this._viewModel.OrderBLL, false);
					infos[i].PackageCode = datas[i].PackageCode;
					infos[i].TrackingNumber = datas[i].TrackingNumber;
					infos[i].Weight = datas[i].Weight;
					infos[i].Freight = datas[i].Freight;
					infos[i].PostAccountId = datas[i].PostAccountId;
					infos[i].PostAccountName = datas[i].PostAccountName;
					infos[i].PostAccountAddress = datas[i].PostAccountAddress;
					infos[i].ReturnPostOffice = datas[i].ReturnPostOffice;
					infos[i].Memo = datas[i].Memo;
				}

				var objColum = importExcelBLL.GetTableSource<ObjectColum>(obj.Item1, obj.Item2);

				// ErrorMessage is checked after both reads, so an error from either read stops the
				// import before any data is applied.
				if (!string.IsNullOrEmpty(importExcelBLL.ErrorMessage))
				{
					MessageBoxHelper.ShowMessage(string.Format("导入失败!{0}", importExcelBLL.ErrorMessage));
					this._viewModel.IsWaiting = false;
					return;
				}

				// True only when the local-remark mapping column exists and its checkbox is
				// ticked.
				var isReplace = obj.Item1.Any(m => m.DisplayName == "本地备注" && m.IsCheckBox);

				ThreadProxy.Execute<LogisticsInfo[], ObjectColum[], bool>(ExcelImport,
					infos, objColum, isReplace, _viewModel.ImprotExcelCallBack);
			}
			else
			{
				this._viewModel.IsWaiting = false;
			}
		}

		/// <summary>
		/// 为选定多证或者合单订单填写物流信息
		/// </summary>
		private void InputSelectedLogistics_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderSelectAdditiona, null);
			// Needs a selection with at least one non-archived order, and only the non-archived
			// orders go to the dialog.
			if (!CheckIsSelectOrders())
				return;
			if (!CheckOrderIsNotArchive())
				return;
			var others = new BatchInputLogistics(_viewModel.OrderBLL, NotArchiveOrder)
			{
				Owner = Window.GetWindow(this)
			};
			others.ShowDialog();
		}

		/// <summary>
		/// 入仓
		/// </summary>
		private void WarehouseOrder_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderWarehous, null);
			if (!CheckIsSelectOrders())
				return;
			if (!CheckOrderIsNotArchive())
				return;
			var dialog = new PackageDialog(_viewModel.CurrentShop)
			{
				Owner = Window.GetWindow(this)
			};
			// ShowDialog returns bool?, so the flow goes on only on an explicit true. The merge
			// choice from the package dialog is passed to the submit window, which shares the same
			// owner.
			var result = dialog.ShowDialog();
			if (result != null && result == true)
			{
				var submitOrders = new Warehouse.LogisticsSubmit(MSOrderBLL.CreateInstance(_viewModel.CurrentShop), NotArchiveOrder, dialog.IsMerge)
				{
					Owner = dialog.Owner
				};
				submitOrders.ShowDialog();
			}
		}

		/// <summary>
		/// 线上发货订单:更新发货信息
		/// </summary>
		private void GetLogisticsInfoForOnlie_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderUpdateShippingInformation, null);
			if (!CheckIsSelectOrders())
				return;

			// Sends every selected order, archived ones included, to the worker, and the result
			// goes to GetLogisticsInfoForOnlieCallback.
			ThreadProxy.Execute<AliOrder[], List<AliOrder>, bool, IList<OnlineLogisticsInfoViewModel.DataInfo>>(
				_viewModel.GetLogisticsInfoForOnlie, GetSelectedItems(), null, false, GetLogisticsInfoForOnlieCallback);
		}

		private void GetLogisticsInfoForOnlieCallback(ThreadProxyCallbackResult result)
		{
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
				return;
			}

			// An empty result list shows nothing, unlike the detail callback, which shows a
			// message.
			var records = (IList<OnlineLogisticsInfoViewModel.DataInfo>)result.Result;
			if (records.Count > 0)
			{
				// The selection is read again at callback time, so it reflects the selection when
				// the work finishes.
				var others = new OnlineLogisticsInfo(_viewModel.CurrentShop, records, GetSelectedItems())
				{
					Owner = Window.GetWindow(this)
				};
				others.ShowDialog();
			}
		}

		/// <summary>
		/// 线上发货订单:更新发货信息明细
		/// </summary>
		private void GetLogisticsInfoForOnlieDetail_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderUpdateShipmentDetails, null);
			if (!CheckIsSelectOrders())
				return;
			if (!CheckOrderIsNotArchive())
				return;

			// Unlike the summary action, this passes only non-archived orders and true as the
			// flag.
			ThreadProxy.Execute<AliOrder[], List<AliOrder>, bool,
					Dictionary<OrderPacketInfo, JSON.GTA.Ali.Entity.LogisticsInfo[]>>(
					_viewModel.GetLogisticsInfoForOnlieNew, NotArchiveOrder, null, true,
				GetLogisticsInfoForOnlieDetailCallback);
		}

		private void GetLogisticsInfoForOnlieDetailCallback(ThreadProxyCallbackResult result)
		{
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
				return;
			}

			var record = result.Result as Dictionary<OrderPacketInfo, JSON.GTA.Ali.Entity.LogisticsInfo[]>;
			if (record != null && record.Count > 0)
			{
				var others = new MultifuncTrackLogistics(record, _currentShop);
				// Show opens a non-modal window with no owner set, so the page stays usable while
				// it is open.
				others.Show();
			}
			else
			{
				MessageBoxHelper.ShowDialogMessage("选中定案中没有更新到线上发货信息", null);
			}
		}

		/// <summary>
		/// 线上发货订单:打印发票
		/// </summary>
		private void GetOnlinePrintLabels_Click(object sender, RoutedEventArgs e)
		{
			if (!CheckIsSelectOrders())
				return;

			PdfGenerationType invoiceType;
			// The button's Tag names the PDF type: "LabelA4" gives LabelA4, while a missing or
			// unparsable Tag falls back to Invoice. Values not listed in the switch still print
			// but record no usage.
			if (!Enum.TryParse<PdfGenerationType>(((ToolButton)sender).Tag as string, out invoiceType))
				invoiceType = PdfGenerationType.Invoice;

			switch (invoiceType)
			{
				case PdfGenerationType.Invoice:
					FunctionRecord.Current.Record(GtaFunctions.AliOrderIndividualInvoice, null);
					break;
				case PdfGenerationType.LabelA4:
					FunctionRecord.Current.Record(GtaFunctions.AliOrderMultipleInvoices, null);
					break;
				case PdfGenerationType.Label472:
					FunctionRecord.Current.Record(GtaFunctions.AliOrder472Invoice, null);
					break;
				case PdfGenerationType.Label105:
					FunctionRecord.Current.Record(GtaFunctions.AliOrder1056InvoicUnanimous, null);
					break;
			}

			GetOnlinePrintLabels(invoiceType);
		}

		/// <summary>
		/// 获取线上发货订单的包裹面单
		/// </summary>
		private void GetOnlinePrintLabels(PdfGenerationType invoiceType)
		{
			if (!CheckIsSelectOrders())
				return;

			// Stops with a message before the save dialog when no selected package qualifies.
			var packets = GetOnlinePrintLablesPackages();
			if (packets.Length == 0)
			{
				MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels, "线上发货"));
				return;
			}

			var dialog = new SaveFileDialog
			{
				Filter = "PDF文件|*.pdf",
				FilterIndex = 0,
				FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss"),
			};
			var result = dialog.ShowDialog();
			if (result != null && result == true)
			{
				this._viewModel.IsWaiting = true; this._viewModel.WaitMessage = lang.WaitBuildPrintDatasMessage;
				var fileName = dialog.FileName;

				// The chosen path goes to the worker and also rides along as Tag, which the
				// callback uses to open the file.
				ThreadProxy.Execute<string, PdfGenerationType, OrderPacketInfo[], OrderPacketInfo[]>(_viewModel.GetOnlinePrintLabels,
					fileName, invoiceType, packets.ToArray(), (obj) =>
					{
						_viewModel.IsWaiting = false;
						if (obj.HasError)
						{
							MessageBoxHelper.ShowMessage(obj.Error.Message);
						}
						else
						{
							if (MessageBoxHelper.ConfirmYesNo("是否打开当前文档？", null))
							{
								ProcessHelper.OpenFile((string)obj.Tag);
							}

							// Reads the shop's AutoPrintMarkForm setting. Packets that share a
							// ShipOrder collapse to one order through Distinct, so each order is
							// marked once.
							if (((AliShopSetting)_viewModel.CurrentShop.Setting).AutoPrintMarkForm)
							{
								//单证打印
								var orders = ((OrderPacketInfo[])obj.Result).Select(p => p.ShipOrder)
									.Distinct().ToArray();
								SeslectMarksForPrinted(orders);
							}
						}
					}, dialog.FileName);
			}
		}

		/// <summary>
		/// Collects packages from the selected orders, skipping orders whose package list is null.
		/// A package is kept when its ThirdpartyLogistics equals the online-shipping text, ignoring
		/// case, and it has a non-empty tracking number that is not the waiting placeholder text.
		/// </summary>
		private OrderPacketInfo[] GetOnlinePrintLablesPackages()
		{
			var orders = GetSelectedItems();
			var packets = new List<OrderPacketInfo>();
			foreach (var order in orders)
			{
				if (order.OrderPacketInfoList != null)
				{
					foreach (var pac in order.OrderPacketInfoList)
					{
						if (string.Compare(pac.ThirdpartyLogistics,
							"线上发货", true) == 0 &&
							!string.IsNullOrEmpty(pac.TrackingNumber) && pac.TrackingNumber != "两分钟后从速卖通获取")
							packets.Add(pac);
					}
				}
			}
			return packets.ToArray();
		}

		/// <summary>
		/// 为选中订单导入邮政物流单号
		/// </summary>
		private void ImportPostLogisticsNumbers_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderLogisticsBillsList, null);
			if (!CheckIsSelectOrders())
				return;
			if (!CheckOrderIsNotArchive())
				return;

			var allogistics = LogisticsBLL.EnsureInstance();
			// _lastLogistics keeps the previous choice across clicks and is reset to
			// GetChinaPostAirMail's value when unset or no longer in the list.
			if (_lastLogistics == null || !allogistics.AllLogisticses.Contains(_lastLogistics))
				_lastLogistics = allogistics.GetChinaPostAirMail();
			var dialog = new ChinaPostSelectAccount(allogistics.AllLogisticses, _lastLogistics, null)
			{
				Owner = Window.GetWindow(this)
			};
			var result = dialog.ShowDialog();
			if (result != null && result == true)
			{
				// The choice is saved before the worker starts, so it is kept even if the import
				// then fails.
				_lastLogistics = (MemberAliLogisticsWay)dialog.SelectedShippingWay;

				ThreadProxy.Execute<ChinaPostAccount, ChinaPostNumberType, ChinaPostNumberFillType, MemberAliLogisticsWay, AliOrder[]>(
				_viewModel.ImportPostLogisticsNumbers, dialog.SelectedAccount, dialog.SelectedNumberType, dialog.SelectedFillType,
				_lastLogistics, NotArchiveOrder, DefaultCallback);
			}
		}

		/// <summary>
		/// Clears the busy state on every outcome; success is silent, and an error shows its
		/// message.
		/// </summary>
		private void DefaultCallback(ThreadProxyCallbackResult result)
		{
			_viewModel.IsWaiting = false;

			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
		}

		/// <summary>
		/// 进入快递入仓界面
		/// </summary>
		private void InputLogistics_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderAliexpressPick, null);
			new InputLogistics { Owner = Window.GetWindow(this) }.ShowDialog();
		}

		/// <summary>
		/// Returns false, with a message, only when every selected order is archived. A mixed
		/// selection passes, and NotArchiveOrder filters it.
		/// </summary>
		private bool CheckOrderIsNotArchive()
		{
			if (GetSelectedItems().Where(s => !s.IsArchive).ToArray().Length == 0)
			{
				MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Filters the selection again on each read, so handlers that read it twice query it twice.
		/// </summary>
		private AliOrder[] NotArchiveOrder
		{
			get
			{
				return GetSelectedItems().Where(s => !s.IsArchive).ToArray();
			}
		}

		private void SetLocalState_Click(object sender, RoutedEventArgs e)
		{
			if (!CheckIsSelectOrders())
				return;
			if (!CheckOrderIsNotArchive())
				return;
			AliOrderLocalState localState;
			// The command source's CommandParameter must be a string naming an AliOrderLocalState,
			// such as "SendOff"; anything else throws ArgumentException.
			if (!Enum.TryParse<AliOrderLocalState>(((ICommandSource)e.OriginalSource).CommandParameter as string, out localState))
				throw new ArgumentException("CommandParameter");
			SetLocalState(localState);
		}

		private void SetLocalState(AliOrderLocalState localState)
		{
			if (!CheckIsSelectOrders())
				return;
			if (!CheckOrderIsNotArchive())
				return;
			//验证选中的本地状态是否是当前订单分类状态
			var str = DisplayHelper.GetDisplayName(localState);
			// Choosing the state of the current category only shows a message. Otherwise the
			// confirmation shows the count of non-archived orders that will change.
			if (localState != _viewModel.SelectedCategory.LocalState)
			{
				if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmChangeOrderLocalStateFromat, NotArchiveOrder.Length, str)))
				{
					switch (localState)
					{
						case AliOrderLocalState.WaitSend:
							FunctionRecord.Current.Record(GtaFunctions.AliOrderMarkPending, null);
							break;
						case AliOrderLocalState.PackDelivery:
							FunctionRecord.Current.Record(GtaFunctions.AliOrderMarkProcessed, null);
							break;
						case AliOrderLocalState.SendOff:
							FunctionRecord.Current.Record(GtaFunctions.AliOrderMarkSend, null);
							break;
						case AliOrderLocalState.None:
							FunctionRecord.Current.Record(GtaFunctions.AliOrderMarkDoubt, null);
							break;
						case AliOrderLocalState.Finish:
							FunctionRecord.Current.Record(GtaFunctions.AliOrderMarkEnteredWarehouse, null);
							break;
					}
					// Usage is recorded only after confirmation, and only the non-archived
					// selected orders change state.
					_viewModel.SetLocalState(NotArchiveOrder, localState);
				}
			}
			else
			{
				MessageBoxHelper.ShowMessage(string.Format(lang.OrderLocalStatusNotNeedChange, str));
			}
		}

		private void PackageEdit_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// A parameter that is not an OrderPacketInfo reaches InputLogistics as null.
			new InputLogistics(e.Parameter as OrderPacketInfo) { Owner = Window.GetWindow(this) }.ShowDialog();
		}

		private void Logistics_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderPackageLogistics, null);
			var dialog = new Logistics()
			{
				Owner = Window.GetWindow(this)
			};
			dialog.ShowDialog();
		}

		private void Delete_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.AliOrderDelete, null);
			if (!CheckIsSelectOrders())
				return;
			var orders = GetSelectedItems();
			// Deletes every selected order, archived ones included, unlike the local-state and
			// logistics actions.
			if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmDeleteSelectionOrdersMessageFormat, orders.Length)))
			{
				_viewModel.Delete(orders);
			}
		}
	}
}
