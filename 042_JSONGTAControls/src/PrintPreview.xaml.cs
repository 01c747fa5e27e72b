using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using FastReport;
using JSON.GTA.Controls.Print;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// Shows a print template filled with its data. The template's ".config" file beside it
    /// (PrintConfig) adjusts the layout, the menu can be extended by the caller, and printing asks
    /// Authentication first.
    /// </summary>
    public partial class PrintPreview : UserControl, IDisposable
    {
        private readonly Report _report = new Report();
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private string _reportFile;
        private string _configFile;
        private DataSet _dataSource;
        private PrintConfig _config;

        public PrintPreview()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised before printing; printing goes on only while IsUsable stays true.
        /// </summary>
        public event EventHandler<AuthenticationEventArgs> Authentication;

        public void AddMenuItem(MenuItem item)
        {
            menu.Items.Add(item);
        }

        /// <summary>
        /// Kept and applied on every Refresh, so it may be set before Initialize.
        /// </summary>
        public void SetParameterValue(string name, object value)
        {
            _parameters[name] = value;
        }

        public void Initialize(string reportFile, DataSet dataSource)
        {
            _reportFile = reportFile;
            _dataSource = dataSource;
            _configFile = GetConfigFile(reportFile);
            _config = PrintConfig.Load(_configFile, _report);
            optionMenu.Visibility = _config != null ? Visibility.Visible : Visibility.Collapsed;
            AddMapsForCountryCode(dataSource);
            Refresh();
        }

        /// <summary>
        /// Reloads the template, applies parameters and settings, drops what the settings hid,
        /// and shows the report filled anew.
        /// </summary>
        public void Refresh()
        {
            _report.Load(_reportFile);
            foreach (var kv in _parameters)
            {
                _report.SetParameterValue(kv.Key, kv.Value);
            }
            if (_config != null)
            {
                _config.Process(_report);
                foreach (Base item in _report.AllObjects)
                {
                    var component = item as ComponentBase;
                    if (component != null && !component.Visible)
                    {
                        item.Delete();
                    }
                }
            }
            _report.RegisterData(_dataSource);
            _report.Prepare();
            preview.Report = _report;
        }

        /// <summary>
        /// "label.frx" has its settings in "label.config".
        /// </summary>
        public static string GetConfigFile(string reportFile)
        {
            return Path.ChangeExtension(reportFile, ".config");
        }

        /// <summary>
        /// Gives every table with a CountryCode column a Map column: the picture
        /// Maps\&lt;code&gt;.png beside the program, or empty where there is none.
        /// </summary>
        public static void AddMapsForCountryCode(DataSet dataSource)
        {
            if (dataSource == null)
            {
                return;
            }
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Maps");
            var maps = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            foreach (DataTable table in dataSource.Tables)
            {
                if (!table.Columns.Contains("CountryCode") || table.Columns.Contains("Map"))
                {
                    continue;
                }
                table.Columns.Add("Map", typeof(byte[]));
                foreach (DataRow row in table.Rows)
                {
                    var code = row["CountryCode"] as string;
                    if (string.IsNullOrWhiteSpace(code))
                    {
                        continue;
                    }
                    byte[] map;
                    if (!maps.TryGetValue(code, out map))
                    {
                        var file = Path.Combine(folder, code.Trim() + ".png");
                        map = File.Exists(file) ? File.ReadAllBytes(file) : null;
                        maps[code] = map;
                    }
                    if (map != null)
                    {
                        row["Map"] = map;
                    }
                }
            }
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            var args = new AuthenticationEventArgs();
            var handler = Authentication;
            if (handler != null)
            {
                handler(this, args);
            }
            if (args.IsUsable)
            {
                _report.PrintPrepared();
            }
        }

        private void Option_Click(object sender, RoutedEventArgs e)
        {
            var option = new PrintOption { Owner = Window.GetWindow(this) };
            option.Bind(_configFile, _report);
            if (option.ShowDialog() == true)
            {
                _config = PrintConfig.Load(_configFile, _report);
                Refresh();
            }
        }

        public void Dispose()
        {
            _report.Dispose();
        }
    }
}
