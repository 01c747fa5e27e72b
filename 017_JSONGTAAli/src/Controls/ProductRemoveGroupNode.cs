/*
 * Wraps an AliProductGroup as a tree node for a selectable group list. Each child group becomes a
 * child node with the same owner, built recursively. IsDisplay and IsSelected raise
 * PropertyChanged and then report the node to the owner view model through OnSelectedChanged. Both
 * do this only when the value actually changes.
 */
namespace JSON.GTA.Ali.Controls
{
    using JSON.GTA.Ali.Entity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    internal class ProductRemoveGroupNode : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized can only mark fields, which is why the event uses this backing field with
        /// explicit add and remove accessors.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private bool _isDisplay;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged = (PropertyChangedEventHandler) Delegate.Combine(this._propertyChanged, value);
            }
            remove
            {
                this._propertyChanged = (PropertyChangedEventHandler) Delegate.Remove(this._propertyChanged, value);
            }
        }

        /// <summary>
        /// Owner must be non-null before IsDisplay is set at the end. Children are built before
        /// their parent sets IsDisplay, so a group with two children notifies the owner three
        /// times: both children first, then the parent.
        /// </summary>
        public ProductRemoveGroupNode(ProductRemoveGroupViewModel owner, AliProductGroup group)
        {
            this.Owner = owner;
            this.Group = group;
            // A group without child groups leaves Children null; HasChildren treats null and empty
            // alike.
            if ((group.ChildGroups != null) && (group.ChildGroups.Count > 0))
            {
                List<ProductRemoveGroupNode> list = new List<ProductRemoveGroupNode>(group.ChildGroups.Count);
                foreach (AliProductGroup group2 in group.ChildGroups)
                {
                    list.Add(new ProductRemoveGroupNode(this.Owner, group2));
                }
                this.Children = new ReadOnlyCollection<ProductRemoveGroupNode>(list);
            }
            this.IsDisplay = true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ReadOnlyCollection<ProductRemoveGroupNode> Children { get; private set; }

        public AliProductGroup Group { get; private set; }

        public bool HasChildren
        {
            get
            {
                return ((this.Children != null) && (this.Children.Count > 0));
            }
        }

        public bool IsDisplay
        {
            get
            {
                return this._isDisplay;
            }
            set
            {
                if (this._isDisplay != value)
                {
                    this._isDisplay = value;
                    this.OnPropertyChanged("IsDisplay");
                    // The owner is told after the property notification, so handlers there see the
                    // new value.
                    this.Owner.OnSelectedChanged(this);
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                    this.Owner.OnSelectedChanged(this);
                }
            }
        }

        public ProductRemoveGroupViewModel Owner { get; private set; }
    }
}
