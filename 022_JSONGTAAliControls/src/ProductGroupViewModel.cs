/*
 * Builds a tree of product-group nodes for the current shop and keeps a list of selected group ids
 * in step with the nodes' IsSelected flags. Setting CurrnetShop fetches a ProductGroupBLL for that
 * shop, and its Datas are wrapped into ProductGroupNode trees. Each rebuild, caused by a new BLL
 * or by its DatasChanged event, reapplies the stored ids to the leaves. Nodes report selection
 * changes to their owner, which updates the id list and raises SelectedIdsChanged unless its own
 * rebinding caused the change. SetSelectedIds pushes ids in from outside, and GetSelectedIds hands
 * them out.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Wraps one AliProductGroup and, recursively, its child groups; every node in one tree is
    /// given the same owner view model.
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
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Only a real change raises PropertyChanged and notifies the owner, so setting the
                // same value again does nothing.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    // The owner's _isSelfChange flag decides whether this change is recorded as a
                    // user selection.
                    Owner.OnSelectedChanged(this);
                }
            }
        }

        public bool HasChildren
        {
            get { return this.Children != null && this.Children.Count > 0; }
        }
        /// <summary>
        /// Stays null for a group without child groups, which HasChildren reports as false.
        /// </summary>
        public ReadOnlyCollection<ProductGroupNode> Children { get; private set; }

        public AliProductGroup Group { get; private set; }

        public ProductGroupViewModel Owner { get; private set; }

        public ProductGroupNode(ProductGroupViewModel owner, AliProductGroup group)
        {
            this.Owner = owner;
            this.Group = group;
            if (group.ChildGroups != null && group.ChildGroups.Count > 0)
            {
                var items = new List<ProductGroupNode>(group.ChildGroups.Count);
                foreach (var childGroup in group.ChildGroups)
                {                            
                    items.Add(new ProductGroupNode(this.Owner, childGroup));
                }
                this.Children = new ReadOnlyCollection<ProductGroupNode>(items);
            }
        }
    }

    class ProductGroupViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Ids the tree should show as selected; it can hold ids that no current leaf has until the
        /// next BindNodes keeps only those it finds.
        /// </summary>
        private readonly List<long> _selectedIds;
        /// <summary>
        /// True while BindNodes sets IsSelected on leaves, so OnSelectedChanged ignores those
        /// changes instead of editing _selectedIds while it is being rebuilt.
        /// </summary>
        private bool _isSelfChange;
        private ReadOnlyCollection<ProductGroupNode> _nodes;
        public ReadOnlyCollection<ProductGroupNode> Nodes
        {
            get { return _nodes; }
            set
            {
                if (_nodes != value)
                {
                    _nodes = value;
                    OnPropertyChanged("Nodes");
                }
            }
        }

        public ProductGroupViewModel()
        {
            _isSelfChange = false;
            _selectedIds = new List<long>();
        }


        private ONLINE_SHOP _currentShop;
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private ProductGroupBLL _groupBLL;

        private void RecreateNodes()
        {
            if (this.GroupBLL != null && this.GroupBLL.Datas != null)
            {
                // Every rebuild creates new node objects, which start unselected, so BindNodes
                // must follow to restore the selection from the stored ids.
                this.Nodes = new ReadOnlyCollection<ProductGroupNode>(
                        this.GroupBLL.Datas.Select(g => new ProductGroupNode(this, g)).ToArray());

                BindNodes();
            }
            else
            {
                // Without data the tree is cleared but _selectedIds is left alone, so the
                // selection reappears once data arrives.
                this.Nodes = null;
            }
        }

        private void BindNodes()
        {
            if (this.Nodes != null)
            {
                _isSelfChange = true;
                var items = BindNodes(this.Nodes);
                // The stored list is replaced by the ids found on leaves; for example stored ids
                // {5, 9} with only leaf 5 in the tree become {5}.
                _selectedIds.Clear();
                _selectedIds.AddRange(items);
                _isSelfChange = false;
            }

        }
        private List<long> BindNodes(IEnumerable<ProductGroupNode> nodes)
        {
            var items = new List<long>();
            if (nodes != null)
            {
                foreach (var node in nodes)
                {
                    // Only leaves carry selection here: a parent is neither selected nor kept in
                    // the result, even if its own id was stored.
                    if (node.HasChildren)
                    {
                        items.AddRange(BindNodes(node.Children));

                    }
                    else
                    {
                        if (_selectedIds.Contains(node.Group.Id))
                        {
                            items.Add(node.Group.Id);
                            node.IsSelected = true;
                        }
                        else
                        {
                            node.IsSelected = false;
                        }
                    }
                }
            }
            return items;
        }

        public ONLINE_SHOP CurrnetShop
        {
            get { return this._currentShop; }
            set
            {
                if (this._currentShop != value)
                {
                    this._currentShop = value;
                    if (_currentShop != null)
                    {

                        // A null shop leaves the previous GroupBLL and its nodes in place; only a
                        // non-null shop swaps the data source.
                        this.GroupBLL = ProductGroupBLL.EnsureInstance(this._currentShop);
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

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ProductGroupBLL GroupBLL
        {
            get { return this._groupBLL; }
            private set
            {
                if (this._groupBLL != value)
                {
                    // Unhooks the old BLL first, so its later data changes no longer rebuild this
                    // tree.
                    if (GroupBLL != null)
                    {
                        GroupBLL.DatasChanged -= GroupBLL_DatasChanged;
                    }
                    this._groupBLL = value;
                    // Rebuilding before subscribing shows the new BLL's current data at once.
                    RecreateNodes();
                    if (this._groupBLL != null)
                    {
                        GroupBLL.DatasChanged += GroupBLL_DatasChanged;
                    }
                }
            }
        }

        private void GroupBLL_DatasChanged(object sender, EventArgs e)
        {
            RecreateNodes();
        }


        /// <summary>
        /// Called for each IsSelected change on any node of the tree; outside rebinding, the node's
        /// id is added or removed and SelectedIdsChanged is raised once.
        /// </summary>
        public void OnSelectedChanged(ProductGroupNode currentNode)
        {
            if (!_isSelfChange)
            {
                if (currentNode.IsSelected)
                {
                    _selectedIds.Add(currentNode.Group.Id);
                }
                else
                {
                    _selectedIds.Remove(currentNode.Group.Id);
                }

                if (SelectedIdsChanged != null)
                {
                    SelectedIdsChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Replaces the whole stored selection, then rebinds so the leaves show it; null clears the
        /// selection.
        /// </summary>
        public void SetSelectedIds(IEnumerable<long> ids)
        {
            _selectedIds.Clear();
            if (ids != null)
            {
                _selectedIds.AddRange(ids);
            }
            BindNodes();
        }
        /// <summary>
        /// ToArray returns a new array, so callers cannot change the stored list through it.
        /// </summary>
        public long[] GetSelectedIds()
        {
            return _selectedIds.ToArray();
        }
        public event EventHandler SelectedIdsChanged;
    }
}
