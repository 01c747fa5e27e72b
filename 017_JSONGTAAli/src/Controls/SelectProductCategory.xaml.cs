/*
 * Category picker window. The constructor creates a view model for the current shop and loads its
 * categories, so a SelectedItem set afterwards is applied to loaded data. The chosen category ends
 * up in the view model's _selectedCategory, which SelectedItem returns once DialogResult is true.
 */
using System;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 选择当前店铺的叶子类目（ProductCategoryControl 的“...”）：打开时选中 SelectedItem 所在的路径；
    /// 双击叶子类目或按确定（最深一级选中的为叶子类目）后 DialogResult 为 true，SelectedItem 为所选类目
    /// </summary>
    public partial class SelectProductCategory : BaseWindow
    {
        private readonly SelectProductCategoryViewModel _viewModel;

        public SelectProductCategory()
        {
            InitializeComponent();
            categories.ViewModel = _viewModel = new SelectProductCategoryViewModel(AppContext.CurrentShop);
            _viewModel.LoadDatas(_viewModel._selectLanguages);
        }

        public AliProductCategory SelectedItem
        {
            get { return _viewModel._selectedCategory; }
            set { _viewModel.SetSelectedCategory(value); }
        }

        private void Categories_SelectCategoryAndColseWindow(object sender, EventArgs e)
        {
            // The event passes the double-clicked category as sender.
            _viewModel._selectedCategory = (AliProductCategory)sender;
            DialogResult = true;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Takes the deepest level that has a selection: with levels one and two chosen and
            // levels three and four empty, it takes SelectedItem2. That category must be a leaf,
            // or the window stays open.
            var item = _viewModel.SelectedItem4 ?? _viewModel.SelectedItem3 ?? _viewModel.SelectedItem2 ?? _viewModel.SelectedItem1;
            if (item == null || !item.Isleaf)
            {
                MessageBoxHelper.ShowMessage("请选择叶子类目");
                return;
            }
            _viewModel._selectedCategory = item;
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
