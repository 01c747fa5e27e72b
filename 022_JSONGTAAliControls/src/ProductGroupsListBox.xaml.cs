/*
 * Hosts a ProductGroupViewModel tree and links its selection to the SelectedGroupIds dependency
 * property in both directions. Selection changes made in the tree are written to the property with
 * SetCurrentValue, and values set on the property from outside are pushed into the view model with
 * SetSelectedIds. A single flag stops each direction from echoing back into the other. CurrentShop
 * is passed on to the view model, and a hyperlink on a node asks for a name and adds a child group
 * beneath that node.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using System.Windows.Documents;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Language;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductGroupsListBox.xaml 的交互逻辑
    /// </summary>
    public partial class ProductGroupsListBox : UserControl
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so the event subscription and the
        /// panel's DataContext keep pointing at the same object.
        /// </summary>
        private readonly ProductGroupViewModel _viewModel;

        /// <summary>
        /// 正在自己设置属性
        /// </summary>
        private bool _isSelfChange;

        public ProductGroupsListBox()
        {
            _viewModel = new ProductGroupViewModel();
            _viewModel.SelectedIdsChanged += ViewModel_SelectedIdsChanged;
            InitializeComponent();
            // The named panel element exists only after InitializeComponent has loaded the XAML.
            panel.DataContext = _viewModel;
        }
        private void ViewModel_SelectedIdsChanged(object sender, EventArgs e)
        {
            // While the flag is set, the property-changed callback below skips pushing the same
            // ids back into the view model.
            if (!_isSelfChange)
            {
                _isSelfChange = true;
                // GetSelectedIds returns a new array each time, so every user toggle gives the
                // property a new value and runs its change callback.
                SetCurrentValue(SelectedGroupIdsProperty, _viewModel.GetSelectedIds());
                _isSelfChange = false;
            }
        }

        public static readonly DependencyProperty SelectedGroupIdsProperty =
                DependencyProperty.Register("SelectedGroupIds", typeof(IEnumerable<long>),
                                            typeof(ProductGroupsListBox),
                                            new PropertyMetadata(OnSelectedGroupIdsChanged));

        public IEnumerable<long> SelectedGroupIds
        {
            get { return (IEnumerable<long>)GetValue(SelectedGroupIdsProperty); }
            set { SetValue(SelectedGroupIdsProperty, value); }
        }
        private static void OnSelectedGroupIdsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductGroupsListBox)d).OnSelectedGroupIdsChanged(e.OldValue as IEnumerable<long>, e.NewValue as IEnumerable<long>);
        }

        private void OnSelectedGroupIdsChanged(IEnumerable<long> odlValue, IEnumerable<long> newValue)
        {
            // Only values set from outside reach the view model; during SetSelectedIds the view
            // model suppresses its own SelectedIdsChanged while it rebinds the leaves.
            if (!_isSelfChange)
            {
                _isSelfChange = true;
                _viewModel.SetSelectedIds(newValue);
                _isSelfChange = false;
            }
        }

        public static readonly DependencyProperty CurrentShopProperty =
                DependencyProperty.Register("CurrentShop", typeof(ONLINE_SHOP), typeof(ProductGroupsListBox),
                                            new PropertyMetadata(OnCurrentShopChanged));

        public ONLINE_SHOP CurrentShop
        {
            get { return (ONLINE_SHOP)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }
        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductGroupsListBox)d)._viewModel.CurrnetShop = e.NewValue as ONLINE_SHOP;
        }

        private void downloadHyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.GroupBLL != null)
            {
                var hyperlink = sender as Hyperlink;
                string groupName = string.Empty;
                // groupName starts empty and holds the entered text only when the dialog returns
                // true.
                if (InputDialog.ShowInputDialog("分组名称", ref groupName))
                {
                    try
                    {
                        // The clicked hyperlink's Tag must be the ProductGroupNode under which the
                        // new child group is added.
                        if (_viewModel.GroupBLL.AddProductChildGroup(groupName, ((ProductGroupNode)hyperlink.Tag).Group.Id))
                        {
                            // On success the groups are loaded again through the same BLL.
                            _viewModel.GroupBLL.AsyncLoadDatas(true);
                        }
                        else
                        {
                            // A false result is reported to the user as the limit of ten groups
                            // per level being reached.
                            MessageBoxHelper.ShowMessage("添加分组失败，原因是：每层分组不能超过10个。");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions thrown by the add call or by starting the reload are shown as
                        // messages and do not propagate out of the handler.
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("_viewModel.GroupBLL不能为空");
            }
        }
    }
}
