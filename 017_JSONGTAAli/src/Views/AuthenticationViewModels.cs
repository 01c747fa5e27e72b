/*
 * Holds the state behind the Authentication window and does its loading and saving. The
 * constructor creates the category and product BLL objects and passes Convert to
 * ThreadProxy.Execute. Convert groups the products by category, keeps each category that has an
 * attribute named 认证 as a PlaceProductionEntiy row and collects the remaining product IDs in
 * NonsupportProduct; CallbackMethod then publishes the rows as Data. UpdatePlaceProduction later
 * merges each row's attribute values into the stored properties of its products. Each bindable
 * property raises PropertyChanged only when the new value differs, compared by reference for
 * objects.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    public class AuthenticationViewModels : INotifyPropertyChanged
    {
        #region Bindable Fields
        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors; NonSerialized keeps
        /// subscribers out of any serialization of this object.
        /// </summary>
        [NonSerialized] private PropertyChangedEventHandler _propertyChanged;

        private List<int> _nonsupportProduct;
        public List<int> NonsupportProduct
        {
            get { return this._nonsupportProduct; }
            set
            {
                // Compared by reference: assigning a new list with the same contents still
                // notifies, while reassigning the same instance does not.
                if (!object.ReferenceEquals(this._nonsupportProduct, value))
                {
                    this._nonsupportProduct = value;
                    this.OnPropertyChanged("NonsupportProduct");
                }
            }
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return this._isWaiting; }
            set
            {
                if ((this._isWaiting != value))
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get { return this._waitMessage; }
            set
            {
                // String != compares contents, so setting an equal string raises nothing.
                if ((this._waitMessage != value))
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        private ObservableCollection<PlaceProductionEntiy> _data;
        public ObservableCollection<PlaceProductionEntiy> Data
        {
            get { return this._data; }
            set
            {
                if (!object.ReferenceEquals(this._data, value))
                {
                    this._data = value;
                    this.OnPropertyChanged("Data");
                }
            }
        }

        private OnlineShop _currentShop;
        public OnlineShop CurrentShop
        {
            get { return this._currentShop; }
            set
            {
                if (!object.ReferenceEquals(this._currentShop, value))
                {
                    this._currentShop = value;
                    this.OnPropertyChanged("CurrentShop");
                }
            }
        }

        /// <summary>
        /// Created in the constructor and used by Convert and UpdatePlaceProduction.
        /// </summary>
        public ProductCategory2BLL _categoryBLL;
        public Product _product;
        #endregion

        #region ，定义INotifyPropertyChanged事件和函数

        // 实现接口 INotifyPropertyChanged  
        /// <summary>
        /// The PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }
        /// <summary>
        /// The OnPropertyChanged function. Raises the PropertyChanged event if needed.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that changed.
        /// </param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raises the event only when at least one handler is attached.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        public AuthenticationViewModels(AliProductItem[] aliProductItems, OnlineShop currentShop)
        {
            CurrentShop = currentShop;
            // Both BLL objects are created before Convert is scheduled, because Convert reads
            // _categoryBLL.
            _categoryBLL = ProductCategory2BLL.CreateInstance(currentShop);
            _product = BLL.Product.EnsureInstance(currentShop, false);
            IsWaiting = true;
            WaitMessage = "加载数据中....";
            ThreadProxy.Execute(Convert, aliProductItems, CallbackMethod);
        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // Convert returns a List<PlaceProductionEntiy>, so the as cast matches; the new
            // ObservableCollection replaces Data and notifies the bound list.
            Data = new ObservableCollection<PlaceProductionEntiy>(obj.Result as List<PlaceProductionEntiy>);

        }

        /// <summary>
        /// Fetches attributes once per CategoryId group. For example, take items with CategoryId 5,
        /// 5, 7 and 0. If category 5 has a 认证 attribute, it yields one row holding both product
        /// IDs. Category 7 has none, so its ID goes to NonsupportProduct. Category 0 goes there as
        /// well, without any lookup, because only keys above zero are queried.
        /// </summary>
        public List<PlaceProductionEntiy> Convert(AliProductItem[] aliProductItems)
        {
            List<PlaceProductionEntiy> Data = new List<PlaceProductionEntiy>();
            List<int> nonsupportProduct = new List<int>();
            foreach (var group in aliProductItems.GroupBy(o => o.CategoryId))
            {
                if (group.Key > 0)
                {
                    AliProductAttribute2[] AliProductAttribute2 = _categoryBLL.GetProductAttributes(group.Key, true, true);

                    if (AliProductAttribute2.FirstOrDefault(o => o.DisplayName == "认证") != null)
                    {
                        PlaceProductionEntiy placeProductionEntiy = new PlaceProductionEntiy();
                        placeProductionEntiy.BasicAttribute = AliProductAttribute2.FirstOrDefault(o => o.DisplayName == "认证");
                        placeProductionEntiy.CategoryID = group.Key;
                        placeProductionEntiy.ProductIDs.AddRange(group.Select(o => o.ID).ToArray());
                        // The row label comes from the first product in the group, which always
                        // exists because GroupBy creates groups only for items it has seen.
                        placeProductionEntiy.CategoryName = group.FirstOrDefault().CategoryNameAndId;
                        Data.Add(placeProductionEntiy);
                    }
                    else
                    {
                        nonsupportProduct.AddRange(group.Select(o => o.ID).ToArray());
                    }
                }
                else
                {
                    nonsupportProduct.AddRange(group.Select(o => o.ID).ToArray());
                }
            }
            // NonsupportProduct is replaced as a whole, so its setter raises a change every time
            // Convert runs.
            NonsupportProduct = nonsupportProduct;
            return Data;
        }

        /// <summary>
        /// Returns true whenever it completes; failures surface only as exceptions thrown by the
        /// calls inside.
        /// </summary>
        public bool UpdatePlaceProduction(PlaceProductionEntiy[] placeProductionEntiys)
        {
            foreach (var item in placeProductionEntiys)
            {
                // The same property list, read from the row's attribute, is applied to every
                // product in the row.
                IList<AliProductProperty> propers = item.BasicAttribute.Read();
                // Stored properties for all of the row's products are fetched in one call and then
                // looked up by product ID.
                var attrItems = _product.GetSysProperties(item.ProductIDs.ToArray());
                foreach (var Propertie in item.ProductIDs)
                {
                    if (attrItems.ContainsKey(Propertie))
                    {
                        var propers2 = attrItems.FirstOrDefault(o => o.Key == Propertie).Value.ToList();

                        if (propers2.IsEmptyAndGreaterThanZero())
                        {
                            // Stored entries with AttrId 348 are dropped before the new ones are
                            // appended. For example, stored AttrIds 2 and 348 plus one property
                            // from Read leave the AttrId 2 entry followed by that property.
                            if (propers2.Where(o => o.AttrId == 348).IsEmptyAndGreaterThanZero())
                            {
                                propers2.RemoveAll(o => o.AttrId == 348);
                            }

                            propers2.AddRange(propers);
                        }
                        else
                        {
                            // An empty stored list is replaced by the new properties alone.
                            propers2 = new List<AliProductProperty>();
                            propers2.AddRange(propers);
                        }

                        _product.UpdateSysPropertiess(Propertie, new ReadOnlyCollection<AliProductProperty>(propers2));

                    }
                    else
                    {
                        // A product with no stored entry gets just the new properties.
                        List<AliProductProperty> properss = new List<AliProductProperty>();
                        properss.AddRange(propers);
                        _product.UpdateSysPropertiess(Propertie, new ReadOnlyCollection<AliProductProperty>(properss));
                    }
                }
            }
            return true;
        }

    }
}
