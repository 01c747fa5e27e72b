/*
 * Dialog that binds a ShopeeNicknamesViewModel built from the given shops and exposes its entries
 * through Data, so the caller can read the edited nicknames after the dialog closes.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Windows;

namespace JSON.GTA.View
{
    /// <summary>
    /// ShopeeNicknames.xaml 的交互逻辑
    /// </summary>
    public partial class ShopeeNicknames : BaseWindow
    {
        public ShopeeNicknames(List<OnlineShop> onlineShops)
        {
            InitializeComponent();
            this.DataContext = viewModel = new ShopeeNicknamesViewModel(onlineShops);
        }

        ShopeeNicknamesViewModel viewModel;

        public List<ShopeeNickNamesGather> Data => viewModel.Datas;

        /// <summary>
        /// Setting DialogResult true makes ShowDialog return true; NextStep_Click closes without
        /// setting it, which yields false.
        /// </summary>
        private void Step_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void NextStep_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
