/*
 * Shows tracking events for the package selected in the view model, querying MsOrderBLL through
 * ThreadProxy. The events go into TTrant's DataContext and the package into logisticsInfoView. A
 * query runs on Refresh click, on a combo box selection change, and when the control becomes
 * visible after a change that arrived while it was hidden. IsHasRefreshDatas remembers such a
 * deferred refresh. The private ViewModel, set as grid's DataContext, carries the selected
 * package, the loading flag and the last results.
 */
namespace JSON.GTA.Ali.CustomControls
{
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using JSON.Trackers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// TrackLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class TrackLogistics : UserControl
    {
        /// <summary>
        /// 视图模型。
        /// </summary>
        private readonly ViewModel _viewModel;

        /// <summary>
        /// 物流爬虫。
        /// </summary>
        private Tracker _tracker;

        /// <summary>
        /// 是否已经有数据。
        /// </summary>
        private bool IsHasRefreshDatas = false;

        #region Dependency properties
        /// <summary>
        /// 包裹列表属性。
        /// </summary>
        public static readonly DependencyProperty PacketInfoCollectionProperty = DependencyProperty.Register(
            "PacketInfoCollection", typeof(IEnumerable<Entity.OrderPacketInfo>), typeof(TrackLogistics));

        /// <summary>
        /// 订单业务逻辑属性。
        /// </summary>
        public static readonly DependencyProperty MsOrderBLLProperty = DependencyProperty.Register(
            "MsOrderBLL", typeof(MSOrderBLL), typeof(TrackLogistics), new PropertyMetadata(null));
        #endregion

        /// <summary>
        /// One statement stores the view model and hands it to grid as DataContext, so bindings
        /// inside grid and the handlers share the same instance.
        /// </summary>
        public TrackLogistics() {
            this._tracker = new Tracker();
            this.InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.ComboxIsVisible);

            this.grid.DataContext = this._viewModel = new ViewModel();
        }

        public IEnumerable<Entity.OrderPacketInfo> PacketInfoCollection
        {
            get { return (IEnumerable<Entity.OrderPacketInfo>)this.GetValue(PacketInfoCollectionProperty); }
            set { this.SetValue(PacketInfoCollectionProperty, value); }
        }

        public MSOrderBLL MsOrderBLL
        {
            get { return (MSOrderBLL)this.GetValue(MsOrderBLLProperty); }
            set { this.SetValue(MsOrderBLLProperty, value); }
        }

        /// <summary>
        /// With no package selected, reading TrackingNumber throws and the outer catch shows the
        /// retry message. Failures while starting the query are shown by the inner catch with their
        /// own message.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e) {
            try {
                Entity.OrderPacketInfo item = this._viewModel.SelectPacketInfo;
                // A blank tracking number hides the tracking panel and skips the query.
                if (string.IsNullOrWhiteSpace(item.TrackingNumber)) {
                    this.TTrant.Visibility = Visibility.Hidden;
                    return;
                }

                if (this.TTrant.Visibility == Visibility.Hidden) {
                    this.TTrant.Visibility = Visibility.Visible;
                }
                var msOrderBLL = this.MsOrderBLL;
                try {
                    // Without a logistics channel nothing is queried, and TTrant keeps whatever
                    // DataContext it had before.
                    if (item.Logistics != null) {
                        this._viewModel.IsLoading = true;

                        // The first delegate stores the query result in the view model, and the
                        // second reads that stored result after checking the outcome for an error.
                        ThreadProxy.Execute(
                            () => {
                                this._viewModel.LogisticsResult = msOrderBLL.QueryTrackingResult(item.ShipOrder.CurrentShop, item.Logistics?.ServiceName, item.TrackingNumber, item.ShipOrder.CountryCode, item.ShipOrder.OrderID);
                            },
                            result => {
                                this._viewModel.IsLoading = false;
                                if (result.HasError) {
                                    MessageBoxHelper.ShowMessage(result.Error);
                                    return;
                                }

                                // The first event's Status becomes the summary; for three events,
                                // StatusDesc comes from element 0. An empty array clears TTrant
                                // but still passes the package to logisticsInfoView.
                                if (this._viewModel.LogisticsResult.Any()) {
                                    var re = new JSON.GTA.Entity.LogisticsTracking.LogisticsResults {
                                        ToEventList = this._viewModel.LogisticsResult,
                                        To = item.ShipOrder.CountryCode,
                                        StatusDesc = this._viewModel.LogisticsResult[0]?.Status,
                                        IsEnabled = true
                                    };

                                    this.TTrant.DataContext = re;
                                    this.logisticsInfoView.SelectPacketInfo = item;
                                }
                                else {
                                    this.TTrant.DataContext = null;
                                    this.logisticsInfoView.SelectPacketInfo = item;
                                }
                            });
                    }
                }
                catch (Exception ex) {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
            catch (Exception) {
                MessageBoxHelper.ShowMessage("物流追踪数据获取失败,请重新刷新");
            }
        }

        /// <summary>
        /// A combo box selection change triggers the same query path for the package now held in
        /// the view model.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ComboBoxIsVisible();
        }

