/*
 * Shows a FastReport preview for Wish invoices, loading the report template from a local file or a
 * URL. Execute builds an instance and calls Start from the Helper base. The overrides here supply
 * the invoices and the template text, and Callback loads TemplateString into a report, sets sender
 * and shop parameters, registers DataSource and shows the prepared preview.
 */
namespace JSON.GTA.Wish.Print
{
    using JSON.GTA.Controls;
    using JSON.GTA.Entity;
    using JSON.GTA.Wish;
    using JSON.GTA.Wish.BLL;
    using JSON.GTA.Wish.Entity;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    internal class PreviewHelper : JSON.GTA.Wish.Print.Helper
    {

        private Uri _templateUri;
        private string _templateName;

        private PreviewHelper(string templateName, Uri templateUri, JSON.GTA.Entity.OnlineShop currentShop, System.Action callback) : base(currentShop, callback, null)
        {
            this._templateUri = templateUri;
            this._templateName = templateName;
        }

        /// <summary>
        /// Country maps are added to DataSource before RegisterData, so the registered data already
        /// includes them.
        /// </summary>
        protected override void Callback()
        {
            FastReport.Report theport = new FastReport.Report();
            theport.LoadFromString(this.TemplateString);
            base.SetSenderParameters(new Action<string, object>(theport.SetParameterValue));
            base.SetShopParameters(new Action<string, object>(theport.SetParameterValue));
            JSON.GTA.Controls.PrintPreview.AddMapsForCountryCode(this.DataSource);
            theport.ReportInfo.Name = this._templateName;
            theport.RegisterData(this.DataSource);
            theport.Prepare();
            theport.ShowPrepared();
        }

        public static void Execute(string templateName, System.Uri templateUri,JSON.GTA.Entity.OnlineShop currentShop, System.Action callback)
        {
            new JSON.GTA.Wish.Print.PreviewHelper(templateName, templateUri, currentShop, callback).Start();
        }

        protected override System.Collections.Generic.IEnumerable<JSON.GTA.Wish.Entity.WishInvoice> GetPrintDatas()
        {
            return ObservableCollectionExt.TakeForThread<JSON.GTA.Wish.Entity.WishInvoice>(OrderBLL.Datas, 10);
        }

        /// <summary>
        /// A file URI is read straight from disk; any other URI gets up to three download attempts,
        /// each with a new WebClient, and after the third failure a DownloadFileException carries
        /// the last error as its inner exception.
        /// </summary>
        protected override string GetTemplateString()
        {
            if (this._templateUri.IsFile)
            {
                return File.ReadAllText(this._templateUri.LocalPath);
            }

            Exception lasterr = null;
            int i = 0;
            for (i = 0; i < 3; i++)
            {
                try
                {
                    using (WebClient client1 = new WebClient())
                    {
                        return client1.DownloadString(this._templateUri);
                    }
                }
                catch (Exception e)
                {
                    lasterr = e;
                }
            }
            throw new JSON.GTA.Exceptions.DownloadFileException(Lang.DownloadPrintTemplateFail, lasterr);
           
        }

    }
}
