using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Plugins.BatchEdit.Model;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;

using JSON.GTA.BatchEditBase;
using SelectImageType = JSON.GTA.Entity.SelectImageType;
namespace JSON.GTA.Ebay.Plugins.BatchEdit
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
        public static readonly DependencyProperty ActionItemsProperty =
            DependencyProperty.Register("ActionItems", typeof(IEnumerable<ActionItem>), typeof(MainWindow),
                new UIPropertyMetadata(null));

        private ViewModel viewModel;
        public MainWindow(ONLINE_SHOP shop, EbayItemBusinessProduct[] products, Func<JSON.GTA.Entity.ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
        {
            // The view model must exist before InitializeComponent so that bindings resolve
            // against it while the XAML loads.
            DataContext = viewModel = new ViewModel(shop, products, selectImageUrl);
            InitializeComponent();
        }
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            ActionItem item;
            if (TryCreateActionItem(out item, true))
            {
                viewModel.AddActionItem(item);
            }
        }
        /// <summary>
        /// Builds a queue item from the selected model when its processor reports no error. isReset
        /// also decides whether the processor argument is reset on success and whether the error is
        /// shown on failure.
        /// </summary>
        private bool TryCreateActionItem(out ActionItem item, bool isReset)
        {
            var processor = viewModel.SelectedModel.GetSelectedProcessor();
            if (!processor.HasError)
            {
                item = new ActionItem(viewModel.SelectedModel);
                // PublishedSite items get 0 and ProductCategory items get 1; all other items keep
                // the Orderby that ActionItem assigns.
                if (item.Model is PublishedSite)
                    item.Orderby = 0;
                if (item.Model is ProductCategory)
                    item.Orderby = 1;
                if (isReset)
                    processor.ResetArgument();
                return true;
            }
            else
            {
                item = null;
                if (isReset)
                    MessageBoxHelper.ShowMessage(processor.Error);
                return false;
            }
        }
        public IEnumerable<EbayItemBusinessProduct> GetProducts()
        {
            return viewModel.Products;
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
          
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
        }
        public IEnumerable<ActionItem> ActionItems { get { return (IEnumerable<ActionItem>)GetValue(ActionItemsProperty); } private set { SetValue(ActionItemsProperty, value); } }
        private void Execute_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.ActionItems.Count > 0)
            {
                // The queue is sorted by Orderby before it is handed out, so site edits (0) run
                // before category edits (1) and before all others; OrderBy is stable, so items
                // with equal Orderby keep their queue order.
                ActionItems = viewModel.ActionItems.OrderBy(i => i.Orderby);
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoActionItemsOrNoSelectProductMessage);
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(lang.ConfirmClearAllActionItem))
            {
                viewModel.ActionItems.Clear();
            }
        }
        private void SelectSite_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedItem != null)
                viewModel.CurrentlySelectedSites = ((EbaySiteDetails)((ComboBox)sender).SelectedItem).SiteID;

        }
        public void OnWaitingChanged(bool bl)
        {
            viewModel.IsWaiting = bl;
        }
        private class ViewModel : INotifyPropertyChanged
        {
            private CategoryBLL categoryBLL;
            private bool _isWaiting = false;
            private string _message = lang.LoadData;
            private ObservableCollection<ActionItem> _actionItems;
            private EbayGeteBayDetails _baseData;
            private IModel _selectedModel;
            private EbaySiteDetails[] _publishedSites;
            private int _currentlySelectedSites;
            private EbayCategoryType[] _productCategories;
            private string[] _customPropertyArrtNames;
            private ReadOnlyCollection<DetailImageInfo> _imagesInDetail;

            public ViewModel(ONLINE_SHOP currentShop, EbayItemBusinessProduct[] products, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
            {
                Products = products;
                ActionItems = new ObservableCollection<ActionItem>();
                ActionItems.CollectionChanged += ActionItems_CollectionChanged;
                categoryBLL = CategoryBLL.EnsureInstances((OnlineShop)currentShop);
                EbayBaseDetailsBLL baseDataBLL = EbayBaseDetailsBLL.EnsureInstances((OnlineShop)currentShop);
                BaseData = baseDataBLL.Data;
                InitDetail();
                Models = new IModel[]{
                    new ProductCategory(currentShop),
                    new ProductProperties(currentShop),
                    new CustomProperties(),
                    new Subject(),
                    new SubSubject(),
                    new Images(currentShop,selectImageUrl),
                    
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
                    new ShippingTemplate(currentShop),
                };
            }
            public EbayItemBusinessProduct[] Products { get; private set; }
            /// <summary>
            /// PropertyChanged is raised on every set, even when the value does not change.
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                        _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
            public string Message
            {
                get { return _message; }
                set
                {
                    if (_message != value)
                        _message = value;
                    OnPropertyChanged("Message");
                }
            }
            public ObservableCollection<ActionItem> ActionItems
            {
                get { return _actionItems; }
                private set
                {
                    if (_actionItems != value)
                        _actionItems = value;
                    OnPropertyChanged("ActionItems");
                }
            }
            public IModel[] Models { get; private set; }
            public EbayGeteBayDetails BaseData
            {
                get { return _baseData; }
                set
                {
                    if (_baseData != value)
                        _baseData = value;
                    OnPropertyChanged("BaseData");
                }
            }
            public IModel SelectedModel
            {
                get { return _selectedModel; }
                set
                {
                    if (_selectedModel != value)
                        _selectedModel = value;
                    OnPropertyChanged("SelectedModel");
                }
            }
            /// <summary>
            /// When a PublishedSite edit leads the queue, the list holds only that one site.
            /// </summary>
            public EbaySiteDetails[] PublishedSites
            {
                get
                {
                    EbaySiteDetails site;
                    site = GetAlterProductSite();

                    if (site != null)
                    {
                        return new EbaySiteDetails[] { site };
                    }
                    else
                    {
                        if (_publishedSites == null)
                            _publishedSites = BaseData.EbaySiteCountry.Where(s => this.Products.Select(p => p.SiteID).Contains(s.SiteID)).ToArray();
                        return _publishedSites;
                    }
                }
                set
                {
                    if (_publishedSites != value)
                    {
                        _publishedSites = value;
                        OnPropertyChanged("PublishedSites");
                    }
                }
            }

            /// <summary>
            /// Returns the site chosen by a queued PublishedSite edit, or null. When it is not
            /// null, PublishedSites offers only that site instead of the sites of the products.
            /// </summary>
            private EbaySiteDetails GetAlterProductSite()
            {
                var client = ActionItems;
                if (client != null)
                {
                    foreach (var i in client)
                    {
                        // Only the first queued item is examined: a PublishedSite item counts only
                        // when it is at the front, because the loop returns or breaks on the first
                        // element.
                        if (i.Model.IsTop && i.Model is JSON.GTA.Ebay.Plugins.BatchEdit.Model.PublishedSite)
                        {
                            return i.Argument as EbaySiteDetails;
                        }
                        else
                            break;
                    }
                }
                return null;
            }
            public int CurrentlySelectedSites
            {
                get { return _currentlySelectedSites; }
                // The category reload and the notification run even when the value is unchanged,
                // so choosing the same site again reloads its categories.
                set
                {
                    if (_currentlySelectedSites != value)
                        _currentlySelectedSites = value;

                    ThreadProxy.Execute<int>(SetProductCategories, value, null, null);
                    OnPropertyChanged("CurrentlySelectedSites");
                }
            }
            public void SetCurrentlySelectedSites(int siteId)
            {
                this.CurrentlySelectedSites = siteId;
            }
            /// <summary>
            /// Runs through ThreadProxy from the CurrentlySelectedSites setter. IsWaiting is set
            /// for the whole load and cleared in finally, so a failed load does not leave the
            /// waiting state on.
            /// </summary>
            private void SetProductCategories(int siteId)
            {
                EbayCategoryType[] temp;
                try
                {
                    IsWaiting = true;
                    // Only categories that the products listed on this site already use are
                    // offered. For example, three products on the site in categories A, A and B
                    // give {A, B}.
                    string[] categoryIDs = this.Products
                        .Where(p => p.SiteID == siteId)
                        .Select(p => p.PrimaryCategoryId).Distinct().ToArray();

                    // The category data is refreshed only when the cached list is empty or belongs
                    // to another site. If the lookup after that finds nothing, a second refresh is
                    // forced with true and its result is stored even when it is empty.
                    if (ProductCategories == null || ProductCategories.Length == 0 || ProductCategories[0].CategorySiteID != siteId.ToString())
                        categoryBLL.RefreCategoryData(siteId, false);
                    temp = categoryBLL.UnclassifiedCategory.Where(c => categoryIDs.Contains(c.CategoryID)).ToArray();
                    if (temp != null && temp.Length > 0)
                        ProductCategories = temp;
                    else
                    {
                        categoryBLL.RefreCategoryData(siteId, true);

                        temp = categoryBLL.UnclassifiedCategory.Where(c => categoryIDs.Contains(c.CategoryID)).ToArray();
                        ProductCategories = temp;
                    }
                }
                finally
                {
                    IsWaiting = false;
                }
            }
            public EbayCategoryType[] ProductCategories
            {
                get
                {
                    var client = GetAlterProductCategory();
                    if (client != null && client.Length > 0)
                    {
                        return client;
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


                        OnPropertyChanged("ProductCategories");
                    }
                }
            }
            /// <summary>
            /// Collects the categories chosen by ProductCategory edits at the front of the queue,
            /// stopping at the first item of another kind, and keeps only those that match the
            /// current site. An empty result makes ProductCategories fall back to the loaded list.
            /// </summary>
            private EbayCategoryType[] GetAlterProductCategory()
            {
                EbayCategoryType[] categories;
                if (ActionItems != null)
                {
                    var client = new List<EbayCategoryType>();
                    foreach (var i in ActionItems)
                    {
                        if (i.Model is JSON.GTA.Ebay.Plugins.BatchEdit.Model.ProductCategory)
                        {
                            if (i.Argument is ProductCategoryArgument)
                                client.Add(((ProductCategoryArgument)i.Argument).SelectEbayCategory);
                        }
                        else
                            break;
                    }
                    // The current site is an int while CategorySiteID is compared as a string, so
                    // both sides are compared in text form.
                    categories = client.Where(c => c.CategorySiteID == this.CurrentlySelectedSites.ToString()).ToArray();
                }
                else
                    categories = null;
                return categories;
            }

            /// <summary>
            /// ProductCategories depends on the queued items, so every change to the queue raises
            /// its change notification.
            /// </summary>
            void ActionItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                OnPropertyChanged("ProductCategories");
            }
            /// <summary>
            /// Computed on each read as the distinct names of custom item specifics across all
            /// products; the value stored by the setter is never returned.
            /// </summary>
            public string[] CustomPropertyArrtNames
            {
                get
                {
                    var client = new List<string>();


                    foreach (var i in Products)
                    {
                        client.AddRange(i.ItemSpecifics.Where(v => v.IsCustom)
                            .Select(v => v.Name));
                    }

                    return client.Distinct().ToArray();
                }
                set
                {
                    if (_customPropertyArrtNames != value)
                    {
                        _customPropertyArrtNames = value;


                        OnPropertyChanged("CustomPropertyArrtNames");
                    }
                }
            }
            public ReadOnlyCollection<DetailImageInfo> ImagesInDetail
            {
                get { return _imagesInDetail; }
                private set
                {
                    if (_imagesInDetail != value)
                    {
                        _imagesInDetail = value;
                        OnPropertyChanged("ImagesInDetail");
                    }
                }
            }
            /// <summary>
            /// Gathers every image address found in the product descriptions, skipping null or
            /// empty ones. Addresses that appear in several products stay duplicated.
            /// </summary>
            private void InitDetail()
            {
                IEnumerable<string> descriptions = Products.Select(p => p.Description);
                if (descriptions != null)
                {
                    List<DetailImageInfo> client = new List<DetailImageInfo>();
                    foreach (string description in descriptions)
                    {
                        if (string.IsNullOrEmpty(description))
                            continue;
                        // Takes the value of each src attribute, quoted with ' or ", allowing at
                        // most one space around the equals sign. For example src = "a.jpg" yields
                        // a.jpg; an unquoted src is not matched.
                        MatchCollection srcPlugs = new Regex("(?<=src\\s?=\\s?([\"'])).*?(?=\\1)").Matches(description);

                        foreach (var i in srcPlugs)
                            client.Add(new DetailImageInfo(i.ToString(), 1));
                    }
                    var imageInDetail = new ReadOnlyCollection<DetailImageInfo>(client);
                    ImagesInDetail = imageInDetail;
                }
            }
            /// <summary>
            /// Unique models keep only one queued item, so a new one replaces the old one. Top
            /// models go to the front, but the sort by Orderby that follows decides the final
            /// position.
            /// </summary>
            public void AddActionItem(ActionItem item)
            {
                if (item.Model.IsUnique)
                {
                    ActionItem subItem = ActionItems.FirstOrDefault(i => i.Model == item.Model);
                    if (subItem != null)
                    {
                        ActionItems.Remove(subItem);
                    }
                }
                if (item.Model.IsTop)
                {
                    ActionItems.Insert(0, item);
                }
                else
                {
                    ActionItems.Add(item);
                }
                // The queue is rebuilt sorted by Orderby, which replaces the collection instance;
                // the handler must be attached again to the new instance, or later Add, Remove or
                // Clear calls would stop raising ProductCategories changes.
                ActionItems = new ObservableCollection<ActionItem>(ActionItems.OrderBy(a => a.Orderby));
                ActionItems.CollectionChanged += ActionItems_CollectionChanged;
            }
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                }
            }
        }





    }


}
