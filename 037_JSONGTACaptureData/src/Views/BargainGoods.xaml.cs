/*
 * Code-behind for a goods-list window that forwards user actions to its view model. The
 * constructor creates a BargainGoodsViewModel, passing the window itself, and uses it as the
 * binding source. The click handlers read a Union1688Goods item from the Tag of the clicked
 * TextBlock or Image and hand it to the view model, either to list similar offers or to save it.
 * The paging buttons move PageIndex and scroll back to the top. The search box keeps SearchText in
 * sync, and the link handler opens the Tag as a URL.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;

namespace JSON.GTA.CaptureData.Views
{
    /// <summary>
    /// BargainGoods.xaml 的交互逻辑
    /// </summary>
    public partial class BargainGoods : BaseWindow
    {
        BargainGoodsViewModel viewModel;
        public BargainGoods()
        {
            InitializeComponent();
            // The chained assignment keeps the field and DataContext on one instance, which every
            // handler below relies on.
            this.DataContext = this.viewModel = new BargainGoodsViewModel(this);
        }

        private void _masklayer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            global::GTA.Collect.Model.Product.Union1688Goods _model = null;
            // If the sender is neither type or its Tag is not a goods item, _model stays null and
            // is passed on as null.
            if (sender is TextBlock)
            {
                _model = (sender as TextBlock).Tag as global::GTA.Collect.Model.Product.Union1688Goods;
            }
            if (sender is JSON.GTA.Controls.Image)
            {
                _model = (sender as JSON.GTA.Controls.Image).Tag as global::GTA.Collect.Model.Product.Union1688Goods;
            }
            viewModel.GetCpsRecommendSameOfferList(_model);
        }

        private void _Hand_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            global::GTA.Collect.Model.Product.Union1688Goods _model = null;
            if (sender is TextBlock)
            {
                _model = (sender as TextBlock).Tag as global::GTA.Collect.Model.Product.Union1688Goods;
            }
            if (sender is JSON.GTA.Controls.Image)
            {
                _model = (sender as JSON.GTA.Controls.Image).Tag as global::GTA.Collect.Model.Product.Union1688Goods;
            }
            viewModel.Save(_model);
        }

        private void previous_Click(object sender, RoutedEventArgs e)
        {
            _scrollviewer.ScrollToVerticalOffset(0);
            viewModel.PageIndex--;
            // Previous is disabled only when the decrement lands exactly on page 1, for example 2
            // → 1.
            if (viewModel.PageIndex == 1)
            {
                previous.IsEnabled = false;
            }
        }

        private void next_Click(object sender, RoutedEventArgs e)
        {
            _scrollviewer.ScrollToVerticalOffset(0);
            viewModel.PageIndex++;
            // Any move past page 1, for example 1 → 2, re-enables Previous.
            if (viewModel.PageIndex > 1)
            {
                previous.IsEnabled = true;
            }
        }

        private void _textBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A new search restarts from the first page.
            viewModel.PageIndex = 1;
            viewModel.Serch();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.SearchText = _searchText.Text;
            // Clearing the box reloads the unfiltered list. Non-empty text only updates SearchText
            // until the search trigger is clicked.
            if (String.IsNullOrWhiteSpace(viewModel.SearchText))
            {
                viewModel.Load();
            }
        }

        /// <summary>
        /// 在新窗口中打开网站
        /// </summary>
        private void _OpenUrl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string _url = string.Empty;
            if (sender is TextBlock)
            {
                // A null Tag converts to an empty string, so it ends in the empty-link message.
                _url = Convert.ToString((sender as TextBlock).Tag);
            }
            if (sender is JSON.GTA.Controls.Image)
            {
                _url = Convert.ToString((sender as JSON.GTA.Controls.Image).Tag);
            }
            if (!string.IsNullOrWhiteSpace(_url))
            {
                WebUtility.OpenUrl(_url);
            }
            else
            {
                MessageBoxHelper.ShowMessage("商品链接为空");
            }
        }
    }
}
