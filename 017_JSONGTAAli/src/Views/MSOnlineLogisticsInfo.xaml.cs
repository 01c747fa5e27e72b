/*
 * Builds a dialog that pairs each order packet with one logistics record from its own candidate
 * list, shows whether that pairing matches what the packet already holds, and saves the pairings.
 * The window builds a nested view model from the packet-to-candidates dictionary, and the view
 * model pre-assigns records so that no record Id goes to two packets. The user can remove rows and
 * then save, either from the button or when closing. Saving passes a snapshot of the rows and the
 * view model's SaveAll to ThreadProxy.Execute, and SaveCallback either shows the error or sets
 * DialogResult, which ends the dialog.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 速卖通在线发货物流单号选择窗口
    /// </summary>
    public partial class MSOnlineLogisticsInfo : BaseWindow
    {
        /// <summary>
        /// Assigned only outside the designer; the handlers and OnClosing dereference it, so they
        /// rely on the runtime path in the constructor.
        /// </summary>
        MSOnlineLogisticsInfoViewModel _viewModel;

        /// <summary>
        /// 初始化速卖通在线发货物流单号选择窗口
        /// </summary>
        /// <param name="orderBLL">订单业务逻辑对象</param>
        /// <param name="datas">订单快递单与物流单映射对象</param>
        public MSOnlineLogisticsInfo(MSOrderBLL orderBLL, Dictionary<OrderPacketInfo, LogisticsInfo[]> datas)
        {
            this.InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The same instance serves as the binding source and as the handlers' reference,
                // so removals made in code show up in the list view.
                this.DataContext = _viewModel = new MSOnlineLogisticsInfoViewModel(orderBLL, datas);
            }
        }

        // 保存全部
        private void SaveAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Nothing is saved unless the user confirms.
            if (MessageBoxHelper.Confirm(Confirms.SaveDatas))
            {
                SaveAll();
            }
        }

        /// <summary>
        /// 保存所有订单
        /// </summary>
        private void SaveAll()
        {
            // ToArray passes a copy of the rows, so the save loop does not enumerate the
            // ObservableCollection that RemoveSelect_Click can still change.
            ThreadProxy.Execute(new Action<MSOnlineLogisticsInfoViewModel.DataInfo[]>(this._viewModel.SaveAll),
               this._viewModel.Datas.ToArray(), new Action<ThreadProxyCallbackResult>(this.SaveCallback));
        }

        /// <summary>
        /// 保存操作回调方法
        /// </summary>
        /// <param name="result">执行结果</param>
        private void SaveCallback(ThreadProxyCallbackResult result)
        {
            // On error the message is shown and DialogResult stays unset, so the window remains
            // open and the user can try again.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }

            // A set DialogResult also makes OnClosing skip its save prompt.
            this.DialogResult = true;
        }

        // 取消
        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        // 询问是否保存
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The prompt appears only when no result has been set and no save is running;
            // IsWaiting becomes true as soon as SaveAll starts on a non-empty array.
            if (!this.DialogResult.HasValue && !_viewModel.IsWaiting)
            {
                switch (MessageBoxHelper.ConfirmYesNoCancel(Lang.WhetherToSaveTheDatas))
                {
                    // Yes starts the save and cancels this close, leaving SaveCallback to end the
                    // dialog; Cancel (null) keeps the window open; No lets it close without
                    // saving.
                    case true: SaveAll(); e.Cancel = true; break;
                    case null: e.Cancel = true; break;
                    default: break;
                }
            }
        }

        // 移除选中的项
        private void RemoveSelect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Removed rows drop out of Datas, so a later save neither sees nor updates them.
                foreach (var item in this.listView.GetSelectedItems<MSOnlineLogisticsInfoViewModel.DataInfo>())
                {
                    _viewModel.Datas.Remove(item);
                }
            }
        }

        // 检查是否有选中项
        private bool CheckIsSelected()
        {
            if (this.listView.SelectedItems.Count > 0) return true;

            MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
            return false;
        }

        // 选择所有项
        private void SelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both false and the indeterminate null state clear
            // the selection.
            if (((System.Windows.Controls.CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }


        /// <summary>
        /// Holds the row collection, the progress message and the busy flag that the window binds
        /// to and checks.
        /// </summary>
        private class MSOnlineLogisticsInfoViewModel : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// The null check skips raising when nothing has subscribed.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// 快递单物流状态
            /// </summary>
            public enum DataStatus
            {
                [System.ComponentModel.DataAnnotations.Display(Name = "一致")]
                Consistent,
                [System.ComponentModel.DataAnnotations.Display(Name = "不一致")]
                Inconformity,
            }

            /// <summary>
            /// One row: a packet, its non-empty candidate records, the chosen record and a status
            /// comparing that choice with the packet's current data.
            /// </summary>
            public class DataInfo : INotifyPropertyChanged
            {
                [NonSerialized]
                private PropertyChangedEventHandler _propertyChanged;

                public event PropertyChangedEventHandler PropertyChanged
                {
                    add { _propertyChanged += value; }
                    remove { _propertyChanged -= value; }
                }

                protected void OnPropertyChanged(string propertyName)
                {
                    if (_propertyChanged != null)
                    {
                        _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                    }
                }

                /// <summary>
                /// 快递单
                /// </summary>
                public OrderPacketInfo Packet { get; private set; }

                private LogisticsInfo _logistics;

                /// <summary>
                /// 物流单
                /// </summary>
                public LogisticsInfo Logistics
                {
                    get { return _logistics; }
                    set 
                    {
                        if (_logistics != value)
                        {
                            _logistics = value;
                            this.OnPropertyChanged("Logistics");

                            // The status is Consistent only when the packet already has logistics
                            // whose ServiceName equals the name BasicDataBLL derives from the
                            // chosen record's LogisticsType and the ship order's CountryCode, and
                            // the tracking numbers are equal as well; any other case is
                            // Inconformity. The status is recomputed only when the value actually
                            // changes.
                            if (this.Packet.Logistics != null && this.Packet.Logistics.ServiceName == BasicDataBLL.GetServiceName(value.LogisticsType, this.Packet.ShipOrder.CountryCode)
                                && this.Packet.TrackingNumber == value.TrackingNumber)
                            {
                                this.Status = DataStatus.Consistent;
                            }
                            else
                            {
                                this.Status = DataStatus.Inconformity;
                            }
                        }
                    }
                }

                /// <summary>
                /// 快递单关联的物流单
                /// </summary>
                public LogisticsInfo[] RelatedLogisticses { get; private set; }

                /// <summary>
                /// 快递单关联的物流单数量
                /// </summary>
                public int RelatedLogisticsCount { get { return this.RelatedLogisticses.Length; } }

                /// <summary>
                /// A row whose Logistics is never assigned keeps the default value, Consistent,
                /// which is the enum's zero member.
                /// </summary>
                private DataStatus _status;

                /// <summary>
                /// 状态
                /// </summary>
                public DataStatus Status
                {
                    get { return _status; }
                    set 
                    {
                        if (_status != value)
                        {
                            _status = value;
                            this.OnPropertyChanged("Status");
                        }
                    }
                }

                /// <summary>
                /// 初始化快递单与物流单映射对象
                /// </summary>
                /// <param name="packet">快递单</param>
                /// <param name="logisticsInfoList">物流单列表</param>
                public DataInfo(OrderPacketInfo packet, LogisticsInfo[] logisticsInfoList)
                {
                    if (packet == null)
                    {
                        throw new ArgumentNullException("packet");
                    }

                    // An empty array is rejected along with null, so RelatedLogisticsCount is
                    // always at least 1.
                    if (logisticsInfoList == null || logisticsInfoList.Length==0)
                    {
                        throw new ArgumentNullException("logisticsInfoList");
                    }

                    this.Packet = packet;
                    this.RelatedLogisticses = logisticsInfoList;
                }
            }

            private readonly MSOrderBLL _orderBLL;
            private ObservableCollection<DataInfo> _datas;
            private string _message;
            private bool _isWaiting;

            /// <summary>
            /// 初始化速卖通在线发货物流单号选择视图模型
            /// </summary>
            /// <param name="orderBLL">订单业务逻辑对象</param>
            /// <param name="datas">订单的快递单与物流单映射关系</param>
            public MSOnlineLogisticsInfoViewModel(MSOrderBLL orderBLL, Dictionary<OrderPacketInfo, LogisticsInfo[]> datas)
            {
                _orderBLL = orderBLL;

                this.Datas = new ObservableCollection<DataInfo>();
                foreach (var item in datas)
                {
                    this.Datas.AddForThread(new DataInfo(item.Key, item.Value));
                }

                // Collects the Ids already given to a row, so each record is assigned at most
                // once. Rows are handled in dictionary enumeration order. Example: packets A, B
                // and C all have candidates [L1, L2], and none of them matches by tracking number.
                // A gets L1, B gets L2, and C gets nothing, so its Logistics stays null.
                List<long> items = new List<long>();
                foreach (var data in this.Datas)
                {
                    // 查找是否有匹配的
                    LogisticsInfo logisticsInfo = data.RelatedLogisticses.FirstOrDefault(m => m.TrackingNumber == data.Packet.TrackingNumber);
                    // 没有匹配的则取第一个未被占用的物流单
                    if (logisticsInfo == null)
                    {
                        foreach (var temp in data.RelatedLogisticses)
                        {
                            if (!items.Contains(temp.Id))
                            {
                                items.Add(temp.Id);
                                data.Logistics = temp;
                                break;
                            }
                        }
                    }
                    else if (!items.Contains(logisticsInfo.Id))
                    {
                        items.Add(logisticsInfo.Id);
                        data.Logistics = logisticsInfo;
                    }
                }
            }

            /// <summary>
            /// 快递单与物流单映射集合
            /// </summary>
            public ObservableCollection<DataInfo> Datas
            {
                get { return _datas; }
                private set 
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }

            /// <summary>
            /// 消息
            /// </summary>
            public string Message
            {
                get { return _message; }
                private set 
                {
                    if (_message != value)
                    {
                        _message = value;
                        this.OnPropertyChanged("Message");
                    }
                }
            }

            /// <summary>
            /// 获取是否正在工作中
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                private set 
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>
            /// 保存改变
            /// </summary>
            /// <param name="datas">数据集合</param>
            public void SaveAll(DataInfo[] datas)
            {
                // An empty array returns before IsWaiting is set, so closing afterwards still
                // prompts.
                if (datas.Length == 0) return;

                int index = 0;
                this.IsWaiting = true;
                foreach (var item in datas)
                {
                    // The percentage is computed before each item is processed. With 3 items it
                    // reports 0, 33.33 and 66.67, so 100 is never reported inside the loop.
                    this.Message = string.Format(Lang.AliUpdateOrderShippingInfoProcess, index * 100.00 / datas.Length);

                    //更新订单信息，包括订单状态，订单发货方式，订单快递单物流状态
                    if (item.Logistics != null)
                    {
                        this._orderBLL.SavePackage(item.Packet, item.Logistics);
                    }

                    index++;
                }
            }
        }
    }
}
