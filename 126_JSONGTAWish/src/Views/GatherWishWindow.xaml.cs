/*
 * Collects Wish product links that the user types in and hands them to a WishGatherViewModel for
 * capture. That view model is also the window's data context. The view model turns both entry
 * boxes into link objects. Each capture gets ExcuteGatherFailWindow as its callback, which opens a
 * dialog for the links that failed. Retrying failed items filters the view model's Uris list for
 * entries in the Failure state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using System.Text.RegularExpressions;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// Interaction logic for GatherWishWindow.xaml
    /// </summary>
    public partial class GatherWishWindow : BaseWindow
    {
        /// <summary>
        /// This is the same instance as DataContext, so XAML bindings and these handlers share one
        /// state.
        /// </summary>
        WishGatherViewModel _viewModel;
        
        public GatherWishWindow()
        {
            // The data context is set before InitializeComponent, so bindings resolve against the
            // view model built for the current shop.
            this.DataContext = _viewModel = new WishGatherViewModel(AppContext.CurrentShop);
            InitializeComponent();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            var productUrlText = this.TxtList.Text;
            var perUrl = this.TxtPer.Text;
            // Either box being non-blank is enough to continue. The view model receives both texts
            // and decides which of them yield usable links.
            if (!String.IsNullOrWhiteSpace(productUrlText) || !String.IsNullOrWhiteSpace(perUrl))
            {
                this.DialogResult = false;
                var uris = _viewModel.ConvertStringToWishUri(perUrl, productUrlText);
                // Capture runs only when the conversion produced links; otherwise a message asks
                // for correct links.
                if (uris.IsEmptyAndGreaterThanZero())
                {                   
                    _viewModel.Capture(uris.ToArray(), ExcuteGatherFailWindow);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请输入正确的采集链接");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入需要采集的链接");
            }
          
        }
        void DefaultCallback(Utilities.ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        private void Retry_Click(object sender, RoutedEventArgs e)
        {
            // Retry re-reads both text boxes and repeats the full capture, not just the failed
            // links.
            this.Yes_Click(this, new RoutedEventArgs());
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 采集失败的 重新采集
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemRetry_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty list and a list with no failed entries both show the same prompt.
            if (_viewModel.Uris != null && _viewModel.Uris.Count() != 0)
            {
                var uris = _viewModel.Uris.Where(p => p.State == WishGatherViewModel.UriState.Failure).ToArray();
                if (uris.Count() != 0)
                {
                    _viewModel.Capture(uris, ExcuteGatherFailWindow);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请输入产品链接");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入产品链接");
            }
        }
        /// <summary>
        /// Passed to Capture as the failure callback. It opens the failure-choice dialog modally
        /// with the failed links and the shared view model.
        /// </summary>
        public void ExcuteGatherFailWindow(List<WishGatherViewModel.WishUri> failUrls)
        {
            var failWindow = new GatherFailChoose(failUrls, _viewModel);
            failWindow.ShowDialog();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed Wish profile page in the browser.
            Utilities.WebUtility.OpenUrl(new Uri("https://www.wish.com/profile?uid=000000000000000000000000"));
        }
    }
}
