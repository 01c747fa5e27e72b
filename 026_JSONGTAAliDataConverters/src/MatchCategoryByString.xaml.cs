/*
 * A dialog in which each source category name is matched to a leaf category of the current shop.
 * Callers use only the static ShowDialog. It builds one Item per name, shows them in a grid with
 * the leaf categories as choices, and returns the items. When the user does not confirm, every
 * match is cleared.
 */
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.DataConverters
{
    /// <summary>
    /// 来源类目名逐个对应本店铺（当前店铺）的叶子类目（AnyToAliConverter：没有类目编号的产品按类目名对应）
    /// </summary>
    public partial class MatchCategoryByString : BaseWindow
    {
        /// <summary>
        /// 一个来源类目名（Key）与对应的类目（Value，未选为 null）
        /// </summary>
        public class Item : JSON.GTA.Entity.NotifyPropertyBase
        {
            private AliProductCategory _value;

            public string Key { get; set; }

            public AliProductCategory Value
            {
                get { return _value; }
                // The change notification lets the grid row update when Value is set in code, such
                // as when it is cleared on cancel.
                set { _value = value; OnPropertyChanged("Value"); }
            }
        }

        /// <summary>
        /// The constructor is private, so ShowDialog is the only way to create and run this window.
        /// </summary>
        private MatchCategoryByString(string[] categoryNames)
        {
            InitializeComponent();
            Categories = new ProductCategoryDAL(JSON.GTA.AppContext.CurrentShop).GetCategoryList().Where(c => c.Isleaf).ToArray();
            Items = categoryNames.Select(n => new Item { Key = n }).ToArray();
            grid.ItemsSource = Items;
            DataContext = this;
        }

        /// <summary>
        /// 本店铺的叶子类目
        /// </summary>
        public AliProductCategory[] Categories { get; private set; }

        public Item[] Items { get; private set; }

        /// <summary>
        /// 对应各类目名；取消时各项的 Value 为 null
        /// </summary>
        public static Item[] ShowDialog(string[] categoryNames)
        {
            // A null name list becomes an empty one, so the dialog still opens with no rows.
            var dialog = new MatchCategoryByString(categoryNames ?? new string[0]) { Owner = Application.Current.MainWindow };
            // Any result other than true, including closing the window, counts as a cancel.
            if (dialog.ShowDialog() != true)
            {
                foreach (var item in dialog.Items)
                    item.Value = null;
            }
            // The items come back in the same order as categoryNames, one per name, duplicates
            // included.
            return dialog.Items;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
