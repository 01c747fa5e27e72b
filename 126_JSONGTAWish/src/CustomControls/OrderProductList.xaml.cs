/*
 * Shows order products in a grid whose columns the user can choose, size and filter. Column
 * choices are stored under GridViewConfigKey through GridViewColumnConfig.
 * GetProductDisplayColumns turns the stored entries into column objects declared in XAML and falls
 * back to a fixed default set. UpdateVeiwColumns rebuilds the grid with the selection column
 * first. ProductSetting_Click edits the choice in a GridViewConfig dialog, saves it and forces a
 * rebuild.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// Interaction logic for OrderProductList.xaml
    /// </summary>
    public partial class OrderProductList : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<WishOrder>), typeof(OrderProductList), new PropertyMetadata(null));

        public OrderProductList()
        {
            InitializeComponent();
            UpdateVeiwColumns(false);
        }

        public IEnumerable<WishOrder> ItemsSource
        {
            get { return (IEnumerable<WishOrder>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 设置产品列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductSetting_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the columns currently resolved, whether they come from saved
            // settings or the defaults.
            var win = new GridViewConfig(new ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetProductDisplayColumns())));
            win.Owner = Window.GetWindow(this);
            if (win.ShowDialog() == true)
            {
                GridViewColumnConfig.Save(GridViewConfigKey, win.DisplayColumns);
                // Passes true so the grid is rebuilt even when a custom layout is already in
                // effect.
                UpdateVeiwColumns(true);
            }
        }

        /// <summary>
        /// Set by GetProductDisplayColumns once a non-empty saved configuration is read, even if
        /// none of its names matched a column.
        /// </summary>
        bool _isCustomDislpayColumn = false;
        const string GridViewConfigKey = "Wish.PackageProductList"; //配置信息记录标识

        /// <summary>
        /// 更新显示列 中列的内容（自定义列显示后， 发发包详情中显示的列）
        /// </summary>
        /// <param name="isRefresh">更新后 此处进行刷新</param>
        private void UpdateVeiwColumns(bool isRefresh)
        {
            // The constructor passes false while this flag is still false, so the first call
            // always builds the columns.
            if (isRefresh || !_isCustomDislpayColumn)
            {
                this.productGridView.Columns.Clear();

                // The selection column always comes first and is not part of the configurable
                // list.
                this.productGridView.Columns.Add(SelectColumn);
                foreach (var item in GetProductDisplayColumns())
                {
                    this.productGridView.Columns.Add(item);
                }
 
            }
        }

        /// <summary>
        /// 需要显示的产品列表
        /// </summary>
        private List<MultiFonctionGridViewColumn> GetProductDisplayColumns()
        {
            List<MultiFonctionGridViewColumn> list = new List<MultiFonctionGridViewColumn>();
            //允许用户自定义配置哪些列显示出来
            var config = GridViewColumnConfig.Read(GridViewConfigKey);
            if (config != null && config.Length > 0)
            {
 
                
                //根据列显示列表 和 原始列表中相同命名的列 确定 当前的显示列
                foreach (var item in config)
                {
                    // Saved entries are matched by name against the control's named elements.
                    // Names with no matching column are skipped, and the saved order becomes the
                    // display order.
                    var column = this.FindName(item.Name) as MultiFonctionGridViewColumn;
                    if (column != null)
                    {
                        column.Width = item.Width;
                        // The saved filter range is applied only when the entry is marked as a
                        // range filter.
                        if (item.IsFilterRange)
                        {
                            column.FilterRange = item.FilterRange;
                        }
                        list.Add(column);
                    }
                }
                _isCustomDislpayColumn = true;
            }
            // Covers a missing or empty configuration and also one whose names matched nothing;
            // the default set shows nine columns.
            if (list.Count == 0)
            {
                //使用默认配置
                list.Add(this.idImage);
                list.Add(this.idProductId);
                list.Add(this.idProductName);
                list.Add(this.idStore);
                list.Add(this.idProperty);
                list.Add(this.idQuantity);
                list.Add(this.idPrice);
                list.Add(this.idLastUpdateTime);
                list.Add(this.idBelongOrder);
            }

            return list;
        }
    }
}
