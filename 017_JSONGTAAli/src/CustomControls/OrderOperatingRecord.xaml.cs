/*
 * Shows the operating history of one order. Records are loaded through OperatingRecordBLL whenever
 * Order is set and whenever the control's visibility changes. They are stored in Records, whose
 * callback hands the list to itemControl. A merged order gathers the records of each child order,
 * and any other order loads its own.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// OrderOperatingRecord.xaml 的交互逻辑
    /// </summary>
    public partial class OrderOperatingRecord : UserControl
    {
        public OrderOperatingRecord()
        {
            InitializeComponent();
            // Visibility changes in both directions, shown or hidden, so each one queries the
            // records again for the current Order.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MessageList_IsVisibleChanged);
        }
         void MessageList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.OnValueChanged(this.Order);
        }

        public static readonly DependencyProperty OrderProperty =
      DependencyProperty.Register("Order", typeof(AliOrder), typeof(OrderOperatingRecord), new PropertyMetadata(OnValueChanged));

        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((OrderOperatingRecord)d).OnValueChanged((AliOrder)e.NewValue);
        }
        /// <summary>
        /// A null order leaves Records unchanged. Each non-empty load stores a new list, so the
        /// Records callback fires every time, and an empty result is stored as null instead.
        /// </summary>
        private void OnValueChanged(AliOrder aliOrder)
        {
            if (aliOrder != null)
            {
                var records = new List<OperatingRecordClass>();
                if (aliOrder.MergeFlag && aliOrder.ChildOrderIds.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in aliOrder.ChildOrderIds)
                    {
                        records.AddRange(OperatingRecordBLL.Current.SelectAliOperatingRecord(aliOrder.CurrentShop, item));
                    }
                    // Only merged orders are sorted, newest OperatingDatetime first. Records of a
                    // single order keep the order in which the BLL returns them.
                    records = records.OrderByDescending(o => o.OperatingDatetime).ToList();
                }
                else
                {
                    records.AddRange(OperatingRecordBLL.Current.SelectAliOperatingRecord(aliOrder.CurrentShop, aliOrder.OrderID));
                }
                if (records.Count() > 0)
                {
                    this.SetCurrentValue(RecordsProperty, records);
                }
                else
                {
                    this.SetCurrentValue(RecordsProperty, null);
                }
            }
        }

        public static readonly DependencyProperty RecordsProperty =
      DependencyProperty.Register("Records", typeof(List<OperatingRecordClass>), typeof(OrderOperatingRecord), new PropertyMetadata(OnRecordsChanged));

        public List<OperatingRecordClass> Records
        {
            get { return (List<OperatingRecordClass>)GetValue(RecordsProperty); }
            set { SetValue(RecordsProperty, value); }
        }
        /// <summary>
        /// Assigns ItemsSource directly instead of through a binding, so the displayed list follows
        /// Records, and a null value empties it.
        /// </summary>
        private static void OnRecordsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OrderOperatingRecord).itemControl.ItemsSource = (List<OperatingRecordClass>)e.NewValue;
        }
    }
}
