/*
 * Turns a set of product items into rows for editing their place-of-production attribute, then
 * writes a chosen attribute back onto every product in a row. The constructor passes the items to
 * Convert through ThreadProxy.Execute. Convert groups the items by CategoryId and keeps each
 * category whose attribute list contains Id 219 as a PlaceProductionEntiy. The IDs of every other
 * item are stored in NonsupportProduct. CallbackMethod clears the wait state and publishes the
 * rows as Data. UpdatePlaceProduction then replaces the AttrId 219 entry in each listed product's
 * system properties with the properties read from that row's BasicAttribute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    public class PlaceProductionViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for the custom PropertyChanged accessors; OnPropertyChanged raises it
        /// only when at least one handler is attached.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// IDs of items that Convert could not place in any row; it replaces the whole list once
        /// per run.
        /// </summary>
        private List<int> _nonsupportProduct;
        public List<int> NonsupportProduct
        {
            get { return _nonsupportProduct; }
            set
            {
                if (_nonsupportProduct != value)
                {
                    _nonsupportProduct = value;
                    OnPropertyChanged("NonsupportProduct");
                }
            }
        }
        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }
        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }
        private ObservableCollection<PlaceProductionEntiy> _data;
        public ObservableCollection<PlaceProductionEntiy> Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public ProductCategory2BLL _categoryBLL;
        public Product _product;

        public PlaceProductionViewModels(AliProductItem[] aliProductItems, OnlineShop currentShop)
        {
            // Both helpers are bound to the shop passed in, and Convert and UpdatePlaceProduction
            // use them later.
            _categoryBLL = ProductCategory2BLL.CreateInstance(currentShop);
            _product = Product.EnsureInstance(currentShop);

            // The wait state is raised before the conversion starts, and only CallbackMethod
            // lowers it again.
            IsWaiting = true;
            WaitMessage = "加载数据中....";

            // Convert returns a List<PlaceProductionEntiy>, which CallbackMethod reads back from
            // obj.Result with a cast.
            ThreadProxy.Execute<AliProductItem[], List<PlaceProductionEntiy>>(Convert, aliProductItems, new Action<ThreadProxyCallbackResult>(CallbackMethod));
        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            // The wait state is cleared before the error check, so the busy indicator ends on
            // failure as well; in that case Data keeps its previous value.
            IsWaiting = false;
            WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            Data = new ObservableCollection<PlaceProductionEntiy>(obj.Result as List<PlaceProductionEntiy>);

        }

        public List<PlaceProductionEntiy> Convert(AliProductItem[] aliProductItems)
        {
            List<PlaceProductionEntiy> placeProductions = new List<PlaceProductionEntiy>();
            List<int> nonsupportProduct = new List<int>();
            // For example, items with CategoryId 5, 5, 0 and 7, where only category 5 has
            // attribute 219, give one row holding the two category-5 IDs; the IDs from categories
            // 0 and 7 go to nonsupportProduct.
            foreach (IGrouping<long, AliProductItem> grouping in aliProductItems.GroupBy(o => o.CategoryId))
            {
                // A CategoryId of zero or below is never looked up, and all of its items count as
                // unsupported.
                if (grouping.Key>0)
                {
                    AliProductAttribute2[] aliAttribute = _categoryBLL.GetProductAttributes(grouping.Key, true, true);
                    // Only categories that offer the attribute with Id 219 become rows; the same
                    // attribute object is stored as the row's BasicAttribute.
                    if (aliAttribute.FirstOrDefault(o => o.Id ==219)!=null)
                    {
                        PlaceProductionEntiy placeProductionEntiy = new PlaceProductionEntiy();
                        placeProductionEntiy.BasicAttribute = aliAttribute.FirstOrDefault(o => o.Id ==219);
                        placeProductionEntiy.CategoryID = grouping.Key;
                        placeProductionEntiy.ProductIDs.AddRange(grouping.Select(o => o.ID).ToArray());
                        // The name is taken from the group's first item; GroupBy never yields an
                        // empty group, so FirstOrDefault is never null here.
                        placeProductionEntiy.CategoryName = grouping.FirstOrDefault().CategoryNameAndId;
                        placeProductions.Add(placeProductionEntiy);
                    }
                    else
                    {
                        nonsupportProduct.AddRange(grouping.Select(o => o.ID).ToArray());
                    }
                }
                else
                {
                    nonsupportProduct.AddRange(grouping.Select(o => o.ID).ToArray());
                }

            }
            // The list is assigned after the loop, so listeners get a single change notification
            // with the complete result.
            NonsupportProduct = nonsupportProduct;
            return placeProductions;
        }

        public bool UpdatePlaceProduction(PlaceProductionEntiy[] placeProductionEntiys)
        {


            foreach (PlaceProductionEntiy placeProductionEntiy in placeProductionEntiys)
            {
                // The properties to write are read once per row and are added to every product in
                // that row.
                IList<AliProductProperty> aliProductProperties = placeProductionEntiy.BasicAttribute.Read();
                // System properties for all of the row's products are fetched in one call;
                // products missing from the dictionary take the else branch below.
                Dictionary<int, ReadOnlyCollection<AliProductProperty>> SysProerties = _product.GetSysProperties(placeProductionEntiy.ProductIDs.ToArray());
                foreach (int Propertie in placeProductionEntiy.ProductIDs)
                {
                    if (SysProerties.ContainsKey(Propertie))
                    {
                        // ToList copies the read-only collection, so the edits below stay on a new
                        // list until it is passed back through UpdateSysPropertiess.
                        List<AliProductProperty> EditorSysProerties = SysProerties.FirstOrDefault(o => o.Key == Propertie).Value.ToList();
                        if (EditorSysProerties.IsEmptyAndGreaterThanZero())
                        {
                            // Only the first entry with AttrId 219 is removed, and the row's
                            // properties are then appended. For example, existing [A, P219]
                            // becomes [A, new properties].
                            if (EditorSysProerties.FirstOrDefault(o => o.AttrId == 219) != null)
                            {
                                EditorSysProerties.Remove(EditorSysProerties.FirstOrDefault(o => o.AttrId == 219));
                            }
                            EditorSysProerties.AddRange(aliProductProperties);
                        }
                        else
                        {
                            // When IsEmptyAndGreaterThanZero returns false, the existing entries
                            // are dropped and the product gets only the row's properties.
                            EditorSysProerties = new List<AliProductProperty>();
                            EditorSysProerties.AddRange(aliProductProperties);
                        }
                        _product.UpdateSysPropertiess(Propertie, EditorSysProerties.AsReadOnly());
                    }
                    else
                    {
                        // A product with no stored system properties gets a new list that holds
                        // just the row's properties.
                        List<AliProductProperty> EditorSysProerties = new List<AliProductProperty>();
                        EditorSysProerties.AddRange(aliProductProperties);
                        _product.UpdateSysPropertiess(Propertie, EditorSysProerties.AsReadOnly());

                    }

                }

            }

            // Every path that completes returns true; an exception thrown by a BLL call propagates
            // to the caller instead.
            return true;
        }

    }



    /// <summary>
    /// One row per supported category: the category, the IDs of its products and the attribute that
    /// UpdatePlaceProduction writes to them.
    /// </summary>
    public class PlaceProductionEntiy : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// CategoryName and CategoryID are plain auto-properties, so changing them raises no
        /// PropertyChanged.
        /// </summary>
        public string CategoryName { get; set; }
        public long CategoryID { get; set; }
        /// <summary>
        /// Starts as an empty list so that Convert can AddRange into it without assigning the
        /// property first.
        /// </summary>
        private List<int> _productIDs = new List<int>();
        public List<int> ProductIDs
        {
            get { return _productIDs; }
            set
            {
                if (_productIDs != value)
                {
                    _productIDs = value;
                    OnPropertyChanged("ProductIDs");
                }
            }
        }

        private AliProductAttribute2 _basicAttribute;
        public AliProductAttribute2 BasicAttribute
        {
            get { return _basicAttribute; }
            set
            {
                if (_basicAttribute != value)
                {
                    _basicAttribute = value;
                    OnPropertyChanged("BasicAttribute");
                }
            }
        }

    }
}
