/*
 * Prints a set of DHInvoice records through a report template in a maximized preview window.
 * Execute runs the argument checks in the constructor and then calls the inherited Start. The
 * overrides supply the invoices, the template text and, in Callback, the preview window itself.
 * The preview gets two extra menu items for editing sender and shop settings. Each of them
 * reapplies its parameters and refreshes the preview, which it reaches through the menu item's
 * Tag.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Controls.Print;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.DHGate.Views;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.DHGate.Print
{
    class PrintHelper : Helper
    {
        private ReportTemplate _template;
        private DHInvoice[] _datas;
        private Window _owner;

        /// <summary>
        /// Data, template and owner are all required and fail fast with ArgumentNullException; the
        /// shop, callback and message action go to the base class unchecked here.
        /// </summary>
        private PrintHelper(DHInvoice[] datas, ReportTemplate template, OnlineShop currentShop, Window owner, Action<string> setMessage, Action callback)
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
            this._datas = datas;
            this._template = template;
            this._owner = owner;
        }

        private void shopSetter_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            // Shop parameters are reapplied and the preview refreshed only when the options dialog
            // is confirmed.
            if (new ShopOption(this.CurrentShop) { Owner = Window.GetWindow(item) }.ShowDialog() == true)
            {
                PrintPreview preview = item.Tag as PrintPreview;
                this.SetShopParameters(preview.SetParameterValue);
                preview.Refresh();
            }
        }

        private void senderSetter_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            // Unlike the shop setter, the dialog's result is ignored, so parameters are reapplied
            // and the preview refreshed even after a cancel.
            ControlLibrary.SenderSetter.ShowDialog(Window.GetWindow(item));
            PrintPreview preview = item.Tag as PrintPreview;
            this.SetSenderParameters(preview.SetParameterValue);
            preview.Refresh();
        }

        private void printPreview_Authentication(object sender, JSON.GTA.Controls.Print.AuthenticationEventArgs e)
        {
            // Whether the preview can be used depends on the verification result for the basic
            // service module.
            e.IsUsable = VerifyHelper.Verify(Modules.BasicService, false, true);
        }

        protected override void Callback()
        {
            PrintPreview preview = new PrintPreview();

            BaseWindow window = new BaseWindow()
            {
                ShowInTaskbar = false,
                Width = 800.0,
                Height = 600.0,
                WindowState = WindowState.Maximized,
                Title = string.Format(Lang.PrintPreviewTitle, this.CurrentShop.Nickname),
                Content = preview,
            };
            preview.Authentication += new EventHandler<JSON.GTA.Controls.Print.AuthenticationEventArgs>(this.printPreview_Authentication);
            window.Owner = this._owner;
            MenuItem sitem = new MenuItem();
            sitem.Header = Lang.SenderSetterHeader;
            // The icon is looked up from the owner's resources; if the key is not found
            // TryFindResource returns null and the item shows no image.
            sitem.Icon = new System.Windows.Controls.Image() { Source = this._owner.TryFindResource("Images_Tool_People") as System.Windows.Media.ImageSource };
            // The Tag carries the preview so the click handlers can update and refresh it without
            // holding a field.
            sitem.Tag = preview;
            sitem.Click += new RoutedEventHandler(senderSetter_Click);
            preview.AddMenuItem(sitem);
            MenuItem item = new MenuItem();
            item.Header = Lang.ShopSetterHeader;
            item.Icon = new System.Windows.Controls.Image() { Source = this._owner.TryFindResource("Images_Tool_Shop") as System.Windows.Media.ImageSource };
            item.Tag = preview;
            item.Click += new RoutedEventHandler(shopSetter_Click);
            preview.AddMenuItem(item);
            // Shop and sender parameters are set before Initialize loads the report, so the first
            // render already has them.
            this.SetShopParameters(preview.SetParameterValue);
            this.SetSenderParameters(preview.SetParameterValue);
            preview.Initialize(this._template.ReportFile, DataSource);
            // ShowDialog blocks until the preview window closes, and only then is the preview
            // disposed.
            window.ShowDialog();
            preview.Dispose();
            preview = null;
        }
        protected override IEnumerable<DHInvoice> GetPrintDatas()
        {
            return this._datas;
        }
        protected override string GetTemplateString()
        {
            // The template file is read fresh on each call; a missing or unreadable ReportFile
            // throws here.
            return File.ReadAllText(this._template.ReportFile);
        }

        public static void Execute(DHInvoice[] datas, ReportTemplate template, OnlineShop currentShop, Window owner, Action<string> setMessage, Action callback)
        {
            new PrintHelper(datas, template, currentShop, owner, setMessage, callback).Start();
        }
    }
}
