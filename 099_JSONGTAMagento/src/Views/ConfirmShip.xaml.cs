/*
 * The modal shipment dialog collects item quantities, tracking entries and a comment, then submits
 * them through MgtOrderBll.Ship off the UI thread via ThreadProxy. The constructor prefills one
 * tracking entry per package on the order. It also shows a warning when the order still has an
 * amount due. The static ShowDialog checks its arguments, shows the window modally and returns
 * true only when the ship call succeeded. The completion callback is the only place that sets
 * DialogResult to true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.ServiceLocation;
using JSON.GTA.Entity;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.Views
{
    /// <summary>
    /// ConfirmShip.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmShip : BaseWindow
    {
        /// <summary>
        /// This constructor is reached only through ShowDialog, which guarantees that Info and
        /// Items are not null. ShowDialog does not check PackageList, so it must be non-null for
        /// the loop below.
        /// </summary>
        private ConfirmShip(MgtOrder order)
        {
            InitializeComponent();

            _bll = MgtOrderBll.CreateInstance(AppContext.CurrentShop);
            _order = order;
            items.Items = order.Info.Items;
            // Each package becomes a track whose Title is the package's ShippingWay and whose
            // TrackingNumber is copied as is. Further tracks can be added in the track editor.
            foreach (var n in _order.Info.PackageList)
            {
                addOrderTrack.AddTrack(new MgtOrderTrackInfo() { Title = n.ShippingWay,TrackingNumber=n.TrackingNumber } );
            }
            // For example, a TotalDue of 25 fills the warning format with 25. A TotalDue of 0 or
            // less clears the message.
            if (order.TotalDue>0)
            {
                message.Text = string.Format(lang.ShippingWarningMessageFormat, order.TotalDue);
            }
            else
            {
                message.Text = string.Empty;
            }
        }
        private MgtOrder _order;
        private MgtOrderBll _bll;
        #region 事件处理

        private void ConfirmShip_Click(object sender, RoutedEventArgs e)
        {
            // Both the item quantities and the tracking entries must pass their own validation
            // before anything is sent.
            if (items.HasError || addOrderTrack.HasError)
            {
                MessageBoxHelper.ShowMessage(lang.RequiredFieldsNotFilledIn);
                return;
            }

            // As in the invoice dialog, at least one positive quantity is required; this dialog
            // reuses the invoice wording for that message.
            if (items.ModifyDatas.FirstOrDefault(tmp => tmp.Quantity > 0) == null)
            {
                MessageBoxHelper.ShowMessage(lang.InvoiceQuantityNotEmpty);
                return;
            }

            progressBar.IsShow = true;

            // The Tracks array is captured here, alongside the item data and the comment, so the
            // background call receives the tracks as they were when OK was clicked.
            ThreadProxy.Execute<string, MgtOrderItemModify[],MgtOrderTrackInfo[], string>(
                (incrementId, datas, tracks, comment) =>
                {
                    _bll.Ship(incrementId, datas, tracks, comment);
                },
                _order.IncrementId, items.ModifyDatas, addOrderTrack.Tracks, content.Text,
                result =>
                {
                    progressBar.IsShow = false;

                    // A failed ship call leaves the dialog open with its entries intact, after
                    // ExceptionProcessor has handled the error.
                    if (result.HasError)
                    {
                        ExceptionProcessor.Process(result.Error);
                        return;
                    }
                    else
                    {
                        // Setting DialogResult closes the window and is what makes ShowDialog
                        // report success.
                        base.DialogResult = true;
                    }
                });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
        }

        #endregion

        public static bool ShowDialog(MgtOrder order, Window owner)
        {
            if (order == null)
                throw new ArgumentNullException("order");

            if (order.Info == null || order.Info.Items == null)
                throw new ArgumentOutOfRangeException("order");

            if (owner == null)
                throw new ArgumentNullException("owner");

            ConfirmShip invoice = new ConfirmShip(order);
            invoice.Owner = owner;
            bool result = false;
            bool? invokeResult = invoice.ShowDialog();
            // Only an explicit true from the window maps to true; false or null map to false.
            if (invokeResult == true && invokeResult != null)
            {
                result = true;
            }

            invoice = null;

            return result;
        }
    }
}
