/*
 * Wraps the category tree and reports a selection change only when the newly selected node is a
 * SearchItemModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// 分销产品的类目树（041 FindProducts）：显示 DataContext 的 SearchRoot 的下级，节点的展开与选中绑定到 SearchItemModel。
    /// </summary>
    public partial class SearchTree : UserControl
    {
        public SearchTree()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选中的类目
        /// </summary>
        public SearchItemModel SelectedItem
        {
            get { return tree.SelectedItem as SearchItemModel; }
        }

        public event EventHandler SelectedItemChanged;

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A change that leaves nothing selected, or selects a node of another type, raises no
            // event, so handlers can read SelectedItem without a null check.
            if (SelectedItemChanged != null && SelectedItem != null)
                SelectedItemChanged(this, EventArgs.Empty);
        }
    }
}
