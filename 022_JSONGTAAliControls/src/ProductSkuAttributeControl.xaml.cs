/*
 * A WPF control that keeps three dependency properties in step: the SKU attributes with their
 * selected values, the flat list of selected property values, and the price rows, one per
 * combination of selected values. When the attribute collection is replaced, or any attribute
 * raises AttributeChanged, UpdateSukAttribute rebuilds the property list and the price list. It
 * reuses existing property objects and carries price, code and stock over from matching old rows.
 * When the property list changes, BindDatas writes it back onto the attributes' selections, and
 * _isBinding blocks rebuilds while that happens. Image buttons raise SelectImage so the host can
 * supply a path for a property's custom image.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Language;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 商品SKU属性控件
    /// </summary>
    public partial class ProductSkuAttributeControl : UserControl
    {
        /// <summary>
        /// 获取或设置SKU属性信息
        /// </summary>
        public ReadOnlyCollection<AliProductAttribute2ForSku> SkuAttributes
        {
            get { return (ReadOnlyCollection<AliProductAttribute2ForSku>)GetValue(SkuAttributesProperty); }
            set { SetValue(SkuAttributesProperty, value); }
        }

        /// <summary>
        /// Identifies the SkuAttributes dependency property.
        /// </summary>
        public static readonly DependencyProperty SkuAttributesProperty =
            DependencyProperty.Register("SkuAttributes", typeof(ReadOnlyCollection<AliProductAttribute2ForSku>), typeof(ProductSkuAttributeControl), new PropertyMetadata(null, OnSkuAttributesChanged));


        /// <summary>
        /// Static change callback for SkuAttributes. It forwards the new and old collections to the
        /// instance overload.
        /// </summary>
        private static void OnSkuAttributesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductSkuAttributeControl control = (ProductSkuAttributeControl)d;
            control.OnSkuAttributesChanged((ReadOnlyCollection<AliProductAttribute2ForSku>)e.NewValue, (ReadOnlyCollection<AliProductAttribute2ForSku>)e.OldValue);
        }

        /// <summary>
        /// BindDatas runs first so the new attributes take their selections from the current
        /// SkuPropertyList before anything is rebuilt. Handlers are moved from the old attributes
        /// to the new ones so only current attributes trigger rebuilds. The final rebuild then
        /// regenerates both lists from those selections.
        /// </summary>
        private void OnSkuAttributesChanged(ReadOnlyCollection<AliProductAttribute2ForSku> newValue, ReadOnlyCollection<AliProductAttribute2ForSku> oldValue)
        {
            BindDatas();
            if (oldValue != null)
            {
                foreach (var attr in oldValue)
                {
                    attr.AttributeChanged -= SkuAttribute_AttributeChanged;
                }
            }
            if (newValue != null)
            {
                foreach (var attr in newValue)
                {
                    attr.AttributeChanged += SkuAttribute_AttributeChanged;
                }
            }
            UpdateSukAttribute();
        }

        /// <summary>
        /// Resolves each property's AttrId and AttrValueId to objects in the current SkuAttributes.
        /// It then sets each attribute's SelectedItems to the values of the properties linked to
        /// it. A property with no matching attribute gets a null Attr, so it selects nothing. A
        /// null property list clears every selection; null attributes leave everything untouched.
        /// </summary>
        private void BindDatas()
        {
            _isBinding = true;
            var attrs = this.SkuAttributes;
            if (attrs != null)
            {
                var props = this.SkuPropertyList;
                if (props != null)
                {
                    foreach (var prop in props)
                    {
                        prop.Attr = attrs.FirstOrDefault(a => a.Id == prop.AttrId);
                        if (prop.Attr != null)
                        {
                            prop.AttrValue = prop.Attr.Values.FirstOrDefault(v => v.Id == prop.AttrValueId);
                        }
                    }
                    foreach (var attr in attrs)
                    {
                        // Matching uses reference equality, so only properties resolved against
                        // this same attribute instance count.
                        attr.SelectedItems = props.Where(prop => prop.Attr == attr && prop.AttrValue != null).Select(prop => prop.AttrValue).ToArray();
                    }
                }
                else
                {
                    foreach (var attr in attrs)
                    {
                        attr.SelectedItems = null;
                    }
                }
            }
            _isBinding = false;
        }

        /// <summary>
        /// Any selection change on a subscribed attribute triggers a full rebuild.
        /// </summary>
        private void SkuAttribute_AttributeChanged(object sender, EventArgs e)
        {
            UpdateSukAttribute();
        }

        /// <summary>
        /// Does nothing while BindDatas is writing selections. Otherwise it collects the selected
        /// values per attribute, in attribute order, and skips attributes with none selected. It
        /// then emits one price row per combination.
        /// </summary>
        private void UpdateSukAttribute()
        {
            if (!_isBinding)
            {
                var oldSkuPropList = this.SkuPropertyList;
                var skuPropList = new List<AliProductSkuProperty>();
                var attrList = new List<List<AliProductSkuProperty>>();
                if (this.SkuAttributes != null)
                {
                    foreach (var attr in this.SkuAttributes)
                    {
                        if (attr.SelectedCount > 0)
                        {
                            var set = new List<AliProductSkuProperty>();
                            foreach (AliProductAttributeValue2 attrValue in attr.SelectedItems)
                            {
                                // An existing property object is reused when it is matched by
                                // reference to both the attribute and the value, so custom names
                                // and images survive a reselection.
                                var prop = oldSkuPropList == null ? null : oldSkuPropList.FirstOrDefault(p => p.Attr == attr && p.AttrValue == attrValue);
                                if (prop == null)
                                {
                                    prop = new AliProductSkuProperty(attr, attrValue);
                                }
                                else
                                {
                                    // On a reused property, custom data is dropped when the
                                    // attribute no longer allows a custom name or picture.
                                    if (!prop.Attr.CustomizedName)
                                    {
                                        prop.CustomAttrValue = null;
                                    }
                                    if (!prop.Attr.CustomizedPic)
                                    {
                                        prop.CustomImage = null;
                                    }
                                }
                                set.Add(prop);
                            }
                            // skuPropList is the flat list published as SkuPropertyList, while
                            // attrList keeps one group per attribute for building the
                            // combinations.
                            skuPropList.AddRange(set);
                            attrList.Add(set);
                        }
                    }
                }
                var oldSkuPriceList = this.SkuPriceList;
                var newSkuPriceList = new List<AliProductSkuPrice>();
                if (attrList.Count > 0)
                {
                    // 计算每个属性的总属性数
                    int[] count = new int[attrList.Count + 1];
                    // count[i] is the number of combinations of attributes i through the last, and
                    // count[n] is 1. For example, with 3 sizes and 2 colours, count is [6, 2, 1],
                    // so there are 6 rows.
                    count[attrList.Count] = 1;
                    for (int i = attrList.Count - 1; i >= 0; i--)
                    {
                        count[i] = count[i + 1] * attrList[i].Count;
                    }
                    // Each j is decoded as a mixed-radix number, with the last attribute varying
                    // fastest. With counts [6, 2, 1] and j = 3, attribute 0 uses index (3 % 6) / 2
                    // = 1 and attribute 1 uses index (3 % 2) / 1 = 1.
                    for (int j = 0; j < count[0]; j++)
                    {
                        var props = new AliProductSkuProperty[attrList.Count];
                        for (int i = 0; i < attrList.Count; i++)
                        {
                            props[i] = attrList[i][(j % count[i]) / count[i + 1]];
                        }
                        AliProductSkuPrice skuPrice = new AliProductSkuPrice(props);
                        if (oldSkuPriceList != null)
                        {
                            foreach (var oldSkuPrice in oldSkuPriceList)
                            {
                                // An old row is skipped when it is at least as large as the new
                                // row, or has a property Id the new row lacks, and the new row
                                // also has an Id the old one lacks. So data is copied from the
                                // first old row that covers the new row's Ids, or from one that is
                                // smaller and fully contained in it. For example, old row {red}
                                // seeds both {red, S} and {red, M} after sizes are added.
                                if ((oldSkuPrice.SkuPropertyList.Count >= skuPrice.SkuPropertyList.Count || oldSkuPrice.SkuPropertyList.Contains(s => !skuPrice.SkuPropertyList.Contains(s2 => s2.Id == s.Id))) &&
                                    skuPrice.SkuPropertyList.Contains(s => !oldSkuPrice.SkuPropertyList.Contains(s2 => s2.Id == s.Id)))
                                {
                                    continue;
                                }
                                skuPrice.SkuPrice = oldSkuPrice.SkuPrice;
                                skuPrice.SkuCode = oldSkuPrice.SkuCode;
                                skuPrice.IpmSkuStock = oldSkuPrice.IpmSkuStock;
                                break;
                            }
                        }
                        newSkuPriceList.Add(skuPrice);
                    }
                    // SetCurrentValue changes the values without replacing any binding set on
                    // these properties. The property-list change runs OnSkuPropertyListChanged,
                    // which calls BindDatas to re-resolve selections against the new list.
                    base.SetCurrentValue(SkuPropertyListProperty, new ReadOnlyCollection<AliProductSkuProperty>(skuPropList));
                    base.SetCurrentValue(SkuPriceListProperty, new ReadOnlyCollection<AliProductSkuPrice>(newSkuPriceList));
                }
                else
                {
                    // With no attribute selected, both lists become null rather than empty.
                    base.SetCurrentValue(SkuPropertyListProperty, null);
                    base.SetCurrentValue(SkuPriceListProperty, null);
                }
            }
        }

        /// <summary>
        /// 获取或设置SKU属性
        /// </summary>
        public ReadOnlyCollection<AliProductSkuProperty> SkuPropertyList
        {
            get { return (ReadOnlyCollection<AliProductSkuProperty>)GetValue(SkuPropertyListProperty); }
            set { SetValue(SkuPropertyListProperty, value); }
        }

        /// <summary>
        /// Identifies the SkuPropertyList dependency property.
        /// </summary>
        public static readonly DependencyProperty SkuPropertyListProperty =
            DependencyProperty.Register("SkuPropertyList", typeof(ReadOnlyCollection<AliProductSkuProperty>), typeof(ProductSkuAttributeControl), new PropertyMetadata(null, OnSkuPropertyListChanged));


        /// <summary>
        /// Whenever the property list changes, whether set from outside or by a rebuild, the
        /// attribute selections are synced to it.
        /// </summary>
        private static void OnSkuPropertyListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductSkuAttributeControl control = (ProductSkuAttributeControl)d;
            control.BindDatas();
        }

        /// <summary>
        /// 获取或设置SKU价格列表
        /// </summary>
        public ReadOnlyCollection<AliProductSkuPrice> SkuPriceList
        {
            get { return (ReadOnlyCollection<AliProductSkuPrice>)GetValue(SkuPriceListProperty); }
            set { SetValue(SkuPriceListProperty, value); }
        }

        /// <summary>
        /// Identifies the SkuPriceList dependency property.
        /// </summary>
        public static readonly DependencyProperty SkuPriceListProperty =
            DependencyProperty.Register("SkuPriceList", typeof(ReadOnlyCollection<AliProductSkuPrice>), typeof(ProductSkuAttributeControl), new PropertyMetadata(null, null));


        /// <summary>
        /// The shop is read once at construction and passed in every SelectImage request.
        /// </summary>
        private readonly ONLINE_SHOP _currentShop;
        /// <summary>
        /// Set only inside BindDatas. It stops UpdateSukAttribute from rebuilding while selections
        /// are being written.
        /// </summary>
        private bool _isBinding = false;

        /// <summary>
        /// 初始化<see cref="ProductSkuAttributeControl"/>
        /// </summary>
        public ProductSkuAttributeControl()
        {
            InitializeComponent();
            _currentShop = AppContext.CurrentShop;
        }

        /// <summary>
        /// Backing delegate for SelectImage, read directly by OnSelectImages.
        /// </summary>
        private EventHandler<SelectImageEventArgs> SelectImageEvent;

        /// <summary>
        /// 选择图片
        /// </summary>
        public event EventHandler<SelectImageEventArgs> SelectImage
        {
            // Lock-free add. It combines the handler into a snapshot, then swaps it in only if the
            // field still holds that snapshot, and retries if another thread changed it in
            // between.
            add
            {
                EventHandler<SelectImageEventArgs> handler2;
                EventHandler<SelectImageEventArgs> selectImageEvent = this.SelectImageEvent;
                do
                {
                    handler2 = selectImageEvent;
                    EventHandler<SelectImageEventArgs> handler3 = (EventHandler<SelectImageEventArgs>)Delegate.Combine(handler2, value);
                    selectImageEvent = Interlocked.CompareExchange<EventHandler<SelectImageEventArgs>>(ref this.SelectImageEvent, handler3, handler2);
                }
                while (selectImageEvent != handler2);
            }
            // Lock-free remove, using the same compare-and-retry loop as add.
            remove
            {
                EventHandler<SelectImageEventArgs> handler2;
                EventHandler<SelectImageEventArgs> selectImageEvent = this.SelectImageEvent;
                do
                {
                    handler2 = selectImageEvent;
                    EventHandler<SelectImageEventArgs> handler3 = (EventHandler<SelectImageEventArgs>)Delegate.Remove(handler2, value);
                    selectImageEvent = Interlocked.CompareExchange<EventHandler<SelectImageEventArgs>>(ref this.SelectImageEvent, handler3, handler2);
                }
                while (selectImageEvent != handler2);
            }
        }

        /// <summary>
        /// Raises SelectImage synchronously and returns the first image path handlers supplied. It
        /// returns null when there are no subscribers, when a handler sets Cancel, or when Images
        /// is null or empty.
        /// </summary>
        private string OnSelectImages(SelectImageType type)
        {
            if (this.SelectImageEvent != null)
            {
                SelectImageEventArgs e = new SelectImageEventArgs(_currentShop, type);
                this.SelectImageEvent(this, e);
                if (!e.Cancel && e.Images != null)
                {
                    return e.Images.FirstOrDefault();
                }
            }
            return null;
        }

        /// <summary>
        /// The button's Tag holds the SKU property whose custom image is set; a blank or whitespace
        /// path is ignored.
        /// </summary>
        private void selectLocalImage_Click(object sender, RoutedEventArgs e)
        {
            var path = OnSelectImages(SelectImageType.Local);
            if (!string.IsNullOrWhiteSpace(path))
            {
                var btn = (ImageButton)sender;
                AliProductSkuProperty prop = (AliProductSkuProperty)btn.Tag;
                prop.CustomImage = AliProductImage.Create(path);
            }
        }

        /// <summary>
        /// Same flow as the local picker, but it requests an online image.
        /// </summary>
        private void selectOnlineImage_Click(object sender, RoutedEventArgs e)
        {
            var path = OnSelectImages(SelectImageType.Online);
            if (!string.IsNullOrWhiteSpace(path))
            {
                var btn = (ImageButton)sender;
                AliProductSkuProperty prop = (AliProductSkuProperty)btn.Tag;
                prop.CustomImage = AliProductImage.Create(path);
            }
        }

        /// <summary>
        /// For image-bank selection, any non-null path is accepted.
        /// </summary>
        private void selectImageBank_Click(object sender, RoutedEventArgs e)
        {
            var path = OnSelectImages(SelectImageType.ImageBank);
            if (path != null)
            {
                var btn = (ImageButton)sender;
                AliProductSkuProperty prop = (AliProductSkuProperty)btn.Tag;
                prop.CustomImage = AliProductImage.Create(path);
            }
        }

        /// <summary>
        /// Clears the custom image of the property held in the button's Tag.
        /// </summary>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            var btn = (ImageButton)sender;
            AliProductSkuProperty prop = (AliProductSkuProperty)btn.Tag;
            prop.CustomImage = null;
        }

        /// <summary>
        /// Watermarks are allowed only on images whose address parses as an absolute file URI.
        /// Non-file URIs and unparsable addresses show a message and uncheck the box. The finally
        /// block always copies the checkbox's resulting state to the image's IsWatermark, including
        /// when the box was unchecked or the Tag holds no image.
        /// </summary>
        private void waterMark_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkWatermark = (CheckBox)sender;
            AliProductImage image = chkWatermark.Tag as AliProductImage;
            try
            {
                if (chkWatermark.IsChecked == true && image != null)
                {
                    Uri uri;
                    if (Uri.TryCreate(image.ImageUri, UriKind.Absolute, out uri))
                    {
                        if (!uri.IsFile)
                        {
                            MessageBoxHelper.ShowMessage(lang.OnlineImageNotAddWatermarkMessage);
                            chkWatermark.IsChecked = false;
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("无效的图片地址，不能加水印");
                        chkWatermark.IsChecked = false;
                    }
                }
            }
            finally
            {
                if (image != null)
                {
                    image.IsWatermark = (chkWatermark.IsChecked == true);
                }
            }
        }
    }
}
