/*
 * Tracks one batch print job and exposes its progress through change-notifying properties for data
 * binding. The constructor copies the orders into a read-only list and loads the print settings
 * from a JSON file in the settings folder. It then sets the PDF path and finally hands Execute and
 * ExecuteCallback to ThreadProxy.Execute. Execute passes the orders, settings and this object to
 * CaiNiaoBLL.GetPrintData. When tagging is on, it hands the distinct successful order IDs to the
 * caller's Ontask, then recounts the statuses and always ends with Status set to PrintEnd.
 * ExecuteCallback closes the window only when no order failed or is still waiting.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using MemberMark = JSON.GTA.API.Contract.MemberMark;
using System.Linq;
using JSON.GTA.Entity.CaiNiao;
using System.IO;
namespace JSON.GTA.BLL
{
    public class CaiNiaoTaskInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The attribute applies to the delegate field, so handlers attached to PropertyChanged are
        /// left out of binary serialization.
        /// </summary>
        [NonSerialized]

        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
            }
        }
        /// <summary>
        /// Passes the property name as a plain string, so it must match the property's name for
        /// bindings to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private CaiNiaoTaskStatus _status;
        /// <summary>
        /// Every setter in this class raises PropertyChanged only when the value actually changes;
        /// assigning the same value notifies nobody.
        /// </summary>
        public CaiNiaoTaskStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }
        private ReadOnlyCollection<CaiNiaoPrintOrder> _caiNiaoPrints;
        /// <summary>
        /// Callers cannot add or remove orders, but the status of each order can still change while
        /// it is printed; Count reads that status.
        /// </summary>
        public ReadOnlyCollection<CaiNiaoPrintOrder> CaiNiaoPrints
        {
            get
            {
                return this._caiNiaoPrints;
            }
            set
            {
                if ((this._caiNiaoPrints != value))
                {
                    this._caiNiaoPrints = value;
                    this.OnPropertyChanged("CaiNiaoPrints");
                }
            }
        }
        private CaiNiaoPrintSetting _setting;
        public CaiNiaoPrintSetting Setting
        {
            get { return this._setting; }
            set
            {
                if (this._setting != value)
                {
                    this._setting = value;
                    this.OnPropertyChanged("Setting");
                }
            }
        }

        /// <summary>
        /// Set to the time this object is created.
        /// </summary>
        private System.DateTime _printingTime = System.DateTime.Now;
        public System.DateTime PrintingTime
        {
            get
            {
                return this._printingTime;
            }
            set
            {
                if ((this._printingTime != value))
                {
                    this._printingTime = value;
                    this.OnPropertyChanged("PrintingTime");
                }
            }
        }

        private int _waitingCount;
        public int WaitingCount
        {
            get
            {
                return this._waitingCount;
            }
            set
            {
                if ((this._waitingCount != value))
                {
                    this._waitingCount = value;
                    this.OnPropertyChanged("WaitingCount");
                }
            }
        }

        private int _successfulCount;
        public int SuccessfulCount
        {
            get
            {
                return this._successfulCount;
            }
            set
            {
                if ((this._successfulCount != value))
                {
                    this._successfulCount = value;
                    this.OnPropertyChanged("SuccessfulCount");
                }
            }
        }

        private int _failureCount;
        public int FailureCount
        {
            get
            {
                return this._failureCount;
            }
            set
            {
                if ((this._failureCount != value))
                {
                    this._failureCount = value;
                    this.OnPropertyChanged("FailureCount");
                }
            }
        }

        private int _terminationPrintCount;
        public int TerminationPrintCount
        {
            get
            {
                return this._terminationPrintCount;
            }
            set
            {
                if ((this._terminationPrintCount != value))
                {
                    this._terminationPrintCount = value;
                    this.OnPropertyChanged("TerminationPrintCount");
                }
            }
        }

        private readonly Thread _myThread;

        private Action<string[], MemberMark[]> Ontask;
        private Action CloseWin;

        /// <summary>
        /// Builds a new CaiNiaoPrintOrder from each incoming order's fields, so the task holds its
        /// own order objects rather than the caller's.
        /// </summary>
        public CaiNiaoTaskInfo(List<CaiNiaoPrintOrder> printData, Action<string[], MemberMark[]> ontask, string pdfPath, Action closeWin)
        {
            var cnDatas = new List<CaiNiaoPrintOrder>();
            foreach (CaiNiaoPrintOrder order in printData)
            {
                cnDatas.Add(new CaiNiaoPrintOrder(order.OrderId, order.ShopIdentity, order.ShopName, order.LpNumber, order.PackageID, order.TrackingNumber, order.OrderProducts, order.OrderRemark, order.CurrentShop, order.OrderMemo, order.OrderType));
            }
            CaiNiaoPrints = new ReadOnlyCollection<CaiNiaoPrintOrder>(cnDatas);

            CaiNiaoPrintSetting cn = null;

            // A missing or unreadable settings file is ignored here, but then cn is null and
            // Setting.PdfPath below throws NullReferenceException, so the constructor fails before
            // any work starts.
            try
            {
                cn = SerializeHelper.Deserialize<CaiNiaoPrintSetting>(Path.Combine(AppUtility.SettingsPath, "CaiNiaoSelectedPrints.txt"), SerializeType.Json);
            }
            catch { }

            this.Ontask = ontask;
            this.CloseWin = closeWin;
            this.Setting = cn;
            Setting.PdfPath = pdfPath;

            // Kept last so Setting, Ontask and CloseWin are all assigned before Execute can read
            // them.
            ThreadProxy.Execute(Execute, ExecuteCallback, null);
        }

        /// <summary>
        /// Each counter counts orders whose status falls in its group. For example, two
        /// PreviewSuccess, one PrinterFailure, one Waiting and one Cancel give Successful 2,
        /// Failure 1, Waiting 1 and Termination 1.
        /// </summary>
        public void Count()
        {
            this.WaitingCount = this.CaiNiaoPrints.Where(o => o.PrintStatus == PrintStatus.Waiting).Count();
            this.SuccessfulCount = this.CaiNiaoPrints.Where(o => o.PrintStatus == PrintStatus.PreviewSuccess || o.PrintStatus == PrintStatus.PrinterSuccessful).Count();
            this.FailureCount = this.CaiNiaoPrints.Where(o => o.PrintStatus == PrintStatus.PrinterFailure || o.PrintStatus == PrintStatus.PreviewFailed).Count();
            this.TerminationPrintCount = this.CaiNiaoPrints.Where(o => o.PrintStatus == PrintStatus.Cancel).Count();
        }

        private void Execute()
        {
            try
            {
                CaiNiaoBLL.CreateInstance().GetPrintData(CaiNiaoPrints, Setting, this);
                if (Setting.SetTag)//设置标签
                {
                    var orders = new string[0];
                    // Priew must equal "true" exactly, case included. Any other value selects
                    // orders that were physically printed instead of previewed.
                    if ((Setting.Priew == "true"))
                    {
                        // Distinct is used because several print entries can share one OrderId,
                        // and each order should be tagged once.
                        orders = this.CaiNiaoPrints.Where(o => o.PrintStatus == PrintStatus.PreviewSuccess).Select(o => o.OrderId).Distinct().ToArray();
                    }
                    else
                    {
                        orders = this.CaiNiaoPrints.Where(o => o.PrintStatus == PrintStatus.PrinterSuccessful).Select(o => o.OrderId).Distinct().ToArray();
                    }
                    // Ontask is called only when IsEmptyAndGreaterThanZero accepts the array.
                    if (orders.IsEmptyAndGreaterThanZero())
                    {
                        Ontask(orders, Setting.Marks);
                    }
                }
                Count();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and not rethrown. If one happens before Count, the
                // counters keep their earlier values, which are zero at the start.
                UserInterfaceFactory.Message.ShowMessage(ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so observers always see the job end.
                this.Status = CaiNiaoTaskStatus.PrintEnd;
            }
        }
        private void ExecuteCallback(ThreadProxyCallbackResult result)
        {
            // Both counts come from the last Count call in Execute. With zero failures and zero
            // waiting orders the window closes, and a null CloseWin is skipped.
            if (this.FailureCount == 0 && this.WaitingCount == 0)
                if (this.CloseWin != null)
                    CloseWin();
        }

        /// <summary>
        /// Only sets Status and raises PropertyChanged; the work already running in Execute is not
        /// stopped here.
        /// </summary>
        public void Cancel()
        {
            this.Status = CaiNiaoTaskStatus.Cancel;
        }
    }
}
