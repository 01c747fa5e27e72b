/*
 * Lets the user replace the image of chosen SKU property values across products. The window builds
 * one CustomPropertyValue for each value of each SKU-type attribute. Every entry starts with an
 * empty Products list, so an entry can change nothing until products are added to it from outside
 * the window. On OK, each entry with a non-blank new image and at least one product runs Apply.
 * Apply rewrites the matching SKU properties and hands each changed product to SaveProduct. The
 * summed count is then shown and the dialog closes with true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SKU 属性图定向替换：列出 SKU 属性的各属性值，替换所选产品中填了新图片的属性值的图片
    /// </summary>
    public partial class CustomPropertyValues : BaseWindow
    {
        public CustomPropertyValues(IEnumerable<AliProductAttribute2> attributes)
        {
            this.InitializeComponent();
            // Only attributes of type AliProductAttribute2ForSku contribute, and a null list gives
            // an empty grid. The shown name is Names.ToString(), or the numeric id when Names is
            // null; for example, value 200 with no names shows as "200".
            this.AttributeValues = new ObservableCollection<CustomPropertyValue>(
                (attributes ?? new AliProductAttribute2[0]).OfType<AliProductAttribute2ForSku>()
                    .SelectMany(a => a.Values.Select(v => new CustomPropertyValue(a.Id, a.DisplayName, v.Id, v.Names == null ? v.Id.ToString() : v.Names.ToString()))));
            this.grid.ItemsSource = this.AttributeValues;
        }

        /// <summary>
        /// 各 SKU 属性值（打开前由页找出所选产品中有它的产品）
        /// </summary>
        public ObservableCollection<CustomPropertyValue> AttributeValues { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Entries with no products are dropped here. So the warning also appears when images
            // were typed only for values that no product has.
            var values = this.AttributeValues.Where(v => !string.IsNullOrWhiteSpace(v.NewImageUri) && v.Products.Count > 0).ToArray();
            if (values.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请为属性值填写新的图片");
                return;
            }
            // The count is summed per entry, so a product that two entries change counts twice.
            // For example, two values applied to the same 3 products report 6.
            int count = values.Sum(v => v.Apply());
            MessageBoxHelper.ShowMessage(string.Format("已替换 {0} 个产品的属性图", count));
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }

    /// <summary>
    /// 一个 SKU 属性值：有它的产品、其现在的图片和要换成的图片
    /// </summary>
    public class CustomPropertyValue : INotifyPropertyChanged
    {
        private string _newImageUri;

        public CustomPropertyValue(long attrId, string attrName, long valueId, string valueName)
        {
            AttrId = attrId;
            AttrName = attrName;
            ValueId = valueId;
            ValueName = valueName;
            Products = new List<AliProduct>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public long AttrId { get; private set; }

        public string AttrName { get; private set; }

        public long ValueId { get; private set; }

        public string ValueName { get; private set; }

        /// <summary>
        /// 有该属性值的产品
        /// </summary>
        public List<AliProduct> Products { get; private set; }

        /// <summary>
        /// 产品中该属性值现在的图片（第一个有图片的产品）
        /// </summary>
        public string OldImageUri { get; set; }

        /// <summary>
        /// 要换成的图片
        /// </summary>
        public string NewImageUri
        {
            get { return _newImageUri; }
            set
            {
                // Notifies only on a real change, so setting the same text again raises no
                // PropertyChanged.
                if (_newImageUri != value)
                {
                    _newImageUri = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NewImageUri"));
                }
            }
        }

        /// <summary>
        /// 保存改过的产品
        /// </summary>
        public Action<AliProduct> SaveProduct { get; set; }

        /// <summary>
        /// 把产品中有该属性值的 SKU 属性的图片换为 NewImageUri 并保存；返回换了的产品数
        /// </summary>
        public int Apply()
        {
            int count = 0;
            foreach (var product in Products)
            {
                // A null SkuPropertyList is treated as empty and null entries are skipped. A
                // product without the matching property is therefore neither saved nor counted.
                var properties = (product.SkuPropertyList ?? new ReadOnlyCollection<AliProductSkuProperty>(new AliProductSkuProperty[0]))
                    .Where(p => p != null && p.AttrId == AttrId && p.AttrValueId == ValueId).ToArray();
                if (properties.Length == 0)
                    continue;
                foreach (var property in properties)
                    property.CustomImage = AliProductImage.Create(NewImageUri);
                // Saves once per product, after all of its matching properties are rewritten. With
                // SaveProduct unset, the in-memory change still happens and is still counted.
                SaveProduct?.Invoke(product);
                count++;
            }
            return count;
        }
    }
}
