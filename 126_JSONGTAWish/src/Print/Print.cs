/*
 * Prints a batch of Wish invoices to a named printer through a FastReport template. The
 * constructor only checks and stores its inputs. Execute builds an instance and calls Start from
 * the Helper base. The overridden Callback collects the printer settings, the base DataSource, an
 * optional .config file next to the template, and the shop and sender parameters, then calls
 * Refresh. Refresh loads the template, applies those parameters and the config, deletes components
 * the config left invisible, and prints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using FastReport;
using FastReport.Utils;
using JSON.GTA.Controls;
using JSON.GTA.Controls.Print;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;
using Microsoft.CSharp.RuntimeBinder;

namespace JSON.GTA.Wish.Print
{
    internal class Print : Helper
    {
        /// <summary>
        /// One Report instance is reused. Callback hands it to PrintConfig.Load, and Refresh loads
        /// the template into it.
        /// </summary>
        private Report _report = new Report();
        private ReportTemplate _template;
        private WishInvoice[] _orderDatas;
        private Window _owner;
        private PrinterSettings _reportSetting;
        private string _configFile;
        private PrintConfig _config;
        private String _reportFile;
        private DataSet _dataSource;
        private Dictionary<string, Object> _parameters;
        private string _printerName;

        /// <summary>
        /// currentShop and callback are passed to Helper without checks. The other four arguments
        /// throw ArgumentNullException when null.
        /// </summary>
        public Print(WishInvoice[] orderDatas, ReportTemplate template, OnlineShop currentShop, string printerName, Window owner, Action callback)
            : base(currentShop, callback, null)
        {
            if (orderDatas == null)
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
            if (printerName == null)
            {
                throw new ArgumentNullException("printerName");
            }

            this._orderDatas = orderDatas;
            this._template = template;
            this._owner = owner;
            this._printerName = printerName;
        }


        /// <summary>
        /// Stores or overwrites a named value that Refresh later applies. _parameters is only
        /// created in Callback, so this is usable only after Callback has started.
        /// </summary>
        public void SetParameterValue(string name, object value)
        {
            this._parameters[name] = value;
        }

        public void Refresh()
        {
            // Loading replaces the report contents, so parameters and config are reapplied after
            // every load.
            _report.Load(_reportFile);
            foreach (var name in _parameters.Keys)
            {
                _report.SetParameterValue(name, _parameters[name]);
            }
            if (_config != null)
            {
                // The config is processed before the sweep, so the components it hides are the
                // ones deleted.
                _config.Process(_report);
                foreach (Base item in _report.AllObjects)
                {
                    if (item is ComponentBase)
                    {
                        ComponentBase obj = (ComponentBase)item;
                        if (!obj.Visible)
                        {
                            item.Delete();
                        }
                    }
                }
            }
            try
            {
                // Only CompilerException, raised when the template's script fails to compile, is
                // caught and shown. Other printing errors propagate to the caller.
                this._report.RegisterData(this._dataSource);
                this._report.Prepare();
                this._report.PrintPrepared(this._reportSetting);
            }
            catch (CompilerException ex)
            {
                MessageBox.Show(ex.Message, "打印模版格式错误");
            }
        }


        protected override void Callback()
        {
            _reportSetting = new System.Drawing.Printing.PrinterSettings();
            _reportSetting.PrinterName = _printerName;
            _reportFile = _template.ReportFile;
            _dataSource = this.DataSource;

            // The template's extension is cut off and ".config" is appended. For example,
            // "label.frx" loses the 4-character ".frx" and becomes "label.config".
            this._configFile = _template.ReportFile.Substring(0, _template.ReportFile.Length - Path.GetExtension(_template.ReportFile).Length) + ".config";
            _config = PrintConfig.Load(_configFile, _report);
            this._parameters = new Dictionary<string, Object>();
            // The Helper methods receive SetParameterValue as their setter, so their values end up
            // in _parameters.
            SetShopParameters(SetParameterValue);
            SetSenderParameters(SetParameterValue);
            // Runs on the data source before Refresh registers it with the report.
            PrintPreview.AddMapsForCountryCode(DataSource);
            Refresh();
        }

        protected override IEnumerable<WishInvoice> GetPrintDatas()
        {
            return _orderDatas;
        }

        protected override string GetTemplateString()
        {
            return File.ReadAllText(_template.ReportFile);
        }

        /// <summary>
        /// Builds a Print and calls Start in one step, so callers do not keep the instance.
        /// </summary>
        public static void Execute(WishInvoice[] orderDatas, ReportTemplate template, OnlineShop currentShop, string printerName, Window owner, Action callback)
        {
            new Print(orderDatas, template, currentShop, printerName, owner, callback).Start();
        }
    }
}
