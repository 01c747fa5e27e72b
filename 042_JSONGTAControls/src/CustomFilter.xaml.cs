/*
 * A dialog that lists a column's CustomFilterItem ranges as editable text pairs, lets the user add
 * and remove rows, and on OK parses them into new CustomFilterItems. The rows are
 * CustomFilterModel objects, and it is these rows that get serialized, so the file keeps the texts
 * as typed rather than the parsed doubles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Newtonsoft.Json;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// Edits a number column's own ranges. On OK they become Result and are saved under
    /// CustomColumnSetting as "Header-ColumnIdentity", where the list reads them back.
    /// </summary>
    public partial class CustomFilter : Window
    {
        private readonly MultiFonctionListView _listView;
        private readonly MultiFonctionGridViewColumn _column;
        private readonly ObservableCollection<CustomFilterModel> _models;

        public CustomFilter(MultiFonctionListView listView, MultiFonctionGridViewColumn column)
        {
            InitializeComponent();
            _listView = listView;
            _column = column;
            Owner = Window.GetWindow(listView);
            // Only the column's CustomFilterItem entries are loaded; other kinds are skipped, and
            // a null list starts empty.
            var current = column.FilterItems == null ? new CustomFilterItem[0] : column.FilterItems.OfType<CustomFilterItem>().ToArray();
            _models = new ObservableCollection<CustomFilterModel>(current.Select(i => i.ToModel()));
            ranges.ItemsSource = _models;
        }

        public List<CustomFilterItem> Result { get; private set; }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Both ends start at the marker texts that OK turns into double.MinValue and
            // double.MaxValue, so a new row matches any number.
            _models.Add(new CustomFilterModel { Min = "0", Max = lang.MaxValue });
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The Delete button sits in the row template, so its DataContext is that row's model.
            _models.Remove((CustomFilterModel)((FrameworkElement)sender).DataContext);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            var result = new List<CustomFilterItem>();
            try
            {
                foreach (var m in _models)
                {
                    var item = new CustomFilterItem(_listView, _column);
                    item.MinValue = m.Min == "0" ? double.MinValue : Convert.ToDouble(m.Min);
                    item.MaxValue = m.Max == lang.MaxValue ? double.MaxValue : Convert.ToDouble(m.Max);
                    result.Add(item);
                }
            }
            catch (FormatException ex)
            {
                // The dialog stays open so the user can correct the row.
                MessageBox.Show(this, ex.Message);
                return;
            }
            Result = result;
            // Without a ColumnIdentity nothing is written, and the ranges exist only in Result.
            if (!string.IsNullOrWhiteSpace(_column.ColumnIdentity))
            {
                var dir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "CustomColumnSetting");
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, string.Format("{0}-{1}", _column.Header, _column.ColumnIdentity)),
                    JsonConvert.SerializeObject(_models.ToArray()));
            }
            DialogResult = true;
        }
    }
}
