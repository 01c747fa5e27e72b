/*
 * Preview flow: Execute creates the helper and starts the shared background pipeline. Callback
 * then loads the template text into a FastReport Report, adds map data to DataSource, binds it,
 * prepares the report and shows it. The template comes from a local file or is downloaded, with up
 * to three attempts.
 */
namespace JSON.GTA.ControlLibrary.Print
{
    using FastReport;
    using System;
    using System.Net;
    using System.Collections.Generic;
    using JSON.GTA.Controls;
    using JSON.GTA.Entity;
    using JSON.GTA.API.Contract;
    using System.IO;

    internal class PreviewHelper : Helper
    {
        private Uri _templateUri = null;
        private string _templateName = null;

        /// <summary>
        /// Private, so instances come only from Execute.
        /// </summary>
        private PreviewHelper(string templateName, Uri templateUri, Action callback)
            : base(callback)
        {
            _templateName = templateName;
            _templateUri = templateUri;
        }

        protected override void Callback()
        {
            Report report = new Report();

            //加载模板
            report.LoadFromString(base.TemplateString);

            //组建地区地图数据
            PrintPreview.AddMapsForCountryCode(DataSource);

            // Names the report after the template name given to Execute.
            report.ReportInfo.Name = this._templateName;

            //绑定数据
            report.RegisterData(DataSource);

            //生成报表
            report.Prepare();

            //预览
            report.ShowPrepared();
        }

        /// <summary>
        /// A file URI is read directly from its local path; any other URI is downloaded.
        /// </summary>
        protected override string GetTemplateString()
        {
            if (_templateUri.IsFile)
            {
                return File.ReadAllText(_templateUri.LocalPath);
            }
            else
            {
                Exception lastException = null;
                // Each attempt uses a new WebClient with no delay. For example, fail, fail,
                // success returns the third result; three failures throw DownloadFileException
                // with the last error as the inner exception.
                for (var i = 0; i < 3; i++)
                {
                    try
                    {
                        WebClient client = new WebClient();
                        return client.DownloadString(_templateUri);
                    }
                    catch (Exception ext)
                    {
                        lastException = ext;
                    }
                }

                throw new JSON.GTA.Exceptions.DownloadFileException(Lang.DownloadPrintTemplateFail, lastException);
            }
        }

        /// <summary>
        /// Returns at once; the preview appears and the callback runs when the worker completes.
        /// </summary>
        public static void Execute(string templateName, Uri templateUri, Action callback)
        {
            var helper = new PreviewHelper(templateName, templateUri, callback);
            helper.Start();
        }

        protected override IEnumerable<PurchaseEntity> GetPrintDatas()
        {
            throw new NotSupportedException();
        }
    }
}
