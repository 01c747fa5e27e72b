/*
 * A WPF user control shows an online shop's product groups as a checkable tree. It keeps the ids
 * of checked leaf groups in step with the SelectedGroupIds dependency property, and lets the user
 * add a child group or filter the tree by name. Setting CurrentShop passes the shop to
 * ProductGroupViewModel, which gets a ProductGroupBLL for it, rebuilds its ProductGroupNode tree
 * whenever the BLL's data changes, and re-applies its selected id list to the new leaves. Each
 * node reports its own check-state changes to the view model, which updates the list and raises
 * SelectedIdsChanged; the control then copies that list into the dependency property. Both classes
 * use an _isSelfChange flag so that a change coming from one side is not echoed back.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 阿里产品组的下拉列表控件。
    /// </summary>
    public partial class ProductGroupsListBox : UserControl
    {
        /// <summary>
        /// Created once per control and owned by it; the view model holds the tree, the selected
        /// ids and the shop's BLL for the control's whole lifetime.
        /// </summary>
        private readonly ProductGroupViewModel _viewModel;
        /// <summary>
        /// Guards against loops between the dependency property and the view model: while it is
        /// true, neither OnSelectedGroupIdsChanged nor ViewModel_SelectedIdsChanged passes a change
        /// on.
        /// </summary>
        private bool _isSelfChange; // 是否自身更改SelectedGroupId
        //产品组数据源
        private System.Collections.ObjectModel.ReadOnlyCollection<ProductGroupNode> _attrItems;
        /// <summary>
        /// 初始化 <see cref="ProductGroupsListBox"/> 控件的新实例。
        /// </summary>
        public ProductGroupsListBox()
        {
            _viewModel = new ProductGroupViewModel();
            // The subscription is made before InitializeComponent, so selection changes are caught
            // from the start.
            _viewModel.SelectedIdsChanged += new EventHandler(ViewModel_SelectedIdsChanged);
            InitializeComponent();
            //绑定选中的ID并显示成文本.
            panel.DataContext = _viewModel;
        }

        private void ViewModel_SelectedIdsChanged(Object sender, EventArgs e)
        {
            // Runs when a node's check state is changed by the user, not by SetSelectedIds,
            // because the view model raises the event only outside its own rebinding.
            if (!_isSelfChange)
            {
                _isSelfChange = true;
                Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        // GetSelectedIds returns a new array each time, so the property always
                        // sees a different value and notifies bindings. SetCurrentValue changes
                        // the value without replacing a binding set on SelectedGroupIds.
                        this.SetCurrentValue(SelectedGroupIdsProperty, _viewModel.GetSelectedIds());
                    }));
                _isSelfChange = false;
            }
        }

        /// <summary>
        /// Holds the checked leaf group ids; the default is null, which the view model treats as an
        /// empty selection.
        /// </summary>
        public static readonly DependencyProperty SelectedGroupIdsProperty =
            DependencyProperty.Register("SelectedGroupIds", typeof(IEnumerable<Int64>), typeof(ProductGroupsListBox),
            new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedGroupIdsChanged)));

        /// <summary>
        /// 获取或设置已选中的阿里产品组ID。
        /// </summary>
        public IEnumerable<Int64> SelectedGroupIds
        {
            get
            {
                return (IEnumerable<Int64>)GetValue(SelectedGroupIdsProperty);
            }
            set
            {
                SetValue(SelectedGroupIdsProperty, value);
            }
        }

        /// <summary>
        /// SelectedGroupIDProperty的属性更改处理。
        /// </summary>
        private static void OnSelectedGroupIdsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ProductGroupsListBox)d;
            control.OnSelectedGroupIdsChanged(e.OldValue as IEnumerable<Int64>, e.NewValue as IEnumerable<Int64>);
        }

        /// <summary>
        /// Pushes a value set from outside, for example through a binding, into the view model. The
        /// view model keeps only the ids that exist as leaves in the current tree.
        /// </summary>
        private void OnSelectedGroupIdsChanged(IEnumerable<Int64> odlValue, IEnumerable<Int64> newValue)
        {
            if (!_isSelfChange)
            {
                _isSelfChange = true;
                _viewModel.SetSelectedIds(newValue);
                _isSelfChange = false;
            }
        }

        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(GTA.Entity.OnlineShop), typeof(ProductGroupsListBox),
            new PropertyMetadata(null, new PropertyChangedCallback(OnCurrentShopChanged)));

        /// <summary>
        /// 获取或设置当前店铺。
        /// </summary>
        public GTA.Entity.OnlineShop CurrentShop
        {
            get { return (GTA.Entity.OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ProductGroupsListBox)d;
            // A null shop is passed on as well, but the view model only swaps its BLL for a
            // non-null shop, so the old tree stays loaded.
            control._viewModel.CurrnetShop = e.NewValue as GTA.Entity.OnlineShop;
        }

        public static readonly DependencyProperty AstrictProperty =
            DependencyProperty.Register("Astrict", typeof(bool), typeof(ProductGroupsListBox),
            new PropertyMetadata(false, new PropertyChangedCallback(OnAstrictChanged)));

        public bool Astrict
        {
            get { return (bool)GetValue(AstrictProperty); }
            set { SetValue(AstrictProperty, value); }
        }

        private static void OnAstrictChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ProductGroupsListBox)d;
            // The value is parsed from its string form; a bool property value yields "True" or
            // "False", which bool.Parse accepts.
            control._viewModel.Astrict = bool.Parse(e.NewValue.ToString());
        }

        /// <summary>
        /// Adds a child group under the group of the node stored in the clicked Hyperlink's Tag,
        /// after asking the user for a name. The tree is rebuilt only after a reload through
        /// AsyncLoadDatas(true), which raises DatasChanged on the BLL.
        /// </summary>
        private void downloadHyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.GroupBLL != null)
            {
                var node = sender as Hyperlink;
                string strSeriesName = string.Empty;
                // The prompt fills strSeriesName by reference; nothing happens if the dialog
                // returns false.
                if (InputDialog.ShowInputDialog("分组名称", ref strSeriesName))
                {
                    try
                    {
                        if (_viewModel.GroupBLL.AddProductChildGroup(strSeriesName, ((ProductGroupNode)node.Tag).Group.Id))
                        {
                            _viewModel.GroupBLL.AsyncLoadDatas(true);
                        }
                        else
                        {
                            // A false return from AddProductChildGroup is reported with this fixed
                            // reason, whatever the BLL's actual cause.
                            MessageBoxHelper.ShowMessage("添加分组失败，原因是：每层分组不能超过10个。");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from adding the group or starting the reload is shown as a
                        // message instead of being thrown on to the UI.
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("_viewModel.GroupBLL不能为空");
            }
        }

        #region 查询
        string search;
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {

        }

        /// <summary>
        /// Replaces the tree's items with a flat list of matching nodes on every keystroke, and
        /// restores the full root collection when the box is empty or whitespace.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            //获取搜索框文字
            search = txtSearch.Text;
            //获取产品组数据
            _attrItems = _viewModel.Nodes;
            //过滤后的产品组数据
            List<ProductGroupNode> filsItems = new List<ProductGroupNode>();
            if (!string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                if (_attrItems != null)
                {
                    foreach (var item in _attrItems)
                    {
                        if (item.Group != null)
                        {
                            //没有子类  过滤一级菜单过滤
                            if (item.Group.Name.ToString().IndexOf(search) > -1 && item.Children == null)
                            {
                                filsItems.Add(item);
                            }
                            //有子类   过滤二级菜单
                            else if (item.Children != null)
                            {
                                foreach (var ch in item.Children)
                                {
                                    if (ch.Group.Name.ToString().IndexOf(search) > -1)
                                    {
                                        filsItems.Add(ch);
                                    }
                                }
                            }
                        }
                    }
                }
                // The matches are shown as a flat list, so a child that matched shows up at the
                // top level without its parent. For example, typing "Shirt" under a root "Clothes"
                // that holds "T-Shirt" and "Pants" lists only "T-Shirt".
                treeview.ItemsSource = filsItems;
            }
            else
            {
                // Points back at the view model's current collection; it is read only when the
                // text changes, so the result does not follow a later rebuild until the user types
                // again.
                treeview.ItemsSource = _viewModel.Nodes;
            }
        }
        #endregion
    }

    /// <summary>
    /// 产品组的树节点。
    /// </summary>
    class ProductGroupNode : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// PropertyChanged事件的处理函数
        /// </summary>
        protected void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private Boolean _isSelected;
        private Boolean _isDisplay;
        /// <summary>
        /// 获取或设置是否选中。
        /// </summary>
        public Boolean IsSelected
        {
            get { return _isSelected; }
            // The view model is told after PropertyChanged has been raised, so the view model
            // reads the new IsSelected value.
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                    Owner.OnSelectedChanged(this);
                }
            }
        }
        /// <summary>
        /// 获取或设置是否显示。
        /// </summary>
        public Boolean IsDisplay
        {
            get { return _isDisplay; }
            set
            {
                if (_isDisplay != value)
                {
                    _isDisplay = value;
                    this.OnPropertyChanged("IsDisplay");
                    Owner.OnSelectedChanged(this);
                }
            }
        }
        /// <summary>
        /// 获取是否包含子类。
        /// </summary>
        public Boolean HasChildren
        {
            // Children is null for a group without child groups and never an empty collection, so
            // this matches the null checks used elsewhere.
            get { return this.Children != null && this.Children.Count > 0; }
        }
        /// <summary>
        /// 获取子类集合，如果没有则为null。
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ProductGroupNode> Children { get; private set; }
        /// <summary>
        /// 获取阿里产品组实例。
        /// </summary>
        public AliProductGroup Group { get; private set; }
        /// <summary>
        /// 获取节点所属的视图模型。
        /// </summary>
        public ProductGroupViewModel Owner { get; private set; }
        /// <summary>
        /// 初始化 <see cref="ProductGroupNode"/> 类的新实例，并绑定其视图模型和阿里产品组实例。
        /// </summary>
        public ProductGroupNode(ProductGroupViewModel owner, AliProductGroup group)
        {
            this.Owner = owner;
            this.Group = group;
            // Builds the whole subtree at once, recursing through ChildGroups, and every node
            // shares the same Owner view model.
            if (group.ChildGroups != null && group.ChildGroups.Count > 0)
            {
                var children = new List<ProductGroupNode>(group.ChildGroups.Count);
                foreach (var c in group.ChildGroups)
                {
                    children.Add(new ProductGroupNode(this.Owner, c));
                }
                this.Children = new System.Collections.ObjectModel.ReadOnlyCollection<ProductGroupNode>(children);
            }
            IsDisplay = true;
        }
    }

    /// <summary>
    /// 产品组的视图模型。
    /// </summary>
    class ProductGroupViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Ids of selected leaf groups. After each rebind it holds only ids that are leaves in the
        /// current tree, in tree order.
        /// </summary>
        private readonly List<Int64> _selectedIds;
        /// <summary>
        /// Set while BindNodes changes IsSelected on the nodes, so OnSelectedChanged neither edits
        /// the list nor raises SelectedIdsChanged during a rebind.
        /// </summary>
        private Boolean _isSelfChange;
        private Boolean _astrict;
        private System.Collections.ObjectModel.ReadOnlyCollection<ProductGroupNode> _nodes;
        private GTA.Entity.OnlineShop _currentShop;
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private ProductGroupBLL _groupBLL;
        /// <summary>
        /// 初始化 <see cref="ProductGroupViewModel"/> 类的新实例。
        /// </summary>
        public ProductGroupViewModel()
        {
            _isSelfChange = false;
            _selectedIds = new List<Int64>();
        }
        public Boolean Astrict
        {
            get { return _astrict; }
            set
            {
                if (_astrict != value)
                {
                    _astrict = value;
                    this.OnPropertyChanged("Astrict");
                }
            }
        }
        /// <summary>
        /// 根节点集合
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ProductGroupNode> Nodes
        {
            get { return _nodes; }
            set
            {
                if (_nodes != value)
                {
                    _nodes = value;
                    this.OnPropertyChanged("Nodes");
                }
            }
        }

        /// <summary>
        /// 更新所有节点的数据源。
        /// </summary>
        private void RecreateNodes()
        {
            // Without a BLL or loaded data, Nodes becomes null while _selectedIds stays as it is,
            // so the selection is applied again once data arrives.
            if (GroupBLL != null&&GroupBLL.Datas!=null)
            {
                // A new tree is built from the BLL data each time; the old nodes are dropped, and
                // BindNodes then sets the check states on the new nodes.
                this.Nodes = new System.Collections.ObjectModel.ReadOnlyCollection<ProductGroupNode>(GroupBLL.Datas
                    .Select(g => new ProductGroupNode(this, g)).ToArray());
                BindNodes();
            }
            else
            {
                this.Nodes = null;
            }
        }
        /// <summary>
        /// 遍历每个节点，绑定节点的数据源的ID，选中记录的产品组。
        /// </summary>
        private void BindNodes()
        {
            if (this.Nodes != null)
            {
                _isSelfChange = true;
                var ids = this.BindNodes(this.Nodes);
                _selectedIds.Clear();
                // Replacing the list keeps only ids that exist as leaves. For example, a selection
                // of {5, 9} with leaves 5 and 7 checks 5, unchecks 7 and leaves {5}.
                _selectedIds.AddRange(ids); // 去掉不存在的ID
                _isSelfChange = false;
            }
        }
        /// <summary>
        /// 递归遍历所有子节点，绑定节点的数据源的ID，选中记录的产品组，并返回实际存在的ID集合。
        /// </summary>
        private List<Int64> BindNodes(IEnumerable<ProductGroupNode> nodes)
        {
            // Walks depth-first. Only leaves get a check state from the selection; nodes with
            // children are passed through and keep whatever IsSelected they had.
            var ids = new List<Int64>();
            if (nodes != null)
            {
                foreach (var n in nodes)
                {
                    if (n.HasChildren)
                        ids.AddRange(this.BindNodes(n.Children));
                    else
                    {
                        if (this._selectedIds.Contains(n.Group.Id))
                        {
                            ids.Add(n.Group.Id);
                            n.IsSelected = true;
                        }
                        else
                            n.IsSelected = false;
                    }
                }
            }
            return ids;
        }
        /// <summary>
        /// 设置/获取当前店铺。
        /// </summary>
        public GTA.Entity.OnlineShop CurrnetShop
        {
            get { return _currentShop; }
            // Setting the same shop again does nothing, so no new BLL is looked up and no tree is
            // rebuilt.
            set
            {
                if (_currentShop != value)
                {
                    _currentShop = value;
                    if (_currentShop != null)
                    {
                        GroupBLL = ProductGroupBLL.EnsureInstance(_currentShop);
                    }
                    this.OnPropertyChanged("CurrnetShop");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// PropertyChanged事件的处理函数
        /// </summary>
        protected void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// 获取产品组BLL的实例。
        /// </summary>
        public ProductGroupBLL GroupBLL
        {
            get { return _groupBLL; }
            private set
            {
                if (_groupBLL != value)
                {
                    // The handler is taken off the old BLL before the swap, so its later
                    // DatasChanged events no longer rebuild this tree.
                    if (GroupBLL != null)
                    {
                        GroupBLL.DatasChanged -= GroupBLL_DatasChanged;
                    }
                    _groupBLL = value;
                    // The tree is built from the new BLL's current data right away, and is rebuilt
                    // again on each DatasChanged after the subscription below.
                    RecreateNodes();
                    if (_groupBLL != null)
                    {
                        GroupBLL.DatasChanged += GroupBLL_DatasChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Runs whenever the BLL reports new data, for example after the reload in
        /// downloadHyperlink_Click.
        /// </summary>
        private void GroupBLL_DatasChanged(Object sender, EventArgs e)
        {
            this.RecreateNodes();
        }

        /// <summary>
        /// 响应子节点的IsSelected属性更改事件，实现事件IDsChanged。
        /// </summary>
        public void OnSelectedChanged(ProductGroupNode currentNode)
        {
            // Called by every node whose IsSelected or IsDisplay changes; the id is added or
            // removed according to the node's IsSelected value at that moment.
            if (!_isSelfChange)
            {
                if (currentNode.IsSelected)
                {
                    this._selectedIds.Add(currentNode.Group.Id);
                }
                else
                {
                    // List.Remove takes out only the first match and does nothing when the id is
                    // missing.
                    this._selectedIds.Remove(currentNode.Group.Id);
                }
                if (this.SelectedIdsChanged != null)
                {
                    this.SelectedIdsChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// 设置产品组ID更新产品组节点。
        /// </summary>
        public void SetSelectedIds(IEnumerable<Int64> ids)
        {
            // A null argument clears the selection. The ids are then checked against the tree, and
            // any that are not current leaves are dropped; when Nodes is null, all of them are
            // kept as given.
            _selectedIds.Clear();
            if (ids != null)
            {
                _selectedIds.AddRange(ids);
            }
            BindNodes();
        }

        /// <summary>
        /// 返回产品组ID数据集的副本。
        /// </summary>
        public Int64[] GetSelectedIds()
        {
            // A copy is returned so callers cannot change the view model's list.
            return _selectedIds.ToArray();
        }
        /// <summary>
        /// 当手工改变选中的ID时发生。
        /// </summary>
        public event EventHandler SelectedIdsChanged;
    }
}
