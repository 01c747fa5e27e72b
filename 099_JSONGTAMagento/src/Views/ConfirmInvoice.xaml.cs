/*
 * The modal invoice dialog collects a quantity for each order item and a comment, then submits
 * them through MgtOrderBll.Invoice off the UI thread via ThreadProxy. The only way in is the
 * static ShowDialog. It checks its arguments, builds the window through the private constructor
 * and shows it modally. It returns true only when the invoice call finished without error, because
 * the completion callback sets DialogResult just in that case.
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
    /// ConfirmInvoice.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmInvoice : BaseWindow
    {
        /// <summary>
        /// The constructor is private so that ShowDialog's null checks on order.Info and Items
        /// always run before Items is read here.
        /// </summary>
        private ConfirmInvoice(MgtOrder order)
        {
            InitializeComponent();

            // The business object is tied to whichever shop is current when the dialog opens.
            _bll = MgtOrderBll.CreateInstance(AppContext.CurrentShop);
            _order = order;
            items.Items = order.Info.Items;
        }
        private MgtOrder _order;
        private MgtOrderBll _bll;
        #region 事件处理

        private void ConfirmInvoice_Click(object sender, RoutedEventArgs e)
        {
            if (items.HasError)
            {
                MessageBoxHelper.ShowMessage(lang.RequiredFieldsNotFilledIn);
                return;
            }

            // At least one item must have a positive quantity; if every quantity is 0, the dialog
            // shows a message and submits nothing.
            if (items.ModifyDatas.FirstOrDefault(tmp => tmp.Quantity > 0) == null)
            {
                MessageBoxHelper.ShowMessage(lang.InvoiceQuantityNotEmpty);
                return;
            }

            // The progress bar is hidden again in the completion callback on both the success path
            // and the error path.
            progressBar.IsShow = true;

            // The increment id, the ModifyDatas array and the comment text are read here, before
            // the background call starts, and passed in as arguments.
            ThreadProxy.Execute<string, MgtOrderItemModify[], string>(
                (incrementId, datas,comment) =>
                {
                    _bll.Invoice(incrementId, datas, comment);
                },
                _order.IncrementId,items.ModifyDatas, content.Text,
                result =>
                {
                    progressBar.IsShow = false;

                    // On error, the exception is handed to ExceptionProcessor and DialogResult is
                    // left unset, so the dialog stays open for another try or Cancel.
                    if (result.HasError)
                    {
                        ExceptionProcessor.Process(result.Error);
                        return;
                    }
                    else
                    {
                        // Setting DialogResult closes the modal window and makes
                        // invoice.ShowDialog return true.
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

            // A missing Info or Items is reported as ArgumentOutOfRangeException rather than
            // ArgumentNullException.
            if (order.Info == null || order.Info.Items == null)
                throw new ArgumentOutOfRangeException("order");

            if (owner == null)
                throw new ArgumentNullException("owner");

            ConfirmInvoice invoice = new ConfirmInvoice(order);
            invoice.Owner = owner;
            bool result = false;
            bool? invokeResult = invoice.ShowDialog();
            // Only an explicit true counts; false, or null from a window closed without a result,
            // makes the method return false.
            if (invokeResult == true && invokeResult != null)
            {
                result = true;
            }

            invoice = null;

            return result;
        }
}
}
