/*
 * Models one node of the product search tree. Each node carries a title, the local and online
 * statuses it accepts, and child nodes that receive a Parent back-reference when assigned. Filter
 * decides whether a product belongs under the node. TryGetSelectedItem walks the tree to find the
 * selected node, which the manager view model uses as its initial SelectedSearchItem.
 */
using JSON.GTA.Ebay.Entity;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.ViewModel
{
    public class ProductSearchItem : INotifyPropertyChanged
    {
        private ProductSearchItem[] _childNodes;
        private bool _isSelected;

        /// <summary>
        /// Null status lists become empty arrays, so Filter can call Contains without null checks;
        /// a node built without status lists accepts no product. A blank or whitespace title is
        /// rejected.
        /// </summary>
        private ProductSearchItem(
          string title,
          ProductLocalStatus[] localStatusList = null,
          ProductOnLineStatus[] onlineStatusList = null,
          ProductSearchItem[] childNodes = null)
        {
            if (string.IsNullOrWhiteSpace(title))
                throw new ArgumentNullException(nameof(title));
            this.Title = title;
            this.ChildNodes = childNodes;
            if (onlineStatusList == null)
                this.OnlineStatusList = new ProductOnLineStatus[0];
            else
                this.OnlineStatusList = onlineStatusList;
            if (localStatusList == null)
            {
                this.LocalStatusList = new ProductLocalStatus[0];
            }
            else
            {
                this.LocalStatusList = localStatusList;
            }
        }

        public string Title { get; private set; }
        public ProductSearchItem Parent { get; private set; }
        public ProductLocalStatus[] LocalStatusList { get; private set; }
        public ProductOnLineStatus[] OnlineStatusList { get; private set; }

        /// <summary>
        /// Assigning children sets each child's Parent to this node; a null array clears the
        /// children and sets no back-references.
        /// </summary>
        public ProductSearchItem[] ChildNodes
        {
            get
            {
                return this._childNodes;
            }
            protected set
            {
                this._childNodes = value;
                if (this._childNodes == null)
                    return;
                foreach (ProductSearchItem productSearchItem in this._childNodes)
                    productSearchItem.Parent = this;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged == null)
                return;
            this.PropertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, unlike the setters in the
        /// manager view model.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                if (this._isSelected == value)
                    return;
                this._isSelected = value;
                this.OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsLoadDatas { get; private set; }

        /// <summary>
        /// With a blank keyword, a product passes when its site matches, or site is the literal
        /// that matches every site, and both its local status and listing status are in this node's
        /// lists. With a keyword, the same site and status checks apply, and the keyword must also
        /// match one field: the integer SeqID, the exact ItemID, or a case-insensitive substring of
        /// Title or Sku. For example, "12" matches SeqID 12, ItemID "12" or title "Lamp 12W".
        /// </summary>
        public virtual bool Filter(EbayProductBasicInfo value, string keyWord, string site)
        {
            if (string.IsNullOrWhiteSpace(keyWord))
            {
                if ((site == "所有站点" || value.Site == site) && this.LocalStatusList.Contains<ProductLocalStatus>(value.LocalStatus) && this.OnlineStatusList.Contains<ProductOnLineStatus>(value.ListingStatus))
                    return true;
            }
            else if ((site == "所有站点" || value.Site == site) && value != null && (!string.IsNullOrWhiteSpace(keyWord) && this.LocalStatusList.Contains<ProductLocalStatus>(value.LocalStatus)))
            {
                int result = 0;
                if (this.OnlineStatusList.Contains<ProductOnLineStatus>(value.ListingStatus))
                {
                    if (int.TryParse(keyWord, out result) && value.SeqID == result || value.ItemID == keyWord || (value.Title.IndexOf(keyWord, StringComparison.OrdinalIgnoreCase) >= 0 || value.Sku != null && value.Sku.IndexOf(keyWord, StringComparison.OrdinalIgnoreCase) >= 0))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches depth-first in pre-order: a selected node wins over its descendants, and among
        /// children the first selected one in array order is returned.
        /// </summary>
        public bool TryGetSelectedItem(out ProductSearchItem selectedItem)
        {
            if (this.IsSelected)
            {
                selectedItem = this;
                return true;
            }
            if (this.ChildNodes != null)
            {
                foreach (ProductSearchItem productSearchItem in this.ChildNodes)
                {
                    if (productSearchItem.TryGetSelectedItem(out selectedItem))
                        return true;
                }
            }
            selectedItem = (ProductSearchItem)null;
            return false;
        }
    }
}
