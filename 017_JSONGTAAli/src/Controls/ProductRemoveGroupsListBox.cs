/*
 * A group selection list that owns a ProductRemoveGroupViewModel and makes it the DataContext of
 * its panel. Astrict, CurrentShop and GroupIdList are forwarded into the view model whenever they
 * change. SelectedGroupIds is synchronised both ways: external values go in through
 * SetSelectedIds, and the view model's SelectedIdsChanged comes back through SetCurrentValue.
 * _isSelfChange suppresses echoes between the two directions. A hyperlink in each node adds a
 * child group under that node's group and reloads the groups.
 */
namespace JSON.GTA.Ali.Controls
{
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    public partial class ProductRemoveGroupsListBox : UserControl
    {
        private readonly ProductRemoveGroupViewModel _viewModel;
        /// <summary>
        /// True while this control is itself pushing selection ids in either direction.
        /// </summary>
        private bool _isSelfChange;
        public static readonly DependencyProperty AstrictProperty = DependencyProperty.Register("Astrict", typeof(bool), typeof(ProductRemoveGroupsListBox), new PropertyMetadata(false, new PropertyChangedCallback(ProductRemoveGroupsListBox.OnAstrictChanged)));
        public static readonly DependencyProperty CurrentShopProperty = DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(ProductRemoveGroupsListBox), new PropertyMetadata(null, new PropertyChangedCallback(ProductRemoveGroupsListBox.OnCurrentShopChanged)));
        /// <summary>
        /// Declared as List&lt;long&gt;; the callback casts with as, so the view model receives
        /// null when the value is cleared.
        /// </summary>
        public static readonly DependencyProperty GroupIdListProperty = DependencyProperty.Register("GroupIdList", typeof(List<long>), typeof(ProductRemoveGroupsListBox), new PropertyMetadata(null, new PropertyChangedCallback(ProductRemoveGroupsListBox.OnProductListChanged)));
        public static readonly DependencyProperty SelectedGroupIdsProperty = DependencyProperty.Register("SelectedGroupIds", typeof(IEnumerable<long>), typeof(ProductRemoveGroupsListBox), new PropertyMetadata(null, new PropertyChangedCallback(ProductRemoveGroupsListBox.OnSelectedGroupIdsChanged)));

        public ProductRemoveGroupsListBox()
        {
            // The view model and its subscription exist before InitializeComponent. The panel only
            // gets its DataContext afterwards, because the named panel field is assigned by
            // InitializeComponent.
            this._viewModel = new ProductRemoveGroupViewModel();
            this._viewModel.SelectedIdsChanged += new EventHandler(this.ViewModel_SelectedIdsChanged);
            this.InitializeComponent();
            this.panel.DataContext = this._viewModel;
        }

        private void downloadHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Adding a group needs the view model's GroupBLL; without it only an error message is
            // shown.
            if (this._viewModel.GroupBLL != null)
            {
                Hyperlink hyperlink = sender as Hyperlink;
                string childGroupName = string.Empty;
                // The dialog starts with an empty name, and nothing is added unless the dialog
                // returns true.
                if (InputDialog.ShowInputDialog("分组名称", ref childGroupName))
                {
                    try
                    {
                        // The hyperlink's Tag must hold the ProductRemoveGroupNode whose group
                        // becomes the parent of the new group.
                        if (this._viewModel.GroupBLL.AddProductChildGroup(childGroupName, ((ProductRemoveGroupNode) hyperlink.Tag).Group.Id))
                        {
                            // After a successful add the groups are reloaded asynchronously so the
                            // new child appears.
                            this._viewModel.GroupBLL.AsyncLoadDatas(true);
                        }
                        else
                        {
                            // A false return is reported with a message about the per-level group
                            // limit.
                            MessageBoxHelper.ShowMessage("添加分组失败，原因是：每层分组不能超过10个。");
                        }
                    }
                    catch (Exception exception)
                    {
                        // Exceptions from adding are shown to the user rather than propagated.
                        MessageBoxHelper.ShowMessage(exception.Message);
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("_viewModel.GroupBLL不能为空");
            }
        }

        private static void OnAstrictChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductRemoveGroupsListBox) d)._viewModel.Astrict = bool.Parse(e.NewValue.ToString());
        }

        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductRemoveGroupsListBox) d)._viewModel.CurrnetShop = e.NewValue as OnlineShop;
        }

        private static void OnProductListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductRemoveGroupsListBox) d)._viewModel.GroupIdList = e.NewValue as List<long>;
        }

        private static void OnSelectedGroupIdsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductRemoveGroupsListBox) d).OnSelectedGroupIdsChanged(e.OldValue as IEnumerable<long>, e.NewValue as IEnumerable<long>);
        }

        private void OnSelectedGroupIdsChanged(IEnumerable<long> odlValue, IEnumerable<long> newValue)
        {
            // While SetSelectedIds runs, any SelectedIdsChanged it raises synchronously is
            // ignored, so the external value is not written back.
            if (!this._isSelfChange)
            {
                this._isSelfChange = true;
                this._viewModel.SetSelectedIds(newValue);
                this._isSelfChange = false;
            }
        }

        private void ViewModel_SelectedIdsChanged(object sender, EventArgs e)
        {
            if (!this._isSelfChange)
            {
                this._isSelfChange = true;
                // The write is queued on the dispatcher and reads the view model's ids when it
                // runs. The flag only covers the synchronous part, so it is already false again by
                // then.
                base.Dispatcher.BeginInvoke(new Action(delegate {
                    this.SetCurrentValue(SelectedGroupIdsProperty, this._viewModel.GetSelectedIds());
                }), new object[0]);
                this._isSelfChange = false;
            }
        }

        public bool Astrict
        {
            get
            {
                return (bool) base.GetValue(AstrictProperty);
            }
            set
            {
                base.SetValue(AstrictProperty, value);
            }
        }

        public OnlineShop CurrentShop
        {
            get
            {
                return (OnlineShop) base.GetValue(CurrentShopProperty);
            }
            set
            {
                base.SetValue(CurrentShopProperty, value);
            }
        }

        public List<long> GroupIdList
        {
            get
            {
                return (List<long>) base.GetValue(GroupIdListProperty);
            }
            set
            {
                base.SetValue(GroupIdListProperty, value);
            }
        }

        public IEnumerable<long> SelectedGroupIds
        {
            get
            {
                return (IEnumerable<long>) base.GetValue(SelectedGroupIdsProperty);
            }
            set
            {
                base.SetValue(SelectedGroupIdsProperty, value);
            }
        }
    }
}
