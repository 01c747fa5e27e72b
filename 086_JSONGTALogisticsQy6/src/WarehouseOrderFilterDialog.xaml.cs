/*
 * Lets the user tick which channels stay visible. The constructor binds the full channel list and
 * pre-selects channels, OK refuses to close while nothing is ticked, and the caller reads the
 * ticked channels through SelectedItems once the dialog returns true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// WarehouseOrderFilterDialog.xaml 的交互逻辑：勾选要显示的渠道(未勾选的隐藏)
    /// </summary>
    public partial class WarehouseOrderFilterDialog : BaseWindow
    {
        public WarehouseOrderFilterDialog(List<Qy6Channel> itemsSource, bool isHidden, string[] hiddenLogistics = null)
        {
            InitializeComponent();
            listBox.ItemsSource = itemsSource;
            // When hiddenLogistics is null every channel starts ticked; otherwise only channels
            // whose Id is absent from that array start ticked.
            foreach (var channel in itemsSource.Where(c => hiddenLogistics == null || !hiddenLogistics.Contains(c.Id)))
            {
                listBox.SelectedItems.Add(channel);
            }
        }

        public Qy6Channel[] SelectedItems
        {
            get { return listBox.SelectedItems.Cast<Qy6Channel>().ToArray(); }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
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
