/*
 * Asks which SKU attribute pictures to fetch. When the some-attributes option is checked, the text
 * box must hold numeric IDs; otherwise Attributes is set to null. OK closes the dialog only after
 * a valid choice.
 */
using System;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 选择要从线上取回属性图的 SKU 属性：Attributes 为属性 ID（null 为全部，021 Product.UpdateSkuAttributeVauleImage 这样读）
    /// </summary>
    public partial class ProductsAttribute : BaseWindow
    {
        public ProductsAttribute()
        {
            InitializeComponent();
        }

        public long[] Attributes { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (someAttributes.IsChecked == true)
            {
                long id;
                // IDs may be separated by ASCII or full-width commas, spaces or semicolons; "12，34
                // 56" gives 12, 34 and 56.
                var parts = (attributeIds.Text ?? string.Empty).Split(new[] { ',', '，', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                // A single token that is not a long rejects the whole input and keeps the dialog
                // open; id only receives TryParse's output and is not used.
                if (parts.Length == 0 || parts.Any(p => !long.TryParse(p, out id)))
                {
                    MessageBoxHelper.ShowMessage("请输入SKU属性ID，多个用逗号分隔");
                    return;
                }
                // Parse cannot fail here, because every part already passed TryParse above.
                this.Attributes = parts.Select(long.Parse).ToArray();
            }
            else
            {
                this.Attributes = null;
            }
            this.DialogResult = true;
        }
    }
}
