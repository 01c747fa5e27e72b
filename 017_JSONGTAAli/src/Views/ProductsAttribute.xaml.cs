using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 选择要从线上取回图片的 SKU 属性（021 Product.UpdateSkuAttributeVauleImage 的 attrIds）
    /// </summary>
    public partial class ProductsAttribute : BaseWindow
    {
        public ProductsAttribute()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 所选的 SKU 属性编号；为 null 时为全部 SKU 属性
        /// </summary>
        public long[] Attributes { get; private set; }

        /// <summary>
        /// 把输入的编号（逗号、分号或空白分隔）读为属性编号；空为 null（全部），有不是数字的为 false
        /// </summary>
        public static bool TryParseAttributes(string text, out long[] attributes)
        {
            attributes = null;
            var parts = (text ?? string.Empty).Split(new[] { ',', '，', ';', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return true;
            long id;
            if (parts.Any(p => !long.TryParse(p, out id)))
                return false;
            attributes = parts.Select(long.Parse).Distinct().ToArray();
            return true;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            long[] attributes;
            if (!TryParseAttributes(this.txtAttrIds.Text, out attributes))
            {
                MessageBoxHelper.ShowMessage("SKU属性编号应为数字");
                return;
            }
            this.Attributes = attributes;
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