        /// <summary>
        /// Only the transition to visible matters, and only when a refresh was deferred while the
        /// control was hidden.
        /// </summary>
        private void ComboxIsVisible(object sender, DependencyPropertyChangedEventArgs e) {
            if (IsVisible && this.IsHasRefreshDatas) {
                ComboBoxIsVisible();
            }
        }

        /// <summary>
        /// When visible, clears the deferred flag and refreshes. Unlike Refresh_Click, it does
        /// nothing when no package is selected and has no try/catch.
        /// </summary>
        private void ComboBoxIsVisible() {
            if (this.IsVisible) {
                this.IsHasRefreshDatas = false;
                if (this._viewModel.SelectPacketInfo != null) {
                    var item = this._viewModel.SelectPacketInfo;
                    if (string.IsNullOrWhiteSpace(item.TrackingNumber)) {
                        this.TTrant.Visibility = Visibility.Hidden;
                        return;
                    }
                    if (this.TTrant.Visibility == Visibility.Hidden) {
                        this.TTrant.Visibility = Visibility.Visible;
                    }
                    var msOrderBLL = this.MsOrderBLL;
                    // Missing a logistics channel or MsOrderBLL clears TTrant and shows the
                    // package without events.
                    if (item.Logistics != null && msOrderBLL != null) {
                        this._viewModel.IsLoading = true;
                        ThreadProxy.Execute(
                            () => {
                                this._viewModel.LogisticsResult = msOrderBLL.QueryTrackingResult(item.ShipOrder.CurrentShop, item.Logistics?.ServiceName, item.TrackingNumber, item.ShipOrder.CountryCode, item.ShipOrder.OrderID);
                            },
                            result => {
                                this._viewModel.IsLoading = false;
                                if (result.HasError) {
                                    MessageBoxHelper.ShowMessage(result.Error);
                                    return;
                                }

                                if (this._viewModel.LogisticsResult.Any()) {
                                    var re = new JSON.GTA.Entity.LogisticsTracking.LogisticsResults
                                    {
                                        ToEventList = this._viewModel.LogisticsResult,
                                        To = item.ShipOrder.CountryCode,
                                        StatusDesc = this._viewModel.LogisticsResult[0]?.Status,
                                        IsEnabled = true
                                    };
                                    this.TTrant.DataContext = re;
                                    this.logisticsInfoView.SelectPacketInfo = item;
                                }
                                else {
                                    this.TTrant.DataContext = null;
                                    this.logisticsInfoView.SelectPacketInfo = item;
                                }
                            });
                    }
                    else {
                        this.TTrant.DataContext = null;
                        this.logisticsInfoView.SelectPacketInfo = item;
                    }
                }
            }
            else {
                // Hidden: the refresh is postponed until IsVisibleChanged reports the control
                // visible again.
                this.IsHasRefreshDatas = true;
            }
        }

        /// <summary>
        /// 视图模型。
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// 属性变更事件。
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// 属性变更处理方法。
            /// </summary>
            /// <param name="propertyName"> 属性名称。 </param>
            protected void OnPropertyChanged(string propertyName) {
                // With no subscribers the null-conditional call skips raising the event.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #region Properties
            private Entity.OrderPacketInfo _selectPacketInfo;
            /// <summary>
            /// 选中的包裹信息。
            /// </summary>
            public Entity.OrderPacketInfo SelectPacketInfo
            {
                get { return this._selectPacketInfo; }
                set {
                    // Reference comparison, so assigning a different package object raises a
                    // change even if its contents match.
                    if (this._selectPacketInfo != value) {
                        this._selectPacketInfo = value;
                        this.OnPropertyChanged("SelectPacketInfo");
                    }
                }
            }

            private bool _isLoading;
            /// <summary>
            /// 是否正在查询物流信息。
            /// </summary>
            public bool IsLoading
            {
                get { return this._isLoading; }
                set {
                    if (_isLoading != value) {
                        _isLoading = value;
                        this.OnPropertyChanged("IsLoading");
                    }
                }
            }

            private JSON.GTA.Entity.LogisticsTrackingResult[] _logisticsResult;
            /// <summary>
            /// 物流追踪结果。
            /// </summary>
            public JSON.GTA.Entity.LogisticsTrackingResult[] LogisticsResult
            {
                get { return this._logisticsResult; }
                set {
                    // A new array always notifies, even with identical events, because arrays are
                    // compared by reference.
                    if (this._logisticsResult != value) {
                        this._logisticsResult = value;
                        this.OnPropertyChanged("LogisticsResult");
                    }
                }
            }

            private string _errorMessage;
            /// <summary>
            /// 错误信息。
            /// </summary>
            public string ErrorMessage
            {
                get { return this._errorMessage; }
                private set {
                    if (this._errorMessage != value) {
                        this._errorMessage = value;
                        this.OnPropertyChanged("ErrorMessage");
                        // HasErrorMessage is derived from ErrorMessage, so both names are raised
                        // together whenever the message changes.
                        this.OnPropertyChanged("HasErrorMessage");
                    }
                }
            }

            /// <summary>
            /// 是否有错误信息。
            /// </summary>
            public bool HasErrorMessage => !string.IsNullOrWhiteSpace(this.ErrorMessage);
            #endregion
        }
    }
}
