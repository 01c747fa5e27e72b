/*
 * Builds print data for eBay invoices on a background thread, then shows it in a report viewer.
 * Helper runs GetTemplateString and DataBuilder.GetPrintDatas inside a BackgroundWorker, which
 * fills TemplateString and DataSource. The completion handler then calls the subclass's Callback,
 * reports known errors as messages, disposes the helper and runs the caller's callback.
 * PreviewHelper renders a file or downloaded template with FastReport, while PrintHelper opens a
 * modal preview window with sender and shop setting menus. Each helper is started through its
 * static Execute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Controls.Print;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Views;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Ebay.BLL;

namespace JSON.GTA.Ebay.Print
{
    /// <summary>
    /// Owns the worker and the DataSet it produces, and disposes itself when the work completes, so
    /// one instance serves a single run.
    /// </summary>
    internal abstract class Helper : IDisposable
    {
        protected OnlineShop CurrentShop
        {
            get;
            private set;
        }

        protected DataSet DataSource
        {
            get;
            private set;
        }

        protected OrderBLL OrderBLL
        {
            get;
            private set;
        }

        public string TemplateString
        {
            get;
            private set;
        }

        public Action<string> SetMessage
        {
            get;
            private set;
        }

        protected abstract void Callback();

        protected abstract IEnumerable<EbayInvoice> GetPrintDatas();

        protected abstract string GetTemplateString();

        /// <summary>
        /// Rejects a null shop and creates the OrderBLL for that shop. The callback runs after the
        /// work ends, whether it succeeded or failed.
        /// </summary>
        public Helper(OnlineShop currentShop, Action callback, Action<string> setMessage = null)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            this.CurrentShop = currentShop;

            this.OrderBLL = OrderBLL.CreateInstance(currentShop);
            this._callback = callback;
            this.SetMessage = setMessage;
        }

        private BackgroundWorker _worker = null;
        private Action _callback = null;

        /// <summary>
        /// Raised through the synchronization context captured by RunWorkerAsync, so with a WPF
        /// caller this runs on the UI thread, where Callback can open windows. Errors from DoWork
        /// rethrow into the same catch chain: template and download errors become message boxes,
        /// and anything else propagates. In every case, finally disposes the helper and then calls
        /// the caller's callback.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    throw e.Error;
                }

                try
                {
                    this.Callback();
                }
                catch
                {
                    // Any failure inside Callback is reported as a template error, so it reaches
                    // the message-box branch below.
                    throw new ErrorReportTemplateException();
                }
            }
            catch (ErrorReportTemplateException e2)
            {
                MessageBoxHelper.ShowMessage(e2.Message);
            }
            catch (DownloadFileException e2)
            {
                MessageBoxHelper.ShowMessage(e2.Message);
            }
            catch
            {
                throw;
            }
            finally
            {
                this.Dispose();

                if (this._callback != null)
                {
                    this._callback();
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. The template is read before the invoice data becomes a DataSet,
        /// so a template failure skips the data build and surfaces through e.Error.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.TemplateString = GetTemplateString();
            this.DataSource = DataBuilder.GetPrintDatas(CurrentShop, this.GetPrintDatas(), this.SetMessage);
        }

        /// <summary>
        /// Call once per helper; the handlers attached here are detached again in Dispose.
        /// </summary>
        protected void Start()
        {
            this._worker = new BackgroundWorker();
            this._worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            this._worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            this._worker.RunWorkerAsync();
        }

        /// <summary>
        /// Takes the report's parameter setter, so the same code feeds both a FastReport report and
        /// a PrintPreview.
        /// </summary>
        protected void SetShopParameters(Action<string, object> setParameterValue)
        {
            setParameterValue("Shop", AppContext.CurrentShop.Nickname);
        }

        /// <summary>
        /// With no default address, six fields are blanked, and Country, Province, City and Street
        /// are not written.
        /// </summary>
        protected void SetSenderParameters(Action<string, object> setParameterValue)
        {
            var addr = AddresserBLL.EnsureInstance().GetShopDefaultAddress(this.CurrentShop);
            if (addr != null)
            {
                setParameterValue("Name", addr.Name);
                setParameterValue("Country", addr.Country);
                setParameterValue("Province", addr.Province);
                setParameterValue("City", addr.City);
                setParameterValue("Street", addr.Street);
                setParameterValue("Address", addr.Address);
                setParameterValue("Fax", addr.Fax);
                setParameterValue("Mobile", addr.Mobile);
                setParameterValue("Tel", addr.Tel);
                setParameterValue("ZipCode", addr.Zip);
            }
            else
            {
                setParameterValue("Name", string.Empty);
                setParameterValue("Address", string.Empty);
                setParameterValue("Fax", string.Empty);
                setParameterValue("Mobile", string.Empty);
                setParameterValue("Tel", string.Empty);
                setParameterValue("ZipCode", string.Empty);
            }
        }

        /// <summary>
        /// Called from the completion handler, so the DataSource that Callback used is disposed
        /// only after Callback returns.
        /// </summary>
        public void Dispose()
        {
            this._worker.DoWork -= new DoWorkEventHandler(this.worker_DoWork);
            this._worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            this._worker.Dispose();

            if (this.DataSource != null)
            {
                this.DataSource.Dispose();
            }
        }
    }

    internal class PreviewHelper : Helper
    {
        private PreviewHelper(string templateName, Uri templateUri, OnlineShop currentShop, Action callback)
            : base (currentShop, callback)
        {
            this._templateName = templateName;
            this._templateUri = templateUri;
        }

        private Uri _templateUri = null;
        private string _templateName = null;

        /// <summary>
        /// Fills the sender and shop parameters and adds country-code maps to the DataSet. It
        /// registers the data before Prepare, so the prepared report uses what DoWork built.
        /// </summary>
        protected override void Callback()
        {
            var report = new FastReport.Report();

            report.LoadFromString(this.TemplateString);

            this.SetSenderParameters(report.SetParameterValue);
            this.SetShopParameters(report.SetParameterValue);

            JSON.GTA.Controls.PrintPreview.AddMapsForCountryCode(this.DataSource);

            report.ReportInfo.Name = _templateName;
            report.RegisterData(this.DataSource);
            report.Prepare();
            report.ShowPrepared();
        }

        protected override IEnumerable<EbayInvoice> GetPrintDatas()
        {
            // Preview rows come from OrderBLL.Datas through TakeForThread(10), not from a
            // caller-supplied list.
            return this.OrderBLL.Datas.TakeForThread(10);
        }

        /// <summary>
        /// A file URI is read straight from disk. Other URIs get up to three download attempts,
        /// each on a fresh WebClient, and the first success returns. If attempts 0, 1 and 2 all
        /// throw, the last exception is wrapped in a DownloadFileException, which the completion
        /// handler shows as a message.
        /// </summary>
        protected override string GetTemplateString()
        {
            if (this._templateUri.IsFile)
            {
                return File.ReadAllText(this._templateUri.LocalPath);
            }
            else
            {
                const Int32 errorCount = 3;

                Exception error = null;
                for (Int32 i = 0;i < errorCount;i++)
                {
                    try
                    {
                        var wc = new WebClient();
                        return wc.DownloadString(this._templateUri);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                }
                throw new DownloadFileException(Lang.DownloadPrintTemplateFail, error);
            }
        }

        public static void Execute(string templateName, Uri templateUri, OnlineShop currentShop, Action callback)
        {
            var helper = new PreviewHelper(templateName, templateUri, currentShop, callback);
            helper.Start();
        }
    }

    internal class PrintHelper : Helper
    {
        private EbayInvoice[] _datas = null;
        private ReportTemplate _template = null;
        private Window _owner = null;

        /// <summary>
        /// The base constructor runs first, so a null shop is reported before datas, template or
        /// owner are checked.
        /// </summary>
        private PrintHelper(EbayInvoice[] datas, ReportTemplate template, OnlineShop currentShop, Window owner, Action<string> setMessage, Action callback)
            : base (currentShop, callback, setMessage)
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

        /// <summary>
        /// The menu item's Tag carries its PrintPreview. Parameters are refreshed only when the
        /// shop dialog returns true.
        /// </summary>
        private void shopSetter_Click(object sender, RoutedEventArgs e)
        {
            var mi = (MenuItem)sender;
            var option = new ShopOption(CurrentShop) { Owner = Window.GetWindow(mi) };
            if (option.ShowDialog() == true)
            {
                var builder = (PrintPreview)mi.Tag;
                this.SetShopParameters(builder.SetParameterValue);
                builder.Refresh();
            }
        }

        /// <summary>
        /// Unlike the shop setter, this refreshes the sender parameters whatever the dialog
        /// returns.
        /// </summary>
        private void senderSetter_Click(object sender, RoutedEventArgs e)
        {
            var mi = (MenuItem)sender;

            SenderSetter.ShowDialog(Window.GetWindow(mi));

            var builder = (PrintPreview)mi.Tag;
            this.SetSenderParameters(builder.SetParameterValue);
            builder.Refresh();
        }

        private void printPreview_Authentication(object sender, AuthenticationEventArgs e)
        {
            e.IsUsable = JSON.GTA.BLL.VerifyHelper.Verify(Modules.EbayPrint, false, true);
        }

        /// <summary>
        /// Builds a maximised modal window around a PrintPreview, with sender and shop menu items
        /// that reuse the parameter helpers. Both parameter sets are seeded before Initialize loads
        /// the template file and the DataSet. ShowDialog blocks until the window closes, so the
        /// preview can be disposed right after it.
        /// </summary>
        protected override void Callback()
        {
            PrintPreview printPreview = new PrintPreview();
            BaseWindow window = new BaseWindow()
            {
                ShowInTaskbar = false,
                Width = 800,
                Height = 600,
                WindowState = WindowState.Maximized,
                Title = string.Format(Lang.PrintPreviewTitle, CurrentShop.Nickname),
                Content = printPreview
            };
            printPreview.Authentication += new EventHandler<AuthenticationEventArgs>(this.printPreview_Authentication);
            window.Owner = this._owner;
            MenuItem shippingSetter = new MenuItem();
            shippingSetter.Header = Lang.SenderSetterHeader;
            // Icons come from the owner window's resources; a missing key gives a null image
            // source.
            shippingSetter.Icon = new System.Windows.Controls.Image { Source = _owner.TryFindResource("Images_Tool_People") as ImageSource };
            shippingSetter.Tag = printPreview;
            shippingSetter.Click += new RoutedEventHandler(this.senderSetter_Click);
            printPreview.AddMenuItem(shippingSetter);
            MenuItem shopSetter = new MenuItem();
            shopSetter.Header = Lang.ShopSetterHeader;
            shopSetter.Icon = new System.Windows.Controls.Image { Source = _owner.TryFindResource("Images_Tool_Shop") as ImageSource };
            shopSetter.Tag = printPreview;
            shopSetter.Click += new RoutedEventHandler(this.shopSetter_Click);
            printPreview.AddMenuItem(shopSetter);

            this.SetShopParameters(printPreview.SetParameterValue);
            this.SetSenderParameters(printPreview.SetParameterValue);

            printPreview.Initialize(this._template.ReportFile, this.DataSource);

            window.ShowDialog();
            printPreview.Dispose();
            printPreview = null;
        }

        protected override IEnumerable<EbayInvoice> GetPrintDatas()
        {
            return this._datas;
        }

        protected override string GetTemplateString()
        {
            // The template file is read here in DoWork, and the preview later receives the same
            // path through Initialize.
            return File.ReadAllText(this._template.ReportFile);
        }

        /// <summary>
        /// Returns as soon as the work starts; callback signals completion.
        /// </summary>
        public static void Execute(EbayInvoice[] datas, ReportTemplate template, OnlineShop currentShop, Window owner, Action<string> setMessage, Action callback)
        {
            var helper = new PrintHelper(datas, template, currentShop, owner, setMessage, callback);
            helper.Start();
        }
    }
}
