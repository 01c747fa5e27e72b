/*
 * Downloads one shop's orders on several worker threads, each running DownlaodOrderForTask over
 * shared state. Each worker first claims positions in the shared _orders list, which AddDatas
 * grows while the list download runs, and declares, records and saves each order there. It then
 * claims the remaining IDs in _syncOrderIds and fetches those orders online into _syncOrders.
 * Positions and counters go through Interlocked, so no two workers claim the same index.
 * task_TaskCompleted cancels the shared token to stop all loops, and DownlaodCompleted runs last:
 * it waits for the tasks, passes orders in shipping states to logistics selection, disposes the
 * tasks and posts the final progress message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using JSON.GTA.BLL;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using HtmlAgilityPack;
using System.Threading.Tasks;
using JSON.GTA.Tasks;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Logistics;
using JSON.Libraries.ExcelTemplate;
using JSON.GTA.API.Contract;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;

namespace JSON.GTA.Ali.BLL
{
    public partial class Order : BaseBll
    {
        /// <summary>
        /// Callback shape that receives a batch of downloaded orders as an array.
        /// </summary>
        public delegate void DownOrders(AliOrder[] orders);


        public delegate void ShowQuickLogisticsMessage(List<AliOrder> orders);
        private partial class DownlaodOrderTaskInfo
        {
            public void DownlaodOrderForTask()
            {
                // Each Increment returns a distinct value, so this worker alone owns that
                // position. A claimed index beyond the current list end is kept and retried after
                // the sleep below, not claimed again.
                var index = System.Threading.Interlocked.Increment(ref _currentIndex);
                while (true)
                {
                    if (_cancellationTokenSource.IsCancellationRequested) break;
                    if (index < _orders.Count)
                    {
                        AliOrder item = _orders[index];
                        try
                        {
                            _orderBLL.SetDeclare(IsInventory,item);
                            GetAliOrderRules(new AliOrder[] { item });
                            #region 操作记录
                            OperatingRecordBLL.Current.SaveAliOperatingRecord(item.CurrentShop, new OperatingRecordClass[]{new OperatingRecordClass(item.OrderID,DateTime.Now,OperatingRecordEnum.SynchronizationOrder,"同步成功")});
                            #endregion
                            // Reached only when declaring the order and writing the success record
                            // did not throw. The order stored is whatever EnsureLocalForSync
                            // returns for it.
                            SuccessOrder.Add(_orderBLL.EnsureLocalForSync(item, false));
                            System.Threading.Interlocked.Increment(ref _succeedCount);
                        }
                        catch (Exception ex)
                        {
                            #region 操作记录
                            OperatingRecordBLL.Current.SaveAliOperatingRecord(item.CurrentShop, new OperatingRecordClass[]{new OperatingRecordClass(item.OrderID,DateTime.Now,OperatingRecordEnum.SynchronizationOrder,string.Format("同步失败-{0}",ex.Message))});
                            #endregion
                            // A failure on one order is recorded and shown, but the loop does not
                            // stop; the worker moves on to its next claimed index.
                            UserInterfaceFactory.Message.ShowMessage(string.Format("同步失败的订单号：{0},失败的原因：{1}", item.OrderID, ex.Message));

                            System.Threading.Interlocked.Increment(ref _failCount);
                        }
                        finally
                        {
                            // Runs after both success and failure, so the task message always
                            // shows the latest counts, such as 5 succeeded and 1 failed.
                            GTATask.Message = string.Format(RSBll.DownloadOrdersProgress, _currentShop, System.Threading.Interlocked.Read(ref _succeedCount), System.Threading.Interlocked.Read(ref _failCount));
                        }
                        index = System.Threading.Interlocked.Increment(ref _currentIndex);
                        continue;
                    }
                    else if (ListDownloadCompleted)
                    {
                        break;
                    }
                    // The list has not yet reached the claimed index but is still being
                    // downloaded, so the worker waits 300 ms for AddDatas to append more orders.
                    System.Threading.Thread.Sleep(300);
                }
                // Second phase: the IDs still in _syncOrderIds are fetched online one by one.
                // AddDatas removes the IDs of orders already in the list.
                while (true)
                {
                    var syncOrderIdIndex = System.Threading.Interlocked.Increment(ref _currentSyncOrderIdsIndex);
                    // Claiming and the bounds check share one Increment, so an index at or past
                    // Count ends this worker's second phase.
                    if (syncOrderIdIndex >= _syncOrderIds.Count || _cancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }
                    try
                    {
                        var order = _orderBLL.GetOrderForOnline(_syncOrderIds[syncOrderIdIndex], false);
                        _orderBLL.SetDeclare(IsInventory, order);
                        // All workers share _syncOrders, so their additions are serialized through
                        // its lock.
                        lock (_syncOrders)
                        {
                            _syncOrders.Add(order);
                        }
                        System.Threading.Interlocked.Increment(ref _syncSucceedCount);
                    }
                    catch
                    {
                        // Online fetch failures only raise the shared fail count; no operating
                        // record is written for them.
                        System.Threading.Interlocked.Increment(ref _failCount);
                    }
                    finally
                    {
                        // Adds the online-synced count and, when ExCount is positive, a suffix
                        // giving the number of archived orders.
                        GTATask.Message = string.Format(RSBll.DownloadOrdersProgressForOther, _currentShop, System.Threading.Interlocked.Read(ref _succeedCount), System.Threading.Interlocked.Read(ref _failCount), System.Threading.Interlocked.Read(ref _syncSucceedCount), ExCount > 0 ? " 已归档订单" + ExCount.ToString() + "个" : "");
                    }
                }
            }
            public void GetAliOrderRules(AliOrder[] orderList)
            {
            }
            internal void DownlaodCompleted()
            {
                if (_downloadTasks != null)
                {
                    try
                    {
                        // Blocks until every worker ends. If the token is cancelled first, WaitAll
                        // throws OperationCanceledException. The logistics step, the unsubscribe
                        // and the final message are then skipped, but the finally still disposes
                        // the tasks.
                        Task.WaitAll(_downloadTasks, _cancellationTokenSource.Token);
                        if (IsLogistics)
                        {
                            if (SuccessOrder != null)
                            {
                                // Keeps orders that await seller shipment or buyer acceptance. The
                                // query is deferred, so Count and each ToList run it again over
                                // SuccessOrder.
                                var topPicAndCustomMarksOrders = SuccessOrder.Where(m => m.OrderState == AliOrderState.WAIT_SELLER_SEND_GOODS || m.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS);
                                if (topPicAndCustomMarksOrders != null && topPicAndCustomMarksOrders.Count() > 0)
                                {
                                    _orderBLL.SelectedLogistics(topPicAndCustomMarksOrders.ToList());
                                    // The quick message is raised only when the shop setting
                                    // enables it and a handler is attached.
                                    if (((AliShopSetting)_currentShop.Setting).AutoQuickLogisticMessage && _orderBLL.ShowQuickLogisticsMessageEvent != null)
                                    {
                                        _orderBLL.ShowQuickLogisticsMessageEvent(topPicAndCustomMarksOrders.ToList());
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        for (int i = 0; i < _downloadTasks.Length; i++)
                        {
                            _downloadTasks[i].Dispose();
                        }
                    }
                    // Detaching the handler stops a later task completion from cancelling this
                    // instance's token.
                    GTATask.TaskCompleted -= task_TaskCompleted;
                }
                GTATask.Message = string.Format(RSBll.DownloadOrdersCompleted, _currentShop, System.Threading.Interlocked.Read(ref _succeedCount), System.Threading.Interlocked.Read(ref _failCount), System.Threading.Interlocked.Read(ref _syncSucceedCount), ExCount > 0 ? " 已归档订单" + ExCount.ToString() + "个" : "");
            }
            void task_TaskCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                // Cancelling stops both worker loops at their next check and makes a pending
                // WaitAll in DownlaodCompleted throw.
                _cancellationTokenSource.Cancel();
            }

            internal void AddDatas(List<AliOrder> orders)
            {
                if (orders != null && orders.Count > 0)
                {
                    foreach (var order in orders)
                    {
                        // An order whose OrderID is already queued is skipped. This includes a
                        // repeat within the same batch, since _orders grows as the loop runs. Null
                        // or empty input adds nothing.
                        if (!_orders.Contains(i => i.OrderID == order.OrderID))
                        {
                            _orders.Add(order);
                            // Removing the ID keeps the second phase from fetching online an order
                            // that is already in the list.
                            _syncOrderIds.Remove(order.OrderID);
                        }
                    }
                }
            }
            /// <summary>
            /// Number of orders queued so far; it grows while the list download continues.
            /// </summary>
            public int Count
            {
                get
                {
                    return _orders.Count;
                }
            }
        }
    }
}
