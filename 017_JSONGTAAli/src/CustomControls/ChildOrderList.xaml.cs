namespace JSON.GTA.Ali.CustomControls
{
    using JSON.GTA.Ali.BLL;
    using Order = JSON.GTA.Ali.BLL.Order;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.API.Contract;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ChildOrderList.xaml 的交互逻辑
    /// </summary>
    public partial class ChildOrderList : UserControl
    {
        #region 属性
        /// <summary>
        /// 订单详情实体
        /// </summary>
        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(AliOrder), typeof(ChildOrderList), new PropertyMetadata());

        /// <summary>
        /// 订单相关操作业务对象
        /// </summary>
        public Order OrderBLL
        {
            get { return (Order)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }

        public static readonly DependencyProperty OrderBLLProperty =
            DependencyProperty.Register("OrderBLL", typeof(Order), typeof(ChildOrderList), new PropertyMetadata());

        /// <summary>
        /// 表示是否正在等待操作完成
        /// </summary>
        public bool IsWaiting
        {
            get { return (bool)GetValue(IsWaitingProperty); }
            set { SetValue(IsWaitingProperty, value); }
        }

        public static readonly DependencyProperty IsWaitingProperty =
            DependencyProperty.Register("IsWaiting", typeof(bool), typeof(ChildOrderList), new PropertyMetadata(false));

        #endregion

        public ChildOrderList()
            : base()
        {
            InitializeComponent();
        }

        #region 标记
        /// <summary>
        /// 打标记-标记异常
        /// </summary>
        private void ExceptionMark_Click(object sender, RoutedEventArgs e)
        {
            OnMark(e.OriginalSource, true, MarkType.SellerRemark);
        }

        /// <summary>
        /// 打标记-普通标记
        /// </summary>
        private void NormalMark_Click(object sender, RoutedEventArgs e)
        {
            OnMark(e.OriginalSource, false, MarkType.ManualMark);
        }

        /// <summary>
        /// Marking needs an order business object, which is only bound in order management.
        /// </summary>
        private void OnMark(object originalSource, bool isException, MarkType markType)
        {
            if (OrderBLL == null)
            {
                MessageBoxHelper.ShowMessage("当前操作仅支持在订单管理中操作！");
                return;
            }
            // Each mark menu item carries its MarkItem in Tag; the advanced item opens the mark
            // dialog instead of marking directly.
            var markItem = (originalSource as FrameworkElement).Tag as MarkItem;
            if (markItem.Type == MarkItemType.AdvancedMark)
            {
                MarkView.ShowDialog(Window.GetWindow(this), markType);
                return;
            }
            // Marks are set only when at least one child order is selected and the parent order is
            // not archived; both failures show the archive message, after the selection check has
            // already shown its own.
            if (CheckIsSelectChildOrders() && !Order.IsArchive)
            {
                // IsWaiting stays true until SetMarksCallback runs; SetCurrentValue keeps any
                // binding on the property.
                SetCurrentValue(IsWaitingProperty, true);
                ThreadProxy.Execute<Order, AliOrder[], MarkItem, bool, object[]>(SetMarks, OrderBLL, orderList.GetSelectedItems<AliOrder>(), markItem, isException, SetMarksCallback);
            }
            else
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
        }

        /// <summary>
        /// Runs on the worker thread and returns the business result with the items it applied to;
        /// an unknown mark type returns false without calling the service.
        /// </summary>
        private static object[] SetMarks(Order _orderBLL, AliOrder[] _items, MarkItem _mark, bool _isException)
        {
            if (_mark.Type == MarkItemType.AddMark)
                return new object[] { _orderBLL.AddMark(_items, _mark.Parent.Value), _items };
            else if (_mark.Type == MarkItemType.RemoveMark)
                return new object[] { _orderBLL.RemoveMark(_items, _mark.Parent.Value), _items };
            else if (_mark.Type == MarkItemType.RemoveAll)
                return new object[] { _orderBLL.RemoveAllMark(_items, _isException), _items };
            // No add, remove or remove-all type matched, so nothing was changed.
            return new object[] { false, _items };
        }
        private void SetMarksCallback(ThreadProxyCallbackResult result)
        {
            // Cleared before the error check so a failed call does not leave the control waiting.
            SetCurrentValue(IsWaitingProperty, false);
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
        }

        private bool CheckIsSelectChildOrders()
        {
            if (orderList.SelectedItem == null)
            {
                MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// The checkbox state drives the list: checked selects every child order, unchecked or
        /// indeterminate clears the selection.
        /// </summary>
        private void childOrderListSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                orderList.SelectAll();
            }
            else
            {
                orderList.UnselectAll();
            }
        }
    }
}
