/*
 * Wraps a list view of offline products as a reusable control. The ItemsSource dependency property
 * passes each new value straight to the inner list view. The three row-link handlers re-raise
 * their clicks as public events with the original sender. SelectedItems returns the chosen tasks
 * in the order they appear in the list, not the order they were clicked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity.OfflineProduct;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 产品管理页的离线与定时发布任务列表：每行的“编辑”“修改时间”“取消发布”链接以行的任务为 Tag 引发
    /// EditClick、EditTimeClick、CancelClick（sender 为链接）
    /// </summary>
    public partial class OfflineProductList : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<OfflineProduct>), typeof(OfflineProductList),
            new PropertyMetadata(null, (d, e) => ((OfflineProductList)d).listView.ItemsSource = (IEnumerable<OfflineProduct>)e.NewValue));

        public OfflineProductList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 列出的任务
        /// </summary>
        public IEnumerable<OfflineProduct> ItemsSource
        {
            get { return (IEnumerable<OfflineProduct>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// 选中的任务（列表中的先后）
        /// </summary>
        public OfflineProduct[] SelectedItems
        {
            // Walking Items and testing each for membership keeps list order; selecting rows 3 and
            // then 1 yields row 1 followed by row 3.
            get { return listView.Items.OfType<OfflineProduct>().Where(p => listView.SelectedItems.Contains(p)).ToArray(); }
        }

        public event RoutedEventHandler EditClick;

        public event RoutedEventHandler EditTimeClick;

        public event RoutedEventHandler CancelClick;

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // The link is passed on as the sender so handlers can read the task from its Tag; with
            // no subscriber the click does nothing.
            EditClick?.Invoke(sender, e);
        }

        private void EditTime_Click(object sender, RoutedEventArgs e)
        {
            EditTimeClick?.Invoke(sender, e);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            CancelClick?.Invoke(sender, e);
        }
    }
}
