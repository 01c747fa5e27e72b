/*
 * Drop-down control for choosing order batches. The batches live in Items, and each button handler
 * sets the IsSelect flag on those shared objects, then passes the flagged ones to SelecChanged.
 * SelecChanged stores them in SelectedItemDatas, raises SelectionChanged and rewrites DisplayText
 * with the count. Assigning SelectedItemDatas from outside runs a callback that can clear every
 * flag and reset the text, so a list for which IsEmptyAndGreaterThanZero is false resets the
 * selection.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// MultiComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class MultiComboBox : UserControl
    {
        public MultiComboBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 用于设置下拉菜单内容的源
        /// </summary>
        public ReadOnlyCollection<OrderBatchSubmitInfo> Items
        {
            get { return (ReadOnlyCollection<OrderBatchSubmitInfo>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public static readonly DependencyProperty ItemsProperty =
      DependencyProperty.Register("Items", typeof(ReadOnlyCollection<OrderBatchSubmitInfo>), typeof(MultiComboBox));

        public IEnumerable<OrderBatchSubmitInfo> SelectedItemDatas
        {
            get { return (IEnumerable<OrderBatchSubmitInfo>)GetValue(SelectedItemDatasProperty); }
            set { SetValue(SelectedItemDatasProperty, value); }
        }



        public static readonly DependencyProperty SelectedItemDatasProperty =
      DependencyProperty.Register("SelectedItemDatas", typeof(IEnumerable<OrderBatchSubmitInfo>), typeof(MultiComboBox), new PropertyMetadata(new PropertyChangedCallback(SelectedItemDatasEventArg)));
        /// <summary>
        /// Acts only when the new value is a List of OrderBatchSubmitInfo, so any other IEnumerable
        /// or null is ignored. When IsEmptyAndGreaterThanZero is false for that list, it unselects
        /// every item and restores the default prompt text. Items holds references, so the flags
        /// change on the same objects the control displays.
        /// </summary>
        private static void SelectedItemDatasEventArg(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = e.NewValue as List<OrderBatchSubmitInfo>;
            if (obj != null)
            {
                if (!obj.IsEmptyAndGreaterThanZero())
                {
                    var items = ((MultiComboBox)d).Items;//引用
                    if (items.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in items)
                        {
                            item.IsSelect = false;
                        }
                        d.SetValue(DisplayTextProperty, "按批次筛选订单");
                    }
                }
            }


        }

        public event EventHandler SelectionChanged;

        /// <summary>
        /// Sets SelectedItemDatas before raising SelectionChanged, so handlers already read the new
        /// selection, but DisplayText still holds the old text at that point. The event is raised
        /// with a null sender and null args. Setting the property also runs
        /// SelectedItemDatasEventArg, which may clear the flags before the text below is chosen.
        /// For example, three selected batches give the text with 3.
        /// </summary>
        private void SelecChanged(List<OrderBatchSubmitInfo> list)
        {
            this.SetValue(SelectedItemDatasProperty, list);
            if (SelectionChanged != null)
                SelectionChanged(null, null);
            if (list.IsEmptyAndGreaterThanZero())
            {
                this.SetValue(DisplayTextProperty, string.Format("已选{0}批次订单", list.Count));
            }
            else
                this.SetValue(DisplayTextProperty, "按批次筛选订单");
        }

        public static readonly DependencyProperty DisplayTextProperty =
      DependencyProperty.Register("DisplayText", typeof(string), typeof(MultiComboBox), new PropertyMetadata("按批次筛选订单"));

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }


        /// <summary>
        /// Marks every item selected, then reports the selection rebuilt from the flags.
        /// </summary>
        private void AllSelect_Click(object sender, RoutedEventArgs e)
        {
            if (Items.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in Items)
                {
                    item.IsSelect = true;
                }
            }
            SelecChanged(Items?.Where(s => s.IsSelect).ToList());
        }

        /// <summary>
        /// Flips each flag. For example, selected A with unselected B and C becomes unselected A
        /// with selected B and C, so two batches are reported.
        /// </summary>
        private void InvertSelect_Click(object sender, RoutedEventArgs e)
        {
            if (Items.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in Items)
                {
                    if (item.IsSelect)
                        item.IsSelect = false;
                    else
                        item.IsSelect = true;
                }
            }
            SelecChanged(Items?.Where(s => s.IsSelect).ToList());
        }

        /// <summary>
        /// Single selection: the clicked button's Tag gives the batch, which is compared with each
        /// item by the != operator, and only the matching item stays selected.
        /// </summary>
        private void SelectItem_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).Tag as OrderBatchSubmitInfo;
            if (Items.IsEmptyAndGreaterThanZero())
            {
                foreach (var itd in Items)
                {
                    if (itd != item)
                        itd.IsSelect = false;
                    else
                        itd.IsSelect = true;
                }
            }
            SelecChanged(Items?.Where(s => s.IsSelect).ToList());
        }

        /// <summary>
        /// Changes no flag and only re-reads the current IsSelect values to report them.
        /// </summary>
        private void MulitSelect_Click(object sender, RoutedEventArgs e)
        {
            SelecChanged(Items?.Where(s => s.IsSelect).ToList());
        }
    }
}
