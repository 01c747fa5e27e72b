/*
 * A dialog in which each converted product is matched to a leaf category of the current shop. The
 * caller assigns Items, the grid shows them, and each row's TargetCategory holds the choice. OK
 * closes the dialog with a true result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.DataConverters
{
    /// <summary>
    /// 转换来的产品逐个对应本店铺（当前店铺）的叶子类目；选的类目写在各行的 TargetCategory 上
    /// </summary>
    public partial class MatchCategory : BaseWindow
    {
        private List<MatchCategoryEntity> _items;

        public MatchCategory()
        {
            InitializeComponent();
            // Only leaf categories are offered, read once when the window is created.
            Categories = new ProductCategoryDAL(JSON.GTA.AppContext.CurrentShop).GetCategoryList().Where(c => c.Isleaf).ToArray();
            DataContext = this;
        }

        /// <summary>
        /// 本店铺的叶子类目
        /// </summary>
        public AliProductCategory[] Categories { get; private set; }

        /// <summary>
        /// 要对应类目的产品
        /// </summary>
        public List<MatchCategoryEntity> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                // Setting Items also rebinds the grid, so assign the list before showing the
                // dialog.
                grid.ItemsSource = value;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
