/*
 * Code-behind for a child-order list control that adds, removes or clears member marks on the
 * orders selected in orderList, and copies text to the clipboard. The host supplies the parent
 * Order and the MsOrderBLL that does the mark work, and can bind IsWaiting to show progress. A
 * mark click goes through OnMark. OnMark either opens the mark editor, or hands the selection to
 * SetMarks through ThreadProxy.Execute with SetMarksCallback as the receiver of the outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// MsChildOrderList.xaml 的交互逻辑
    /// </summary>
    public partial class MsChildOrderList : UserControl
    {
        public MsChildOrderList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Parent order of the listed child orders. OnMark reads its IsArchive flag, so it must be
        /// set before any mark button is clicked.
        /// </summary>
        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }
        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(AliOrder), typeof(MsChildOrderList),
            new PropertyMetadata(null));

        public JSON.GTA.Ali.BLL.MSOrderBLL MsOrderBLL
        {
            get { return (JSON.GTA.Ali.BLL.MSOrderBLL)GetValue(MsOrderBLLProperty); }
            set { SetValue(MsOrderBLLProperty, value); }
        }
        public static readonly DependencyProperty MsOrderBLLProperty =
            DependencyProperty.Register("MsOrderBLL", typeof(JSON.GTA.Ali.BLL.MSOrderBLL), typeof(MsChildOrderList),
            new PropertyMetadata());

        /// <summary>
        /// OnMark sets this to true before the mark work starts, and SetMarksCallback sets it back
        /// to false when that work ends without error.
        /// </summary>
        public bool IsWaiting
        {
            get { return (bool)GetValue(IsWaitingProperty); }
            set { SetValue(IsWaitingProperty, value); }
        }
        public static readonly DependencyProperty IsWaitingProperty =
            DependencyProperty.Register("IsWaiting", typeof(bool), typeof(MsChildOrderList),
            new PropertyMetadata(false));

        #region Mark
        private void ExceptionMark_Click(object sender, RoutedEventArgs e)
        {
            OnMark(e.OriginalSource, true, MarkType.Exception);
        }

        private void NormalMark_Click(object sender, RoutedEventArgs e)
        {
            OnMark(e.OriginalSource, false, MarkType.Normal);
        }

        private void OnMark(object originalSource, bool isException, MarkType markType)
        {
            // The clicked element's Tag carries the MarkItem, so each mark button needs one. The
            // markType argument only reaches the editor dialog, and isException only reaches
            // CancelAll.
            var mark = ((FrameworkElement)originalSource).Tag as MarkItem;
            // An Edit item only opens the mark editor for the given mark type and changes no
            // orders.
            if (mark.Type == MarkItemType.Edit)
            {
                JSON.GTA.ControlLibrary.MarkView.ShowDialog(Window.GetWindow(this), markType);
                return;
            }

            // Archived orders are not marked. With no row selected, CheckIsSelectChildOrders shows
            // a message and the call stops here.
            if (!this.Order.IsArchive && CheckIsSelectChildOrders())
            {
                this.SetCurrentValue(IsWaitingProperty, true);
                ThreadProxy.Execute(SetMarks, MsOrderBLL, orderList.GetSelectedItems<AliOrder>(),
                                                                mark, isException,
                                                                SetMarksCallback, null);
            }
        }

        /// <summary>
        /// Static and driven only by its arguments, so it reads no control state. The returned
        /// array holds the BLL result first and the items it was applied to second. A MarkItem type
        /// other than Mark, Cancel or CancelAll yields false and calls nothing.
        /// </summary>
        private static object[] SetMarks(BLL.MSOrderBLL _orderBLL, AliOrder[] _items, MarkItem _mark, bool _isException)
        {
            if (_mark.Type == MarkItemType.Mark)
            {
                return new object[] { _orderBLL.AddMark(_items, new MemberMark[] { _mark.Parent.Value }), _items };
            }
            else if (_mark.Type == MarkItemType.Cancel)
            {
                return new object[] { _orderBLL.RemoveMark(_items, _mark.Parent.Value), _items };
            }
            else if (_mark.Type == MarkItemType.CancelAll)
            {
                return new object[] { _orderBLL.RemoveAllMark(_items, _isException), _items };
            }
            return new object[] { false, _items };
        }

        private void SetMarksCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                this.SetCurrentValue(IsWaitingProperty, false);
            }
        }
        #endregion


        /// <summary>
        /// 判断子订单列表是否选中行 
        /// </summary>
        /// <returns>是返回true，否则false</returns>
        private bool CheckIsSelectChildOrders()
        {
            if (orderList.SelectedItem != null)
            {
                return true;
            }

            MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
            return false;
        }

        private void childOrderListSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state falls to the unselect
            // branch.
            if (((CheckBox)sender).IsChecked == true)
            {
                orderList.SelectAll();
            }
            else
            {
                orderList.UnselectAll();
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the text to copy.
            JSON.GTA.Utilities.ClipboardUtility.SetText((sender as ImageButton).Tag.ToString());
            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("复制成功");
        }
    }
}
