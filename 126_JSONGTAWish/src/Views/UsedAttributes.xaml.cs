/*
 * Window for marking which product attribute values count as common, bound directly to a
 * ProductAttrBLL for the current shop. The BLL lives in a static property set once in the static
 * constructor, so every instance of the window shares it. Attributes are fetched there only if
 * AttrDatas is still null. Check boxes set IsCommon across all of an attribute's values, and
 * hyperlinks expand or collapse each attribute's sub-list.
 */
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// 常用属性视图
    /// </summary>
    public partial class UsedAttributes : BaseWindow
    {
        static UsedAttributes()
        {
            ProAttrBLL = ProductAttrBLL.Instances(AppContext.CurrentShop);
            if (ProAttrBLL.AttrDatas == null)
            {
                ProAttrBLL.GetAllAttribute();
            }
        }

        public UsedAttributes()
        {
            // DataContext is set before InitializeComponent so bindings created while the XAML
            // loads resolve against the BLL at once.
            this.DataContext = ProAttrBLL;
            InitializeComponent();
        }

        public static ProductAttrBLL ProAttrBLL { get; private set; }

        private void SelectAllAttrValue_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            ProductAttribute productAttribute = checkBox.Tag as ProductAttribute;
            bool isChecked = checkBox.IsChecked == true ? true : false;
            foreach (var item in productAttribute.AttrValue)
            {
                item.IsCommon = isChecked;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Grid grid;
            ControlExpand.TryFindElement<Grid>((Hyperlink)sender, out grid);
            if (grid != null)
            {
                var listBox = grid.FindFirstVisualChild<ListBox>("subMenu");
                var textBlock = grid.FindFirstVisualChild<TextBlock>("options");

                // Only Visible and Collapsed are toggled, and the caption text changes with them;
                // a Hidden list box is left unchanged.
                if (listBox.Visibility == Visibility.Visible)
                {
                    listBox.Visibility = Visibility.Collapsed;
                    textBlock.Text = lang.ExtensionOptions;
                }
                else if (listBox.Visibility == Visibility.Collapsed)
                {
                    listBox.Visibility = Visibility.Visible;
                    textBlock.Text = lang.ShrinkageOptions;
                }
            }
        }


    }
}
