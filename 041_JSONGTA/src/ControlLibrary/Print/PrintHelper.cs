/*
 * Print flow for selected purchase entities. Execute validates the inputs through the constructor
 * and starts the shared background pipeline, which passes the stored array to DataBuilder.
 * Callback then shows a modal, maximized window hosting a PrintPreview initialized with the
 * template file path and the built DataSet.
 */
namespace JSON.GTA.ControlLibrary.Print
{
    using System;
    using FastReport;
    using System.Windows;
    using JSON.GTA.Entity;
    using JSON.GTA.Controls;
    using System.Collections.Generic;
    using JSON.GTA.API.Contract;
    using JSON.GTA.BLL;
    using System.IO;

    internal class PrintHelper : Helper
    {
        private readonly ReportTemplate _template = null;
        private readonly PurchaseEntity[] _datas = null;
        private readonly Window _owner = null;

        /// <summary>
        /// A null datas or template throws before any work starts; owner may be null.
        /// </summary>
        private PrintHelper(PurchaseEntity[] datas, ReportTemplate template, Action callback, Window owner)
            : base(callback)
        {
            if (datas == null)
            {
                throw new ArgumentNullException("datas");
            }

            if (template == null)
            {
                throw new ArgumentNullException("template");
            }

            _datas = datas;
            _template = template;
            _owner = owner;
        }

        protected override void Callback()
        {
            //构建预览窗口
            PrintPreview preview = new PrintPreview();

            BaseWindow window = new BaseWindow();
            window.ShowInTaskbar = false;
            // These set the restored size; the window opens maximized.
            window.Width = 800;
            window.Height = 600;
            window.WindowState = WindowState.Maximized;
            window.Title = "采购单";
            window.Content = preview;
            // The owner makes the dialog modal to that window.
            window.Owner = _owner;

            preview.Initialize(_template.ReportFile, base.DataSource);

            // ShowDialog blocks until the window closes; the preview is disposed before Helper's
            // Dispose disposes DataSource.
            window.ShowDialog();
            preview.Dispose();
        }

        protected override string GetTemplateString()
        {
            // Reads the same file path the preview is given; read errors propagate to the caller.
            return File.ReadAllText(_template.ReportFile);
        }

        public static void Execute(PurchaseEntity[] datas, ReportTemplate template, Action callback, Window owner)
        {
            var helper = new PrintHelper(datas, template, callback, owner);
            helper.Start();
        }

        protected override IEnumerable<PurchaseEntity> GetPrintDatas()
        {
            return _datas;
        }
    }
}
