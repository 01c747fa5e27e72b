/*
 * Lets the user edit a remark template made of bracketed field names and saves it to a text file
 * in the Wish platform's Configuration folder. It then expands that template once per order line
 * of a WishInvoice. The constructor loads the saved template, or builds a default from four field
 * names if none is saved. The menu handlers append fields to the template. RemarkFormat reads the
 * template from the text box and also saves it, so it reflects whatever the user last typed.
 */
using System;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// Interaction logic for GenerateRemark.xaml
    /// </summary>
    public partial class GenerateRemark : BaseWindow
    {
        /// <summary>
        /// Creates the folder on first use, so callers can read or write the file without checking.
        /// For example, "Generate" gives Configuration\Generate.txt under the platform path.
        /// </summary>
        private string GetDatasFile(string typeName)
        {
            var filePath = Path.Combine(GTA.Entity.OnlineShop.GetPlatformPath(JSON.GTA.API.Contract.ShopType.Wish), "Configuration");
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            return Path.Combine(filePath, typeName + ".txt");
        }

        //获取生成配置信息
        public string GetConfigDatas()
        {
            // Returns null when no template has been saved, which the constructor treats the same
            // as blank text.
            if (File.Exists(GetDatasFile("Generate")))
            {
                return File.ReadAllText(GetDatasFile("Generate"), System.Text.Encoding.UTF8);
            }          
                return null;
        }
        //配置生成形式
        public void SetNumberWay(string numberWay)
        {
            // Write failures are swallowed, so a template that cannot be saved is still used for
            // the current formatting.
            try
            {
                File.WriteAllText(GetDatasFile("Generate"), numberWay);
            }
            catch
            {
            }
        }

        public GenerateRemark()
        {
            InitializeComponent();
            // Blank or missing saved text falls back to four bracketed fields joined by dashes:
            // name, SKU, type and quantity.
            if (string.IsNullOrWhiteSpace(GetConfigDatas()))
                this.txtGenerateType.Text = "[" + lang.productName + "]-[" + lang.sku + "]-[" + lang.productType + "]-[" + lang.productQuantity + "]";
            else
                this.txtGenerateType.Text = GetConfigDatas();

        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        /// <summary>
        /// 配置生成形式
        /// </summary>
        /// <param name="_invoice"></param>
        /// <returns></returns>
        public string RemarkFormat(WishInvoice _invoice)
        {
            // Saves the template before expanding it, so the text used here becomes the next
            // default.
            SetNumberWay(this.txtGenerateType.Text);
            // Splitting on underscores and brackets leaves field names and separators. For
            // example, "[A]-[B]" gives "", "A", "-", "B", "", and removing the empties leaves A,
            // -, B.
            var tokens = this.txtGenerateType.Text.Split('_', '[', ']').ToList();
            tokens.RemoveAll(ls => ls == "");
            // Only tokens equal to one of these six names trigger a replacement; separators and
            // unknown text stay as typed.
            string[] str = { lang.productName, lang.sku, lang.productType, lang.productQuantity, lang.DeclareCnName, lang.DeclareEnName };
            
            OnlineRemark =  this.txtGenerateType.Text.ToString(); ;
           
            string remakes = string.Empty;
            // The template is kept in temp so that each order line starts from the unexpanded
            // text.
            var temp = OnlineRemark;
            foreach (var p in _invoice.OrderList)
            {
                OnlineRemark = temp;
                foreach (var token in tokens)
                {
                    if (str.Contains(token))
                    {
                        // Each case replaces a fixed bracketed placeholder in the template with
                        // this line's value. The type field becomes labelled Color and Size
                        // values.
                        switch (token)
                        {
                            case string t when t == lang.productName:
                                OnlineRemark = OnlineRemark.Replace("[产品名称]", p.ProductName.Trim());
                                break;
                            case string t when t == lang.productType:
                                OnlineRemark = OnlineRemark.Replace("[产品样式]", ("颜色:" + p.Color) + (" 大小:" + p.Size));
                                break;
                            case string t when t == lang.sku:
                                OnlineRemark = OnlineRemark.Replace("[商家编码]", p.SKU);
                                break;
                            case string t when t == lang.productQuantity:
                                OnlineRemark = OnlineRemark.Replace("[产品数量]", p.Quantity.ToString());
                                break;
                            case string t when t == lang.DeclareCnName:
                                OnlineRemark = OnlineRemark.Replace("[中文品名]", p.DeclareTradeNameCN);
                                break;
                            case string t when t == lang.DeclareEnName:
                                OnlineRemark = OnlineRemark.Replace("[英文品名]", p.DeclareTradeName);
                                break;
                        }
                    }
                }
                // The expanded remarks of all lines are joined with no separator, and an invoice
                // with no order lines returns an empty string.
                remakes += OnlineRemark;
            }
            return remakes;
        }
        /// <summary>
        /// After RemarkFormat this holds the last line's expanded remark, or the raw template when
        /// there were no lines.
        /// </summary>
        public string OnlineRemark
        {
            get;
            set;
        }

        #region 菜单点击事件
        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        //产品名称
        private void ProductName_Click(object sender, RoutedEventArgs e)
        {
            // This is a substring check against the whole text, so a field that is already present
            // is not appended again.
            if (!this.txtGenerateType.Text.ToString().Contains(lang.productName))
                this.txtGenerateType.Text += ("[" + lang.productName + "]");
        }
        //SKU
        private void SKU_Click(object sender, RoutedEventArgs e)
        {
            if (!this.txtGenerateType.Text.ToString().Contains(lang.sku))
                this.txtGenerateType.Text += ("[" + lang.sku + "]");
        }
        //产品类型
        private void ProductType_Click(object sender, RoutedEventArgs e)
        {
            if (!this.txtGenerateType.Text.ToString().Contains(lang.productType))
                this.txtGenerateType.Text += ("[" + lang.productType + "]");
        }
        //产品数量
        private void ProductQuantity_Click(object sender, RoutedEventArgs e)
        {
            if (!this.txtGenerateType.Text.ToString().Contains(lang.productQuantity))
                this.txtGenerateType.Text += ("[" + lang.productQuantity + "]");
        }
        //中文品名
        private void DeclareCnName_Click(object sender, RoutedEventArgs e)
        {
            if (!this.txtGenerateType.Text.ToString().Contains(lang.DeclareCnName))
                this.txtGenerateType.Text += ("[" + lang.DeclareCnName + "]");
        }
        //英文品名
        private void DeclareEnName_Click(object sender, RoutedEventArgs e)
        {
            if (!this.txtGenerateType.Text.ToString().Contains(lang.DeclareEnName))
                this.txtGenerateType.Text += ("[" + lang.DeclareEnName + "]");
        }
        #endregion
    }
}
