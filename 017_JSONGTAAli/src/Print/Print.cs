/*
 * Prints an array of Ali orders through a FastReport template to one named printer. Execute builds
 * a Print and calls the inherited Start, and the base class then calls Callback. Callback sets up
 * the printer settings, the optional .config file beside the template, the data set, and the shop
 * and sender parameters, then calls Refresh. Refresh reloads the template each time, applies the
 * parameters and config, and sends the prepared report to the printer.
 */
using FastReport.Utils;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Windows;

namespace JSON.GTA.Ali.Print
{
	class Print : Helper
	{
		private FastReport.Report _report = new FastReport.Report();
		private ReportTemplate _template;
		private JSON.GTA.Ali.Entity.AliOrder[] _orderDatas;
		private System.Windows.Window _owner;
		private System.Drawing.Printing.PrinterSettings _reportSetting;
		private string _configFile;
		private JSON.GTA.Controls.Print.PrintConfig _config;
		private string _reportFile;
		private DataSet _dataSource;
		private Dictionary<string, object> _parameters;
		private string _printerName;

		/// <summary>
		/// A null orders array, template, owner or printer name throws at once; currentShop and
		/// callback are passed to the base class unchecked.
		/// </summary>
		public Print(Ali.Entity.AliOrder[] orderDatas, ReportTemplate template, OnlineShop currentShop, string printerName, Window owner, Action callback): base(currentShop, callback, null)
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
		/// Overwrites any earlier value stored under the same name; _parameters is only created in
		/// Callback, so calls made before it fail.
		/// </summary>
		public void SetParameterValue(string name, object value)
		{
			_parameters[name] = value;
		}

		public void Refresh()
		{
			// Reloading from the file discards changes made by an earlier Refresh, so the
			// parameters and config are applied fresh each time.
			_report.Load(_reportFile);

			foreach (var keyValue in _parameters)
			{
				_report.SetParameterValue(keyValue.Key, keyValue.Value);
			}

			if (_config != null)
			{
				_config.Process(_report);

				// Objects the config left invisible are deleted so they take no room in the
				// prepared pages.
				foreach (FastReport.Base item in _report.AllObjects)
				{
					if (item is FastReport.ComponentBase && !(item as FastReport.ComponentBase).Visible)
					{
						item.Delete();
					}
				}
			}

			try
			{
				_report.RegisterData(_dataSource);
				_report.Prepare();
				_report.PrintPrepared(_reportSetting);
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

			_reportFile = this._template.ReportFile;
			_dataSource = DataSource;

			// Swaps the template's extension for ".config": for "label.frx" the 4-character ".frx"
			// is cut off, giving "label.config".
			_configFile = this._template.ReportFile.Substring(0, this._template.ReportFile.Length - Path.GetExtension(this._template.ReportFile).Length) + ".config";

			_config = JSON.GTA.Controls.Print.PrintConfig.Load(_configFile, _report);
			_parameters = new Dictionary<string, object>();

			JSON.GTA.Controls.PrintPreview.AddMapsForCountryCode(DataSource);

			// Each shop and sender value is routed through SetParameterValue, so the dictionary
			// created above must already exist.
			SetShopParameters(SetParameterValue);
			SetSenderParameters(SetParameterValue);
			this.Refresh();
		}

		protected override IEnumerable<GTA.Ali.Entity.AliOrder> GetOrderDatas()
		{
			return _orderDatas;
		}

		protected override string GetTemplateString()
		{
			return File.ReadAllText(_template.ReportFile);
		}

		public static void Execute(JSON.GTA.Ali.Entity.AliOrder[] orderDatas, ReportTemplate template, OnlineShop currentShop, string printerName, Window owner, Action callback)
		{
			new Print(orderDatas, template, currentShop, printerName, owner, callback).Start();
		}
	}
}
