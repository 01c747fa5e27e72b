/*
 * Holds the current shop and the OrderBLL created for it, and starts order-level operations from
 * the UI. Order downloads and PayPal address downloads are queued as GTATask work on TaskEngine.
 * They share the IsDownloading flag, so while one is running, new requests of either kind are
 * ignored until task_TaskCompleted clears the flag. SetDeclare refreshes inventory declaration
 * data on a worker thread, and ImportPostLogisticsNumbers assigns China Post tracking numbers to
 * selected packages on the calling thread. Both operations show progress through
 * OrderBLL.IsWaiting and OrderBLL.Message.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using System.Web;
using System.ComponentModel;
using System.Windows;

namespace JSON.GTA.Ebay.ViewModel
{
    public class OrderManagerViewModel
    {
        private bool _isDownloading;
        public OrderBLL OrderBLL
        {
            get;
            private set;
        }

        public OnlineShop CurrentShop
        {
            get;
            private set;
        }

        public OrderManagerViewModel(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
            this.OrderBLL = OrderBLL.CreateInstance(this.CurrentShop);
        }

        /// <summary>
        /// Guards both download methods. Its setter raises no change notification, and the class's
        /// PropertyChanged event is never raised for it.
        /// </summary>
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                }
            }
        }

        /// <summary>
        /// When a download is already running, the call does nothing and gives no message. The flag
        /// is set once the task is queued and is cleared by task_TaskCompleted.
        /// </summary>
        public void Download(DateTime? begin, DateTime? end, EbayOrderStatusCodeType[] states, string[] orderID, bool isCover, DateTime? modStartTime, DateTime? modEndTime) {
            if (!IsDownloading) {
                GTATask task = new GTATask(Lang.DownloadOrderTaskTitle,
                    new Action<DateTime?, DateTime?, EbayOrderStatusCodeType[], string[], bool, DateTime?, DateTime?, GTATask>(GetOnlineOrders),
                    true, true, begin, end, states, orderID, isCover, modStartTime, modEndTime);
                TaskEngine.AddTask(task);
                task.TaskCompleted += task_TaskCompleted;
                IsDownloading = true;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

        /// <summary>
        /// Reorders the task arguments for OrderBLL.DownloadOrder, which takes the GTATask before
        /// the modification-time range.
        /// </summary>
        private void GetOnlineOrders(DateTime? begin, DateTime? end, EbayOrderStatusCodeType[] states, string[] orderID, bool isCover, DateTime? modStartTime, DateTime? modEndTime, GTATask task)
        {
            OrderBLL.DownloadOrder(begin, end, states, orderID, isCover, task, modStartTime, modEndTime);
        }

        void task_TaskCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            IsDownloading = false;
        }

        /// <summary>
        /// IsWaiting is set before the worker starts and reset in the completion callback,
        /// including when an error occurred, in which case the error message is shown. For every
        /// item of every invoice, SetInventoryDeclare runs before UpdatePrduct.
        /// </summary>
        public void SetDeclare(EbayInvoice[] items)
        {
            OrderBLL.IsWaiting = true;
            OrderBLL.Message = "正在获取库存报关信息.....";
            ThreadProxy.Execute<EbayInvoice[]>((datas)=>{
                 foreach (EbayInvoice inv in datas)
                    {
                        foreach (EbayItem item in inv.Items)
                        {
                            OrderBLL.SetInventoryDeclare(item);

                            OrderBLL.UpdatePrduct(item, inv);
                        }
                    }
            },items,(e) => {
                OrderBLL.IsWaiting = false ;
                if ( e.HasError )
                    MessageBoxHelper.ShowMessage(e.Error.Message);

            },null);
        }

        /// <summary>
        /// Shares the IsDownloading guard and completion handler with Download, so it is ignored
        /// while an order download runs, and the reverse also holds.
        /// </summary>
        public void DownloadPaypalAddress(EbayInvoice[] invoices, PaypalEmailInfo[] paypals)
        {
            if (!IsDownloading)
            {
                GTATask task = new GTATask(Lang.DownLoadPayPalAddress,
                    new Action<EbayInvoice[], PaypalEmailInfo[], GTATask>(OrderBLL.DownloadPaypalAddress),
                    true, true, invoices, paypals);
                TaskEngine.AddTask(task);
                task.TaskCompleted += task_TaskCompleted;
                IsDownloading = true;
            }
        }

        /// <summary>
        /// Fill types select packages as follows: NoFilled takes packages with no tracking number
        /// whose carrier is empty or China Post (case-insensitive); NumberIsEmpty takes any package
        /// without a number; ShippingCarrierUsedIsChinaPost takes empty or China Post carriers even
        /// if a number exists; All takes every package. Invoices whose ContainPackage is null are
        /// skipped.
        /// </summary>
        public void ImportPostLogisticsNumbers(ChinaPostAccount account, JSON.GTA.API.Contract.ChinaPostNumberType numberType, ChinaPostNumberFillType fillType, EbayInvoice[] invoices)
        {
            try
            {
                OrderBLL.IsWaiting = true;
                OrderBLL.Message = string.Format(Lang.AutoFillLogisticsNumber, 0);
                List<EbayPackage> packages = new List<EbayPackage>();
                string chinaPostName = "China Post";
                foreach (EbayInvoice inv in invoices)
                {
                    if (inv.ContainPackage == null) continue;
                    foreach (EbayPackage package in inv.ContainPackage)
                    {
                        bool isOk = false;
                        switch (fillType)
                        {
                            case ChinaPostNumberFillType.NoFilled:
                                isOk = string.IsNullOrWhiteSpace(package.TrackingNumber) && (string.IsNullOrWhiteSpace(package.ShippingCarrierUsed) || string.Compare(package.ShippingCarrierUsed, chinaPostName, true) == 0);
                                break;
                            case ChinaPostNumberFillType.NumberIsEmpty:
                                isOk = string.IsNullOrWhiteSpace(package.TrackingNumber);
                                break;
                            case ChinaPostNumberFillType.ShippingCarrierUsedIsChinaPost:
                                isOk = string.IsNullOrWhiteSpace(package.ShippingCarrierUsed) || string.Compare(package.ShippingCarrierUsed, chinaPostName, true) == 0;
                                break;
                            case ChinaPostNumberFillType.All:
                                isOk = true;
                                break;
                        }
                        if (isOk)
                            packages.Add(package);
                    }
                }
                if (packages.Count > 0)
                {
                    Queue<string> numbers = new Queue<string>();
                    for (int i = 0; i < packages.Count; i++)
                    {
                        // Progress is the percentage of packages done so far, for example 25 when
                        // i is 5 of 20.
                        OrderBLL.Message = string.Format(Lang.AutoFillLogisticsNumber, (double)i * 100 / packages.Count);
                        if (numbers.Count <= 0)
                        {
                            // Numbers are requested only when the queue is empty, at most 10 at a
                            // time. With 23 packages that gives requests of 10, 10 and 3. If
                            // UseNumber fails, that package is skipped, and the next package tries
                            // to fetch numbers again.
                            if (!ChinaPostImportNumber.UseNumber(account, numberType, this.CurrentShop.Nickname, Math.Min(10, packages.Count - i), ref numbers))
                                continue;
                        }
                        packages[i].TrackingNumber = numbers.Dequeue();
                        packages[i].ShippingCarrierUsed = chinaPostName;
                        // Each package is saved at once with the post account's key, name, address
                        // and return office, so packages already handled keep their numbers if a
                        // later step throws.
                        OrderBLL.UpdatePackage(packages[i].OwnerInvoice, packages[i], account.AccountKey, account.AccountName, account.AccountAddress, account.ReturnPostOffice);
                    }
                }
                // Shown even when no package matched the fill type. The finally block resets
                // IsWaiting even when an exception escapes.
                MessageBoxHelper.ShowMessage(Lang.ImportPostLogisticsNumbersCompleted);
            }
            finally
            {
                OrderBLL.IsWaiting = false;
            }
        }
    }
    
}
