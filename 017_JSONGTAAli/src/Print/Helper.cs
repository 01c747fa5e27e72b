/*
 * Loads a report template on a background worker, reads the data shape from the template's first
 * XmlDataConnection name, builds a DataSet of order data for that shape, then hands off to a
 * subclass step that shows either a FastReport preview or a PrintPreview window. Start wires the
 * worker. DoWork sets TemplateString and DataSource. RunWorkerCompleted runs Callback, shows known
 * errors, then disposes the worker and DataSource and invokes the caller's completion action, even
 * when an error is rethrown. DataSource is therefore only usable inside Callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;

using JSON.GTA.Ali.Entity;
using FastReport;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using Image = System.Windows.Controls.Image;

namespace JSON.GTA.Ali.Print
{
    /// <summary>
    /// Subclasses supply the orders, the template text and the UI step; the base owns the worker
    /// and the built DataSet and disposes both once the run completes.
    /// </summary>
    abstract class Helper : IDisposable
    {
        /// <summary>
        /// Created by Start; Dispose unsubscribes and disposes it, so Dispose expects Start to have
        /// run.
        /// </summary>
        BackgroundWorker _worker;
        /// <summary>
        /// Caller's completion action, invoked last in the completion handler whether or not the
        /// run failed.
        /// </summary>
        Action _callback;
        /// <summary>
        /// Runs after the data has been built, called from the completion handler; exceptions it
        /// throws are shown as a detailed message rather than propagated.
        /// </summary>
        protected abstract void Callback();
        protected abstract IEnumerable<AliOrder> GetOrderDatas();
        protected abstract string GetTemplateString();

        /// <summary>
        /// Set only by the order-list constructor; PrintHelper keeps its own array and leaves this
        /// null.
        /// </summary>
        public List<AliOrder> Orders { get; set; }
        public Helper(OnlineShop currentShop, Action callback, Action<string> setMessage = null)
        {
            if (currentShop == null) { throw new ArgumentNullException("currentShop"); }
            SetMessage = setMessage;
            CurrentShop = currentShop;
            _callback = callback;
        }
        public Helper(List<AliOrder> orders, Action callback, Action<string> setMessage = null)
        {
            // An empty list is rejected as well as null, because the shop is taken from the first
            // order on the next line.
            if (orders == null || orders.Count == 0) { throw new ArgumentNullException("orders"); }
            this.Orders = orders;
            this.CurrentShop = orders.FirstOrDefault().CurrentShop;
            _callback = callback;
        }
        /// <summary>
        /// Progress-message sink passed on to DataBuilder.GetPrintDatas; only the shop constructor
        /// assigns it, so it stays null on the order-list route.
        /// </summary>
        public Action<string> SetMessage { get; private set; }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A failure from DoWork is rethrown here so the catch blocks can sort it: template
                // and download errors show their own message, and anything else propagates after
                // the finally block.
                if (e.Error != null) { throw e.Error; }
                try
                {
                    Callback();
                }
                catch (Exception ex) { MessageBoxHelper.ShowMessage(AppUtility.ToDetail(ex)); }
            }
            catch (ErrorReportTemplateException ex) { MessageBoxHelper.ShowMessage(ex.Message); }
            catch (DownloadFileException ex) { MessageBoxHelper.ShowMessage(ex.Message); }
            catch { throw; }
            finally
            {
                // Cleanup and the caller's action run even on the rethrow path, so the worker and
                // DataSource are gone after this point.
                Dispose();
                if (_callback != null) { _callback(); }
            }
        }
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            XmlDocument doc = new XmlDocument();
            TemplateString = GetTemplateString();
            doc.LoadXml(TemplateString);
            // The template names its own data shape: the first XmlDataConnection's Name, cut at
            // the last "Connection", must parse as an OrderPrintDataType. For example
            // "ProductWithOrderIdsConnection" becomes "ProductWithOrderIds".
            var nods = doc.GetElementsByTagName("XmlDataConnection");
            if (nods.Count > 0)
            {
                var node = nods[0];
                var attr = node.Attributes["Name"];
                if (attr != null)
                {
                    var name = attr.Value;
                    // Cutting at the last occurrence also drops any text after it; a name without
                    // the word is parsed whole.
                    var index = name.LastIndexOf("Connection");
                    if (index != -1)
                    {
                        name = name.Substring(0, index);
                    }
                    OrderPrintDataType type;
                    if (Enum.TryParse(name, out type))
                    {
                        // Runs on the worker thread, so GetOrderDatas and SetMessage are called
                        // from there, not from the UI thread.
                        DataSource = DataBuilder.GetPrintDatas(GetOrderDatas(), type, SetMessage);
                        return;
                    }
                }
            }
            // Reached when there is no connection node, no Name attribute, or a name that is not
            // an enum member; the completion handler shows this exception's message.
            throw new ErrorReportTemplateException();
        }

        public string TemplateString { get; private set; }
        /// <summary>
        /// Returns at once; RunWorkerCompleted, and with it Callback, is raised through the
        /// synchronization context captured when the worker starts, which in WPF is the dispatcher
        /// of the calling thread.
        /// </summary>
        protected void Start()
        {
            _worker = new BackgroundWorker();
            _worker.DoWork += worker_DoWork;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            _worker.RunWorkerAsync();
        }

        protected OnlineShop CurrentShop { get; private set; }
        protected DataSet DataSource { get; private set; }
        /// <summary>
        /// Setters arrive as delegates so the same parameter names can be pushed into either a
        /// FastReport Report or a PrintPreview.
        /// </summary>
        protected void SetShopParameters(Action<string, object> setParameterValue)
        {
            setParameterValue("Shop", CurrentShop.Nickname);
        }
        protected void SetSenderParameters(Action<string, object> setParameterValue)
        {
            // Looked up on every call, so a default address changed in the sender dialog is picked
            // up on the next refresh.
            var addresser = AddresserBLL.EnsureInstance().GetShopDefaultAddress(CurrentShop);
            setParameterValue("ShopId", CurrentShop.ShopIdentity);
            setParameterValue("ShopName", CurrentShop.Nickname);
            if (addresser != null)
            {
                setParameterValue("Name", addresser.Name);
                setParameterValue("Country", addresser.Country);
                setParameterValue("Province", addresser.Province);
                setParameterValue("City", addresser.City);
                setParameterValue("Street", addresser.Street);
                setParameterValue("Address", addresser.Address);
                setParameterValue("Fax", addresser.Fax);
                setParameterValue("Mobile", addresser.Mobile);
                setParameterValue("Tel", addresser.Tel);
                setParameterValue("ZipCode", addresser.Zip);
            }
            else
            {
                // Without a default address only these six fields are cleared; Country, Province,
                // City and Street are not set at all on this path.
                setParameterValue("Name", string.Empty);
                setParameterValue("Address", string.Empty);
                setParameterValue("Fax", string.Empty);
                setParameterValue("Mobile", string.Empty);
                setParameterValue("Tel", string.Empty);
                setParameterValue("ZipCode", string.Empty);
            }
        }

        /// <summary>
        /// Detaches both handlers before disposing the worker; DataSource is disposed here, so
        /// nothing may use it once completion has finished.
        /// </summary>
        public void Dispose()
        {
            _worker.DoWork -= worker_DoWork;
            _worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
            _worker.Dispose();
            if (DataSource != null) { DataSource.Dispose(); }
        }
    }

    /// <summary>
    /// Shows a FastReport preview of a template read from a local file or downloaded from a URL;
    /// Execute offers only the order-list route.
    /// </summary>
    class PreviewHelper : Helper
    {
        Uri _templateUri;
        string _templateName;
        PreviewHelper(string templateName, Uri templateUri, OnlineShop currentShop, Action callback)
            : base(currentShop, callback)
        {
            _templateName = templateName;
            _templateUri = templateUri;
        }
        PreviewHelper(string templateName, Uri templateUri, List<AliOrder> orders, Action callback)
            : base(orders, callback)
        {
            _templateName = templateName;
            _templateUri = templateUri;
        }
        /// <summary>
        /// Loads the template text already read in DoWork, pushes sender then shop parameters, adds
        /// country-code maps to the DataSet, registers it and shows the prepared report.
        /// </summary>
        protected override void Callback()
        {
            var report = new Report();
            report.LoadFromString(TemplateString);
            this.SetSenderParameters(report.SetParameterValue);
            this.SetShopParameters(report.SetParameterValue);
            PrintPreview.AddMapsForCountryCode(DataSource);
            report.ReportInfo.Name = this._templateName;
            report.RegisterData(DataSource);
            report.Prepare();
            report.ShowPrepared();
        }
        protected override IEnumerable<AliOrder> GetOrderDatas()
        {
            return Orders;
        }
        protected override string GetTemplateString()
        {
            // File URIs are read directly; other URIs are downloaded with up to three attempts,
            // after which the last error is wrapped in DownloadFileException and its message is
            // shown by the completion handler.
            if (_templateUri.IsFile)
            {
                return File.ReadAllText(_templateUri.LocalPath);
            }
            else
            {
                Exception exception = null;
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        var client = new WebClient();
                        return client.DownloadString(_templateUri);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        continue;
                    }
                }
                throw new DownloadFileException(Lang.DownloadPrintTemplateFail, exception);
            }
        }

        public static void Execute(string templateName, Uri templateUri, List<AliOrder> orders, Action callback)
        {
            new PreviewHelper(templateName, templateUri, orders, callback).Start();
        }
    }

    /// <summary>
    /// Shows the orders in a maximized modal PrintPreview window owned by the caller's window, with
    /// menu items to edit sender, shop and declaration settings.
    /// </summary>
    class PrintHelper : Helper
    {
        ReportTemplate _template;
        AliOrder[] _orderDatas;
        Window _owner;

        PrintHelper(AliOrder[] orderDatas, ReportTemplate template, OnlineShop currentShop, Window owner,
            Action<string> setMessage, Action callback)
            : base(currentShop, callback, setMessage)
        {
            if (orderDatas == null) { throw new ArgumentNullException("datas"); }
            if (template == null) { throw new ArgumentNullException("template"); }
            if (owner == null) { throw new ArgumentNullException("owner"); }
            _orderDatas = orderDatas;
            _template = template;
            _owner = owner;
        }

        /// <summary>
        /// Re-pushes shop parameters and refreshes only when the dialog returns true; the
        /// PrintPreview is found through the menu item's Tag set in Callback.
        /// </summary>
        void shopSetter_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var option = new Views.ShopOption(CurrentShop, false) { Owner = Window.GetWindow(item) };
            if (option.ShowDialog() == true)
            {
                var printPreview = item.Tag as PrintPreview;
                SetShopParameters(printPreview.SetParameterValue);
                printPreview.Refresh();
            }
        }
        /// <summary>
        /// Unlike the shop editor, this re-pushes sender parameters and refreshes whatever the
        /// dialog returns.
        /// </summary>
        void senderSetter_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            SenderSetter.ShowDialog(Window.GetWindow(item));
            var printPreview = item.Tag as PrintPreview;
            SetSenderParameters(printPreview.SetParameterValue);
            printPreview.Refresh();
        }
        /// <summary>
        /// Calls VerifyHelper.VerifyAli once per distinct shop among the orders and stops at the
        /// first false; e.IsUsable gets the last result, which stays false when there are no
        /// orders.
        /// </summary>
        void printPreview_Authentication(object sender, JSON.GTA.Controls.Print.AuthenticationEventArgs e)
        {
            bool flag = false;
            foreach (var shop in _orderDatas.Select(i => i.CurrentShop).Distinct())
            {
                if ((flag = VerifyHelper.VerifyAli(JSON.GTA.API.Contract.Modules.Print, false, true)) == false)
                {
                    break;
                }
            }
            e.IsUsable = flag;
        }
        protected override void Callback()
        {
            var printPreview = new PrintPreview();

            // 1024x600 is also the minimum size when the user restores the window from maximized.
            var window = new BaseWindow { ShowInTaskbar = false };
            window.MinWidth = window.Width = 1024;
            window.MinHeight = window.Height = 600;
            window.WindowState = WindowState.Maximized;
            window.Title = string.Format(Lang.PrintPreviewTitle, CurrentShop.Nickname);
            window.Content = printPreview;
            printPreview.Authentication += printPreview_Authentication;

            window.Owner = _owner;
            var senderEditor = new MenuItem();
            senderEditor.Header = Lang.SenderSetterHeader;
            // TryFindResource returns null for a missing key, and the cast then leaves the icon
            // without an image.
            senderEditor.Icon = new Image { Source = _owner.TryFindResource("Images_Tool_People") as ImageSource };
            senderEditor.Tag = printPreview;
            senderEditor.Click += senderSetter_Click;
            printPreview.AddMenuItem(senderEditor);
            var shopEditor = new MenuItem();
            shopEditor.Header = Lang.ShopSetterHeader;
            shopEditor.Icon = new Image { Source = _owner.TryFindResource("Images_Tool_Shop") as ImageSource };
            shopEditor.Tag = printPreview;
            shopEditor.Click += shopSetter_Click;
            printPreview.AddMenuItem(shopEditor);
            // This item has no Tag because its handler only shows a dialog and asks the user to
            // reopen the preview.
            var declareEditor = new MenuItem();
            declareEditor.Header = Lang.DeclareSetterHeder;
            declareEditor.Icon = new Image { Source = _owner.TryFindResource("Images_Tool_Setting2") as ImageSource };
            declareEditor.Click += declareSetter_Click;
            printPreview.AddMenuItem(declareEditor);

            // Parameters are set before Initialize, which receives the template file path and
            // DataSource.
            SetShopParameters(printPreview.SetParameterValue);

            SetSenderParameters(printPreview.SetParameterValue);
            printPreview.Initialize(this._template.ReportFile, DataSource);
            // Blocks until the window closes; the PrintPreview is then disposed, and the base
            // disposes DataSource afterwards.
            window.ShowDialog();
            printPreview.Dispose();
            printPreview = null;
        }

        /// <summary>
        /// Declaration changes are not applied to the open preview; on true the user is told to
        /// reopen the window.
        /// </summary>
        void declareSetter_Click(object sender, RoutedEventArgs e)
        {
            var flag = DeclareSetter.ShowDialog(Window.GetWindow((MenuItem)sender));
            if (flag == true)
            {
                MessageBoxHelper.ShowMessage(Lang.DeclareSetterModifiedReopenWindow);
            }
        }

        protected override IEnumerable<AliOrder> GetOrderDatas()
        {
            return _orderDatas;
        }
        /// <summary>
        /// Read on the worker thread; a missing file raises an exception that is rethrown from the
        /// completion handler after cleanup.
        /// </summary>
        protected override string GetTemplateString()
        {
            return File.ReadAllText(_template.ReportFile);
        }
        /// <summary>
        /// Starts the run and returns at once; callback fires after the preview window closes or
        /// the run fails.
        /// </summary>
        public static void Execute(AliOrder[] orderDatas, ReportTemplate template, OnlineShop currentShop, Window owner,
            Action<string> setMessage, Action callback)
        {
            new PrintHelper(orderDatas, template, currentShop, owner, setMessage, callback).Start();
        }
    }
}
