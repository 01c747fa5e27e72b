/*
 * Edits or creates a template of Wish product variant attributes. The constructor loads an
 * existing template into a WishProduct that acts as DataContext, or starts a new empty template.
 * Save reads the variants back from that product and keeps the distinct non-blank colours and
 * sizes as Color and Size attributes. It updates or inserts through ProductAttrBLL, then closes
 * the dialog with true.
 */
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.CustomControls;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// EditVariantTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class EditVariantTemplate
    {
        public EditVariantTemplate(WishProAttrTemplate template = null)
        {
            InitializeComponent();
            Product = new WishProduct();
            if (template != null)
            {
                this.AttrTemplate = template;
                // Builds the product's variants from the template's attributes, so the bound grid
                // shows them for editing.
                Product.VariationsComputing(template.Attrs);
                this.txtTemplateName.Text = template.TemplateName;
            }
            else
            {
                this.AttrTemplate = new WishProAttrTemplate();
            }

            DataContext = Product;
        }

        private WishProduct Product;

        private WishProAttrTemplate AttrTemplate;

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var templateName = this.txtTemplateName.Text;
                if (string.IsNullOrWhiteSpace(templateName))
                {
                    MessageBoxHelper.ShowMessage("请输入模板名称！");
                    return;
                }
                else if (templateName.Length > 120)
                {
                    MessageBoxHelper.ShowMessage("模板名称不能超过120个字符");
                    return;
                }

                // Each query is lazy, so it is re-evaluated by every Any and ToArray call below.
                // For example, variants Red/S, Red/M and blank/L give colours {Red} and sizes {S,
                // M, L}.
                var colors = this.Product.Variants.Where(s => !string.IsNullOrWhiteSpace(s.Color)).Select(s => s.Color).Distinct();
                var sizes = this.Product.Variants.Where(s => !string.IsNullOrWhiteSpace(s.Size)).Select(s => s.Size).Distinct();
                // A template needs at least one colour or one size; a template with only sizes
                // gets just a Size attribute.
                if (!colors.Any() && !sizes.Any())
                {
                    MessageBoxHelper.ShowMessage("必须选择一个颜色或尺码才能保存！");
                    return;
                }
                AttrTemplate.TemplateName = templateName;
                var attrs = new List<WishVariantsAttr>();
                if (colors.Any())
                {
                    attrs.Add(new WishVariantsAttr
                    {
                        AttrName = "Color",
                        AttrValues = colors.ToArray()
                    });
                }
                if (sizes.Any())
                {
                    attrs.Add(new WishVariantsAttr
                    {
                        AttrName = "Size",
                        AttrValues = sizes.ToArray()
                    });
                }
                AttrTemplate.Attrs = attrs.ToArray();
                var bll = ProductAttrBLL.Instances(AppContext.CurrentShop);
                // A positive SeqId means the template was loaded from storage, so it is updated;
                // otherwise it is saved as a new one.
                if (AttrTemplate.SeqId > 0)
                {
                    bll.UpdateTemplate(AttrTemplate);
                }
                else
                {
                    bll.SaveTemplate(AttrTemplate);
                }

                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                // Any failure, including one from the BLL, is shown and leaves the dialog open
                // with the template partly modified.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
