/*
 * Window for editing per-shop EU VAT tax entries held in a view model it creates and binds. The
 * search box narrows DisplayDatas, the batch button overwrites type and tax on entries, and save
 * hands Datas to the view model's Save through ThreadProxy, closing with true only when the
 * callback reports no error.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 欧盟VAT税号管理
    /// </summary>
    public partial class EUVTATaxManager : BaseWindow
    {
        private EUVTATaxViewModel viewModel;

        public EUVTATaxManager()
        {
            InitializeComponent();

            this.DataContext = viewModel = new EUVTATaxViewModel();
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "正在保存配置....";

            // The callback clears the waiting state first, so the busy indicator ends whether the
            // save failed or succeeded; on error the window stays open.
            ThreadProxy.Execute(viewModel.Save, viewModel.Datas, (obj) =>
            {
                viewModel.IsWaiting = false;
                viewModel.WaitMessage = "";

                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    DialogResult = true;
                }
            });

        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.Contains((sender as TextBox).Text);
        }


        private void PublishPro_Click(object sender, RoutedEventArgs e)
        {
            var publish = new EUVTATaxBatch(this.viewModel);

            if (publish.ShowDialog() == true)
            {
                // Loops over Datas rather than DisplayDatas, so entries hidden by the current
                // search filter also receive the batch values.
                foreach (var item in viewModel.Datas)
                {
                    item.EUVTATaxType = publish.eUVTATaxType;
                    item.Tax = publish.Tax;
                }
            }

        }
    }
}
