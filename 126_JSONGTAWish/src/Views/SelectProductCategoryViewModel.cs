/*
 * Backs a four-level product category picker for an online shop. The constructor loads the
 * category tree through ProductCategoryBLL via ThreadProxy, setting IsWaiting and WaitMessage
 * around the call, and LoadDatasCallback stores the result in Categories. A requested category
 * kept in _selectedCategory is resolved by a depth-first search that fills SelectedItem1 to
 * SelectedItem4 from the root down to the match. SelectedPath and GetSelectedCategory read those
 * four slots back. Loads and refreshes share one callback, so the stored selection is reapplied to
 * each new tree.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Formats = JSON.GTA.Ali.BLL.Formats;

namespace JSON.GTA.Wish.Views
{
    public class SelectProductCategoryViewModel : INotifyPropertyChanged
    {
        private readonly ProductCategoryBLL _categoryBLL;

        public SelectProductCategoryViewModel(OnlineShop onlineShop)
        {
            // The BLL must exist before LoadDatas runs, since getCategorys reads it when
            // ThreadProxy invokes it.
            _categoryBLL = ProductCategoryBLL.CreateInstance(onlineShop);
            LoadDatas(false);
        }

        /// <summary>
        /// Sets the waiting state, then hands getCategorys and isRefresh to ThreadProxy.Execute,
        /// with LoadDatasCallback receiving the array and clearing that state; isRefresh goes
        /// straight to GetLocalShopCategoryList.
        /// </summary>
        public void LoadDatas(bool isRefresh)
        {
            this.IsWaiting = true;
            this.WaitMessage = Lang.LoadingDatasMessage;

            ThreadProxy.Execute<bool, ProductCategory[]>(getCategorys, isRefresh, LoadDatasCallback, null);
        }

        private ProductCategory[] getCategorys(bool isRefresh)
        {
            return _categoryBLL.GetLocalShopCategoryList(isRefresh);
        }

        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            // Wait state is cleared before the error check, so a failed load does not leave the
            // view waiting.
            this.IsWaiting = false;
            this.WaitMessage = string.Empty;

            // On error the message is shown, Categories keeps its previous value and the selection
            // is not touched.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            // The as cast leaves Categories null if the result is not a ProductCategory array.
            this.Categories = obj.Result as ProductCategory[];

            // A category passed to SetSelectedCategory before any data arrived was only stored; it
            // is resolved against the new tree here.
            SetSelectedCategory(_selectedCategory);
        }

        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors, excluded from serialization
        /// by the attribute.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        ProductCategory[] _categories;
        public ProductCategory[] Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                if (this._categories != value)
                {
                    this._categories = value;
                    OnPropertyChanged("Categories");
                }
            }
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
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
            get
            {
                return _waitMessage;
            }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// Each of the four level setters also raises SelectedPath, since that property is computed
        /// from all four and has no field of its own.
        /// </summary>
        private ProductCategory _selectedItem1;
        public ProductCategory SelectedItem1
        {
            get
            {
                return _selectedItem1;
            }
            set
            {
                if (_selectedItem1 != value)
                {
                    _selectedItem1 = value;
                    OnPropertyChanged("SelectedItem1");
                    OnPropertyChanged("SelectedPath");
                }
            }
        }

        private ProductCategory _selectedItem2;
        public ProductCategory SelectedItem2
        {
            get
            {
                return _selectedItem2;
            }
            set
            {
                if (_selectedItem2 != value)
                {
                    _selectedItem2 = value;
                    OnPropertyChanged("SelectedItem2");
                    OnPropertyChanged("SelectedPath");
                }
            }
        }

        private ProductCategory _selectedItem3;
        public ProductCategory SelectedItem3
        {
            get
            {
                return _selectedItem3;
            }
            set
            {
                if (_selectedItem3 != value)
                {
                    _selectedItem3 = value;
                    OnPropertyChanged("SelectedItem3");
                    OnPropertyChanged("SelectedPath");
                }
            }
        }

        private ProductCategory _selectedItem4;
        public ProductCategory SelectedItem4
        {
            get
            {
                return _selectedItem4;
            }
            set
            {
                if (_selectedItem4 != value)
                {
                    _selectedItem4 = value;
                    OnPropertyChanged("SelectedItem4");
                    OnPropertyChanged("SelectedPath");
                }
            }
        }

        /// <summary>
        /// Joins the chosen levels with " &gt;&gt; " using each category's ToString and stops at
        /// the first empty level: with Item1 A, Item2 null and Item3 C the result is just A, and
        /// with nothing chosen it is an empty string.
        /// </summary>
        public string SelectedPath
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                string split = " >> ";
                if (SelectedItem1 != null)
                {
                    sb.Append(SelectedItem1.ToString());
                    if (SelectedItem2 != null)
                    {
                        sb.Append(split);
                        sb.Append(SelectedItem2.ToString());
                        if (SelectedItem3 != null)
                        {
                            sb.Append(split);
                            sb.Append(SelectedItem3.ToString());
                            if (SelectedItem4 != null)
                            {
                                sb.Append(split);
                                sb.Append(SelectedItem4.ToString());
                            }
                        }
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Last category requested through the public SetSelectedCategory, kept so
        /// LoadDatasCallback can reapply it after every load.
        /// </summary>
        public ProductCategory _selectedCategory;
        public void SetSelectedCategory(ProductCategory category)
        {
            _selectedCategory = category;
            // Without a loaded tree the category is only stored; a null category leaves the level
            // slots unchanged.
            if (_selectedCategory != null && Categories != null)
            {
                SetSelectedCategoryById(Categories, _selectedCategory.CategoryId, 0);
            }
        }

        /// <summary>
        /// Depth-first search that returns true when categoryId is found under categoryList. level
        /// is incremented on entry, so passing 0 makes the top list level 1. Items with a non-null
        /// Child are searched only through their children and their own id is never compared, so
        /// only items without Child can match. On a hit the leaf is assigned at its level and each
        /// ancestor at its own level as the recursion unwinds: for root R with leaf child S (id 7),
        /// searching 7 sets SelectedItem2 to S, then SelectedItem1 to R.
        /// </summary>
        public bool SetSelectedCategoryById(ProductCategory[] categoryList, long categoryId, int level)
        {
            level++;
            foreach (var item in categoryList)
            {
                if (item.Child != null)
                {
                    bool b = SetSelectedCategoryById(item.Child, categoryId, level);
                    if (b)
                    {
                        SetSelectedCategory(item, level);
                        return true;
                    }
                }
                else if (item.CategoryId == categoryId)
                {
                    SetSelectedCategory(item, level);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a depth to its slot; depths outside 1 to 4 are ignored, so for a match nested
        /// deeper only its ancestors in the first four levels are filled.
        /// </summary>
        private void SetSelectedCategory(ProductCategory category, int level)
        {
            switch (level)
            {
                default:
                    return;
                case 1:
                    this.SelectedItem1 = category;
                    break;
                case 2:
                    this.SelectedItem2 = category;
                    break;
                case 3:
                    this.SelectedItem3 = category;
                    break;
                case 4:
                    this.SelectedItem4 = category;
                    break;
            }
        }

        /// <summary>
        /// Returns the deepest chosen level, checking 4 down to 1, or null when even SelectedItem1
        /// is null.
        /// </summary>
        internal ProductCategory GetSelectedCategory()
        {
            if (SelectedItem4 != null)
                return SelectedItem4;
            if (SelectedItem3 != null)
                return SelectedItem3;
            if (SelectedItem2 != null)
                return SelectedItem2;
            return SelectedItem1;
        }

        /// <summary>
        /// Same flow as LoadDatas with a different wait message and the same callback, but always
        /// forcing a reload through refreshCategory.
        /// </summary>
        internal void RefreshCategory()
        {
            this.IsWaiting = true;
            this.WaitMessage = Formats.RefreshProductCategory;
            ThreadProxy.Execute<ProductCategory, ProductCategory[]>(refreshCategory, null, LoadDatasCallback, null);
        }

        /// <summary>
        /// parentCategory is not read; RefreshCategory passes null for it.
        /// </summary>
        public ProductCategory[] refreshCategory(ProductCategory parentCategory)
        {
            return _categoryBLL.GetLocalShopCategoryList(true);
        }

        /// <summary>
        /// Forwards the keyword to the BLL unchanged and returns its result directly to the caller.
        /// </summary>
        public ProductCategory[] searchCategoryKeyword(string keyword)
        {
            return _categoryBLL.GetLocalCategoryKeyWordList(keyword);
        }
    }
}
