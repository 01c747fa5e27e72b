/*
 * Lets the user build the product list of a promotion. Products are picked from a shop dialog and
 * turned into promotion products with one inventory row per SKU. The user can then apply bulk
 * discount, purchase-limit and stock values to all products or only to checked ones, and save or
 * load the list as named templates. The Promotion and MarketBLL dependency properties hold the
 * shared state: the handlers work on Promotion.ProductObjects and call MarketBLL for deletion,
 * template storage and the HasSell setting. Both properties are expected to be set before any
 * handler runs, since the handlers read them directly.
 */
using GTA.AliTranslate.SdkModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Data;
  using System.Drawing;
  using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;
namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// PromotionProductControl.xaml 的交互逻辑
    /// </summary>
    public partial class PromotionProductControl : UserControl
    {
        #region MarketBLL

        /// <summary>
        /// MarketBLL Dependency Property
        /// </summary>
        public static readonly DependencyProperty MarketBLLProperty =
            DependencyProperty.Register("MarketBLL", typeof(MarketingBLL), typeof(PromotionProductControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the MarketBLL property.
        /// </summary>
        public MarketingBLL MarketBLL
        {
            // Backed by MarketBLLProperty with a null default, so it stays null until a binding or
            // caller assigns it; product deletion, template saving and deletion, and the HasSell
            // check in the bulk stock update all go through it.
            get { return (MarketingBLL)GetValue(MarketBLLProperty); }
            set { SetValue(MarketBLLProperty, value); }
        }

        #endregion

        #region Promotion

        /// <summary>
        /// Promotion Dependency Property
        /// </summary>
        public static readonly DependencyProperty PromotionProperty =
            DependencyProperty.Register("Promotion", typeof(PromotionProduct), typeof(PromotionProductControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Promotion property.
        /// </summary>
        public PromotionProduct Promotion
        {
            // Null by default. AddProduct_Click, Delete_Click and both bulk setters read this
            // object, while MarketChanged_Click replaces it with a promotion built from a
            // template, which updates anything bound to the property.
            get { return (PromotionProduct)GetValue(PromotionProperty); }
            set { SetValue(PromotionProperty, value); }
        }

        #endregion

        public PromotionProductControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the product picker for AppContext.CurrentShop as a modal child of the hosting
        /// window; the selected items are converted and appended only when the dialog returns true.
        /// </summary>
        private void AddProduct_Click(object sender, RoutedEventArgs e)
        {
            var SelectProducts = new SelectProducts(AppContext.CurrentShop);
            SelectProducts.Owner = Window.GetWindow(this);

            if (SelectProducts.ShowDialog() == true)
            {
                // Creates the collection on first use so the duplicate check and AddForThread
                // below have a list to work on.
                if (this.Promotion.ProductObjects == null)
                    this.Promotion.ProductObjects = new ObservableCollection<StorePromProduct>();

                foreach (ICrossPlatform product in SelectProducts.SelectedItems)
                {
                    // Skips items that are not AliProduct, have no ProductId, or whose ProductId
                    // is already in the list, so choosing a product that was added earlier leaves
                    // the list unchanged.
                    var pro = product as AliProduct;
                    if (pro != null && pro.ProductId.HasValue && !this.Promotion.ProductObjects.Contains(p => p.ProductId == pro.ProductId))
                    {
                        // Each promotion product is created with a reference to the current
                        // Promotion and copies the picked product's image, subject and price
                        // range.
                        var storePro = new StorePromProduct(Promotion)
                        {
                            ImageUrl = pro.Image,
                            Title = pro.Subject,
                            ProductId = pro.ProductId,
                            MaxPrice = pro.MaxPrice,
                            MinPrice = pro.MinPrice,
                        };
                        // Products with SKU price entries get one inventory row per entry; a
                        // product with none gets a single row keyed by its product id and filled
                        // from product-level code, stock, image and price.
                        if (pro.SkuPriceList != null && pro.SkuPriceList.Any())
                        {
                            var SkuInventoryInfos = new List<SkuInventoryInfo>();
                            foreach (var price in pro.SkuPriceList)
                            {
                                // The image of the first SKU property with a non-blank custom
                                // image is used for the row; when no property has one, the
                                // product's main image is used instead.
                                var skuImage = price.SkuPropertyList.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s.CustomImage?.ImageUri))?.CustomImage?.ImageUri;
                                if (string.IsNullOrWhiteSpace(skuImage))
                                {
                                    skuImage = pro.Image;
                                }
                                // The row key starts with the product id and appends, for each SKU
                                // property, the value of AttrId + AttrValueId, with no separator
                                // between properties.
                                var sku = $"{pro.ProductId}{string.Join("", price.SkuPropertyList.Select(item => item.AttrId + item.AttrValueId))}";
                                // Quantity falls back to 0 through ToInt32(0), and HasSell is true
                                // only for positive stock. SkuAttribute holds one "name : value"
                                // line per property, preferring the custom value. SkuAttr joins
                                // "attrId:valueId" pairs with ';' and appends "#custom" when a
                                // custom value exists, e.g. properties (14, 200) and (5, 361,
                                // custom "Red") give "14:200;5:361#Red".
                                SkuInventoryInfos.Add(new SkuInventoryInfo(storePro, sku)
                                {
                                    SkuImage = skuImage,
                                    SKU = price.SkuCode,
                                    Price = price.SkuPrice,
                                    Quantity = price.IpmSkuStock.ToInt32(0),
                                    HasSell = price.IpmSkuStock > 0,
                                    SkuAttribute = string.Join(Environment.NewLine, price.SkuPropertyList.Select(item => item.GetAttrNameCn() + " : " + (string.IsNullOrEmpty(item.CustomAttrValue) ? item.GetAttrValueNameCn() : item.CustomAttrValue))),
                                    SkuAttr = string.Join(";", price.SkuPropertyList.Select(item => item.AttrId + ":" + item.AttrValueId + (string.IsNullOrWhiteSpace(item.CustomAttrValue) ? "" : "#" + item.CustomAttrValue)))
                                });
                            }
                            storePro.SkuInventoryList = SkuInventoryInfos;
                        }
                        else
                        {
                            // The single fallback row carries no SkuAttr or SkuAttribute because
                            // the product has no SKU properties.
                            storePro.SkuInventoryList = new List<SkuInventoryInfo> {
                            new SkuInventoryInfo(storePro,pro.ProductId.ToString())
                            {
                                SKU=pro.SkuCode,
                                Quantity=pro.IpmSkuStock.ToInt32(0),
                                SkuImage=pro.Image,
                                Price=pro.ProductPrice
                            }};
                        }
                        Promotion.ProductObjects.AddForThread(storePro);
                    }
                }
            }
        }

        private void EditInventory_Click(object sender, RoutedEventArgs e)
        {
            // The product comes from the clicked Hyperlink's Tag, so the link's Tag must be bound
            // to a StorePromProduct for the editor to receive it.
            EditMarketingInventory editview = new EditMarketingInventory((sender as Hyperlink).Tag as StorePromProduct);
            editview.ShowDialog();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var btn = (Hyperlink)sender;
            var product = btn.Tag as StorePromProduct;
            // The deletion is sent to MarketBLL only when PromotionId is positive; otherwise the
            // product is just dropped from the local list.
            if (this.Promotion.PromotionId > 0)
            {
                MarketBLL.DeletePromotionProduct(Promotion.PromotionId, product);
            }
            // The entry is matched by ProductId rather than by object reference.
            this.Promotion.ProductObjects.RemoveForThread(p => p.ProductId == product.ProductId);
        }

        /// <summary>
        /// 批量设置产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Setter_Click(object sender, RoutedEventArgs e)
        {
            // Applies the three bulk fields to every product. Each field counts only if it parses
            // as an integer above zero, so a blank or zero field leaves that value unchanged. For
            // example, discount "15", limit blank and stock "50" set PcDiscount to 15 and every
            // SKU quantity to 50, and keep BuyMaxNum.
            if (this.Promotion.ProductObjects?.Any() == true)
            {
                var discount = 0;
                if (int.TryParse(txtAllDisc.Text, out discount) && discount > 0)
                {
                    foreach (var item in this.Promotion.ProductObjects)
                    {
                        item.PcDiscount = discount;
                    }
                }
                var buyNum = 0;
                if (int.TryParse(txtBuyMaxNum.Text, out buyNum) && buyNum > 0)
                {
                    foreach (var item in this.Promotion.ProductObjects)
                    {
                        item.BuyMaxNum = buyNum;
                    }
                }
                var inv = 0;
                if (int.TryParse(txtInventory.Text, out inv) && inv > 0)
                {
                    foreach (var p in this.Promotion.ProductObjects)
                    {
                        foreach (var item in p.SkuInventoryList)
                        {
                            // When MarketBLL.HasSell is true, SKU rows not marked HasSell get 0
                            // instead of the bulk amount; with stock "50", such a row becomes 0
                            // and the rest become 50.
                            if (MarketBLL.HasSell && !item.HasSell)
                            {
                                item.Quantity = 0;
                                continue;
                            }
                            item.Quantity = inv;
                        }
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请先选择产品！");
            }
        }


        /// <summary>
        /// 保存为产品模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveAsProduct_Click(object sender, RoutedEventArgs e)
        {
            // An empty Promotion.Error counts as passing validation, and only then is the product
            // list checked and saved; the return keeps the validation message from following the
            // other two.
            if (Promotion != null && string.IsNullOrEmpty(Promotion.Error))
            {
                if (Promotion.ProductObjects?.Any() == true)
                {
                    saveAsMarketPro();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择营销产品再保存！");
                }
                return;
            }
            MessageBoxHelper.ShowMessage("请检查产品折扣信息与产品数量是否都填写正确，活动库存必须大于0！");
        }

        /// <summary>
        /// 保存至营销产品模板
        /// </summary>
        private void saveAsMarketPro()
        {
            string templateName = string.Empty;
            // ShowInputDialog fills templateName through ref and returns true on confirmation;
            // cancelling saves nothing.
            if (InputDialog.ShowInputDialog("请输入收藏名称", ref templateName))
            {
                // Names are compared exactly against the templates already held in MarketTemps.
                if (MarketBLL.MarketTemps.Any(m => m.TemplateName == templateName))
                {
                    /*已存在*/
                    if (MessageBoxHelper.Confirm("已存在相同名称的模版，是否覆盖？"))
                    {
                        var model = MarketBLL.MarketTemps.FirstOrDefault(m => m.TemplateName == templateName);
                        var pro = dataConverter(Promotion);
                        // Overwriting reuses the existing template's Guid, so SaveData receives
                        // the same identity as the stored entry.
                        pro.Guid = model.Guid;
                        pro.TemplateName = templateName;
                        this.MarketBLL.SaveData(pro);
                    }
                    else
                    {
                        // Declining the overwrite asks for a name again, repeating until the user
                        // gives a new name, accepts an overwrite or cancels.
                        saveAsMarketPro();
                    }
                }
                else
                {
                    var pro = dataConverter(Promotion);
                    pro.TemplateName = templateName;
                    this.MarketBLL.SaveData(pro);
                }

            }
        }
        /// <summary>
        /// 营销产品模板数据转换
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private PromotionProductTemplate dataConverter(PromotionProduct product) {
            // Builds new template objects holding copies of the values at save time, so later
            // edits to the promotion do not change the template. IsSelect and the SKU rows'
            // HasSell flag and key are not carried over. ProductObjects and every SkuInventoryList
            // must be non-null here.
            var template = new PromotionProductTemplate()
            {
                ExistStoreFansDiscount = product.ExistStoreFansDiscount,
                StoreClubDiscountRate = product.StoreClubDiscountRate,
                ProductObjects = product.ProductObjects.Select(p => new StorePromProductTemp
                {
                    BuyMaxNum = p.BuyMaxNum,
                    ImageUrl = p.ImageUrl,
                    MaxPrice = p.MaxPrice,
                    MinPrice = p.MinPrice,
                    MobileDiscount = p.MobileDiscount,
                    PcDiscount = p.PcDiscount,
                    ProductId = p.ProductId,
                    Title = p.Title,
                    UsedWarehouse = p.UsedWarehouse,
                    SkuInventoryList = p.SkuInventoryList.Select(s => new SkuInventoryTemp
                    {
                        Price = s.Price,
                        Quantity = s.Quantity,
                        SKU = s.SKU,
                        SkuAttr = s.SkuAttr,
                        SkuAttribute = s.SkuAttribute,
                        SkuImage = s.SkuImage
                    }).ToList()
                }).ToList()
            };
            return template;
        }

        private void MarketChanged_Click(object sender, SelectionChangedEventArgs e)
        {
            // Runs when the template combo box selection changes; after the user answers Yes, the
            // current Promotion object is replaced by the one SetPromoPro builds from the
            // template.
            PromotionProductTemplate currItem = (sender as System.Windows.Controls.ComboBox).SelectedItem as PromotionProductTemplate;
            if (currItem != null && MessageBoxHelper.ConfirmYesNo($"确定使用[{currItem.TemplateName}]中的产品数据？",Window.GetWindow(this)))
            {
                Promotion = PromotionProductTemplate.SetPromoPro(currItem);
            }

        }

        private void DeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            var btn = (Hyperlink)sender;
            var template = btn.Tag as PromotionProductTemplate;
            // The template comes from the link's Tag, and it is removed by its Guid only after the
            // user confirms.
            if (template != null && MessageBoxHelper.ConfirmYesNo($"确定删除[{template.TemplateName}]营销模版信息", Window.GetWindow(this)))
            {
                MarketBLL.DeleteFilterFile(template.Guid);
            }
        }

        private void IsAllSelect_Click(object sender, RoutedEventArgs e)
        {

            // Sets or clears IsSelect on every product to match the checkbox; both branches
            // require a non-null Promotion and IsEmptyAndGreaterThanZero returning true.
            if ((sender as CheckBox).IsChecked == true)
            {
                if (Promotion != null && Promotion.ProductObjects.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in Promotion.ProductObjects)
                    {
                        item.IsSelect = true;
                    }
                }
            }
            else
            {
                if (Promotion != null && Promotion.ProductObjects.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in Promotion.ProductObjects)
                    {
                        item.IsSelect = false;
                    }
                }
            }
        }

        private void SetterSelect_Click(object sender, RoutedEventArgs e)
        {
            if (this.Promotion.ProductObjects?.Any() == true)
            {
                // Same rules as Setter_Click, limited to checked products. The query is deferred
                // and runs again in each loop, but these loops never change IsSelect, so every
                // loop sees the same products.
                var products = this.Promotion.ProductObjects.Where(p => p.IsSelect);
                if (!products.Any())
                {
                    MessageBoxHelper.ShowMessage("请选择要批量修改的产品");
                    return;
                }
                var discount = 0;
                if (int.TryParse(txtAllDisc.Text, out discount) && discount > 0)
                {
                    foreach (var item in products)
                    {
                        item.PcDiscount = discount;
                    }
                }
                var buyNum = 0;
                if (int.TryParse(txtBuyMaxNum.Text, out buyNum) && buyNum > 0)
                {
                    foreach (var item in products)
                    {
                        item.BuyMaxNum = buyNum;
                    }
                }
                var inv = 0;
                if (int.TryParse(txtInventory.Text, out inv) && inv > 0)
                {
                    foreach (var p in products)
                    {
                        foreach (var item in p.SkuInventoryList)
                        {
                            if (MarketBLL.HasSell && !item.HasSell)
                            {
                                item.Quantity = 0;
                                continue;
                            }
                            item.Quantity = inv;
                        }
                    }
                }
            }
            else
            {
                // Reached when the promotion has no products at all, as opposed to products that
                // exist but are not checked.
                MessageBoxHelper.ShowMessage("请先选择营销活动的产品！");
            }
        }
    }
}
