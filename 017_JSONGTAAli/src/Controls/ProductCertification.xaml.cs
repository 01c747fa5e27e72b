/*
 * Edit control for a product's category qualifications. Its three dependency properties,
 * QualificationDatas, Product and CurrentShop, are set or bound by the host. Both click handlers
 * open the NewAddImages picker limited to one image. One handler picks from the image bank and
 * returns the choice through the event args. The other picks from the qualification files and
 * writes the first chosen URL into a CategoryQualification.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SelectImageType = JSON.GTA.Entity.SelectImageType;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductCertification.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCertification : UserControl
    {
        /// <summary>
        /// Registered with a null default, so the list is empty until the host sets it.
        /// </summary>
        public static readonly DependencyProperty QualificationDatasProperty =
            DependencyProperty.Register("QualificationDatas", typeof(IEnumerable<CategoryQualification>), typeof(ProductCertification), new PropertyMetadata(null));

        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product", typeof(AliProduct), typeof(ProductCertification), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(ProductCertification), new PropertyMetadata(null));

        public ProductCertification()
        {
            InitializeComponent();
        }

        public IEnumerable<CategoryQualification> QualificationDatas
        {
            get { return (IEnumerable<CategoryQualification>)GetValue(QualificationDatasProperty); }
            set { SetValue(QualificationDatasProperty, value); }
        }
        public AliProduct Product
        {
            get { return (AliProduct)GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }

        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        /// <summary>
        /// The overload is chosen by the event-args type; the picked images go back to the raiser
        /// through e.Images.
        /// </summary>
        private void AddImage_Click(object sender, JSON.GTA.Entity.ImageUrisEventArgs e)
        {
            var window = new NewAddImages(Product.GetImages, CurrentShop, 1, SelectImageType.图片银行);
            if (window.ShowDialog() == true)
            {
                e.Images = window.ImageUrls;
            }
        }
        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            var window = new NewAddImages(Product.GetImages, CurrentShop, 1, SelectImageType.SDS资质文件);
            // The Hyperlink's Tag is read as an object array whose first item is the
            // CategoryQualification to update; FirstOrDefault stores null when no URL was
            // returned.
            if (window.ShowDialog() == true)
            {
                (((sender as Hyperlink).Tag as object[])[0] as CategoryQualification).Value = window.ImageUrls.FirstOrDefault();
            }
        }
    }
}
