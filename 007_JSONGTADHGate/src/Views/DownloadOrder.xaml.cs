/*
 * Lets the user choose which order statuses and which date range to download, restores the
 * previous choices from a JSON settings file in the current shop's platform settings folder, and
 * saves them back on OK. The constructor fills the list and combo sources before it builds the
 * settings object, because loading the settings selects the saved statuses in that list. A private
 * DataInfo object is the binding context, and the list's selection handler copies the selected
 * statuses into it once construction has finished. On OK the chosen values become StartDate,
 * EndDate and Statuses, which the caller reads after DialogResult is true.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.Utilities;


namespace JSON.GTA.DHGate.Views
{
    /// <summary>
    /// DownloadOrder.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadOrder : BaseWindow
    {
        /// <summary>
        /// Path of DownloadOrder.dat under the shop's platform settings path; it stays null when
        /// the window is created in the designer.
        /// </summary>
        private readonly String _configFile;

        /// <summary>
        /// Filled only inside OK_Click, so it keeps its default of null after Cancel.
        /// </summary>
        public Nullable<DateTime> StartDate
        {
            get;
            private set;
        }

        public Nullable<DateTime> EndDate
        {
            get;
            private set;
        }

        /// <summary>
        /// Null after OK means all statuses were requested; otherwise it holds the statuses the
        /// user picked.
        /// </summary>
        public DHOrderStatus[] Statuses
        {
            get;
            private set;
        }

        private readonly DataInfo _dataInfo;
        /// <summary>
        /// Guards the selection handler: while InitDataInfo selects the saved statuses, _dataInfo
        /// is still null, and those selection events must not be copied into it.
        /// </summary>
        private bool isInitialized;

        public DownloadOrder()
        {
            InitializeComponent();
            // In the designer, construction stops here, before AppContext or the settings file is
            // touched.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            this._configFile = System.IO.Path.Combine(AppContext.CurrentShop.PlatformSettingPath, "DownloadOrder.dat");
            // Must run before InitDataInfo, because restoring the selected statuses needs the list
            // to have its items already.
            this.InitListBoxItemsSource();

            this.DataContext = this._dataInfo = this.InitDataInfo();
            // Only from this point are changes to the list's selection written back into
            // _dataInfo.
            this.isInitialized = true;
        }

        /// <summary>
        /// Reads the saved settings and falls back to the DataInfo constructor defaults when the
        /// file yields null or any exception is thrown, such as a missing or unreadable file. It
        /// then selects each saved status in the list so that the screen matches the loaded
        /// settings.
        /// </summary>
        private DataInfo InitDataInfo()
        {
            DataInfo dataInfo;
            try
            {
                dataInfo = SerializeHelper.Deserialize<DataInfo>(this._configFile, SerializeType.Json);

                if (dataInfo == null)
                {
                    dataInfo = new DataInfo();
                }
            }
            catch
            {
                dataInfo = new DataInfo();
            }
            if (dataInfo.SelectStatuses != null && dataInfo.SelectStatuses.Length > 0)
            {
                foreach (var status in dataInfo.SelectStatuses)
                {
                    this.orderStatuses.SelectedItems.Add(status);
                }
            }
            return dataInfo;
        }

        private void InitListBoxItemsSource()
        {
            this.orderStatuses.ItemsSource = new DHOrderStatus[]
                {
                    DHOrderStatus.WaitingForBuyersPayShippingDo,
                    DHOrderStatus.TheBuyerHasPaidButMoneyHasNotBeenToDHgate,
                    DHOrderStatus.TheSellerShippedReady,
                    DHOrderStatus.AfterAPartialRefundTheSellerShippedPreparation,
                    DHOrderStatus.SellerShippedPartially,
                    DHOrderStatus.TheSellerHasShippedWaitingForConfirmation,
                    DHOrderStatus.ExceedsAPredeterminedDeadlineAutomaticPayments,
                    DHOrderStatus.BuyerToConfirmReceiptOfTheGoods,
                    DHOrderStatus.TradingSuccess,
                    DHOrderStatus.TradingClose,
                    DHOrderStatus.BuyersComplainedToDHgatePlatform,
                    DHOrderStatus.BuyersCancelYourRefundRequest,
                    DHOrderStatus.WaitAgreementConfirmed,
                    DHOrderStatus.AgreementHasBeenReached,
                    DHOrderStatus.TheSellerBeforeDeliveryWaitingRefundAgreement,
                    DHOrderStatus.TheSellerBeforeDeliveryRefundAgreementHasBeenReached
                };
            this.statusMode.ItemsSource = Enum.GetValues(typeof(StatusMode));
            this.dateMode.ItemsSource = Enum.GetValues(typeof(DateMode));
            // Choices for the "last N days" mode; DataInfo's default of 365 is among them.
            this.days.ItemsSource = new int[] { 3, 7, 15, 30, 180, 365 };
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Accepts when the mode is All, or when at least one status is selected in Assign
            // mode; otherwise it shows a message and leaves the dialog open.
            if (this._dataInfo.StatusMode == StatusMode.All || this._dataInfo.SelectStatuses.Length > 0)
            {
                try
                {
                    // Settings are saved before the output is computed. Any exception in this
                    // block is caught and ignored, and the dialog still closes with DialogResult
                    // true.
                    SerializeHelper.Serialize(this._dataInfo, this._configFile, SerializeType.Json);

                    if (this._dataInfo.DateMode == DateMode.Interval)
                    {
                        this.StartDate = this._dataInfo.StartDate;
                        this.EndDate = this._dataInfo.EndDate;
                    }
                    else
                    {
                        // Days mode counts back from today's midnight: with Days = 7, EndDate is
                        // today at 00:00 and StartDate is seven days earlier at 00:00.
                        this.EndDate = DateTime.Now.Date;
                        this.StartDate = DateTime.Now.Date.AddDays(-this._dataInfo.Days);
                    }
                    if (this._dataInfo.StatusMode == StatusMode.All)
                    {
                        this.Statuses = null;
                    }
                    else
                    {
                        this.Statuses = this._dataInfo.SelectStatuses;
                    }
                }
                catch
                {
                }
                // Setting DialogResult closes a window shown with ShowDialog and returns this
                // value to the caller.
                this.DialogResult = true;

            }
            else
            {
                MessageBoxHelper.ShowDialogMessage(Lang.AssignOrderStatusMustChooseOne);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Serialized as JSON to the settings file and bound as the DataContext; setters raise
        /// notifications both for themselves and for the visibility flags derived from them.
        /// </summary>
        [Serializable]
        private class DataInfo : INotifyPropertyChanged
        {
            /// <summary>
            /// The event uses an explicit backing field so that NonSerialized can keep the
            /// subscribed handlers out of serialization.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }

            protected void OnPropertyChanged(String propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Defaults are Assign mode with three shipping-related statuses, Days mode (the enum's
            /// first value, which is also a field's default) and 365 days.
            /// </summary>
            public DataInfo()
            {
                this.StatusMode = StatusMode.Assign;
                this.SelectStatuses = new DHOrderStatus[]
                {
                    DHOrderStatus.TheSellerShippedReady,
                    DHOrderStatus.AfterAPartialRefundTheSellerShippedPreparation,
                    DHOrderStatus.SellerShippedPartially
                };
            }

            private StatusMode _statusMode;
            public StatusMode StatusMode
            {
                get
                {
                    return this._statusMode;
                }
                set
                {
                    if (this._statusMode != value)
                    {
                        this._statusMode = value;
                        this.OnPropertyChanged("StatusMode");
                        // IsShowStatuses is computed from StatusMode, so its change is announced
                        // here too.
                        this.OnPropertyChanged("IsShowStatuses");
                    }
                }
            }

            private DHOrderStatus[] _selectStatuses;
            public DHOrderStatus[] SelectStatuses
            {
                get
                {
                    return this._selectStatuses;
                }
                set
                {
                    // Compares array references, so every new array built by the selection handler
                    // counts as a change.
                    if (this._selectStatuses != value)
                    {
                        this._selectStatuses = value;
                        this.OnPropertyChanged("SelectStatuses");
                    }
                }
            }

            private DateMode _dateMode;
            public DateMode DateMode
            {
                get
                {
                    return this._dateMode;
                }
                set
                {
                    if (this._dateMode != value)
                    {
                        this._dateMode = value;
                        this.OnPropertyChanged("DateMode");
                        // Both visibility flags depend on DateMode, so both are announced whenever
                        // it changes.
                        this.OnPropertyChanged("IsShowDateInterval");
                        this.OnPropertyChanged("IsShowDateDays");
                    }
                }
            }

            public Boolean IsShowDateInterval
            {
                get
                {
                    return this.DateMode == DateMode.Interval;
                }
            }

            public Boolean IsShowDateDays
            {
                get
                {
                    return this.DateMode == DateMode.Days;
                }
            }

            private Int32 _days = 365;
            public Int32 Days
            {
                get
                {
                    return this._days;
                }
                set
                {
                    if (this._days != value)
                    {
                        this._days = value;
                        this.OnPropertyChanged("Days");
                    }
                }
            }

            private Nullable<DateTime> _startDate;
            public Nullable<DateTime> StartDate
            {
                get
                {
                    return this._startDate;
                }
                set
                {
                    if (this._startDate != value)
                    {
                        this._startDate = value;
                        this.OnPropertyChanged("StartDate");
                    }
                }
            }

            private Nullable<DateTime> _endDate;
            public Nullable<DateTime> EndDate
            {
                get
                {
                    return this._endDate;
                }
                set
                {
                    if (this._endDate != value)
                    {
                        this._endDate = value;
                        this.OnPropertyChanged("EndDate");
                    }
                }
            }

            public Boolean IsShowStatuses
            {
                get
                {
                    return this.StatusMode == StatusMode.Assign;
                }
            }
        }

        private enum StatusMode
        {
            [Display(Name = "全部")]
            All,
            [Display(Name = "指定")]
            Assign
        }

        private enum DateMode
        {
            [Display(Name = "天数")]
            Days,
            [Display(Name = "区间")]
            Interval
        }

        /// <summary>
        /// Rebuilds the whole selected-status array from the list's current selection on every
        /// change.
        /// </summary>
        private void orderStatuses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.isInitialized)
            {
                this._dataInfo.SelectStatuses = this.orderStatuses.SelectedItems.OfType<DHOrderStatus>().ToArray();
            }
        }
    }
}
