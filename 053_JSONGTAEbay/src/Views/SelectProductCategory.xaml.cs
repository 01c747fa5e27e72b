/*
 * Code-behind for four WPF dialogs used in eBay listing work: a cascading picker for an eBay
 * product category, a multi-select shipping-service picker, a cascading picker for a store's own
 * categories, and a window that manages shipping templates. Both category pickers read their
 * choice from a fixed row of list boxes, left to right, and take the last collected entry as the
 * chosen leaf. Slow operations such as refreshing categories, store details or shipping data,
 * building a product view model, or deleting a shipping type go through ThreadProxy.Execute; where
 * a callback is passed, it reports any error in a message box.
 */
namespace JSON.GTA.Ebay.Views
{
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Ebay.Entity;
    using JSON.GTA.Ebay.ViewModel;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    public partial class SelectProductCategory : BaseWindow
    {

        /// <summary>
        /// Backing store for the chosen category path, ordered from the top-level category down to
        /// the deepest selected one; UpdateSelectedItems rebuilds it on every selection change.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
    DependencyProperty.Register("SelectedItems",
        typeof(EbayCategoryType[]), typeof(SelectProductCategory), new UIPropertyMetadata(null));

        public EbayCategoryType[] SelectedItems
        {
            get { return (EbayCategoryType[])GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }


        /// <summary>
        /// Set only by Select_Click, to the last element of SelectedItems, which is the deepest
        /// selected category.
        /// </summary>
        public EbayCategoryType OutputSelectedItem { get; set; }

        /// <summary>
        /// DataContext is set before InitializeComponent so bindings see CategoryBLL at once;
        /// UpdateSelectedItems runs afterwards because it reads the list boxes that
        /// InitializeComponent creates. isAddProduct decides whether Select opens the add-product
        /// window or just returns a dialog result.
        /// </summary>
        public SelectProductCategory(EbayItemBusinessProduct product, bool isAddProduct)
        {
            this.AddModel = new AddProductViewModel(product);
            this.isAddProduct = isAddProduct;
            this.NewProduct = product;

            this.DataContext = AddModel.CategoryBLL;
            this.InitializeComponent();
            UpdateSelectedItems();
        }


        /// <summary>
        /// 新产品
        /// </summary>
        public EbayItemBusinessProduct NewProduct { get; set; }


        /// <summary>
        /// Does nothing when no category is selected. In add mode it copies the chosen category's
        /// ID and name into NewProduct, marks it NeverPublished, fills location, postal code,
        /// PayPal email, payment methods and country from AddModel.GetLastInput(), then builds the
        /// product view model on a worker thread and continues in OpenAddWindow. Otherwise it sets
        /// DialogResult to true and closes. Example: selections [A, B, C] give OutputSelectedItem
        /// C.
        /// </summary>
        private void Select_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItems == null || SelectedItems.Length == 0)
                return;
            OutputSelectedItem = SelectedItems[SelectedItems.Length - 1];
            if (isAddProduct)
            {
                if (OutputSelectedItem != null)
                {
                    NewProduct.PrimaryCategoryId = OutputSelectedItem.CategoryID;
                    NewProduct.PrimaryCategoryName = OutputSelectedItem.CategoryName;
                    NewProduct.LocalStatus = ProductLocalStatus.NeverPublished;
                    var basicInfo = AddModel.GetLastInput();
                    NewProduct.Location = basicInfo.Location;
                    NewProduct.PostalCode = basicInfo.PostCode;
                    NewProduct.PayPalEmailAddress = basicInfo.PaypalEmail;
                    NewProduct.PaymentMethods = basicInfo.PaymentMethods;
                    NewProduct.Country = basicInfo.Country;
                    ThreadProxy.Execute<EbayItemBusinessProduct, EbayItemBusinessProduct>(AddModel.GetProductViewModel,
                 NewProduct, OpenAddWindow);
                }
              
            }
            else
            {
                DialogResult = true;
                this.Close();
            }

        }

