/*
 * A product list window for one shop that passes almost all of its work to a CaptureViewModel,
 * which is built from the shop and an import delegate and used as the DataContext. Search text is
 * pushed into the view model's SearchWords on every text change, on Enter, and from the search
 * button. The list's selection is copied into _captureBLL.SelectProduct, and IsChecked reads that
 * collection to guard the update, import and delete actions. Import runs on a background thread
 * behind a progress bar, which CallbackMethod hides.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GTA.Collect.Model;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Interaction logic for ShowProductList.xaml
    /// </summary>
    public partial class ShowProductList : BaseWindow
    {
        private readonly CaptureViewModel captureViewModel;

        public OnlineShop CurrentShop;
        public ShowProductList(OnlineShop currentShop, CaptureDelegate.ImportProduct importDelegate)
        {
            InitializeComponent();
            CurrentShop = currentShop;
            this.DataContext = captureViewModel = new CaptureViewModel(CurrentShop, importDelegate);
        }


        /// <summary>
        /// Hidden alone still reserves layout space, so the update and capture buttons are also
        /// shrunk to zero size. GatherProduct only hides the import button, which keeps its space.
        /// </summary>
        private void ImportShop()
        {
            this.ButtonUpdate.Visibility = Visibility.Hidden;
            this.ButtonUpdate.Width = 0;
            this.ButtonUpdate.Height = 0;
            this.BtnCapture.Visibility = Visibility.Hidden;
            this.BtnCapture.Width = 0;
            this.BtnCapture.Height = 0;
        }

        private void GatherProduct()
        {
            this.BtnImport.Visibility = Visibility.Hidden;
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        public void Search()
        {
            captureViewModel.SearchWords = textContent.Text;
        }

        private void keyword_KeyUp(object sender, KeyEventArgs e)
        {
            // Searches on Enter, or when the box has been emptied while a search filter is still
            // set, so clearing the text resets the filter.
            if (e.Key == Key.Return||(textContent.Text==""&&!string.IsNullOrWhiteSpace(captureViewModel.SearchWords)))
            {

                Search();
            }
        }

        private void SelectChanged_Click(object sender, RoutedEventArgs e)
        {
            captureViewModel.ChangeComboBoxChoose();
        }

        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (IsChecked())
            {
                captureViewModel.Update();
            }
        }
        


        private void BtnCapture_Click(object sender, RoutedEventArgs e)
        {
            new CaptureWindows(captureViewModel).ShowDialog();

        }

        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            if (IsChecked())
            {
                IsShowProgressBar = true;
                ProgressMessage = "正在加载数据....";
                // Import runs off the UI thread with CurrentShop as its argument, and the progress
                // bar stays up until CallbackMethod runs.
                ThreadProxy.Execute<OnlineShop>(captureViewModel.Import, CurrentShop, CallbackMethod);
            }
        }

        /// <summary>
        /// This hides the progress bar whatever the outcome, while ProgressMessage keeps its last
        /// text.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
           
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletion is skipped in the designer, and the window itself is passed to Delete.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                if (IsChecked())
                {
                    captureViewModel.Delete(this);
                }
            }
        }




        private void textContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            Search();

        }



        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listShowProducts.SelectAll();

            }
            else
            {
                this.listShowProducts.UnselectAll();

            }

        }

        /// <summary>
        /// SelectProduct is rebuilt as a new collection from the full SelectedItems on every
        /// change, not just from the rows added or removed. For example, selecting two rows and
        /// then deselecting one leaves a collection with one item.
        /// </summary>
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            captureViewModel._captureBLL.SelectProduct= null;
            var selectList = new List<ListProducts>();
            foreach (ListProducts item in this.listShowProducts.SelectedItems)
            {
                    selectList.Add(item);

               
            }
            captureViewModel._captureBLL.SelectProduct = new ObservableCollection<ListProducts> (selectList);
        }


        /// <summary>
        /// The clicked TextBlock's Tag must hold integer text, which is passed to
        /// UpdateBaseInfoWindows.
        /// </summary>
        public void Update(object sender, MouseButtonEventArgs e) {
            var TxBlock = (TextBlock)sender;
            captureViewModel.UpdateBaseInfoWindows(int.Parse(TxBlock.Tag.ToString()));
           
        }

        /// <summary>
        /// A null selection and an empty selection both count as nothing chosen. The method shows a
        /// message and returns false, so the calling handler skips its action.
        /// </summary>
        public bool IsChecked()
        {
            if (captureViewModel._captureBLL.SelectProduct==null|| captureViewModel._captureBLL.SelectProduct.Count==0)
            {
                MessageBoxHelper.ShowMessage(lang.NotChooseProduct);
                return false;

            }
            return true;


        }
    }
}
