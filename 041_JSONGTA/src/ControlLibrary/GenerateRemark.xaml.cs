/*
 * A dialog for editing a remark template built from bracketed tokens, and for filling that
 * template from a product. The constructor loads the template from Generate.txt in the settings
 * folder, or falls back to a default holding all four tokens. Each button appends its token once.
 * RemarkFormat saves the current text back to the same file, then replaces each recognized token
 * with the product's values and keeps the result in OnlineRemark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Resources;
using System.Windows.Controls;
using System.Windows.Forms;


namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 生成备注类型
    /// </summary>
    public partial class GenerateRemark : BaseWindow
    {

        public GenerateRemark()
        {
            this.InitializeComponent();
            // GetConfigDatas returns null when the read fails, so a missing file and an empty or
            // blank file both lead to the default template.
            if (string.IsNullOrWhiteSpace(this.GetConfigDatas()))
            {
                this.txtGenerateType.Text = "["+this.lang.productName+"]-["+this.lang.sku+"]-["+this.lang.productType+"]-["+this.lang.productQuantity+"]";
            }
            else 
            {
                this.txtGenerateType.Text = this.GetConfigDatas();
            }
        }

        private string GetDatasFile(string typeName)
        {
            return System.IO.Path.Combine(AppUtility.SettingsPath, typeName + ".txt");
        }

        public string GetConfigDatas()
        {
            try
            {
                return File.ReadAllText(this.GetDatasFile("Generate"), Encoding.UTF8);
            }
            catch
            {
                return null;
            }
        }

        public void SetNumberWay(string numberWay)
        {
            try
            {
                // Write failures are ignored, so the template is kept only when the file can be
                // written.
                File.WriteAllText(this.GetDatasFile("Generate"), numberWay);
            }
            catch
            {

            }
        }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            this.DialogResult = true;
        }

        /// <summary>
        /// Must be called while txtGenerateType still holds the template. It saves the template,
        /// then returns it with the tokens filled in.
        /// </summary>
        public string RemarkFormat(ProductInfo product)
        { 
            SetNumberWay(txtGenerateType.Text);
            // Splits on '_', '[' and ']' and drops empty pieces. For example, "[A]-[B]" gives "A",
            // "-" and "B"; only pieces equal to one of the lang token texts pass the check below.
            List<string> listType = txtGenerateType.Text.Split('_', '[', ']').ToList();
            listType.RemoveAll(ls=>ls=="");
            string[] typeList ={ lang.productName,lang.sku, lang.productType, lang.productQuantity };
            OnlineRemark = txtGenerateType.Text.ToString();
            string remark = string.Empty;
            foreach (string item in listType)
            {
                // A token is replaced only when it equals a lang text and also one of the literal
                // case labels. A token that matches a lang text but no case label stays as typed.
                if (typeList.Contains(item))
                {
                    switch (item)
                    {
                        case "产品名称":
                            this.OnlineRemark = this.OnlineRemark.Replace("[产品名称]", product.Name.Trim());
                            break;
                        case "产品样式":
                            // Attributes become comma-separated "name:value" pairs; a null or
                            // empty array removes the token.
                            if (product.Attributes != null && product.Attributes.Length > 0)
                            {
                                this.OnlineRemark = this.OnlineRemark.Replace("[产品样式]", string.Join(",", product.Attributes.Select(s => s.AttributeName + ":" + s.AttributeValue)));
                            }
                            else
                            {
                                this.OnlineRemark = this.OnlineRemark.Replace("[产品样式]", string.Empty);
                            }
                            break;
                        case "商家编码":
                            this.OnlineRemark = this.OnlineRemark.Replace("[商家编码]", product.Sku);
                            break;
                        case "产品数量":
                            this.OnlineRemark = this.OnlineRemark.Replace("[产品数量]", product.Quantity.ToString());
                            break;
                    }
                }

            }
            // remark starts empty, so the returned value equals OnlineRemark.
            remark += this.OnlineRemark;
            return remark;
        }

        public string OnlineRemark { get; set; }

        private void Canecl_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void ProductName_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Checks for the token text without brackets, so that text appearing anywhere in the
            // template prevents adding it again.
            if (!txtGenerateType.Text.ToString().Contains(lang.productName))
            {
                txtGenerateType.Text = txtGenerateType.Text + "[" + lang.productName + "]";

            }
        }

        private void SKU_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!txtGenerateType.Text.ToString().Contains(lang.sku))
            {
                txtGenerateType.Text = txtGenerateType.Text + "[" + lang.sku + "]";
            }
        }

        private void ProductType_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!txtGenerateType.Text.ToString().Contains(lang.productType))
            {
                txtGenerateType.Text = txtGenerateType.Text + "[" + lang.productType + "]";
            }
        }

        private void ProductQuantity_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!txtGenerateType.Text.ToString().Contains(lang.productQuantity))
            {
                txtGenerateType.Text = txtGenerateType.Text + "[" + lang.productQuantity + "]";
            }
        }
    }
}
