/*
 * User control that edits a list of customs-declaration products held in its Datas dependency
 * property. Each row's delete button carries its product in Tag, and the click handler asks for
 * confirmation before removing that product from the shared collection. It refuses when only one
 * product is left and does nothing when Datas is null.
 */
namespace JSON.GTA.Logistics.WishMail
{
    using JSON.GTA.ControlLibrary;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl 
    {
        public CustomsInfo()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 报关产品集合
        /// </summary>
        public ObservableCollection<WishMailOrderProduct> Datas
        {
            get { return (ObservableCollection<WishMailOrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }
        /// <summary>
        /// Defaults to null until a collection is assigned; removal edits that same collection
        /// instance, so whoever holds it sees the change.
        /// </summary>
        public static readonly DependencyProperty DatasProperty =
            DependencyProperty.Register("Datas", typeof(ObservableCollection<WishMailOrderProduct>), typeof(CustomsInfo), new PropertyMetadata((ObservableCollection<WishMailOrderProduct>)null));
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            var btn = (ImageButton)sender;
            var items = Datas;
            if (items != null)
            {
                // The last remaining product cannot be removed; the user is told at least one must
                // stay.
                if (items.Count > 1)
                {
                    if (MessageBoxHelper.Confirm("确定要移出指定报关产品?"))
                    {
                        // The product to remove travels in the button's Tag;
                        // ObservableCollection.Remove returns false and changes nothing when it is
                        // not in the list.
                        var item = ((FrameworkElement)btn).Tag as WishMailOrderProduct;
                        items.Remove(item);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("至少保留一项报关信息!");
                }
            }
        }
    }
}
