/*
 * A dialog for picking a marketing watermark from the WatermarkDatas of WatermarkTemplateDatasBLL,
 * listed newest first by Updatetime, and returning it through Data. The add button opens
 * _contextMenu, whose handlers open either the AddWatermark window or the AddMarketingWatermark
 * window. After AddMarketingWatermark returns true, the combo box is reloaded from WatermarkDatas.
 */
using JSON.GTA.BLL;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.WatermarkTemplate;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary.Watermark
{
    /// <summary>
    /// SelectMarketingWatermark.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMarketingWatermark : BaseWindow
    {
        public OnlineShop shop;
        public SelectMarketingWatermark(OnlineShop _shop)
        {
            InitializeComponent();
            // OrderByDescending is lazy, so the sequence is read when the combo box enumerates it.
            this._combox.ItemsSource = WatermarkTemplateDatasBLL.EnsureInstance().WatermarkDatas.OrderByDescending(o => o.Updatetime);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        public WatermarkPromotion Data { get; set; }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (_combox.SelectedItem != null)
            {
                // The as cast yields null for an item that is not a WatermarkPromotion.
                this.Data = _combox.SelectedItem as WatermarkPromotion;
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需要添加的营销水印");
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The public shop field is passed as it stands, together with two null arguments.
            AddWatermark watermark= new AddWatermark(shop, null, null);
            watermark.ShowDialog();
        }

        private void MenuItem1_Click(object sender, RoutedEventArgs e)
        {
            Watermark.AddMarketingWatermark withdrawal = new Watermark.AddMarketingWatermark(null, null);
            bool? result = withdrawal.ShowDialog();
            if (result == true)
            {
                // This reload assigns WatermarkDatas without the newest-first ordering that the
                // constructor applies.
                this._combox.ItemsSource = WatermarkTemplateDatasBLL.EnsureInstance().WatermarkDatas;
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Opening the context menu in code shows its items on a normal click instead of only
            // on a right-click.
            this._contextMenu.IsOpen = true;
        }
    }
}
