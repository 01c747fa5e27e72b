/*
 * Shows and edits an order's local remark, and saves each change made from the UI through the
 * order business object. The Order and OrderBLL dependency properties pass their values into a
 * private view model, which the content control displays through a data template. When an order is
 * assigned, its remark is loaded with a guard flag set, so that loading it does not write it back.
 * When custom remark data is supported, the remark is also parsed into an editable object. Changes
 * to that object are saved at once unless the user has entered edit mode, which only the save or
 * cancel buttons end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using Microsoft.Win32;

namespace JSON.GTA.Ali.CustomControls
{
    public partial class OrderLocalRemark : UserControl
    {
        /// <summary>
        /// The view model is created once here and kept for the life of the control; both
        /// dependency property callbacks write into this same instance.
        /// </summary>
        public OrderLocalRemark()
        {
            InitializeComponent();
            contentControl.Content = _viewModels = new ViewModels();
            contentControl.ContentTemplate = this.FindResource("DefaultDataTemplate") as DataTemplate;
        }

        #region 视图模式
        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register("Order", typeof(Entity.AliOrder), typeof(OrderLocalRemark), new PropertyMetadata(default(Entity.AliOrder), OnOrderChanged));
        /// <summary>
        /// Owned by this control and set only in the constructor, so the callbacks never see it as
        /// null.
        /// </summary>
        private readonly ViewModels _viewModels;
        public Entity.AliOrder Order
        {
            get { return (Entity.AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }
        /// <summary>
        /// The "as" cast turns any value that is not an AliOrder into null, which clears the
        /// remark.
        /// </summary>
        private static void OnOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (OrderLocalRemark)d;
            ctl._viewModels.Order = e.NewValue as Entity.AliOrder;
        }

        public static readonly DependencyProperty OrderBLLProperty = DependencyProperty.Register("OrderBLL", typeof(BLL.Order), typeof(OrderLocalRemark), new PropertyMetadata(default(BLL.Order), OnOrderBLLChanged));
        public BLL.Order OrderBLL
        {
            get { return (BLL.Order)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }
        /// <summary>
        /// Without a business object, no remark edit can be saved; UpdateLocalRemark shows a
        /// message instead.
        /// </summary>
        private static void OnOrderBLLChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (OrderLocalRemark)d;
            ctl._viewModels.OrderBLL = e.NewValue as BLL.Order;
        }
        #endregion

        #region 视图模型
        /// <summary>
        /// Private binding source for the data template; it holds the order, its remark text and
        /// the optional custom remark object.
        /// </summary>
        private class ViewModels : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private string _localRemark;
            /// <summary>
            /// True only while SetLocalRemark runs, so that loading a remark from the order does
            /// not trigger a save.
            /// </summary>
            private bool _isInternalChanged;

            /// <summary>
            /// Each real change raises the notification first and then tries to persist the new
            /// text.
            /// </summary>
            public string LocalRemark
            {
                get { return _localRemark; }
                set
                {
                    if (_localRemark != value)
                    {
                        _localRemark = value;
                        OnPropertyChanged("LocalRemark");

                        UpdateLocalRemark();
                    }
                }
            }

            /// <summary>
            /// Runs only for changes that did not come from loading; it persists only when an order
            /// is present, not archived, and the text differs.
            /// </summary>
            private void UpdateLocalRemark()
            {
                //非内部改变，且有变动，更新本地备注
                if (!_isInternalChanged)
                {
                    // The new text stays in LocalRemark even though it is not saved.
                    if (OrderBLL == null)
                    {
                        MessageBoxHelper.ShowMessage("本地备注仅支持在订单管理中修改！");
                        return;
                    }

                    if (Order != null && !Order.IsArchive)
                    {
                        // The order keeps its old remark until the business call runs, so this
                        // check stops repeat saves of an unchanged value.
                        if (!CompareString(LocalRemark, Order.LocalRemark))
                        {
                            Utilities.ThreadProxy.Execute(
                                OrderBLL.UpdateLocalRemark, Order, LocalRemark,
                                NoReturnValueCallback);
                        }
                    }
                }
            }
            /// <summary>
            /// Null, empty and whitespace-only strings count as equal: null vs "  " gives true, but
            /// "a" vs "a " gives false.
            /// </summary>
            private static bool CompareString(string strA, string strB)
            {
                if (string.IsNullOrWhiteSpace(strA) && string.IsNullOrWhiteSpace(strB))
                {
                    return true;
                }
                else
                {
                    return strA == strB;
                }
            }
            /// <summary>
            /// Shared callback for the asynchronous remark save; it only reports failures.
            /// </summary>
            private void NoReturnValueCallback(Utilities.ThreadProxyCallbackResult result)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }
            public Entity.AliOrder Order
            {
                get { return _order; }
                // The reference comparison means that assigning the same AliOrder instance again
                // does not reload its remark.
                internal set
                {
                    //引用值发生变化
                    if (_order != value)
                    {
                        _order = value;
                        OnPropertyChanged("Order");
                        SetLocalRemark(value == null ? null : value.LocalRemark);
                    }
                }
            }
            private Entity.AliOrder _order;
            /// <summary>
            /// Loads a remark without saving it; the flag must be reset at the end, or later user
            /// edits would never be saved.
            /// </summary>
            private void SetLocalRemark(string localRemark)
            {
                _isInternalChanged = true;
                LocalRemark = localRemark;
                // When custom data is unsupported, Custom is left as it was.
                if (Entity.OrderRemarkCustom.IsSupport)
                {
                    Custom = Entity.OrderRemarkCustom.Create(localRemark);
                }
                _isInternalChanged = false;
            }

            public BLL.Order OrderBLL { get; internal set; }

            #region 定制数据模式
            /// <summary>
            /// 定制数据
            /// </summary>
            public Entity.OrderRemarkCustom Custom
            {
                get { return _custom; }
                // The old object is unsubscribed so that its later changes cannot trigger saves
                // for the current order.
                set
                {
                    if (_custom != value)
                    {
                        if (_custom != null)
                        {
                            _custom.PropertyChanged -= Custom_PropertyChanged;
                        }
                        _custom = value;
                        if (_custom != null)
                        {
                            _custom.PropertyChanged += Custom_PropertyChanged;
                        }

                        OnPropertyChanged("Custom");
                    }
                }
            }
            private Entity.OrderRemarkCustom _custom;

            /// <summary>
            /// 定制数据已修改
            /// </summary>
            public bool IsModified
            {
                get { return _isModified; }
                // While true, edits to Custom are held and not saved until the user saves or
                // cancels.
                set
                {
                    if (_isModified != value)
                    {
                        _isModified = value;
                        OnPropertyChanged("IsModified");
                    }
                }
            }
            private bool _isModified;

            /// <summary>
            /// Outside edit mode, a LocalRemark change on the custom object is serialized and saved
            /// at once.
            /// </summary>
            private void Custom_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                //如果是非用户触发的修改，更新定制数据到数据库
                if (!IsModified && e.PropertyName == "LocalRemark")
                {
                    SaveModifyCustom();
                }
            }
            #endregion

            #region 定制数据修改操作
            /// <summary>
            /// 保存定制数据的修改
            /// </summary>
            internal void SaveModifyCustom()
            {
                if (Custom != null)
                {
                    // This assignment goes through the LocalRemark setter, so the serialized text
                    // is persisted when it differs from the order's remark.
                    LocalRemark = Custom.ToString();
                    IsModified = false;
                }

            }

            /// <summary>
            /// 取消定制数据的修改
            /// </summary>
            internal void CancelModifyCustom()
            {
                if (Custom != null)
                {
                    // The custom object's own remark is kept before Custom is rebuilt.
                    string localRemark = Custom.LocalRemark;
                    // Passing the current text leaves LocalRemark unchanged, but Custom is rebuilt
                    // from it, which drops the pending item edits.
                    SetLocalRemark(this.LocalRemark);
                    IsModified = false;
                    // IsModified is already false here, so if this assignment raises a LocalRemark
                    // change, Custom_PropertyChanged saves the result.
                    Custom.LocalRemark = localRemark;

                }
            }


            #endregion
        }
        #endregion

        #region 操作处理

        private void SaveModifyCustom_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.SaveModifyCustom();
        }

        /// <summary>
        /// Item add and remove do nothing when no custom object exists.
        /// </summary>
        private void AddCustomItem_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModels.Custom != null)
            {
                _viewModels.Custom.AddItem();
            }
        }

        private void RemoveCustomItem_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModels.Custom != null)
            {
                var b = (Button)sender;
                // The button's Tag holds the item row to remove; if it is not an
                // OrderRemarkCustomGoods, null is passed.
                _viewModels.Custom.RemoveItem(b.Tag as Entity.OrderRemarkCustomGoods);
            }
        }
        private void CancelCustom_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.CancelModifyCustom();
        }

        /// <summary>
        /// Enters edit mode, which stops automatic saves until save or cancel.
        /// </summary>
        private void ModifyCustom_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.IsModified = true;
        }

        private void CopyGoods_Click(object sender, RoutedEventArgs e)
        {
            var items = new List<string>();
            foreach (var o in _viewModels.Custom.Items)
            {
                // Each item becomes "goods^quantity", joined by ";"; for example, items A×2 and
                // B×1 give "A^2;B^1".
                items.Add(o.Goods + "^" + o.Quantity.ToString());
            }
            Utilities.ClipboardUtility.SetText(String.Join(";", items));
        }

        private void CopyPrice_Click(object sender, RoutedEventArgs e)
        {
            var items = new List<string>();
            foreach (var o in _viewModels.Custom.Items)
            {
                // Prices are joined by ";" in item order, so they line up with the list copied by
                // CopyGoods.
                items.Add(o.Price.ToString());
            }
            Utilities.ClipboardUtility.SetText(String.Join(";", items));
        }

        private void DownloadInvoice_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = "Excel文件|*.xls";
            // The custom data's task number is offered as the default file name.
            dialog.FileName = this._viewModels.Custom.TaskNo;
            if (dialog.ShowDialog() == true)
            {
                // A new business object is created for each download and kept in the field, and
                // its own callback handles the result.
                this.CustomData = new BLL.OrderRemarkCustomBLL();
                Utilities.ThreadProxy.Execute(
                    this.CustomData.DownloadInvoiceExcel,
                    this._viewModels.Order,
                    this._viewModels.Custom,
                    dialog.FileName,
                    this.CustomData.NoReturnValueCallback);
            }

        }

        private BLL.OrderRemarkCustomBLL CustomData = null;

        #endregion
    }
}
