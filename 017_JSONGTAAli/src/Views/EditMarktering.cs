/*
 * View model for the batch marketing-image dialog. It holds the Rectangle and Square flags, both
 * ticked at start, along with the Update/Remove choice, the chosen MarketImages and the wait-state
 * fields; each raises PropertyChanged only on a real change. UpdateMarktering, which the window
 * runs through ThreadProxy, walks the products and, for each ticked slot, either copies the chosen
 * image or clears it, saving every product as it goes. The IDataErrorInfo indexer rejects the case
 * where neither slot is ticked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GTA.AliTranslate.SdkModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    public class EditMarktering : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get
            {
                return this._waitMessage;
            }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        public bool Rectangle
        {
            get
            {
                return this._rectangle;
            }
            set
            {
                if (this._rectangle != value)
                {
                    this._rectangle = value;
                    this.OnPropertyChanged("Rectangle");
                }
            }
        }

        public bool Square
        {
            get
            {
                return this._square;
            }
            set
            {
                if (this._square != value)
                {
                    this._square = value;
                    this.OnPropertyChanged("Square");
                    // Square also notifies Rectangle because the validation message is attached to
                    // Rectangle and depends on both flags; without this, unticking Square would
                    // not re-check the Rectangle error.
                    this.OnPropertyChanged("Rectangle");
                }
            }
        }

        private UpdateType _selectUpdateType;
        public UpdateType SelectUpdateType
        {

            get
            {
                return this._selectUpdateType;
            }
            set
            {
                if (this._selectUpdateType != value)
                {
                    this._selectUpdateType = value;
                    this.OnPropertyChanged("SelectUpdateType");
                }
            }

        }
        private ReadOnlyCollection<CommonModel> _marketImages;
        public ReadOnlyCollection<CommonModel> MarketImages
        {
            get
            {
                return this._marketImages;
            }
            set
            {
                // Compares references, so callers assign a new collection to trigger notification;
                // changing an entry's Value in place does not raise MarketImages.
                if (this._marketImages != value)
                {
                    this._marketImages = value;
                    this.OnPropertyChanged("MarketImages");
                }
            }
        }
        public ProductCategory2BLL _categoryBLL;
        public Product _product;
        private bool _rectangle = true;
        private bool _square = true;
        /// <summary>
        /// The shop selects which category and product access objects are created.
        /// </summary>
        public EditMarktering(AliProductItem[] aliProductItems, OnlineShop currentShop)
        {
            this._categoryBLL = ProductCategory2BLL.CreateInstance(currentShop);
            this._product = Product.EnsureInstance(currentShop, false);
        }

        /// <summary>
        /// 营销批量修改
        /// </summary>
        /// <returns></returns>
        public bool UpdateMarktering(List<AliProduct> products)
        {
            foreach (var item in products)
            {
                // Products without image entries get two empty slots, "1" then "2", so the
                // positional writes below (0 long, 1 square) have a target.
                if (!item.MarketImages.IsEmptyAndGreaterThanZero())
                {
                    item.MarketImages = new ReadOnlyCollection<CommonModel>(new CommonModel[]{
                        new CommonModel("1", null),
                        new CommonModel("2", null)
                    });
                }
                // Update copies the view model's chosen value into each ticked slot; with only
                // Square ticked, slot 0 keeps its current image. Remove instead nulls each ticked
                // slot.
                if (SelectUpdateType == UpdateType.Update)
                {
                    if (Square)
                        item.MarketImages[1].Value = MarketImages[1].Value;
                    if (Rectangle)
                        item.MarketImages[0].Value = MarketImages[0].Value;
                }
                else
                {
                    if (Square)
                        item.MarketImages[1].Value = null;
                    if (Rectangle)
                        item.MarketImages[0].Value = null;
                }
                #region 修改
                // Each product is saved as soon as it is changed, so an exception here ends the
                // loop with the earlier products already saved; otherwise the method returns true.
                _product.UpdateBatchMarktering(item.ID, item.MarketImages.ToArray<CommonModel>());
                #endregion
            }

            return true;
        }
        #region 错误信息
        public string Error
        {
            get
            {
                return this.GetError();
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Only the Rectangle column is validated: Rectangle=false with Square=false
                // returns the message, and any other combination returns empty.
                if (columnName == "Rectangle" && !this.Rectangle && !this.Square)
                    return "请至少勾选一项要修改的图片";
                return string.Empty;
            }
        }
        #endregion
    }
}
