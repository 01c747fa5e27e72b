/*
 * Code-behind handlers for the order management page that send selected orders to cloud printing,
 * batch online queries and overseas-warehouse logistics submission. Most handlers first check that
 * orders are selected, often narrow them through GetManualDatas, set _msOrderBLL.IsWaiting and run
 * the work through ThreadProxy.Execute, with a callback that clears the wait state. Cloud printing
 * runs in three steps. SrartPrintCallBack turns the selection into print orders with
 * getPrintOrder. It then registers this page's tracking-number refresh and PDF fetch methods on
 * the shared CaiNiaoBLL instance. Last, it hands the print data to one reused CaiNiaoPrintManage
 * window.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.CaiNiao;
using JSON.GTA.Entity;
using JSON.GTA.Entity.CaiNiao;
using JSON.GTA.Entity.Warehouse;

using JSON.GTA.Utilities;

using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Media;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Service;
using JSON.GTA.BasicLibrary;
using JSON.GTA.LogisticsFactory;
using Clipboard=System.Windows.Clipboard;

namespace JSON.GTA.Ali.Views
{
	/// <summary>
	/// MSManage.xaml 的交互逻辑
	/// </summary>
	public partial class MSOrderManage : Page
	{
		//开始打印
		private void SrartPrintCallBack(ThreadProxyCallbackResult result)
		{
			// The wait state is cleared before anything else, so every exit path below, including
			// the error return, leaves the page usable.
			_msOrderBLL.IsWaiting = false;
			_msOrderBLL.WaitMessage = string.Empty;
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
				return;
			}

			// The else branch shows the "select items" message both when the background result is
			// false and when either selection check fails.
			if ((bool)result.Result && CheckIsSelectOrders() && this.CheckOrderIsNotArchive())
			{
				try
				{
					// A null from IsPrint ends the flow silently; an array that fails
					// IsEmptyAndGreaterThanZero gets the no-selection message instead.
					AliOrder[] selectOrders = IsPrint(NotArchiveOrder);

					if (selectOrders == null)
					{
						return;
					}

					if (!selectOrders.IsEmptyAndGreaterThanZero())
					{
						MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
						return;
					}

					List<string> orderIds = new List<string>();
					// orderIds is filled as a side effect with the order keys that cannot be cloud
					// printed, and it is shown later in the print window.
					List<CaiNiaoPrintOrder> caiNiaoPrintOrders = getPrintOrder(selectOrders, orderIds);
					// This counts distinct order keys rather than packets, so two printable
					// packets of one order count once.
					var packageIds = caiNiaoPrintOrders.Select(s => s.OrderId).Distinct();

					// The shared CaiNiaoBLL instance holds these delegates, and they are assigned
					// only while null. So the first page that prints supplies GetpdfsCloudPrint
					// and RefreshTrackingNumber for all later prints.
					if (CaiNiaoBLL.CreateInstance().GetpdfsCloudPrint == null)
					{
						CaiNiaoBLL.CreateInstance().GetpdfsCloudPrint = GetpdfsCloudPrint;
					}

					if (!caiNiaoPrintOrders.Any())
					{
						MessageBoxHelper.ShowMessage("选择的订单没有支持云打印的数据!");
						return;
					}

					if (CaiNiaoBLL.CreateInstance().RefreshTrackingNumber == null)
					{
						CaiNiaoBLL.CreateInstance().RefreshTrackingNumber = RefreshTrackingNumber;
					}

					CaiNiaoPrintManage caiNiaoPrintManage = null;

					// Only one print window is kept. If one is already open, it is reloaded with
					// the new data instead of a second window being created.
					foreach (Window window in Application.Current.Windows)
					{
						if (window is CaiNiaoPrintManage)
						{
							caiNiaoPrintManage = (CaiNiaoPrintManage) window;
							break;
						}
					}

					if (caiNiaoPrintManage == null)
					{
						caiNiaoPrintManage = new CaiNiaoPrintManage(selectOrders.Count(),packageIds.Count(), orderIds.ToArray(), caiNiaoPrintOrders);
						// The completion handler is attached only when the window is created, so
						// reusing the window does not subscribe it twice.
						caiNiaoPrintManage.task_TaskCompleted += task_TaskCompleted;
					}
					else
					{
						caiNiaoPrintManage.CaiNiaoPrintManages(selectOrders.Count(), packageIds.Count(), orderIds.ToArray(), caiNiaoPrintOrders);
					}
					caiNiaoPrintManage.Show();
					caiNiaoPrintManage.Activate();
				}
				catch (Exception e)
				{
					MessageBoxHelper.ShowMessage(e.Message);
				}
			}
			else
			{
				MessageBoxHelper.ShowMessage("请选择要操作的项");
			}
		}


		/// <summary>
		/// 线上触发更新运单号
		/// </summary>
		/// <param name="caiNiaoPrintOrder"></param>
		/// <returns></returns>
		public bool RefreshTrackingNumber(CaiNiaoPrintOrder caiNiaoPrintOrder)
		{
			
			// The order is reloaded from local storage by its numeric id, and then its logistics
			// data is fetched online. The error count passed by ref is not read afterwards.
			var aliOrder = _msOrderBLL.GetOrderForLocal(caiNiaoPrintOrder.OrderId.ToInt64());
			int ErrorOrderCount = 0;
			_msOrderBLL.GetLogisticsInfoForOnlie(new AliOrder[] {aliOrder}, false,ref ErrorOrderCount);

			// The tracking number comes from the packet whose PackageCode matches PackageID, or
			// null if no packet matches. The method returns true in either case.
			caiNiaoPrintOrder.TrackingNumber = aliOrder.OrderPacketInfoList.FirstOrDefault(o=>o.PackageCode== caiNiaoPrintOrder.PackageID)?.TrackingNumber;

			return true;
		}

		/// <summary>
		/// 获取云打印图片
		/// </summary>
		/// <param name="shopInfo"></param>
		/// <param name="isPrintDetail"></param>
		/// <param name="InternationalLogisticsId"></param>
		/// <param name="ExtendData"></param>
		/// <returns></returns>
		public List<string> GetpdfsCloudPrint(OnlineShop shopInfo, bool isPrintDetail,string InternationalLogisticsId,string ExtendData)
		{
			// This packs the logistics id and extension data into a PdfsCloudPrint request for the
			// current LogisticsQmApi.
			return LogisticsQmApi.Current.GetpdfsCloudPrint(shopInfo, isPrintDetail,new PdfsCloudPrint()
			{
				InternationalLogisticsId = InternationalLogisticsId, ExtendData = ExtendData
			});
		}

		/// <summary>
		/// 获取要打印的订单集合
		/// </summary>
		/// <param name="selectOrders"></param>
		/// <param name="orderIds">没有包裹号的订单集合</param>
		/// <returns></returns>
		private static List<CaiNiaoPrintOrder> getPrintOrder(AliOrder[] selectOrders, List<string> orderIds)
		{
			// The first pass collects candidate packets from orders that use online shipping. The
			// second pass builds print orders from packets whose tracking number is ready.
			List<CaiNiaoPrintOrder> caiNiaoPrintOrders = new List<CaiNiaoPrintOrder>();
			var orderPacketInfos = new List<OrderPacketInfo>();
			foreach (var selectOrder in selectOrders)
			{
				// An order counts as online shipping if any of its packets has one of the two
				// online-shipping labels. Other orders go straight to orderIds.
				if ( selectOrder.OrderPacketInfoList.FirstOrDefault(o=>o.ThirdpartyLogistics == "线上发货" || o.ThirdpartyLogistics=="速卖通-线上发货")!=null) {
					var packets = selectOrder.OrderPacketInfoList.Where(t => t.SendGoodsOperator==SendGoodsOperator.SELLER_SEND_GOODS|| t.SendGoodsOperator == SendGoodsOperator.cainiaoInternationalWarehouse)?.ToList();
					if (selectOrder.CurrentShop.Setting != null &&
					    selectOrder.CurrentShop.Setting is AliShopSetting aliShopSetting &&
					    aliShopSetting.IsOpenWarehouse)
					{
						// For shops with the warehouse option on, the seller/cainiao filter above
						// is replaced: every packet except those sent by the warehouse is taken.
						packets = selectOrder.OrderPacketInfoList.Where(t => t.SendGoodsOperator != SendGoodsOperator.WAREHOUSE_SEND_GOODS)?.ToList();
					}

					foreach (var packet in packets)
					{
						if (packet.ThirdpartyLogistics == "线上发货" || packet.ThirdpartyLogistics == "速卖通-线上发货")
						{
							orderPacketInfos.Add(packet);
						}
						
					}
				}
				else
				{
					// A merged order is keyed by its child ids joined with commas, for example
					// children 101 and 102 give "101,102". Otherwise its own OrderID is used.
					orderIds.Add(selectOrder.MergeFlag ?  string.Join(",",selectOrder.ChildOrderIds) : selectOrder.OrderID.ToString());
				}
			}
			
			foreach (var packet in orderPacketInfos)
			{
				// A packet is printable only with a post account and a real tracking number. The
				// two placeholder texts and any text containing "获取" mean the number is still
				// pending.
				if (!string.IsNullOrWhiteSpace(packet.PostAccountId) && !string.IsNullOrWhiteSpace(packet.TrackingNumber) && packet.TrackingNumber != "两分钟后从速卖通获取" && packet.TrackingNumber != "等待分配国际运单号" && !packet.TrackingNumber.Contains ("获取"))
				{
					List<PrintOrderProduct> printOrderProducts = new List<PrintOrderProduct>();
					foreach (var t in packet.PacketOrderProductList)
					{
						StringBuilder sb = new StringBuilder();
						var analyzeSku = string.Empty;
						// Each SKU attribute becomes one "name = value" line, and a self-defined
						// value takes priority. For example, Color with value Red and Size with
						// self-defined value XL give "Color = Red\r\nSize = XL" once the trailing
						// newline is trimmed.
						if (t.Product?.AnalyzeSku?.Length > 0)
						{
							
							foreach (var product in t.Product.AnalyzeSku)
							{
								sb.AppendLine(product.PName + " = " +
								              (string.IsNullOrWhiteSpace(product.SelfDefineValue)
									              ? product.PValue
									              : product.SelfDefineValue));
							}

							analyzeSku = sb.ToString().TrimEnd('\r','\n');
						}

						PrintOrderProduct pop = new PrintOrderProduct(
							t.ProductID.ToString(),
							t.Product?.ProductImageUrlFor200,
							t.StoreCode, analyzeSku, t.Quantity, t.Product?.ShowProductUnit, t.Product?.Remark, t.Product?.InventoryPositions,t.Product.InventoryName,t.Product.ProductName,
							t.Product?.CHDeclareName, t.Product?.ENDeclareName,
							RateHelper.Current.GetRateConverPrice(t.Product?.ProductUnitPrice ?? 0, t.Product.Order.CurrencyCode), t.OwnPacket?.Logistics?.ToString());

						printOrderProducts.Add(pop);
					}
					// Marks is null-conditional, so a missing Marks list yields an empty memo.
					// Otherwise the marks that are not cancelled are joined one per line.
					var memoInfo = packet.ShipOrder.Marks?.Where(s=>!s.IsCancel) == null ? "" :string.Join("\r\n", packet.ShipOrder.Marks?.Where(s=>!s.IsCancel));
					
					caiNiaoPrintOrders.Add(new CaiNiaoPrintOrder(packet.ShipOrder.MergeFlag ?  
																	 string.Join(",",packet.ShipOrder.ChildOrderIds) : packet.ShipOrder.OrderID.ToString(),
																			packet.ShipOrder.CurrentShop.ShopIdentity, 
																			packet.ShipOrder.CurrentShop.Nickname, 
						packet.PostAccountId, 
																			packet.PackageCode, packet.TrackingNumber,
																			printOrderProducts.ToArray(), 
																			packet.ShipOrder.LocalRemark,
																			packet.ShipOrder.CurrentShop,
						                                                    packet.ShipOrder.Memo, 
						                                                    memoInfo));
				}
				else
				{
					// Each packet that fails the check adds its order key here. So an order with
					// several pending packets appears several times, and it can also appear among
					// the print orders.
					orderIds.Add(packet.ShipOrder.MergeFlag ? string.Join(",", packet.ShipOrder.ChildOrderIds) : packet.ShipOrder.OrderID.ToString());
				}
			}

			return caiNiaoPrintOrders;
		}

		/// <summary>
		/// 批量获买家等级
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BatchGetBuyerLevel_Click(object sender, RoutedEventArgs e)
		{
#pragma warning disable CS0467
			if (this.CheckIsSelectOrders())
			{
				// Only orders with BuyerInfo are queried, so selected orders without buyer data
				// are left out of the batch.
				var memberIdList = GetSelectedItems().Where(o=>o.BuyerInfo != null).Select(s => s.BuyerInfo);
				_msOrderBLL.IsWaiting = true;
				ThreadProxy.Execute(_msOrderBLL.BatchQueryBuyerLevel, memberIdList.ToArray(), DefaultCallback);
			}
#pragma warning restore CS0467
		}

		/// <summary>
		/// 批量获取订单备注
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void BatchGetOrderRemark_Click(object sender, RoutedEventArgs e)
		{
			if (this.CheckIsSelectOrders())
			{
				// A null from GetManualDatas aborts without starting background work. The same
				// pattern is used by the other batch handlers.
				var aliOrders = GetManualDatas(GetSelectedItems());
				if (aliOrders == null)
				{
					return;
				}

				_msOrderBLL.IsWaiting = true;
				ThreadProxy.Execute(_msOrderBLL.BatchQueryOrderRemark, aliOrders, DefaultCallback);
			}
		}

		/// <summary>
		/// 上传选中的订单信息到服务器
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void DisputesSelectToServer_Click(object sender, RoutedEventArgs e)
		{
			// The function use is recorded before the selection check, so it is counted even when
			// nothing is selected.
			FunctionRecord.Current.Record(GtaFunctions.UploadAllOrders);
			if (CheckIsSelectOrders())
			{
				var aliOrders = GetManualDatas(GetSelectedItems());
				if (aliOrders == null)
				{
					return;
				}

				if (MessageBoxHelper.Confirm("是否上传选中的订单？", Window.GetWindow(this)))
				{
					_msOrderBLL.IsWaiting = true;
					ThreadProxy.Execute(_msOrderBLL.UploadToServer, aliOrders, false, DefaultCallback);
				}
			}
		}

		/// <summary>
		/// 下载选中的订单信息从服务器
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void DisputesAllFromServer_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.DownloadToSelectedOrder);
			// A new download is refused while a previous one is still running, before any
			// selection or confirmation prompt.
			if (_msOrderBLL.IsDownloading)
			{
				MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
				return;
			}

			if (CheckIsSelectOrders())
			{
				var aliOrders = GetManualDatas(GetSelectedItems());
				if (aliOrders == null)
				{
					return;
				}

				if (MessageBoxHelper.Confirm("是否下载选中的订单？", Window.GetWindow(this)))
				{
					_msOrderBLL.IsWaiting = true;
					ThreadProxy.Execute(_msOrderBLL.DownloadSelectFromServer, aliOrders, DefaultCallback);
				}
			}
		}


		/// <summary>
		/// 包裹运费信息
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PackageFreight_Click(object sender, RoutedEventArgs e)
		{
			if (this.CheckIsSelectOrders())
			{
				// The freight form gets the full selection, including archived orders, and blocks
				// until it is closed.
				var pff = new PackageFreightForm(GetSelectedItems(), null);
				pff.ShowDialog();
			}
		}

		/// <summary>
		/// 批量设置订单备注
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BatchSetOrderRemark_Click(object sender, RoutedEventArgs e)
		{
			if (this.CheckIsSelectOrders())
			{
				string remark = string.Empty;
				// The remark is applied only if the dialog is confirmed. Cancelling leaves the
				// orders untouched.
				if (InputDialog.ShowInputDialog("请输入订单备注", true, ref remark))
				{
					var aliOrders = GetManualDatas(GetSelectedItems());
					if (aliOrders == null)
					{
						return;
					}

					_msOrderBLL.IsWaiting = true;
					ThreadProxy.Execute(_msOrderBLL.SetOrderRemark, remark, aliOrders, DefaultCallback);
				}
			}
		}

		/// <summary>
		/// 设置订单备注完成
		/// </summary>
		/// <param name="obj"></param>
		private void SetOrderRemarkCallback(ThreadProxyCallbackResult obj)
		{
			// This only reports the result. The remark upload itself finished in the background
			// before the callback runs.
			_msOrderBLL.IsWaiting = false;
			if (obj.HasError)
			{
				MessageBoxHelper.ShowMessage(obj.Error.Message);
				return;
			}

			MessageBoxHelper.ShowMessage("选中项已全部修改备注并上传至线上。");
		}

		/// <summary>
		/// 优选物流渠道
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OptimalFreightChannels_Click(object sender, RoutedEventArgs e)
		{
			if (this.CheckIsSelectOrders())
			{
				// Channels from every packet of every selected order are added without removing
				// duplicates.
				var channelInfos = new List<LogisticsChannels>();

				foreach (var aliOrder in this.GetSelectedItems())
				{
					if (aliOrder.OrderPacketInfoList != null && aliOrder.OrderPacketInfoList.Any())
					{
						foreach (var packageInfo in aliOrder.OrderPacketInfoList)
						{
							if (packageInfo.Channels != null && packageInfo.Channels.Any())
							{
								channelInfos.AddRange(packageInfo.Channels);
							}
						}
					}
				}

				if (channelInfos.Any())
				{
					var channelManager = new Warehouse.LogisticsChannelManager(channelInfos);
					channelManager.ShowDialog();
				}
				else
				{
					MessageBoxHelper.ShowMessage("选中订单包裹不存在任何符合条件的渠道配置,请重新配置优选后操作!");
				}
			}
		}

		/// <summary>
		/// 批量检测订单产品图片
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BatchDetectionProductImage_Click(object sender, RoutedEventArgs e)
		{
			if (this.CheckIsSelectOrders())
			{
				_msOrderBLL.IsWaiting = true;
				// The wait message is set here and cleared in BatchDetectionProductImageCallback.
				_msOrderBLL.WaitMessage = "正在批量检测订单产品图片...";

				ThreadProxy.Execute(_msOrderBLL.BatchDetectionProductImage, GetSelectedItems(), BatchDetectionProductImageCallback);
			}
		}

		/// <summary>
		/// 批量检测订单产品图片回调
		/// </summary>
		/// <param name="obj"></param>
		private void BatchDetectionProductImageCallback(ThreadProxyCallbackResult obj)
		{
			_msOrderBLL.IsWaiting = false;
			_msOrderBLL.WaitMessage = string.Empty;

			if (obj.HasError)
			{
				MessageBoxHelper.ShowMessage(obj.Error.Message);
				return;
			}

			// The result is read as a list of order ids with image problems. A null, empty or
			// differently typed result is reported as "no abnormal orders".
			var msgs = obj.Result as List<long>;

			if (msgs != null && msgs.Any())
			{
				MessageBoxHelper.ShowMessage("图片异常订单如下:" + string.Join(",", msgs));
				return;
			}
			else
			{
				MessageBoxHelper.ShowMessage("检测完成,没有图片异常的订单!");
			}
		}

		private void OrderRules_Click(object sender, RoutedEventArgs e)
		{
			// This opens the order rule manager for Ali shops and has no selection requirement.
			var orderNotifyManager = new OrderRuleManager(ShopType.Ali, false);
			orderNotifyManager.ShowDialog();
		}

		/// <summary>
		/// 海外仓提交物流
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WarehouseOrder_Click(object sender, RoutedEventArgs e)
		{
			if (this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())
			{
				// This setting controls whether the package dialog appears before submission. Only
				// a value equal to "False", ignoring case, skips it.
				var setting = SettingBLL.CreateInstance().GetSetting(SettingKeys.IsShowWarehouseOrderType);
				//判断合并单只要有一笔为客户取消
				var notPayCanReship = this.NotArchiveOrder.Where(s => s.SystemMarks != null && s.SystemMarks.Contains(m => m.SeqId == 283817));

				//取消的合并单
				if (notPayCanReship.IsEmptyAndGreaterThanZero() && !MessageBoxHelper.ConfirmYesNo("提示", $"您有 {notPayCanReship.Count()} 笔合并订单已被买家部分取消，是否继续提交物流？"))
				{
					return;
				}
				// Orders still in PLACE_ORDER_SUCCESS are unpaid. They are listed so the user can
				// copy their ids, then excluded from submission.
				var notPayOrder = this.NotArchiveOrder.Where(s => s.OrderState == AliOrderState.PLACE_ORDER_SUCCESS).ToArray();
				//未付款订单
				if (notPayOrder.IsEmptyAndGreaterThanZero())
				{
					var copyOrder = string.Join(",", notPayOrder.Select(s => s.OrderID));
					//如果复制订单号
					if (MessageBoxHelper.ShowDialogWindow("提示",
					                                      "未付款订单不能提交物流，已自动过滤，订单号：" + copyOrder, new string[] { "确定", "复制订单号" }, "确定", "复制订单号") == "复制订单号")
					{
						if (ClipboardUtility.SetText(copyOrder))
						{
							MessageBoxHelper.ShowMessage("复制成功");
						}
					}
				}

				// If filtering leaves no paid orders, the handler stops here without a message.
				AliOrder[] aliOrders = this.NotArchiveOrder.Where(s => s.OrderState != AliOrderState.PLACE_ORDER_SUCCESS)?.ToArray();

				if (!aliOrders.IsEmptyAndGreaterThanZero())
				{
					return;
				}
				var manualDatas = this.GetManualDatas(aliOrders);
				if (manualDatas == null) { return; }
				//是否刷新物流
				var isRefreshLogistics = false;
				if (string.IsNullOrWhiteSpace(setting) || !setting.Equals(bool.FalseString, StringComparison.CurrentCultureIgnoreCase))
				{
					var packageDialog = new PackageDialog(AppContext.CurrentShop) { Owner = Window.GetWindow(this) };
					// Closing the package dialog without confirming skips submission entirely, so
					// isRefreshLogistics stays false.
					if (packageDialog.ShowDialog() == true)
					{
						var logisticsSubmit = new Warehouse.LogisticsSubmit(this._msOrderBLL, manualDatas, packageDialog.IsMerge) { Owner = Window.GetWindow(this) };
						logisticsSubmit.ShowDialog();

						isRefreshLogistics = logisticsSubmit.IsRefreshLogistics;
					}
				}
				else
				{
					// Without the dialog the merge option is passed as null.
					var logisticsSubmit = new Warehouse.LogisticsSubmit(this._msOrderBLL, manualDatas, null) { Owner = Window.GetWindow(this) };
					logisticsSubmit.ShowDialog();
					isRefreshLogistics = logisticsSubmit.IsRefreshLogistics;
				}



				//获取物流
				if (isRefreshLogistics == true)
				{
					// The batch submit time is stamped first, then the collection is refreshed,
					// and then logistics info is fetched for the updated list.
					this._msOrderBLL.SetBatchSubmitTime();
					this.RefreshCollection();
					getLogisticsInfo();
				}
			}
		}


	}
}
