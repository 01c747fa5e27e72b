/*
 * Keeps the editable list of customs declaration products for an order. The Datas dependency
 * property holds the collection the view binds to. The delete handler removes a product only if at
 * least one would remain and the user confirms.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.JH852ex
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl
    {


        public CustomsInfo()
        {
            InitializeComponent();
        }

        public ObservableCollection<OrderProduct> Datas
        {
            get
            {
                return (ObservableCollection<OrderProduct>)GetValue(DatasProperty);
            }
            set
            {
                SetValue(DatasProperty, value);
            }
        }

        /// <summary>
        /// Registered with no metadata, so the default value is null and changes raise no callback;
        /// DeleteItem_Click returns early while it is null.
        /// </summary>
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo), null);

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            ImageButton button = (ImageButton)sender;
            ObservableCollection<OrderProduct> datas = this.Datas;
            if (datas == null)
            {
                return;
            }
            // An order must keep at least one customs product, so when one item is left the user
            // is told and nothing is removed.
            if (datas.Count <= 1)
            {
                #region 产品中最少包括一个产品！
                MessageBoxHelper.ShowMessage(Properties.Resources.ProductContainsAtLeastOneCustoms);
                #endregion
                return;
            }
            if (!MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
            {
                return;
            }
            // The clicked button's Tag carries the row's product; if it is not an OrderProduct, op
            // is null and Remove finds nothing to take out.
            OrderProduct op = button.Tag as OrderProduct;
            datas.Remove(op);
        }
    }

}