        /// <summary>
        /// On error the message is shown and this window stays open so the user can retry; on
        /// success this window closes first and AddProduct is shown with the product returned by
        /// GetProductViewModel.
        /// </summary>
        private void OpenAddWindow(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            var win = new AddProduct((EbayItemBusinessProduct)result.Result);
            this.Close();
            win.Show();
        }

        private void Category_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateSelectedItems();
        }

        /// <summary>
        /// Walks the six boxes in order and stops at the first one whose selection is not an
        /// EbayCategoryType or that is not Visible, so selections in deeper boxes after a gap or a
        /// hidden box are ignored. Example: Category0 and Category1 selected and Category2
        /// collapsed gives a two-item array. Before initialization the array is left untouched.
        /// </summary>
        private void UpdateSelectedItems()
        {
            if (IsInitialized)
            {
                var listBoxes = new ListBox[]
                {
                    Category0,Category1,Category2,Category3,Category4,Category5
                };

                var list = new List<EbayCategoryType>();
                foreach (var item in listBoxes)
                {
                    if (item.SelectedItem is EbayCategoryType && item.Visibility == Visibility.Visible)
                    {
                        list.Add(item.SelectedItem as EbayCategoryType);
                    }
                    else
                        break;
                }
                SelectedItems = list.ToArray();
            }

        }




        private void Category_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the error message of a failed background call; does nothing on success.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        /// Runs RefreCategoryData on a worker thread for the product's SiteID, or for site 0 when
        /// NewProduct is null; no callback is passed.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute<int, bool>(AddModel.RefreCategoryData,NewProduct == null ? 0 : NewProduct.SiteID, true);
        }


        
        /// <summary>
        /// Assigns only when the value differs; no change notification is raised.
        /// </summary>
        public AddProductViewModel AddModel
        {
            get { return _addModel; }
            set
            {
                if (_addModel != value)
                {
                    _addModel = value;
                }
            }
        }
        
        private bool isAddProduct;
        private AddProductViewModel _addModel;

        /// <summary>
        /// Finds the typed category ID and its ancestors, sorts them by CategoryLevel so the root
        /// comes first, and selects each one in the box for its depth; every selection raises
        /// SelectionChanged, which updates SelectedItems. Example: the ID of a level-3 category
        /// yields [level 1, level 2, level 3] selected in Category0 to Category2. An unknown ID
        /// leaves all boxes as they were.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            var id = this.txtSearchID.Text;
            var list = new List<EbayCategoryType>();
            SearchCategory(id, ref list);
            list = list.OrderBy(ls => ls.CategoryLevel).ToList();
            var listBoxes = new ListBox[] { Category0, Category1, Category2, Category3, Category4, Category5 };

            for (int i = 0; i < list.Count; i++)
            {
                listBoxes[i].SelectedItem = list[i];
            }
        }

        /// <summary>
        /// Scans UnclassifiedCategory for entries whose CategoryID equals id. A match that is not
        /// level 1 is added and the search recurses on its CategoryParentID; a level-1 match is
        /// added and ends that branch. Every matching entry is added, so duplicate IDs add more
        /// than one item.
        /// </summary>
        private void SearchCategory(string id, ref List<EbayCategoryType> lsCat)
        {
            foreach (var item in _addModel.CategoryBLL.UnclassifiedCategory)
            {
                if (item.CategoryID == id)
                {
                    if (item.CategoryLevel != 1)
                    {
                        lsCat.Add(item);
                        SearchCategory(item.CategoryParentID, ref lsCat);
                    }
                    else
                        lsCat.Add(item);
                }
            }
        }

       
    }
}

namespace JSON.GTA.Ebay.Views
{
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Ebay.BLL;
    using JSON.GTA.Ebay.Entity;
    using JSON.GTA.Ebay.ViewModel;
    using JSON.GTA.Ebay.Views;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using AppContext = JSON.GTA.AppContext;
    using lang = JSON.GTA.Ebay.lang;

    public partial class SelectShippingType : BaseWindow
    {
        /// <summary>
        /// Order business object for the current shop; it is also the window's DataContext and
        /// performs shipping removal and refresh.
        /// </summary>
        private readonly OrderBLL _bll;
        public SelectShippingType()
        {
            this.InitializeComponent();
            this.DataContext = _bll = OrderBLL.CreateInstance(AppContext.CurrentShop);
        }


