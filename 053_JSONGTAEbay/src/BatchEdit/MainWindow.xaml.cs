/*
 * Runs the eBay batch-edit dialog. A nested view model holds the selected products, the models the
 * user can edit and the queue of action items built from them, and the window's handlers feed that
 * queue. Clicking Add asks the selected model's processor to validate, wraps the model in an
 * ActionItem and queues it. A unique model replaces its earlier entry, and the queue is kept
 * sorted by Orderby. Choosing a site loads the categories its products use, while leading
 * PublishedSite and ProductCategory items in the queue override the site and category lists shown.
 * Execute exposes the ordered queue through the ActionItems dependency property and sets a true
 * DialogResult, after which the caller reads ActionItems and GetProducts.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BatchEdit.Model;
using JSON.GTA.Ebay.BatchEdit.Processor;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ebay.BatchEdit
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="MainWindow"/> class.
		/// </summary>
		/// <param name="shop">The shop.</param>
		/// <param name="products">The selected products.</param>
		public MainWindow(OnlineShop shop, EbayItemBusinessProduct[] products, Func<OnlineShop, SelectImageType, Uri> selectImageUrl)
		{
            // The view model is assigned as DataContext before InitializeComponent, so bindings
            // declared in the XAML resolve against it as soon as the markup loads; the viewModel
            // field keeps a typed reference for the handlers.
            this.DataContext = viewModel = new ViewModel(shop, products, selectImageUrl);
			InitializeComponent();
		}

        #region ViewModel
        /// <summary>
        /// Binding source for the window: it owns the action-item queue and the model list, and
        /// derives the site and category lists the pickers show from the products and from the
        /// items at the head of the queue.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
			public ViewModel(OnlineShop currentShop, EbayItemBusinessProduct[] products, Func<OnlineShop, SelectImageType, Uri> selectImageUrl)
            {
                this.Products = products;

                this.ActionItems = new ObservableCollection<ActionItem>();
                // Changes to this collection raise ProductCategories, because that property's
                // getter depends on the ProductCategory items at the head of the queue.
                this.ActionItems.CollectionChanged += ActionItems_CollectionChanged;

                // Kept in categoryBLL so SetProductCategories can refresh and query category data
                // for the shop.
                categoryBLL = CategoryBLL.EnsureInstances(currentShop);

                EbayBaseDetailsBLL ebayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances(currentShop);
                // PublishedSites reads its site list from BaseData.EbaySiteCountry.
                this.BaseData = ebayBaseDetailsBLL.Data;

                // InitDetail reads Products, so it must run after Products is assigned above.
                this.InitDetail();

                // Models the user can pick from; the picked one becomes SelectedModel, and its
                // processor is what TryCreateActionItem validates.
                this.Models = new IModel[]
                {
                    new ProductCategory(currentShop),
                    new ProductProperties(currentShop),
                    new CustomProperties(),
                    new Subject(),
                    new SubSubject(),
                    new EAN(),
                    new ISBN(),
                    new UPC(),
                    new Images(currentShop, selectImageUrl),
                    new SkuCode(),
                    new ProductPrice(),
                    new ProductQuantity(),
                    new LotNum(),
                    new PackageLength(),
                    new PackageWidth(),
                    new PackageHeight(),
                    new Detail(),
                    new DetailForImage(currentShop,selectImageUrl),
                    new ChargeService(currentShop),
                    new Reservation(),
                    new ReturnProduct(currentShop),
                    new EbayStore(currentShop),
                    new EbayStore2(currentShop),
                    new TermsPayment(currentShop),
                    new ShippingTemplate(currentShop)
                };
            }

            public EbayItemBusinessProduct[] Products
            {
                get;
                private set;
            }

            #region IsWaiting
            bool _isWaiting;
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
                    }
                    // The event is raised even when the value is unchanged, so assigning the same
                    // value still refreshes bindings; the other setters written this way behave
                    // alike.
                    this.OnPropertyChanged("IsWaiting");
                }
            }
            #endregion

            #region Message
            private string _message = lang.LoadData;
            public string Message
            {
                get
                {
                    return _message;
                }
                set
                {
                    if (_message != value)
                    {
                        _message = value;
                    }
                    this.OnPropertyChanged("Message");
                }
            }
            #endregion

            #region ActionItems
            ObservableCollection<ActionItem> _actionItems;
            public ObservableCollection<ActionItem> ActionItems
            {
                get
                {
                    return _actionItems;
                }
                private set
                {
                    if (_actionItems != value)
                    {
                        _actionItems = value;
                    }
                    this.OnPropertyChanged("ActionItems");
                }
            }
            #endregion

            public IModel[] Models
            {
                get;
                private set;
            }

            #region BaseData
            EbayGeteBayDetails _baseData;
            public EbayGeteBayDetails BaseData
            {
                get
                {
                    return _baseData;
                }
                set
                {
                    if (_baseData != value)
                    {
                        _baseData = value;
					}
					this.OnPropertyChanged("BaseData");
				}
            }
            #endregion

            #region SelectedModel
            IModel _selectedModel;
            public IModel SelectedModel
            {
                get
                {
                    return _selectedModel;
				}
                set
                {
                    if (_selectedModel != value)
                    {
                        _selectedModel = value;
					}
					this.OnPropertyChanged("SelectedModel");
				}
            }
            #endregion
            
            #region PublishedSites
            EbaySiteDetails[] _publishedSites;
            public EbaySiteDetails[] PublishedSites
            {
                get
                {
                    // A top PublishedSite item at the head of the queue narrows the list to that
                    // single site.
                    EbaySiteDetails alterProductSite = GetAlterProductSite();
                    if (alterProductSite != null)
                    {
                        return new EbaySiteDetails[] { alterProductSite };
                    }

                    if (_publishedSites == null)
                    {
                        // Computed once and cached: keeps the country entries whose SiteID occurs
                        // among the products' SiteIDs. For example, products on sites 0 and 3
                        // yield those two entries, and later reads reuse this array unless the
                        // setter replaces it.
                        _publishedSites = BaseData.EbaySiteCountry.Where(s => Products.Select(p => p.SiteID).Contains(s.SiteID)).ToArray();
                    }
                    return _publishedSites;
                }
                set
                {
                    if (_publishedSites != value)
                    {
                        _publishedSites = value;
                        this.OnPropertyChanged("PublishedSites");
                    }
                }
            }

            /// <summary>
            /// Only the first queue item is examined, because the loop returns or breaks on its
            /// first pass; AddActionItem puts IsTop items at the front. Null comes back when the
            /// queue is empty, when the first item is not a top PublishedSite, or when its argument
            /// is not EbaySiteDetails.
            /// </summary>
            private EbaySiteDetails GetAlterProductSite()
            {
                if (this.ActionItems != null)
                {
                    foreach (ActionItem item in this.ActionItems)
                    {
                        if (item.Model.IsTop && item.Model is PublishedSite)
                        {
                            return item.Argument as EbaySiteDetails;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                return null;
            }
            #endregion

            #region CurrentlySelectedSites
            int _currentlySelectedSites;
			public int CurrentlySelectedSites
			{
                get
                {
                    return _currentlySelectedSites;
				}
				set
				{
                    if (_currentlySelectedSites != value)
                    {
						_currentlySelectedSites = value;
					}
					// Every assignment, including one with the same id, passes the id to
					// ThreadProxy.Execute to run SetProductCategories, so reselecting a site
					// reloads its categories.
					ThreadProxy.Execute<int>(this.SetProductCategories, value, null);
					this.OnPropertyChanged("CurrentlySelectedSites");
				}
			}

			public void SetCurrentlySelectedSites(int siteId)
			{
				this.CurrentlySelectedSites = siteId;
			}

			/// <summary>
			/// Loads into ProductCategories the categories that the products on siteId use, with
			/// IsWaiting true for the duration.
			/// </summary>
			private void SetProductCategories(int siteId)
            {
                try
                {
                    IsWaiting = true;
                    // Distinct primary category ids of the products on this site. For example,
                    // three products on site 3 with categories "1", "2" and "1" give {"1","2"}.
                    string[] categoryIDs = Products.Where(p=>p.SiteID == siteId).Select(p=>p.PrimaryCategoryId).Distinct().ToArray();
                    // Category data is refreshed only when nothing is held or the held list
                    // belongs to another site. CategorySiteID is a string, so siteId 3 is compared
                    // as "3". This reads the getter, so a leading ProductCategory item for this
                    // site can stand in for the stored list.
                    if (ProductCategories == null || ProductCategories.Length == 0 || ProductCategories[0].CategorySiteID != siteId.ToString())
                    {
                        categoryBLL.RefreCategoryData(siteId);
                    }


                    var items = categoryBLL.UnclassifiedCategory.Where(c => categoryIDs.Contains(c.CategoryID)).ToArray();

                    if (items != null && items.Length > 0)
                    {
                        this.ProductCategories = items;
                    }
                    else
                    {
                        // When the loaded data holds none of the ids, RefreCategoryData is called
                        // again with true as its second argument and the lookup is repeated; the
                        // result is stored even if it is still empty.
                        categoryBLL.RefreCategoryData(siteId, true);
                        items = categoryBLL.UnclassifiedCategory.Where(c => categoryIDs.Contains(c.CategoryID)).ToArray();
                        this.ProductCategories = items;
                    }
                }
                finally
                {
                    // Runs even if loading throws, so the waiting flag cannot stay set.
                    IsWaiting = false;
                }
            }

            #region ProductCategories
            EbayCategoryType[] _productCategories;
            public EbayCategoryType[] ProductCategories
            {
                get
                {
                    EbayCategoryType[] alterProductCategory = GetAlterProductCategory();

                    // Categories chosen in leading ProductCategory action items win; the stored
                    // list is returned only when none of them match the current site.
                    if (alterProductCategory != null && alterProductCategory.Length > 0)
                    {
                        return alterProductCategory;
                    }
                    else
                    {
                        return _productCategories;
                    }
                }
                set
                {
                    if (_productCategories != value)
                    {
                        _productCategories = value;
                        this.OnPropertyChanged("ProductCategories");
                    }
                }
            }

            /// <summary>
            /// Walks the queue from the front and stops at the first item whose model is not
            /// ProductCategory, so only a leading run counts. Items in that run whose argument is
            /// not a ProductCategoryArgument are skipped without ending the walk.
            /// </summary>
            private EbayCategoryType[] GetAlterProductCategory()
            {
                if (this.ActionItems != null)
                {
                    var list = new List<EbayCategoryType>();

                    foreach (ActionItem item in this.ActionItems)
                    {
                        if (item.Model is ProductCategory)
                        {
                            if (item.Argument is ProductCategoryArgument)
                            {
                                list.Add(((ProductCategoryArgument)item.Argument).SelectEbayCategory);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Keeps only the current site's categories: with site 3 selected and items for
                    // sites 0 and 3, only the site-3 category is returned. The result is an empty
                    // array rather than null when nothing matches.
                    return list.Where(c => c.CategorySiteID == this.CurrentlySelectedSites.ToString()).ToArray();
                }
                return null;
            }
            #endregion
            #endregion

            private void ActionItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                this.OnPropertyChanged("ProductCategories");
            }

            #region PropertyArtrNames
            string[] _customPropertyArrtNames;
            public string[] CustomPropertyArrtNames
            {
                get
                {
                    // The getter ignores the backing field and rebuilds the list on every read: it
                    // takes the custom item-specific names across all products, without repeats
                    // and in first-seen order. For example, {"Color"} and {"Color","Size"} give
                    // ["Color","Size"].
                    List<string> names = new List<string>();
                    foreach (EbayItemBusinessProduct item in this.Products)
                    {
                        names.AddRange(item.ItemSpecifics.Where(v => v.IsCustom).Select(v => v.Name));
                    }
                    return names.Distinct().ToArray();
                }
                set
                {
                    if (_customPropertyArrtNames != value)
                    {
                        _customPropertyArrtNames = value;
                        this.OnPropertyChanged("CustomPropertyArrtNames");
                    }
                }
            }
            #endregion

            #region 简易描述中的图像
            ReadOnlyCollection<DetailImageInfo> _imagesInDetail;
            public ReadOnlyCollection<DetailImageInfo> ImagesInDetail
            {
                get
                {
                    return _imagesInDetail;
                }
                private set
                {
                    if (_imagesInDetail != value)
                    {
                        _imagesInDetail = value;
                        this.OnPropertyChanged("ImagesInDetail");
                    }
                }
            }
			/// <summary>
			/// Collects the src attribute value of every tag in every product description, in
			/// product order, into ImagesInDetail.
			/// </summary>
			private void InitDetail()
			{
				IEnumerable<string> details = this.Products.Select(p => p.Description);
				if (details != null)
				{
					var list = new List<DetailImageInfo>();
                    // A lookbehind matches src, at most one whitespace character on each side of
                    // =, and a captured quote; the lazy body then runs up to the same quote. So
                    // src="a.jpg" and src = 'b.png' yield a.jpg and b.png.
                    var regex = new Regex("(?<=src\\s?=\\s?([\"'])).*?(?=\\1)");
					foreach (string detail in details)
					{
                        foreach (Match match in regex.Matches(detail))
                        {
                            list.Add(new DetailImageInfo(match.Value));
                        }
					}
                    this.ImagesInDetail = new ReadOnlyCollection<DetailImageInfo>(list);
				}
			}
            #endregion

            /// <summary>
            /// Queues an item: a unique model replaces its earlier entry, top items go to the front
            /// and others to the end, and then the queue is re-sorted by Orderby.
            /// </summary>
            public void AddActionItem(ActionItem item)
            {
                if (item.Model.IsUnique)
                {
                    // For interface-typed operands, == compares references, so only an item
                    // wrapping the same model instance is replaced.
                    ActionItem existItem = this.ActionItems.FirstOrDefault(i => i.Model == item.Model);
                    if (existItem != null)
                    {
                        this.ActionItems.Remove(existItem);
                    }
                }

                if (item.Model.IsTop)
                {
                    this.ActionItems.Insert(0,item);
                }
                else
                {
                    this.ActionItems.Add(item);
                }

                // OrderBy is stable, so items with equal Orderby keep the order produced above;
                // for example, a top item inserted at index 0 stays ahead of others with the same
                // Orderby. The queue becomes a new collection, and the setter raises ActionItems.
                this.ActionItems = new ObservableCollection<ActionItem>(this.ActionItems.OrderBy(a=>a.Orderby));
            }

            #region INotifyPropertyChanged

            /// <summary>
            /// Keeps the handler delegate out of serialization of the view model.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }
            private void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            #region Resource
            CategoryBLL categoryBLL;
            #endregion

        }
		#endregion

		#region Event
		/// <summary>
		/// Handles the Click event of the Add control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void Add_Click(object sender, RoutedEventArgs e)
		{
            ActionItem item;
            // Passing true makes TryCreateActionItem reset the processor's argument on success and
            // show the processor's error on failure.
            if (this.TryCreateActionItem(out item, true))
            {
                this.viewModel.AddActionItem(item);
            }
		}

        /// <summary>
        /// Tries the create action item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>if created success return true , or return false.</returns>
        private bool TryCreateActionItem(out ActionItem item, bool isReset)
        {
            // The processor selected in the current model decides validity; when it reports
            // HasError, no item is created.
            IProcessor processor = this.viewModel.SelectedModel.GetSelectedProcessor();
            if (!processor.HasError)
            {
                item = new ActionItem(this.viewModel.SelectedModel);

                if (item.Model is PublishedSite)
                {
                    // Orderby 0 for PublishedSite and 1 for ProductCategory places sites ahead of
                    // categories after sorting; other models keep ActionItem's own Orderby.
                    item.Orderby = 0;
                }
                if (item.Model is ProductCategory)
                {
                    item.Orderby = 1;
                }

                if (isReset)
                {
                    // The reset happens after the item is built, so the editor starts from the
                    // default argument for the next entry.
                    processor.ResetArgument();
                }

                return true;
            }
            else
            {
                item = null;
                if (isReset)
                {
                    // The error is shown only when isReset is true; with false, the failure is
                    // reported only through the return value.
                    MessageBoxHelper.ShowMessage(processor.Error);
                }
                return false;
            }
        }
		#endregion

		#region 供外部获得数据的方法
		/// <summary>
		/// Written only by Execute_Click, so the caller can read the final queue after the dialog
		/// ends.
		/// </summary>
		public static readonly DependencyProperty ActionItemsProperty = DependencyProperty.Register("ActionItems", typeof(IEnumerable<ActionItem>), typeof(MainWindow), new UIPropertyMetadata(null));
		public IEnumerable<ActionItem> ActionItems
		{
            get { return (IEnumerable<ActionItem>)GetValue(ActionItemsProperty); }
			private set { SetValue(ActionItemsProperty, value); }
		}

		public IEnumerable<EbayItemBusinessProduct> GetProducts()
		{
            return this.viewModel.Products;
		}
        #endregion
    
        #region Toolbar buttons
        private void Save_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Execute_Click(object sender, RoutedEventArgs e)
        {
            if (this.viewModel.ActionItems.Count>0)
            {
				// OrderBy is deferred, so the sorting runs when the caller enumerates, over the
				// collection instance the view model holds at this moment. A true DialogResult
				// ends a ShowDialog call with that result.
				this.ActionItems = this.viewModel.ActionItems.OrderBy(i=>i.Orderby);
                this.DialogResult = true;
			}
			else
			{
                // With an empty queue the window stays open and only a message is shown.
                MessageBoxHelper.ShowMessage(lang.NoActionItemsOrNoSelectProductMessage);
			}
        }
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(lang.ConfirmClearAllActionItem))
            {
                // Clear raises CollectionChanged, which makes bindings re-read ProductCategories.
                this.viewModel.ActionItems.Clear();
            }
        }

        private void SelectSite_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null, for example when the combo box's list is emptied; no
            // reload is started then.
            if (((ComboBox)sender).SelectedItem != null)
            {
                this.viewModel.CurrentlySelectedSites = ((EbaySiteDetails)((ComboBox)sender).SelectedItem).SiteID;
            }
        }
        #endregion

        public void OnWaitingChanged(bool bl)
        {
            // Lets the window's owner toggle the view model's busy indicator.
            this.viewModel.IsWaiting = bl;
        }

        #region ViewModel
        private ViewModel viewModel;
        #endregion
    }

  
}
