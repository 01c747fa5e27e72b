/*
 * Edits a list of name/value pairs row by row. Rows are built by position from the two lists, and
 * OK collects the trimmed values in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 逐行批量修改：每行一个名称（SKU 的属性值组合或属性值的中文名）和它的当前值，确定后 ContentText 按行返回修改后的值
    /// </summary>
    public partial class BatchUpdate : BaseWindow
    {
        public class Row
        {
            public string Title { get; set; }

            public string Value { get; set; }
        }

        private readonly List<Row> _rows;

        /// <param name="titles">各行的名称</param>
        /// <param name="values">各行的当前值（与 titles 按位置对应）</param>
        /// <param name="isSku">各行是 SKU（名称列标为 SKU）</param>
        public BatchUpdate(List<string> titles, List<string> values, bool isSku = false)
        {
            InitializeComponent();
            if (isSku)
                txtTitle.Text = "SKU";
            // Null lists become empty lists, which gives a window with no rows.
            titles = titles ?? new List<string>();
            values = values ?? new List<string>();
            // Values pair with titles by index: with 3 titles and 2 values the third row starts
            // empty, and extra values beyond the titles are dropped.
            _rows = titles.Select((t, i) => new Row { Title = t, Value = i < values.Count ? values[i] : string.Empty }).ToList();
            rows.ItemsSource = _rows;
        }

        /// <summary>
        /// 修改后的值，按行（与构造时的顺序相同）
        /// </summary>
        public string[] ContentText { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Null values become empty strings and every value is trimmed; ContentText stays null
            // unless OK is clicked.
            ContentText = _rows.Select(r => (r.Value ?? string.Empty).Trim()).ToArray();
            DialogResult = true;
        }
    }
}
