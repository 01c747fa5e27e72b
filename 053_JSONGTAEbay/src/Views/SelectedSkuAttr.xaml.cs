/*
 * A window for choosing which variation attributes of a product form its SKUs and which one
 * carries pictures. It works directly on the ProductViewModel it is given, which is also its data
 * context. Changing the picture attribute rewrites the first VariationSpecificPicture entry from
 * the attribute's selected values. Confirming hands up to five selected attributes to the view
 * model. New names are added through the view model before the list is rebound.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// 选择或新增SKU 属性。
    /// </summary>
    public partial class SelectedSkuAttr : BaseWindow
    {
        private ProductViewModel ViewModel;

        public SelectedSkuAttr(ProductViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = ViewModel;


            InitializeComponent();
        }

        private void PictureAttribute_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            EbayNameRecommendationType picAtr = ((ComboBox)sender).SelectedItem as EbayNameRecommendationType;

            string colorAttr1 = ((ComboBox)sender).SelectedValue as string;
            EbayNameRecommendationType oldSelect = null;
            // The previous picture attribute is the first one marked Picturer. Choosing the same
            // name again returns early, so its picture sets are kept.
            if (ViewModel.VariationSpecificsSet.NameRecommendation != null)
            {
                oldSelect = ViewModel.VariationSpecificsSet.NameRecommendation
                    .Where(val => val.AttributeShowTypeValue == SelectAttr.Picturer)
                    .FirstOrDefault();//先前的选中
            }
            if (picAtr != null)
            {
                if (oldSelect != null && oldSelect.Name == picAtr.Name)//相同不处理
                    return;
                // Only the first picture entry is used. It is created when none exists, so the [0]
                // indexing below has an element.
                if (ViewModel.Product.VariationSpecificPicture == null
                    || ViewModel.Product.VariationSpecificPicture.Length == 0)
                {
                    ViewModel.Product.VariationSpecificPicture = new EbayItemVariationSpecificPicture[] { new EbayItemVariationSpecificPicture() { 
                        VariationSpecificName = picAtr.Name} };
                }


                // Every attribute is reset to Variation before the new one is marked Picturer, so
                // afterwards only that one is Picturer.
                foreach (var val in ViewModel.VariationSpecificsSet.NameRecommendation)
                {
                    val.AttributeShowTypeValue = SelectAttr.Variation;
                }
                picAtr.AttributeShowTypeValue = SelectAttr.Picturer;

                var ps = new System.Collections.Generic.List<EbayVariationSpecificPictureSet>();
                // One picture set is built per value whose IsSelect is true. For example, with Red
                // selected, Blue not selected and Green selected, the array holds Red and Green.
                // With none selected, the existing sets are replaced by an empty array.
                if (picAtr.ValueRecommendation != null && picAtr.ValueRecommendation.Where(val => val.IsSelect).Any())
                {
                    foreach (var val in picAtr.ValueRecommendation.Where(val => val.IsSelect))
                    {
                        var p = new EbayVariationSpecificPictureSet();
                        p.VariationSpecificValue = val.Value;

                        ps.Add(p);
                    }
                }
                ViewModel.Product.VariationSpecificPicture[0].VariationSpecificPictureSet = ps.ToArray();
                ViewModel.Product.VariationSpecificPicture[0].VariationSpecificName = picAtr.Name;
            }
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            if (myListBox.SelectedItems.Count > 5)
            {
                MessageBoxHelper.ShowMessage("提示", string.Format(lang.SKUAttrCount, "5"), false);
                return;
            }
            var selectItems = myListBox.SelectedItems.Cast<EbayNameRecommendationType>().ToArray();
            // These are all listed attributes whose IsSelect flag is true, whatever their list
            // selection.
            var noSelectItems = myListBox.Items.Cast<EbayNameRecommendationType>().Where(val => val.IsSelect).Select(val => val).ToArray();

            ViewModel.SelectedSKUAttr(selectItems, noSelectItems);
            Close();

        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 添加新属性名。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnNewAttr_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtAttrName.Text))
            {
                // The selection is captured because clearing ItemsSource drops it. After rebinding
                // to NameRecommendation, the same objects are selected again.
                var selectItems = myListBox.SelectedItems.Cast<EbayNameRecommendationType>().ToArray();

                var btn = sender as Button;
                ViewModel.AddAttr(txtAttrName.Text, true);
                txtAttrName.Text = null;
                myListBox.ItemsSource = null;
                myListBox.ItemsSource = ViewModel.VariationSpecificsSet.NameRecommendation;

                foreach (var it in selectItems)
                {
                    myListBox.SelectedItems.Add(it);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.InputNull);
            }
        }




    }
}
