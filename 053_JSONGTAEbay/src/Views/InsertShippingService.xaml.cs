using System;
using System.Windows;
using System.Windows.Input;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// InsertShippingService.xaml 的交互逻辑
    /// </summary>
    public partial class InsertShippingService : BaseWindow
    {
        private readonly OrderBLL _bll;

        /// <summary>
        ///     物流信息
        /// </summary>
        public EbayShippingDetails ShippingDetails { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="InsertShippingService" /> class.
        /// </summary>
        public InsertShippingService()
        {
            InitializeComponent();
            _bll = OrderBLL.CreateInstance(AppContext.CurrentShop);
        }

        /// <summary>
        /// Handles the Click event of the OK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            InsertOrUpdateShipping();
        }

        /// <summary>
        /// Inserts the or update shipping.
        /// </summary>
        private void InsertOrUpdateShipping()
        {
            // A blank or whitespace-only name closes the dialog with false and adds nothing.
            if (txtServiceName.Text != null && txtServiceName.Text.Trim() != "")
            {
                var shippingDetails = new EbayShippingDetails
                {
                    ShippingServiceName = txtServiceName.Text.Trim(),
                    ShippingAlias = txtServiceAlias.Text.Trim()
                };

                // This always adds a new entry; a preset ShippingDetails only fills the fields and
                // is not updated.
                _bll.AddEbayShippingType(shippingDetails);
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }

        /// <summary>
        /// Handles the Click event of the Cancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Handles the Loaded event of the BaseWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ShippingDetails must be set before the window loads for its values to appear.
            if (ShippingDetails != null)
            {
                this.txtServiceName.Text = ShippingDetails.ShippingServiceName;
                this.txtServiceAlias.Text = ShippingDetails.ShippingAlias;
            }
        }

        private void OK_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Bound to key-up in both boxes, so pressing Enter in either one submits, just as OK
            // does.
            if (e.Key == Key.Return)
            {
                InsertOrUpdateShipping();
            }
        }
    }
}
