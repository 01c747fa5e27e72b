/*
 * Shows a print preview for a set of wish invoices using a report template file. Execute validates
 * its inputs through the private constructor and calls Start. The base class then reads the
 * template and builds DataSource off the calling thread, and calls Callback. Callback builds a
 * modal window around a PrintPreview, adds sender and shop menu items, fills in the shop and
 * sender parameters, and loads the report file with DataSource. The menu handlers re-apply
 * parameters after their dialogs close, and the preview's Authentication event is answered from
 * the order license flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Wish.Entity;
using System.IO;
using JSON.GTA.Entity;
using System.Windows.Media;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls.Print;
using JSON.GTA.BLL;
using JSON.GTA.Wish.Views;
using Image = System.Windows.Controls.Image;

namespace JSON.GTA.Wish.Print
{
    internal class PrintHelper : Helper
    {
        private ReportTemplate _template;
        private WishInvoice[] _datas;
        private Window _owner;

        /// <summary>
        /// The base constructor runs first, so a null shop is reported before datas, template or
        /// owner are checked.
        /// </summary>
        private PrintHelper(WishInvoice[] datas, ReportTemplate template, OnlineShop currentShop, Window owner, Action<string> setMessage, Action callback)
            : base(currentShop, callback, setMessage)
        {
            if (datas == null)
            {
                throw new ArgumentNullException("datas");
            }

            if (template == null)
            {
                throw new ArgumentNullException("template");
            }

            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            _datas = datas;
            _template = template;
            _owner = owner;
        }

        private void shopSetter_Click(object sender, RoutedEventArgs e)
        {
            // Each menu item's Tag holds the PrintPreview it belongs to. Callback sets it, and
            // this is how these handlers find the preview.
            MenuItem current = (MenuItem)sender;

            ShopOption so = new ShopOption(CurrentShop);
            so.Owner = Window.GetWindow(current);
            // Parameters are re-applied and the preview refreshed only when the shop dialog
            // returns true.
            if (so.ShowDialog() == true)
            {
                PrintPreview pp = current.Tag as PrintPreview;
                base.SetShopParameters((key, value) => { pp.SetParameterValue(key, value); });
                pp.Refresh();
            }
        }

        private void senderSetter_Click(object sender, RoutedEventArgs e)
        {
            MenuItem current = (MenuItem)sender;

            // Unlike the shop setter, this re-reads the sender parameters and refreshes the
            // preview whatever the dialog result was.
            SenderSetter.ShowDialog(Window.GetWindow(current));

            PrintPreview pp = current.Tag as PrintPreview;
            base.SetSenderParameters((key, value) => { pp.SetParameterValue(key, value); });
            pp.Refresh();
        }

        private void printPreview_Authentication(object sender, AuthenticationEventArgs e)
        {
            // The preview asks through this event whether it may be used. The answer comes from
            // the OrderBLL created for the current shop.
            e.IsUsable = base.OrderBLL.IsLicense;
        }

        protected override void Callback()
        {
            // This runs from the base completion handler once DataSource has been built.
            PrintPreview pp = new PrintPreview();

            BaseWindow bw = new BaseWindow
            {
                ShowInTaskbar = false,
                Width = 800,
                Height = 600,
                WindowState = WindowState.Maximized,
                Title = String.Format(Lang.PrintPreviewTitle, CurrentShop.Nickname),
                Content = pp
            };
            pp.Authentication += printPreview_Authentication;
            bw.Owner = _owner;

            MenuItem senderSetter = new MenuItem();
            senderSetter.Header = Lang.SenderSetterHeader;
            senderSetter.Icon = new Image { Source = _owner.TryFindResource("Images_Tool_People") as ImageSource };
            senderSetter.Tag = pp;
            senderSetter.Click += new RoutedEventHandler(senderSetter_Click);
            pp.AddMenuItem(senderSetter);

            MenuItem shopSetter = new MenuItem();
            shopSetter.Header = Lang.ShopSetterHeader;
            shopSetter.Icon = new Image { Source = _owner.TryFindResource("Images_Tool_Shop") as ImageSource };
            shopSetter.Tag = pp;
            shopSetter.Click += new RoutedEventHandler(shopSetter_Click);
            pp.AddMenuItem(shopSetter);

            SetShopParameters((key, value) => { pp.SetParameterValue(key, value); });
            SetSenderParameters((key, value) => { pp.SetParameterValue(key, value); });

            // Parameters are set before Initialize. The report is loaded from the template's file
            // path together with the DataSource built in the background.
            pp.Initialize(this._template.ReportFile, base.DataSource);

            // ShowDialog blocks until the preview window closes. The preview is disposed
            // afterwards, and only after that does the base class dispose DataSource.
            bw.ShowDialog();

            pp.Dispose();
            pp = null;
        }

        protected override IEnumerable<WishInvoice> GetPrintDatas()
        {
            return _datas;
        }

        protected override string GetTemplateString()
        {
            // This is called on the worker thread, so a missing or unreadable file surfaces as the
            // worker's error in the completion handler.
            return File.ReadAllText(_template.ReportFile);
        }

        public static void Execute(WishInvoice[] datas, ReportTemplate template, OnlineShop currentShop, Window owner, Action<string> setMessage, Action callback)
        {
            // The instance is not returned to the caller. Completion is signalled only through
            // callback, which runs after the instance has disposed itself.
            new PrintHelper(datas, template, currentShop, owner, setMessage, callback).Start();
        }
    }
}