        /// <summary>
        /// Builds a new list from the list box's current selection on every read.
        /// </summary>
        public List<EbayShippingDetails> ShippingTypeList
        {
            get { return shippingList.SelectedItems.Cast<EbayShippingDetails>().ToList(); }
        }

        /// <summary>
        /// Requires at least one selected shipping service; setting DialogResult to true closes the
        /// dialog.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (shippingList.SelectedItems.Count <= 0)
            {
                MessageBoxHelper.ShowDialogMessage(lang.MustSelectedShippingType);
                return;
            }
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            return;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ShowSelect();
        }

        /// <summary>
        /// Clears the selection and reselects every entry in ShippingBLL.Instance.Datas whose
        /// IsChecked is set. It runs on load and after the insert and edit dialogs close, so the
        /// selection follows the current IsChecked values.
        /// </summary>
        private void ShowSelect()
        {
            shippingList.SelectedItems.Clear();
            foreach (var item in ShippingBLL.Instance.Datas)
            {
                if(item.IsChecked)
                    shippingList.SelectedItems.Add(item);
            }
            shippingList.IsEnabled = true;
        }

        private void InsertShipping_Click(object sender, RoutedEventArgs e)
        {
            // Opens the editor empty for a new shipping service, then reapplies the selection.
            InsertShippingService service = new InsertShippingService();
            service.ShowDialog();
            ShowSelect();
        }

        /// <summary>
        /// The shipping entry comes from the clicked hyperlink's CommandParameter and is handed to
        /// the editor through ShippingDetails.
        /// </summary>
        private void UpdateShipp_Click(object sender, RoutedEventArgs e)
        {
            var item = (e.Source as Hyperlink).CommandParameter as EbayShippingDetails;
                InsertShippingService service = new InsertShippingService();
                service.ShippingDetails = item;
                service.ShowDialog();
                ShowSelect();
        }

        /// <summary>
        /// Asks for confirmation using the service name, then removes the entry on a worker thread;
        /// errors are reported by DefaultCallback.
        /// </summary>
        private void DeleteShipping_Click(object sender, RoutedEventArgs e)
        {
            var item = (e.Source as Hyperlink).CommandParameter as EbayShippingDetails;
            if (MessageBoxHelper.Confirm(string.Format(Confirms.DeleteSelectedShippingFormat,item.ShippingServiceName)))
            {
                ThreadProxy.Execute<EbayShippingDetails>(_bll.RemoveEbayShippingType, item,DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        /// Downloads shipping details on a worker thread only after the user confirms.
        /// </summary>
        private void RefreshShippingTypes_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.DownLoadShippingDetails))
            {
                ThreadProxy.Execute(_bll.RefreshShipping, DefaultCallback);
            }
        }

        /// <summary>
        /// Turns the vertical wheel into horizontal scrolling of the first ScrollViewer inside the
        /// list: a positive Delta (wheel forward) scrolls one line left, any other value one line
        /// right. Nothing happens when no ScrollViewer is found.
        /// </summary>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer st = null;
            st = FindVisualChild<ScrollViewer>(sender as ItemsControl);
            if (e.Delta > 0 && st!=null)
            {
                st.LineLeft();
            }
            else if (st != null)
                st.LineRight();
        }

        /// <summary>
        /// Depth-first search of the visual tree: each child is tested before its own children are
        /// searched, and the first match is returned. Returns null for a null root or when nothing
        /// matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj)where T:DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
    }
}

