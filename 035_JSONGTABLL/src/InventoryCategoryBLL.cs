/*
 * Holds one shared instance with the inventory category list for UI binding, loaded from the
 * inventory API client and kept in step after each add, edit or delete. Each change calls the API
 * first and then updates the local ObservableCollection through the thread-aware extension
 * methods. After an add or edit it swaps in a new collection sorted by Sort and raises
 * PropertyChanged for Categories. Categories stays null until GetCategories has run, and the
 * static lookups return empty results until then.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using JSON.GTA.API.Contract;
using System.ComponentModel;
namespace JSON.GTA.BLL
{
    /// <summary>
    /// 库存管理：库存商品类目BLL
    /// </summary>
    public class InventoryCategoryBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Built during type initialization; the private constructor obtains the API client.
        /// </summary>
        private static InventoryCategoryBLL _current = new InventoryCategoryBLL();

        public static InventoryCategoryBLL Current { get { return _current; } }

        private readonly InventoryClient _client;

        ObservableCollection<Category> _categories;

        Category _selectCategory;

        private InventoryCategoryBLL()
        {
            _client = ApiClient.GetInventoryClient();

        }

        public void GetCategories()
        {
            var cates = this._client.GetCategoryList();
            // Sorted ascending by Sort; with nullable ints, categories without a Sort come first.
            this.Categories = new ObservableCollection<Category>(cates.OrderBy(p => p.Sort));
        }

       public Category[] GetCategoriesList()
        {
          return _client.GetCategoryList();
        }

        public void AddCategory(string categoryName, int? sort)
        {
            try {
                var id = this._client.AddCategory(categoryName, sort);
                // The API's new id is used for the local entry; the collection is then rebuilt
                // sorted, so bindings see the new instance only through the PropertyChanged event.
                this.Categories.AddForThread(new Category(id, categoryName) { Sort=sort});
                this.Categories = new ObservableCollection<Category>(this.Categories.OrderBy(p => p.Sort));
            }
            catch(Exception ex) {
              
                throw ex;
            }
        }

        public void EditCategory(int categoryId, string categoryName, int? sort)
        {
            this._client.UpdateCategory(categoryId, categoryName, sort);
            // Compare tells the extension which entry is the same category: equal Id, with a null
            // never matching.
            this.Categories.InsertOrReplaceForThread(new Category(categoryId, categoryName) { Sort = sort }, Compare);
            this.Categories = new ObservableCollection<Category>(this.Categories.OrderBy(p => p.Sort));
        }
        private bool Compare(Category category1, Category category2) {
            if (category1 == null || category2 == null)
                return false;

            return category1.Id == category2.Id;
        }

        public void DelCategory(int categoryId)
        {
            this._client.DelCategory(categoryId);
            // No re-sort is needed, since removing an entry keeps the remaining order.
            this.Categories.RemoveForThread(c => c.Id == categoryId);
        }

        /// <summary>
        /// Reads only the cached list and never calls the API; gives false and an empty name when
        /// the list is not loaded or the id is absent.
        /// </summary>
        public static bool TryGetCategory(int categoryId, out string categoryName)
        {
            if (Current.Categories != null)
            {
                var category = Current.Categories.FirstOrDefault(p => p.Id == categoryId);
                if (category != null)
                {
                    categoryName = category.Name;
                    return true;
                }
            }

            categoryName = string.Empty;
            return false;
        }

        /// <summary>
        /// Same lookup as TryGetCategory, but an empty string covers both the not-loaded and the
        /// not-found case.
        /// </summary>
        public static string GetCategory(int categoryId)
        {
            if (Current.Categories != null)
            {
                var category = Current.Categories.FirstOrDefault(p => p.Id == categoryId);
                if (category != null)
                    return category.Name;
            }
            return string.Empty;
        }

        public ObservableCollection<Category> Categories
        {
            get { return this._categories; }
            private set
            {
                // Reference comparison, so assigning the same collection again raises no event.
                if (this._categories != value)
                {
                    this._categories = value;
                    this.OnPropertyChanged("Categories");
                }
            }
        }

        public Category SelectCategory
        {
            get { return this._selectCategory; }
            set
            {
                if (this._selectCategory != value)
                {
                    this._selectCategory = value;
                    this.OnPropertyChanged("SelectCategory");
                }
            }
        }

        /// <summary>
        /// Keeps subscribed handlers out of serialization of this object.
        /// </summary>
        [field: NonSerialized()]
        private PropertyChangedEventHandler _propertyChanged;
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
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
