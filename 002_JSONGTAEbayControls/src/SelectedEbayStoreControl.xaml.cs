/*
 * A WPF user control that lets the user choose an eBay store category and writes its ID into the
 * StoreCategoryID dependency property. Clicking the button passes GetStoreDetails, the site ID and
 * OpenStoreCategory to ThreadProxy.Execute. GetStoreDetails fetches store details through the
 * ProductViewModel created in the constructor and raises MyWaitingChanged around the call.
 * OpenStoreCategory then either shows the error message or opens the store-category dialog.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Views;

namespace JSON.GTA.Ebay.Controls
{
    /// <summary>
    /// Interaction logic for SelectedEbayStoreControl.xaml
    /// </summary>
    public partial class SelectedEbayStoreControl : System.Windows.Controls.UserControl
    {
        public SelectedEbayStoreControl()
        {
            InitializeComponent();
            // Each control gets its own view model, which GetStoreDetails uses. The public setter
            // lets a host replace it.
            ViewModel = new ProductViewModel();
        }
        #region StoreCategoryID
        /// <summary>
        /// 获取或设置 店铺分类 ID 的值。
        /// </summary>
        /// <value>店铺分类 ID。</value>
        public long? StoreCategoryID
        {
            get { return (long?)GetValue(StoreCategoryIDProperty); }
            set { SetValue(StoreCategoryIDProperty, value); }
        }
        public static readonly DependencyProperty StoreCategoryIDProperty =
            DependencyProperty.Register("StoreCategoryID", typeof(long?), typeof(SelectedEbayStoreControl),
            new PropertyMetadata(null));
        #endregion

        public int?  SiteId
        {
            get { return (int?)GetValue(SiteIdProperty); }
            set { SetValue(SiteIdProperty, value); }
        }
        public static readonly DependencyProperty SiteIdProperty =
            DependencyProperty.Register("SiteId", typeof(int?), typeof(SelectedEbayStoreControl), new PropertyMetadata(null)); 


        #region IsWaiting事件
        public delegate void IsWaitingChanged(bool bl);
        public event IsWaitingChanged MyWaitingChanged
        {
            add
            {
                _myWaitingChanged += value;
            }
            remove
            {
                _myWaitingChanged -= value;
            }
        }
        /// <summary>
        /// This backing delegate for MyWaitingChanged is public, so callers can also assign it
        /// directly.
        /// </summary>
        public IsWaitingChanged _myWaitingChanged;
        private void WaitingChanged(bool bl)
        {
            if (_myWaitingChanged != null)
            {
                _myWaitingChanged(bl);
            }
        }
        #endregion

        public ProductViewModel ViewModel { get; set; }
        private void BtnStoreCategory_Click(object sender, RoutedEventArgs e)
        {
            ExecuteStoreCategory();

        }
        private void ExecuteStoreCategory()
        {
            // A null SiteId is sent as site 0.
            ThreadProxy.Execute<int, JSON.GTA.Ebay.Entity.EbayStoreDetails>(GetStoreDetails, SiteId==null?  0 : SiteId.Value, OpenStoreCategory);
        }
        private EbayStoreDetails GetStoreDetails(int siteId)
        {
            try
            {
                // The finally block resets the waiting flag whether the request returns or throws.
                WaitingChanged(true);
                return ViewModel.GetStoreDetails(siteId);
            }
            finally
            {
                WaitingChanged(false);
            }
        }
        /// <summary>
        /// Receives the outcome of GetStoreDetails. On an error only its message is shown,
        /// otherwise the modal dialog opens.
        /// </summary>
        public void OpenStoreCategory(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                SelectStoreCategory dialog = new SelectStoreCategory();
                dialog.ShowDialog();
                // A null OutputSelectedItem leaves StoreCategoryID as it was. Otherwise the chosen
                // category's ID is stored through the property setter.
                if (dialog.OutputSelectedItem != null)
                {
                    StoreCategoryID = dialog.OutputSelectedItem.CategoryID;
                }
            }
        }



    }
}
