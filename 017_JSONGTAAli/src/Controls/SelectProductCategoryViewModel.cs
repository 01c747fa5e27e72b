/*
 * View model for a category picker of up to four levels. LoadDatas and RefreshCategory mark the
 * model busy and run a loader on a worker through ThreadProxy; both finish in LoadDatasCallback,
 * which clears the busy state, publishes Categories and re-applies the remembered
 * _selectedCategory. SetSelectedCategoryById walks the tree and fills SelectedItem1 to
 * SelectedItem4, and each of those setters also raises SelectedPath. Changing SelectCategoryType
 * starts a reload unless one is running. The chosen language is written to a text file under the
 * settings folder and read back in the constructor.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace JSON.GTA.Ali.Controls
{
    public class SelectProductCategoryViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once from the shop passed to the constructor; every load, refresh and keyword
        /// search goes through it.
        /// </summary>
        private readonly ProductCategory2BLL _categoryBLL;
        /// <summary>
        /// Backing field for the explicit PropertyChanged accessors; the attribute keeps the
        /// subscriber list out of serialization of this object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private AliProductCategory[] _categories;
        private bool _isWaiting;
        private string _waitMessage;
        private AliProductCategory _selectedItem1;
        private AliProductCategory _selectedItem2;
        private AliProductCategory _selectedItem3;
        private AliProductCategory _selectedItem4;
        /// <summary>
        /// Category the caller asked to select, kept so it can be applied again after an
        /// asynchronous load replaces Categories.
        /// </summary>
        public AliProductCategory _selectedCategory;
        public LanguageSwitcher _selectLanguages;
        /// <summary>
        /// Null until assigned. A null value does not equal CategoryTree, so getCategorys and
        /// refreshCategory then take the shop-category branch.
        /// </summary>
        private CategoryType? _selectCategoryType;

        public SelectProductCategoryViewModel(OnlineShop onlineShop)
        {
            _categoryBLL = ProductCategory2BLL.CreateInstance(onlineShop);
            // Restores the last saved language, or 0 when the file is missing or unreadable.
            _selectLanguages = ReadCategoryLanguagesConfig();
        }

        public void LoadDatas(LanguageSwitcher languageSwitcher)
        {
            // IsWaiting is set before dispatch so the SelectCategoryType setter will not start a
            // second load while this one runs.
            IsWaiting = true;
            WaitMessage = Lang.LoadingDatasMessage;
            ThreadProxy.Execute(getCategorys, languageSwitcher, LoadDatasCallback);
        }

        /// <summary>
        /// Runs on the worker thread. It stores the current category type in settings on every
        /// load, then picks the source list by that type.
        /// </summary>
        private AliProductCategory[] getCategorys(LanguageSwitcher languageSwitcher)
        {
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.SelectCategoryType, SelectCategoryType.ToString());
            if (SelectCategoryType == CategoryType.CategoryTree)
            {
                return _categoryBLL.GetLocalCategoryList(languageSwitcher);
            }
            else
            {
                // Passes false here, where refreshCategory passes true for the same call.
                return _categoryBLL.GetLocalShopCategoryList(languageSwitcher, false);
            }
        }

        /// <summary>
        /// Shared completion for LoadDatas and RefreshCategory. The busy state is cleared first so
        /// the view leaves it on error too; on error a message box is shown and Categories keeps
        /// its old value.
        /// </summary>
        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // A result that is not an AliProductCategory array becomes null here.
            Categories = obj.Result as AliProductCategory[];
            // The new tree holds new objects, so the pending selection is looked up again by ID.
            SetSelectedCategory(_selectedCategory);
        }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public AliProductCategory[] Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                // Reference comparison: assigning the same array instance raises no notification.
                if (_categories != value)
                {
                    _categories = value;
                    OnPropertyChanged("Categories");
                }
            }
        }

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
        /// Raises SelectedPath as well, because that path is built from all four items.
        /// </summary>
        public AliProductCategory SelectedItem1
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

        public AliProductCategory SelectedItem2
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

        public AliProductCategory SelectedItem3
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

        public AliProductCategory SelectedItem4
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
        /// Builds the path from level 1 down, stopping at the first null level. With items 1 and 2
        /// set, 3 null and 4 set, the result is "A &gt;&gt; B" and item 4 is left out.
        /// </summary>
        public string SelectedPath
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                const string separator = " >> ";
                if (SelectedItem1 != null)
                {
                    sb.Append(SelectedItem1.ToString());
                    if (SelectedItem2 != null)
                    {
                        sb.Append(separator);
                        sb.Append(SelectedItem2.ToString());
                        if (SelectedItem3 != null)
                        {
                            sb.Append(separator);
                            sb.Append(SelectedItem3.ToString());
                            if (SelectedItem4 != null)
                            {
                                sb.Append(separator);
                                sb.Append(SelectedItem4.ToString());
                            }
                        }
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Stores the category even when Categories is still null, so LoadDatasCallback can apply
        /// it later. Levels the search does not reach keep their previous items.
        /// </summary>
        public void SetSelectedCategory(AliProductCategory category)
        {
            _selectedCategory = category;
            if (_selectedCategory != null && Categories != null)
            {
                SetSelectedCategoryById(Categories, _selectedCategory.ID, 0);
            }
        }

        /// <summary>
        /// Depth-first search; level is incremented on entry, so top-level categories are level 1.
        /// A category with non-null ChildCategories is never matched by its own ID, only through
        /// its descendants. The match is assigned first, then each ancestor as the recursion
        /// unwinds: a target at depth 3 sets SelectedItem3, then SelectedItem2, then SelectedItem1.
        /// The search stops at the first match.
        /// </summary>
        public bool SetSelectedCategoryById(AliProductCategory[] categoryList, long categoryId, int level)
        {
            level++;
            foreach (var category in categoryList)
            {
                if (category.ChildCategories != null)
                {
                    if (SetSelectedCategoryById(category.ChildCategories, categoryId, level))
                    {
                        SetSelectedCategory(category, level);
                        return true;
                    }
                }
                else if (category.ID == categoryId)
                {
                    SetSelectedCategory(category, level);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Levels outside 1 to 4 are ignored.
        /// </summary>
        private void SetSelectedCategory(AliProductCategory category, int level)
        {
            switch (level)
            {
                case 1:
                    SelectedItem1 = category;
                    break;
                case 2:
                    SelectedItem2 = category;
                    break;
                case 3:
                    SelectedItem3 = category;
                    break;
                case 4:
                    SelectedItem4 = category;
                    break;
            }
        }

        /// <summary>
        /// Returns the deepest non-null item, checking level 4 first; it is null when nothing is
        /// selected.
        /// </summary>
        internal AliProductCategory GetSelectedCategory()
        {
            if (SelectedItem4 != null)
            {
                return SelectedItem4;
            }
            if (SelectedItem3 != null)
            {
                return SelectedItem3;
            }
            if (SelectedItem2 != null)
            {
                return SelectedItem2;
            }
            return SelectedItem1;
        }

        public LanguageSwitcher SelectLanguages
        {
            get
            {
                return _selectLanguages;
            }
            set
            {
                if (_selectLanguages != value)
                {
                    _selectLanguages = value;
                    OnPropertyChanged("SelectLanguages");
                    // Every change is persisted as the enum's text, which
                    // ReadCategoryLanguagesConfig parses back with Enum.TryParse.
                    SaveCategoryLanguagesConfig(value.ToString());
                }
            }
        }

        public CategoryType? SelectCategoryType
        {
            get
            {
                return _selectCategoryType;
            }
            set
            {
                if (_selectCategoryType != value)
                {
                    _selectCategoryType = value;
                    OnPropertyChanged("SelectCategoryType");
                    // While a load is running, no further load is started for this change.
                    if (!IsWaiting)
                    {
                        LoadDatas(SelectLanguages);
                    }
                }
            }
        }

        /// <summary>
        /// Any exception while reading is swallowed; a missing file, an unparsable value or a
        /// failure all yield 0.
        /// </summary>
        public LanguageSwitcher ReadCategoryLanguagesConfig()
        {
            try
            {
                var path = GetCategoryLanguagesFilePath();
                LanguageSwitcher languageConfig;
                if (File.Exists(path) && Enum.TryParse(File.ReadAllText(path), out languageConfig))
                {
                    return languageConfig;
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Unlike the reader, write failures are not caught and reach the caller, here the
        /// SelectLanguages setter.
        /// </summary>
        public void SaveCategoryLanguagesConfig(string languages)
        {
            File.WriteAllText(GetCategoryLanguagesFilePath(), languages);
        }

        private string GetCategoryLanguagesFilePath()
        {
            return Path.Combine(AppUtility.SettingsPath, "Ali.CategoryLanguagesConfig.txt");
        }

        internal void RefreshCategory()
        {
            IsWaiting = true;
            WaitMessage = Formats.RefreshProductCategory;
            // The parent argument is default (null), and refreshCategory does not use it.
            ThreadProxy.Execute<AliProductCategory,AliProductCategory[]>(refreshCategory, default(AliProductCategory), LoadDatasCallback);
        }

        /// <summary>
        /// For the tree type it calls CategoryLoading before reading the local list; otherwise it
        /// requests the shop list with true, where getCategorys passes false.
        /// </summary>
        public AliProductCategory[] refreshCategory(AliProductCategory parentCategory) {
            if (SelectCategoryType == CategoryType.CategoryTree)
            {
                _categoryBLL.CategoryLoading();
                return _categoryBLL.GetLocalCategoryList(SelectLanguages);
            }
            else
            {
                return _categoryBLL.GetLocalShopCategoryList(SelectLanguages, true);
            }
        }

        private string SetRefreshCategoryProgress() {
            // Assigns the refresh message to WaitMessage and returns that same text.
            return WaitMessage = Formats.RefreshProductCategory;
        }

        /// <summary>
        /// Runs synchronously on the calling thread and needs SelectCategoryType to have a value,
        /// since it reads Value.
        /// </summary>
        public AliProductCategory[] searchCategoryKeyword(string keyword) {
            return _categoryBLL.GetLocalCategoryKeyWordList(SelectLanguages, keyword, SelectCategoryType.Value);
        }
    }
}
