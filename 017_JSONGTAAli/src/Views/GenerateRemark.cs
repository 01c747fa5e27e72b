/*
 * Edits and stores the template used to build order remarks, and expands that template for one
 * order. The template is a string of bracketed placeholders. Buttons append placeholders, and OK
 * saves the product template to "Generate.txt" under the Ali platform settings folder. The
 * constructor reads that same file back on the next open. The static RemarkFormat fills the
 * placeholders from each product of an order, writing one line per product. It then replaces
 * tracking numbers across the whole result. GenerateFormat returns the template from whichever
 * text box matches the selected edit type.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Text;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// GenerateRemark.xaml 的交互逻辑
    /// </summary>
    public partial class GenerateRemark : BaseWindow
    {
        /// <summary> 
        /// 编辑类型 
        /// </summary> 
        private enum EditType
        {
            /// <summary>
            /// The Display names give the Chinese labels for the two edit types.
            /// </summary>
            [Display(Name = "按产品备注")]
            Product,
            [Display(Name = "按订单备注")]
            Order
        }

        public GenerateRemark()
        {
            InitializeComponent();
            // Selecting index 0 starts the window in Product mode.
            cmbEditType.ItemsSource = Enum.GetValues(typeof(EditType));
            cmbEditType.SelectedIndex = 0;
            // If the file is missing or blank, a default template is built from the lang captions.
            // Otherwise the stored text is used after dropping "[库存产品属性]" and "[库存备注]" and
            // renaming "[产品样式]" to "[产品属性]".
            if (string.IsNullOrWhiteSpace(GetConfigDatas()))
            {
                txtGenerateType.Text = "[" + lang.productName + "]-[" + lang.sku + "]-[" + lang.productType + "]-[" + lang.productQuantity + "]-[" + lang.inventoryProductName + "]-[" + lang.TrackNumber + "]";
            }
            else
                txtGenerateType.Text = GetConfigDatas().Replace("[库存产品属性]", "").Replace("[库存备注]", "").Replace("[产品样式]", "[产品属性]");
        }
        /// <summary>
        /// Builds the path typeName + ".txt" inside the Ali settings folder. It creates that folder
        /// first if needed, so later reads and writes don't fail on a missing directory.
        /// </summary>
        string GetDatasFile(string typeName)
        {
            string datasDir = OnlineShop.GetPlatformSettingPath(ShopType.Ali);
            if (!Directory.Exists(datasDir))
            {
                Directory.CreateDirectory(datasDir);
            }
            return Path.Combine(datasDir, typeName + ".txt");
        }
        public string GetConfigDatas()
        {
            if (File.Exists(GetDatasFile("Generate")))
                return File.ReadAllText(GetDatasFile("Generate"), Encoding.UTF8);
            return null;
        }
        /// <summary>
        /// Saves only txtGenerateType, never txtOrder. A write error is swallowed, so OK still
        /// closes the dialog with true.
        /// </summary>
        public void SetNumberWay()
        {
            try
            {
                File.WriteAllText(GetDatasFile("Generate"), txtGenerateType.Text);
            }
            catch
            {

            }
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            SetNumberWay();
            this.DialogResult = true;
        }
        /// <summary>
        /// generateFormat is split on '_', '[' and ']', and empty pieces are dropped. For example,
        /// "[产品名称]-[产品属性]" yields the tokens "产品名称", "-" and "产品属性". Only tokens listed in
        /// limitproject are acted on, and only those that also equal a case literal are replaced.
        /// The variable i is used only by the "变量" placeholder.
        /// </summary>
        public static string RemarkFormat(AliOrder _order, string generateFormat, int? i)
        {
            string _generateFormat;
            var condition = generateFormat.Split(new char[] { '_', '[', ']' }).ToList(); condition.RemoveAll(ls => ls == "");
            // Tokens such as "-" or free text are not in this list, so they are left in the line
            // as written.
            var limitproject = new string[] { lang.productName, lang.BuyersName, lang.sku, lang.variable, lang.productType, lang.productQuantity, lang.inventoryProductName, "库存产品名称", lang.TrackNumber, lang.DeclareCnName, lang.DeclareEnName, lang.PayTime };
            _generateFormat = generateFormat;
            string remark = string.Empty;
            string generateFormat2 = _generateFormat;
            foreach (AliOrderProduct item in _order.OrderProducts)
            {
                string proabute = string.Empty;
                // Each product starts again from the untouched template, so one product's
                // replacements never leak into the next.
                _generateFormat = generateFormat2;
                var declareProduct = InventoryDeclareBLL.EnsureInstance().GetDelareProduct(item.StoreCode);
                foreach (string s in condition)
                {
                    if (limitproject.Contains(s))
                    {
                        switch (s)
                        {
                            case "产品名称":
                                _generateFormat = _generateFormat.Replace("[产品名称]", item.ProductName.Trim());
                                break;
                            case "买家名称":
                                // condition.Count is 1 when the template is just this placeholder.
                                // The name is then written as its own line, and it is skipped if
                                // remark already contains it. That way each buyer appears once
                                // instead of once per product.
                                if (condition.Count == 1)
                                    _generateFormat = remark.Contains(item.Order.BuyerInfo.Name) ? _generateFormat.Replace("[买家名称]", "") : _generateFormat.Replace("[买家名称]", item.Order.BuyerInfo.Name + "\r");
                                else
                                    _generateFormat = _generateFormat.Replace("[买家名称]", item.Order.BuyerInfo.Name);
                                break;
                            case "变量":
                                // The same one-token rule as the buyer name applies here, using
                                // i's text. A null i gives an empty string.
                                if (condition.Count == 1)
                                    _generateFormat = remark.Contains(i.ToString()) ? _generateFormat.Replace("[变量]", "") : _generateFormat.Replace("[变量]", i.ToString() + "\r");
                                else
                                    _generateFormat = _generateFormat.Replace("[变量]", i.ToString());
                                break;
                            case "产品属性":
                                if (item.AnalyzeSku != null)
                                {
                                    foreach (SkuEntity sku in item.AnalyzeSku)
                                    {
                                        // Each attribute adds "name : value " to the text. For
                                        // example, Color=Red and Size=M give "Color : Red Size : M
                                        // ".
                                        proabute = proabute + sku.PName + " : " + sku.PValue + " ";
                                    }
                                }
                                _generateFormat = _generateFormat.Replace("[产品属性]", proabute);
                                break;
                            case "商家编码":
                                _generateFormat = _generateFormat.Replace("[商家编码]", item.StoreCode);
                                break;
                            case "产品数量":
                                _generateFormat = _generateFormat.Replace("[产品数量]", item.Quantity.ToString() + " " + item.ProductUnit);
                                break;
                            case "库存产品名称":
                                _generateFormat = _generateFormat.Replace("[库存产品名称]", declareProduct == null ? "" : declareProduct.Name);
                                break;
                            case "库存简述":
                                _generateFormat = _generateFormat.Replace("[库存简述]", declareProduct == null ? "" : declareProduct.Name);
                                break;
                            case "中文品名":
                                _generateFormat = _generateFormat.Replace("[中文品名]", item.CHDeclareName);
                                break;
                            case "英文品名":
                                _generateFormat = _generateFormat.Replace("[英文品名]", item.ENDeclareName);
                                break;
                            case "付款时间":
                                // A null pay time gives a null replacement, which removes the
                                // placeholder.
                                _generateFormat = _generateFormat.Replace("[付款时间]", item.Order.OrderPayTime?.ToString("yyyy-MM-dd HH:mm"));
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Placeholders that became empty leave runs of dashes. These are collapsed, then
                // trailing dashes are trimmed. For example, "Widget--" becomes "Widget-" and then
                // "Widget". A leading dash is kept.
                _generateFormat = Regex.Replace(_generateFormat, "-+", "-");
                _generateFormat = _generateFormat.TrimEnd(new char[] { '-' });
                // A line that is empty after expansion adds nothing, which also covers the skipped
                // repeats of buyer names and variables.
                if (!string.IsNullOrWhiteSpace(_generateFormat))
                    remark = remark + _generateFormat + "\r";
            }
            // "[运单号]" is filled once over the whole remark, after the per-product loop, with every
            // packet's tracking number joined by commas.
            remark = remark.Replace("[运单号]", string.Join(",", _order.OrderPacketInfoList.Select(s => s.TrackingNumber)));
            // Removes the trailing line breaks left by the per-line "\r" separators.
            return remark.TrimEnd(new char[] { '\r' });
        }
        /// <summary>
        /// 获取备注格式
        /// </summary>
        public string GenerateFormat
        {
            get
            {
                string generateFormat = string.Empty;
                // Returns an empty string unless the selection is an EditType.
                if (this.cmbEditType.SelectedValue is EditType)
                {
                    switch ((EditType)this.cmbEditType.SelectedValue)
                    {
                        case EditType.Product:
                            generateFormat = this.txtGenerateType.Text;
                            break;
                        case EditType.Order:
                            generateFormat = this.txtOrder.Text;
                            break;
                    }
                }
                return generateFormat;
            }
        }
        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, and nothing is saved.
            this.Close();
        }
        private void insertText(string value)
        {
            // The placeholder is appended to the product template only if not already there, so
            // repeated clicks never duplicate it. It goes to the product box even while the order
            // box is shown.
            if (value != null) value = "[" + value + "]";
            if (!txtGenerateType.Text.Contains(value))
                this.txtGenerateType.Text += value;
        }
        private void ProductName_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.productName);
        }
        private void SKU_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.sku);
        }
        private void ProductType_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.productType);
        }
        private void ProductQuantity_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.productQuantity);
        }
        private void InventoryProductName_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.inventoryProductName);
        }
        private void BuyersName_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.BuyersName);
        }
        private void Variate_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.variable);
        }
        private void TrackNumber_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.TrackNumber);
        }
        private void EnDeclareName_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.DeclareEnName);
        }
        private void CnDeclareName_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.DeclareCnName);
        }
        private void PayTime_Click(object sender, RoutedEventArgs e)
        {
            this.insertText(lang.PayTime);
        }

        private void cmbEditType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shows only the text box that matches the selected edit type. GenerateFormat reads
            // from the same box.
            if (!(this.cmbEditType.SelectedValue is EditType))
                return;
            switch ((EditType)this.cmbEditType.SelectedValue)
            {
                case EditType.Product:
                    this.txtGenerateType.Visibility = Visibility.Visible;
                    this.txtOrder.Visibility = Visibility.Collapsed;
                    break;
                case EditType.Order:
                    this.txtGenerateType.Visibility = Visibility.Collapsed;
                    this.txtOrder.Visibility = Visibility.Visible;
                    break;
            }
        }
    }
}
