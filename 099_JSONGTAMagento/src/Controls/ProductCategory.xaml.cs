/*
 * Keeps a tree of category checkboxes, built from the root of a category business object created
 * for the current shop, in sync with a bindable list of integer ids in both directions. The
 * constructor binds the layout to that object and rebuilds the node wrapper whenever its root
 * changes. Checking nodes writes the checked ids into Items, and setting Items from outside checks
 * the matching nodes. The _isSelfChanged flag stops each direction from echoing back into the
 * other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Magento.BLL;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.Controls
{
    public partial class ProductCategory : UserControl
    {
        MgtCategoryBll _bll;

        public ProductCategory()
        {
            InitializeComponent();
            this.main.DataContext = _bll = MgtCategoryBll.CreateInstance(AppContext.CurrentShop);
            _bll.RootChanged += (sender, e) => this.InitNode();
            this.InitNode();
        }

        Node _rootNode;
        void InitNode()
        {
            // Unhook the old wrapper so a discarded tree no longer writes into Items.
            if (_rootNode != null)
                _rootNode.Checked -= _rootNode_Checked;
            if (_bll.Root != null)
            {
                _rootNode = new Node(_bll.Root);
                _rootNode.Checked += _rootNode_Checked;
                this.treeView.ItemsSource = _rootNode.Children;
            }
            else
            {
                _rootNode = null;
                this.treeView.ItemsSource = null;
            }
            // Reapply the current Items to the new tree so a selection survives a rebuild; with no
            // root this does nothing.
            this.BindItems(this.Items);
        }

        void _rootNode_Checked(object sender, EventArgs e)
        {
            // Ignore checks caused by BindItems, otherwise pushing Items into the tree would
            // immediately read them back.
            if (!this._isSelfChanged)
                this.ReadItems();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this._bll.Refresh();
        }

        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items",
            typeof(IEnumerable<int>), typeof(ProductCategory), new PropertyMetadata(null, _onItemsChanged));
        public IEnumerable<int> Items
        {
            get { return (IEnumerable<int>)this.GetValue(ItemsProperty); }
            set { this.SetValue(ItemsProperty, value); }
        }

        static void _onItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductCategory)d).OnItemsChanged(e.NewValue as IEnumerable<int>, e.OldValue as IEnumerable<int>);
        }

        /// <summary>
        /// True only while this control itself is writing, either ids into the tree or the tree
        /// into Items.
        /// </summary>
        bool _isSelfChanged;
        protected void OnItemsChanged(IEnumerable<int> newValue, IEnumerable<int> oldValue)
        {
            // Skip when ReadItems caused the change, so the tree is not re-set from ids it just
            // produced.
            if (!_isSelfChanged)
                this.BindItems(newValue);
        }

        void BindItems(IEnumerable<int> newValue)
        {
            if (_rootNode != null)
            {
                _isSelfChanged = true;
                _rootNode.SetCheckedIds(newValue);
                _isSelfChanged = false;
            }
        }

        void ReadItems()
        {
            _isSelfChanged = true;
            // The checked ids are copied into an array; with no root, Items becomes null.
            this.Items = _rootNode == null ? null : _rootNode.GetCheckedIds().ToArray();
            _isSelfChanged = false;
        }
    }
}
