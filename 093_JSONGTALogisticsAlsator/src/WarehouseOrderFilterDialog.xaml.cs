/*
 * Shows the transport ways in a list box and lets the user tick which ones to keep visible,
 * returning the ticked ones through SelectedItems.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Alsator.Service;

namespace JSON.GTA.Logistics.Alsator
{
    /// <summary>
    /// WarehouseOrderFilterDialog.xaml 的交互逻辑：勾选要显示的渠道(未勾选的隐藏)
    /// </summary>
    public partial class WarehouseOrderFilterDialog : BaseWindow
    {
        public WarehouseOrderFilterDialog(List<transportWay> itemsSource, bool isHidden, string[] hiddenLogistics = null)
        {
            InitializeComponent();
            listBox.ItemsSource = itemsSource;
            // Pre-ticks every way whose code is not in hiddenLogistics; with a null array every
            // way starts ticked.
            foreach (var channel in itemsSource.Where(c => hiddenLogistics == null || !hiddenLogistics.Contains(c.code)))
            {
                listBox.SelectedItems.Add(channel);
            }
        }

        public transportWay[] SelectedItems
        {
            get { return listBox.SelectedItems.Cast<transportWay>().ToArray(); }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null only when nothing is ticked, so the dialog stays open until at
            // least one way is chosen.
            if (listBox.SelectedItem == null)
            {
                MessageBoxHelper.ShowMessage("请至少勾选一个渠道");
                return;
            }
            DialogResult = true;
        }

        private void SelectALL_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectAll();
        }
    }
}
