/*
 * A user control that shows a bound collection of DHOnlineProduct customs declaration entries and
 * lets the user delete one per row, with the delete handler refusing to remove the last remaining
 * entry.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.Entity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.DHGate.CustomControls
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        public ObservableCollection<DHOnlineProduct> Datas
        {
            get { return (ObservableCollection<DHOnlineProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Datas.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DatasProperty =
            DependencyProperty.Register("Datas", typeof(ObservableCollection<DHOnlineProduct>), typeof(CustomsInfo), new PropertyMetadata(null));

        public CustomsInfo()
        {
            InitializeComponent();
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // The hard cast assumes the handler is wired only to ImageButton instances; any other
            // sender type throws InvalidCastException.
            var ctl = (ImageButton)sender;

            var datas = Datas;
            if (datas != null)
            {

                // Deletion needs at least two entries, so with one left the user only gets a
                // message and the collection is untouched.
                if (datas.Count > 1)
                {
                    var result = MessageBoxHelper.Confirm("是否删除该项报关信息");
                    if (result == true)
                    {
                        // The row's entry comes from the button's Tag; if Tag is not a
                        // DHOnlineProduct the as-cast yields null, and Remove(null) finds nothing
                        // and removes nothing.
                        var item = ctl.Tag as DHOnlineProduct;
                        datas.Remove(item);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("至少保留一项报关信息");
                }
            }

        }


    }
}
