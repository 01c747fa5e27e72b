using System;
using System.Linq;

namespace JSON.GTA.DHGate.Print
{
    /// <summary>
    /// Helper class that open print preview
    /// </summary>
    internal class PreviewHelper : Helper
    {
        /// <summary>
        /// Local path or remote address of the template; GetTemplateString reads a file URI
        /// directly and downloads any other kind.
        /// </summary>
        private Uri _templateUri;
        private string _templateName;
        /// <summary>
        /// Initializes a new instance of the <see cref="PreviewHelper"/> class.
        /// </summary>
        /// <param name="templateName">The name of template.</param>
        /// <param name="templateUri">The URI that point to template file.</param>
        /// <param name="currentShop">The shop which invoice is current shipmenting.</param>
        /// <param name="callback">The callback.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The parameter <paramref name="currentShop"/> is null. - currentShop
        /// </exception>
        private PreviewHelper(string templateName, Uri templateUri, GTA.Entity.OnlineShop currentShop, Action callback)
            : base(currentShop, callback)
        {
            _templateName = templateName;
            _templateUri = templateUri;
        }

        /// <summary>
        /// Runs from RunWorkerCompleted after DoWork has filled TemplateString and DataSource. Any
        /// exception here is turned into ErrorReportTemplateException by the base class, so the
        /// original error does not reach the user.
        /// </summary>
        protected override void Callback()
        {
            FastReport.Report report = new FastReport.Report();
            report.LoadFromString(TemplateString);

            // Parameters are set before Prepare, so the prepared pages use the shop's sender
            // address and nickname.
            SetSenderParameters(report.SetParameterValue);
            SetShopParameters(report.SetParameterValue);

            // Adds entries to DataSource before it is registered, so anything it adds is visible
            // to the report.
            Controls.PrintPreview.AddMapsForCountryCode(DataSource);

            report.ReportInfo.Name = _templateName;
            report.RegisterData(DataSource);
            report.Prepare();
            report.ShowPrepared();
        }

        protected override System.Collections.Generic.IEnumerable<Entity.DHInvoice> GetPrintDatas()
        {
            // Only the first 10 orders go into the preview, which bounds the picture downloads the
            // builder waits for.
            return OrderBLL.Datas.Take(10);
        }

        protected override string GetTemplateString()
        {
            // A file URI is read once, with no retry, and a read failure is not wrapped in
            // DownloadFileException.
            if (_templateUri.IsFile)
            {
                return System.IO.File.ReadAllText(_templateUri.LocalPath);
            }

            Exception lastEx = null;
            // Up to 3 download attempts follow each other with no delay. The first success returns
            // at once.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    using (System.Net.WebClient web = new System.Net.WebClient())
                    {
                        return web.DownloadString(_templateUri);
                    }
                }
                catch (Exception ex)
                {
                    lastEx = ex;
                }
            }

            // Only the last failure is kept as the inner exception. The base class shows this
            // exception type in a message box instead of letting it escape.
            throw new Exceptions.DownloadFileException(Lang.DownloadPrintTemplateFail, lastEx);
        }

        /// <summary>
        /// Executes the preview action.
        /// </summary>
        /// <param name="templateName">The name of template.</param>
        /// <param name="templateUri">The URI that point to download template file.</param>
        /// <param name="currentShop">The shop which invoice is current shipmenting.</param>
        /// <param name="callback">The callback.</param>
        public static void Execute(string templateName, Uri templateUri, GTA.Entity.OnlineShop currentShop, Action callback)
        {
            // The instance is not kept here. The worker's event handlers keep it alive until
            // RunWorkerCompleted disposes it.
            new PreviewHelper(templateName, templateUri, currentShop, callback).Start();
        }
    }
}
