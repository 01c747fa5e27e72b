/*
 * Tracks an order download in progress: it waits on the download tasks, merges downloaded orders
 * by order ID and defines an order equality rule, plus a set of batch processing switches. A
 * GTATask completion event cancels the shared token, which ends the wait in DownlaodCompleted.
 * That method then disposes every task and unsubscribes the handler.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PdfPrintingNet;
using System.Collections;
using System.Web;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Caching;
using JSON.Libraries.ExcelTemplate;
using IOFile = System.IO.File;
using DrawingImage = System.Drawing.Image;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 速卖通订单BLL
    /// </summary>
    public partial class MSOrderBLL : System.ComponentModel.INotifyPropertyChanged
    {
        private partial class DownlaodOrderTaskInfo
        {
            /// <summary>
            /// Does nothing when no download tasks were set; otherwise it blocks until every task
            /// finishes or the token is cancelled, in which case WaitAll throws
            /// OperationCanceledException.
            /// </summary>
            internal void DownlaodCompleted()
            {
                if (_downloadTasks != null)
                {
                    try
                    {
                        Task.WaitAll(_downloadTasks, _cancellationTokenSource.Token);
                    }
                    finally
                    {
                        // Disposal sits in finally so the tasks are released even when the wait
                        // ends through cancellation or a task fault.
                        for (var i = 0; i < _downloadTasks.Length; i++)
                        {
                            _downloadTasks[i].Dispose();
                        }
                    }
                    // Removing the handler stops later GTATask completions from cancelling this
                    // token.
                    GTATask.TaskCompleted -= new RunWorkerCompletedEventHandler(task_TaskCompleted);
                }
            }


            /// <summary>
            /// Any GTATask completion cancels the shared token, which cuts short the wait in
            /// DownlaodCompleted.
            /// </summary>
            private void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                _cancellationTokenSource.Cancel();
            }


            internal void AddDatas(List<AliOrder> orders)
            {
                if (orders != null && orders.Count > 0)
                {
                    foreach (var order in orders)
                    {
                        // An order whose OrderID is already held is skipped, so duplicates within
                        // one call or across calls are kept once; for example, two batches both
                        // carrying ID 5 yield one entry.
                        if (!_orders.Contains(new Predicate<AliOrder>(i => i.OrderID == order.OrderID)))
                        {
                            _orders.Add(order);
                            // Only newly added orders have their ID taken out of _syncOrderIds;
                            // skipped duplicates leave it untouched.
                            _syncOrderIds.Remove(order.OrderID);
                        }
                    }
                }
            }

            public int Count
            {
                get { return _orders.Count; }
            }

            /// <summary>
            /// Two orders are equal when both OrderID and shop identity match; the hash uses
            /// OrderID alone, which stays consistent because equal orders always share an OrderID.
            /// </summary>
            private class AliOrderComparer : System.Collections.Generic.IEqualityComparer<AliOrder>
            {
                public bool Equals(AliOrder x, AliOrder y)
                {
                    if (object.ReferenceEquals(x, y))
                    {
                        return true;
                    }
                    if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
                    {
                        return false;
                    }
                    return x.OrderID == y.OrderID && x.CurrentShop.ShopIdentity == y.CurrentShop.ShopIdentity;
                }

                public int GetHashCode(AliOrder order)
                {
                    if (order == null)
                    {
                        return 0;
                    }
                    return order.OrderID.GetHashCode();
                }
            }
        }

        /// <summary>
        /// Switches for batch order processing; every flag is a bool except isTranslate, which is a
        /// string.
        /// </summary>
        public class BatchConfig
        {
            /// <summary>
            /// 翻译
            /// </summary>
            public string isTranslate { get; set; }
            /// <summary>
            /// 称重
            /// </summary>
            public bool isWeight { get; set; }
            /// <summary>
            /// 单价区域
            /// </summary>
            public bool isCKG { get; set; }//单价区域
            /// <summary>
            /// 填入申报信息（中文）
            /// </summary>
            public bool isDeclareInfo { get; set; }
            /// <summary>
            /// SKU要求
            /// </summary>
            public bool isSku { get; set; }
            /// <summary>
            /// 生成申报信息（英文）
            /// </summary>
            public bool isDeclareInfoCost { get; set; }
        }
    }
}
