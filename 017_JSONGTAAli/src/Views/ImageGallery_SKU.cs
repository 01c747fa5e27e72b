/*
 * Shows SKU images of source products in a control, turns them into white-background images and
 * puts those into a shop's products. InitializePages stores the groups and lists every item with
 * ShowWhiteSku set. MakeWhite_Click sends the distinct source images to the PicturesOfWhite dialog
 * and records the results through SetWhiteImages. The static Current, set when a gallery loads,
 * lets UploadImageSKU set ShopId and pass the gallery to a save action. ChangeImgFromTaobaoSKU
 * uploads each white image and replaces the matching SKU images in that shop's products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 产品的来源网站
    /// </summary>
    public enum ListingSite
    {
        Taobao,
        Alibaba
    }

    /// <summary>
    /// 白底图库中的一个产品（OfferNumber 为 1688 商品号）及其 SKU 图片
    /// </summary>
    public class SKU_Group
    {
        public long OfferNumber { get; set; }

        public ListingSite ListingSite { get; set; }

        public string SubjectTrans { get; set; }

        /// <summary>
        /// 授权的 1688 账号
        /// </summary>
        public long UserID { get; set; }

        public string DetailUrlAlibaba { get; set; }

        public List<SKU_Item> ProductExtendInfoList { get; set; }
    }

    /// <summary>
    /// 一个 SKU 的图片：MainImageInfo 为 SKU 的图片，ImageList 为属性图（没有时为空串），WhiteImage 为做成的白底图
    /// </summary>
    public class SKU_Item
    {
        public string MainImageInfo { get; set; }

        public string ImageList { get; set; }

        public bool ShowWhiteSku { get; set; }

        public string WhiteImage { get; set; }

        /// <summary>
        /// 做白底图的原图：属性图，没有时为 SKU 的图片
        /// </summary>
        public string SourceImage
        {
            // A whitespace-only property image counts as missing. For example, ImageList " " with
            // MainImageInfo "a.jpg" gives "a.jpg".
            get { return string.IsNullOrWhiteSpace(ImageList) ? MainImageInfo : ImageList; }
        }

        public override string ToString()
        {
            // Used as the list text: the source alone until a white image exists, then "source ->
            // white".
            return string.IsNullOrWhiteSpace(WhiteImage) ? SourceImage : SourceImage + " -> " + WhiteImage;
        }
    }

    /// <summary>
    /// SKU 图片的白底图库：列出各产品要做白底的 SKU 图片，生成白底图（041 PicturesOfWhite），
    /// 再把白底图上传并换到店铺的产品中
    /// </summary>
    public class ImageGallery_SKU : UserControl
    {
        private readonly ListBox _items = new ListBox();

        public ImageGallery_SKU()
        {
            TaskProgress = new ProgressBar { Height = 6, IsIndeterminate = true };
            var makeWhite = new Button { Content = "生成白底图", Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Left };
            makeWhite.Click += MakeWhite_Click;
            var panel = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(makeWhite, Dock.Top);
            DockPanel.SetDock(TaskProgress, Dock.Top);
            panel.Children.Add(makeWhite);
            panel.Children.Add(TaskProgress);
            panel.Children.Add(_items);
            Content = panel;
            // Current is set on every Loaded event, so the gallery loaded last wins. It is never
            // cleared.
            Loaded += (sender, e) => Current = this;
        }

        /// <summary>
        /// 最近显示的白底图库（UploadImageSKU 保存它）
        /// </summary>
        public static ImageGallery_SKU Current { get; private set; }

        public ProgressBar TaskProgress { get; private set; }

        public List<SKU_Group> Groups { get; private set; }

        /// <summary>
        /// 保存到的店铺
        /// </summary>
        public long ShopId { get; set; }

        /// <summary>
        /// 是否已生成白底图
        /// </summary>
        public bool IsBack
        {
            // True as soon as any listed item has a white image, not only when all of them do.
            get { return Items().Any(i => !string.IsNullOrWhiteSpace(i.WhiteImage)); }
        }

        /// <summary>
        /// 显示这些产品的 SKU 图片，选中第 pageIndex 页（每页一个产品）的第 itemIndex 张
        /// </summary>
        public void InitializePages(List<SKU_Group> groups, int pageIndex, int itemIndex)
        {
            Groups = groups ?? new List<SKU_Group>();
            var items = Items().ToList();
            _items.ItemsSource = items;
            // pageIndex counts all groups, while itemIndex counts only that group's ShowWhiteSku
            // items. An index past the end leaves nothing selected instead of throwing.
            var page = Groups.Skip(pageIndex).FirstOrDefault();
            var selected = page == null ? null : (page.ProductExtendInfoList ?? new List<SKU_Item>()).Where(i => i.ShowWhiteSku).Skip(itemIndex).FirstOrDefault();
            _items.SelectedItem = selected;
            IsEnabled = true;
        }

        private IEnumerable<SKU_Item> Items()
        {
            // Shared listing: null groups or item lists count as empty, and items with
            // ShowWhiteSku off are left out.
            return (Groups ?? new List<SKU_Group>()).SelectMany(g => g.ProductExtendInfoList ?? new List<SKU_Item>()).Where(i => i.ShowWhiteSku);
        }

        private void MakeWhite_Click(object sender, RoutedEventArgs e)
        {
            // Sources are deduplicated, so several SKUs that share one image are sent once and all
            // get the same white image back through SetWhiteImages.
            var sources = Items().Select(i => i.SourceImage).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToList();
            if (sources.Count == 0)
            {
                MessageBoxHelper.ShowMessage("没有需要白底的图片");
                return;
            }
            var dialog = new PicturesOfWhite(sources.Select(s => new ImagesData(s)).ToList());
            if (dialog.ShowDialog() != true)
                return;
            // Keys are the original URLs sent to the dialog, so they match SourceImage in
            // SetWhiteImages.
            SetWhiteImages(dialog.Datas.ToDictionary(d => d.ImageUrl, d => d.OpaqueUrl));
            // The items raise no change notifications, so the list is refreshed by hand to show
            // the new text.
            _items.Items.Refresh();
        }

        /// <summary>
        /// 记下做成的白底图（键为原图，值为白底图；值为空的跳过）
        /// </summary>
        public void SetWhiteImages(IDictionary<string, string> whiteImages)
        {
            foreach (var item in Items())
            {
                string white;
                // An item whose source has no entry, or only an empty one, keeps its earlier white
                // image.
                if (item.SourceImage != null && whiteImages.TryGetValue(item.SourceImage, out white) && !string.IsNullOrWhiteSpace(white))
                    item.WhiteImage = white;
            }
        }

        /// <summary>
        /// 把白底图上传到店铺（ShopId）的图片银行，并换到该店铺中对应的产品（1688 商品号、来源地址或标题译文相同的）的 SKU 图片；
        /// 返回（空串，各失败的说明）
        /// </summary>
        public Tuple<string, List<string>> ChangeImgFromTaobaoSKU()
        {
            var errors = new List<string>();
            // Falls back to the current shop when no shop matches ShopId.
            var shop = AppContext.FindShop(ShopId) ?? AppContext.CurrentShop;
            var bll = Product.EnsureInstance(shop);
            // Loads the full local product for every summary up front; products not found locally
            // are dropped.
            var products = bll.SummaryProducts.ToArray().Select(i => bll.GetLocalProductById(i.ID)).Where(p => p != null).ToList();
            foreach (var group in Groups ?? new List<SKU_Group>())
            {
                var items = (group.ProductExtendInfoList ?? new List<SKU_Item>()).Where(i => i.ShowWhiteSku && !string.IsNullOrWhiteSpace(i.WhiteImage)).ToList();
                if (items.Count == 0)
                    continue;
                // Several products can match one group, and all of them are updated.
                var targets = products.Where(p => IsSameProduct(group, p)).ToList();
                if (targets.Count == 0)
                {
                    errors.Add(string.Format("找不到产品：{0}", group.SubjectTrans));
                    continue;
                }
                foreach (var item in items)
                {
                    string url = item.WhiteImage;
                    try
                    {
                        // TryUploadImage can rewrite url to the uploaded address. When it returns
                        // false, the original white image URL is used as it is; an exception skips
                        // this item.
                        if (!bll.TryUploadImage(ref url, null))
                            url = item.WhiteImage;
                    }
                    catch (Exception ex)
                    {
                        errors.Add(string.Format("{0} 的白底图上传失败：{1}", group.SubjectTrans, ex.Message));
                        continue;
                    }
                    foreach (var product in targets)
                    {
                        // Matching uses the item's SourceImage, so only images that still point at
                        // the original are replaced, and a second run after success changes
                        // nothing. Only changed products are saved.
                        if (ReplaceSkuImage(product, item.SourceImage, url))
                            bll.UpdateProductStableNumberId(product);
                    }
                }
            }
            // The first item is always an empty string; only the list carries information.
            return new Tuple<string, List<string>>("", errors);
        }

        private static bool IsSameProduct(SKU_Group group, AliProduct product)
        {
            // Match keys are tried in order. A positive offer number decides on its own, even if
            // the URL or title would match; next comes the detail URL, then a non-blank translated
            // title.
            if (group.OfferNumber > 0)
                return product.AlibabaProductId == group.OfferNumber;
            if (!string.IsNullOrWhiteSpace(group.DetailUrlAlibaba))
                return product.DetailUrl == group.DetailUrlAlibaba;
            return !string.IsNullOrWhiteSpace(group.SubjectTrans) && product.SubjectTrans == group.SubjectTrans;
        }

        /// <summary>
        /// 产品中图片为 source 的 SKU 属性图与 SKU 图片换为 url；有换的为真
        /// </summary>
        public static bool ReplaceSkuImage(AliProduct product, string source, string url)
        {
            bool changed = false;
            // Cast to IEnumerable so the fallback to an empty array type-checks. Null lists and
            // null entries are skipped.
            foreach (var property in (IEnumerable<AliProductSkuProperty>)product.SkuPropertyList ?? new AliProductSkuProperty[0])
            {
                if (property != null && property.CustomImage != null && property.CustomImage.ImageUri == source)
                {
                    property.CustomImage = AliProductImage.Create(url);
                    changed = true;
                }
            }
            // SKU price images are compared as plain strings, while property images are compared
            // through CustomImage.ImageUri; both need an exact match.
            foreach (var sku in (IEnumerable<AliProductSkuPrice>)product.SkuPriceList ?? new AliProductSkuPrice[0])
            {
                if (sku != null && sku.ProductImage == source)
                {
                    sku.ProductImage = url;
                    changed = true;
                }
            }
            return changed;
        }
    }

    /// <summary>
    /// 保存白底图库：以店铺调用保存的方法
    /// </summary>
    public class UploadImageSKU
    {
        /// <summary>
        /// 把最近显示的白底图库（ImageGallery_SKU.Current）交给 save，保存到店铺 shopId；没有白底图库时提示
        /// </summary>
        public void SaveImage(Action<ImageGallery_SKU> save, long shopId)
        {
            var gallery = ImageGallery_SKU.Current;
            if (gallery == null)
            {
                MessageBoxHelper.ShowMessage("没有打开的白底图库");
                return;
            }
            // ShopId is set before save, so ChangeImgFromTaobaoSKU works on the chosen shop.
            gallery.ShopId = shopId;
            save(gallery);
        }
    }
}