namespace JSON.GTA.Ebay.Views
{
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Ebay.Entity;
    using JSON.GTA.Ebay.ViewModel;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    public partial class SelectStoreCategory : BaseWindow
    {

        /// <summary>
        /// Same path-of-selections property as in the product category picker, but for store
        /// categories and four levels.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
    DependencyProperty.Register("SelectedItems",
        typeof(CustomCategory[]), typeof(SelectStoreCategory), new PropertyMetadata(null));

        public CustomCategory[] SelectedItems
        {
            get { return (CustomCategory[])GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public CustomCategory OutputSelectedItem { get; set; }
        private ProductViewModel ProductViewModel { get; set; }
        /// <summary>
        /// Uses the shared ProductViewModel.thisViewModel instance as the data source, so store
        /// categories come from that view model.
        /// </summary>
        public SelectStoreCategory()
        {
            this.ProductViewModel = ProductViewModel.thisViewModel;
            this.DataContext = this.ProductViewModel;
            this.InitializeComponent();
            UpdateSelectedItems();
        }

        /// <summary>
        /// Same rule as the product picker over four boxes: collection stops at the first box with
        /// no CustomCategory selected or that is not Visible.
        /// </summary>
        private void UpdateSelectedItems()
        {
            if (IsInitialized)
            {
                var listBoxes = new ListBox[]
                {
                    Category0,Category1,Category2,Category3
                };

                var list = new List<CustomCategory>();
                foreach (var item in listBoxes)
                {
                    if (item.SelectedItem is CustomCategory && item.Visibility == Visibility.Visible)
                    {
                        list.Add(item.SelectedItem as CustomCategory);
                    }
                    else
                        break;
                }

                SelectedItems = list.ToArray();
            }

        }
        private void Category_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateSelectedItems();
        }
        private void Category_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Closes without setting DialogResult; the only result is OutputSelectedItem, which is not
        /// set on Cancel or when nothing is selected.
        /// </summary>
        private void Select_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItems == null || SelectedItems.Length == 0)
                return;

            OutputSelectedItem = SelectedItems[SelectedItems.Length - 1];
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Reloads store details on a worker thread; no callback is passed.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute(ProductViewModel.RefreshStoreDetails);
        }


    }
}

namespace JSON.GTA.Ebay.Views
{
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Ebay.BLL;
    using JSON.GTA.Ebay.Entity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using JSON.GTA.ViewModel;
    using JSON.GTA.Ebay.ViewModel;

    public partial class ShippingManage : BaseWindow
    {
        /// <summary>
        /// Business object for the shop passed to the constructor; its ShippingTemplateData is the
        /// window's data source and it deletes templates.
        /// </summary>
        private ProductBLL _productBLL = null;
        public ShippingManage(OnlineShop currentShop)
        {
            this.InitializeComponent();

            this.CurrentShop = currentShop;
            this._productBLL = ProductBLL.CreateInstance(currentShop);

            DataContext = _productBLL.ShippingTemplateData;
        }

        private OnlineShop CurrentShop { get; set; }


        /// <summary>
        /// The user first picks a site in SelectCountry, owned by this window; only if that dialog
        /// returns true is a new template for the chosen site opened in the editor.
        /// </summary>
        private void New_Click(object sender, RoutedEventArgs e)
        {
            var win = new SelectCountry(false, CurrentShop);
            win.Owner = Window.GetWindow(this);
            if (win.ShowDialog() == true)
            {
                new AddShippingTemplate(new ShipPingTemplate(win.selectSite)).ShowDialog();
            }

        }

        /// <summary>
        /// The template comes from the clicked hyperlink's Tag; a missing or wrong-typed Tag does
        /// nothing. The editor gets a modify title built from lang.ModifyTemplate.
        /// </summary>
        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            ShipPingTemplate model = (e.OriginalSource as Hyperlink).Tag as ShipPingTemplate;
            if (model != null)
            {
                new AddShippingTemplate(model) { Title = string.Format(lang.ModifyTemplate, "运输") }.ShowDialog();

            }
        }

        /// <summary>
        /// Confirmation comes first; only then is the template read from the hyperlink's Tag and
        /// deleted directly on the UI thread.
        /// </summary>
        private void Delete_MyClick(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.ConfirmYesNo(lang.DeleteConfirm, Window.GetWindow(this)))
            {
                ShipPingTemplate model = (e.OriginalSource as Hyperlink).Tag as ShipPingTemplate;
                _productBLL.DeleteShipPingTemplate(model);
            }
        }
    }
}
