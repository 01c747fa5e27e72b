/*
 * Builds a checkable category tree by wrapping every category in a Node, with children created
 * recursively. Every node keeps a reference to the root of its tree. A change to any node's
 * IsChecked raises the root's Checked event, so the tree can be watched through one subscription.
 * GetCheckedIds and SetCheckedIds read and write the checked state of every node below the root,
 * but never the root itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.Controls
{
    /// <summary>
    /// 商品分类树的一个节点（可勾选）；任一节点勾选变化时，根节点的 Checked 事件通知树
    /// </summary>
    public class Node : INotifyPropertyChanged
    {
        private readonly Node _root;
        private bool _isChecked;

        public Node(MgtCategory category)
            : this(category, null)
        {
        }

        private Node(MgtCategory category, Node root)
        {
            Category = category;
            // The public constructor passes null, so the top node becomes its own root; every
            // child is given that same root.
            _root = root ?? this;
            // A null Children array is treated as empty, so leaf categories get an empty Children
            // array.
            Children = (category.Children ?? new MgtCategory[0]).Select(c => new Node(c, _root)).ToArray();
        }

        public MgtCategory Category { get; private set; }

        public string Name
        {
            get { return Category.Name; }
        }

        public Node[] Children { get; private set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                    // Raised on the root even when the root itself changed, and once for each
                    // change, so SetCheckedIds can raise many events.
                    _root.OnChecked();
                }
            }
        }

        /// <summary>
        /// 树中任一节点的勾选变化（只在根节点上引发）
        /// </summary>
        public event EventHandler Checked;

        private void OnChecked()
        {
            var handler = Checked;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private IEnumerable<Node> Descendants()
        {
            // Lazy pre-order traversal that starts with the children, so the node it is called on
            // is never included. It is evaluated again on every call.
            return Children.SelectMany(c => new[] { c }.Concat(c.Descendants()));
        }

        public IEnumerable<int> GetCheckedIds()
        {
            // For a root with child 2, which has child 3, where only 3 is checked, the result is
            // {3}.
            return Descendants().Where(n => n.IsChecked).Select(n => n.Category.CategoryId);
        }

        public void SetCheckedIds(IEnumerable<int> ids)
        {
            // Duplicate ids collapse into the set, and null ids mean an empty set, which unchecks
            // every descendant.
            var set = new HashSet<int>(ids ?? new int[0]);
            foreach (var node in Descendants())
                node.IsChecked = set.Contains(node.Category.CategoryId);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
