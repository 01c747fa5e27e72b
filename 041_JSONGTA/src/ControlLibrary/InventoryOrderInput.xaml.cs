/*
 * Shows the product rows of a liquidation task for an inventory count, with a nested view model
 * bound as DataContext. The view model loads the rows through ThreadProxy, passing the task's
 * SeqId, and exposes them as an observable collection along with waiting, status-text and scanning
 * flags. Refresh reloads the rows and the scanning button flips the scanning flag. Cancel asks for
 * confirmation, then marks the task canceled through the business layer via ThreadProxy and closes
 * the window with a false result once the callback reports no error.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryOrderInput.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryOrderInput : BaseWindow
    {
        InventoryOrderInputViewModel _viewModel;
        /// <summary>
        /// The view model starts loading the task's products in its own constructor, so the first
        /// fetch is already running when this constructor returns.
        /// </summary>
        public InventoryOrderInput(LiquidationTask model)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new InventoryOrderInputViewModel(model);
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Load();
        }

        private void btnScanning_Click(object sender, RoutedEventArgs e)
        {
            // The setter raises PropertyChanged only when the value differs, so every click
            // notifies bindings once.
            _viewModel.IsScanning = !_viewModel.IsScanning;
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnEnd_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.ConfirmYesNo("确定取消本次盘点？"))
            {
                // Set before the call is queued; CancelCallback clears it again whether the call
                // failed or succeeded.
                _viewModel.IsWaiting = true;
                ThreadProxy.Execute(_viewModel.CancelOrderStatus, CancelCallback);
            }
        }
        /// <summary>
        /// On error the message is shown and the window stays open, so the user can retry or keep
        /// counting.
        /// </summary>
        private void CancelCallback(ThreadProxyCallbackResult e)
        {
            _viewModel.IsWaiting = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }
            // For a window opened with ShowDialog, assigning DialogResult closes it and hands
            // false back to the caller.
            this.DialogResult = false;

        }

        #region 右键操作
        private void CopySku_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ManualAdd_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ToggleIsScanning_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Private binding source for this window; every property setter compares first and raises
        /// PropertyChanged only on a real change.
        /// </summary>
        private class InventoryOrderInputViewModel : INotifyPropertyChanged
        {
            [field: NonSerialized()]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raised only when something has subscribed, which the bindings do once this object
            /// becomes the DataContext.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            readonly InventoryOrderBLL _bll;
            public InventoryOrderInputViewModel(LiquidationTask model)
            {
                this._bll = InventoryOrderBLL.EnsureInstance;
                this.Model = model;
                this.Load();
            }

            public LiquidationTask Model { get; private set; }
            ObservableCollection<LiquidationProducts> _datas;
            public ObservableCollection<LiquidationProducts> Datas
            {
                get { return _datas; }
                set
                {
                    // Compares references, so only assigning a different collection notifies;
                    // changes inside the same collection rely on ObservableCollection's own
                    // events.
                    if (_datas != value)
                    {
                        _datas = value;
                        this.OnPropertyChanged(nameof(this.Datas));
                    }
                }
            }

            private bool _isWaiting;
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged(nameof(this.IsWaiting));
                    }
                }
            }
            /// <summary>
            /// Status text, set to a cancelling message at the start of CancelOrderStatus.
            /// </summary>
            private string _waiting;
            public string Waiting
            {
                get { return _waiting; }
                set
                {
                    if (this._waiting != value)
                    {
                        this._waiting = value;
                        this.OnPropertyChanged(nameof(this.Waiting));
                    }
                }
            }


            bool _isScanning;
            /// <summary>
            /// 是否开启扫描
            /// </summary>
            public bool IsScanning
            {
                get { return _isScanning; }
                set
                {
                    if (_isScanning != value)
                    {
                        _isScanning = value;
                        this.OnPropertyChanged(nameof(this.IsScanning));
                    }
                }
            }


            public void Load()
            {
                // GetLiquidationProducts receives Model.SeqId through ThreadProxy and its result
                // is handed to LoadCallback.
                ThreadProxy.Execute(_bll.GetLiquidationProducts, Model.SeqId, LoadCallback);
            }
            void LoadCallback(ThreadProxyCallbackResult e)
            {
                // Cleared on every outcome, including errors, so a waiting indicator never stays
                // on after a load finishes.
                this.IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                    return;
                }
                // If the result is null or not a List of LiquidationProducts, Datas keeps its
                // previous rows.
                var entity = e.Result as List<LiquidationProducts>;
                if (entity != null)
                {
                    // A fresh collection built from the list is a new reference, so the Datas
                    // setter notifies and the bound grid shows the new rows.
                    this.Datas = new ObservableCollection<LiquidationProducts>(entity);
                }

            }

            /// <summary>
            /// 取消订单锁定
            /// </summary>
            public void CancelOrderStatus()
            {
                Waiting = "正在取消中.....";
                // Writes the Canceled status for this task's SeqId; CancelCallback then decides
                // from the outcome whether to close the window.
                _bll.UpdateLiquidationTaskStatus(Model.SeqId, TaskStatusType.Canceled);

            }
        }
        #endregion
    }
}
