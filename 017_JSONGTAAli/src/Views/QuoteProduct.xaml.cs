/*
 * Dialog for picking one product to import from a shop. The window hosts mainFrame, whose page
 * implements ISelectProduct; QuoteProductViewModel navigates the frame to that page when a shop is
 * chosen. The Import command and the Save button both ask the page for its selected items
 * asynchronously while a waiting overlay is shown. The callback hides the overlay, keeps the first
 * returned item in SelectedItems and closes with DialogResult true, which is how the caller gets
 * the result. Frame navigation shows the overlay and ContentRendered hides it again.
 */
using GTA.AliTranslate.SdkModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using JSON.DataTableConverter;
using Image = System.Windows.Controls.Image;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// QuoteProduct.xaml 的交互逻辑
    /// </summary>
    public partial class QuoteProduct : BaseWindow
    {
        public static readonly ICommand Import = new RoutedCommand();

        QuoteProductViewModel ViewModel;

        public QuoteProduct(OnlineShop onlineShop)
        {
            // InitializeComponent must run first, because building the view model can set
            // SelectShop, and that setter navigates mainFrame.
            InitializeComponent();
            this.DataContext = this.ViewModel = new QuoteProductViewModel(onlineShop, this);
            // Binds the static Import command to this window, so any element inside it that
            // invokes the command runs Import_Executed.
            this.CommandBindings.Add(new CommandBinding(Import
               , this.Import_Executed));


        }
        void Import_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            var content = mainFrame.Content as ISelectProduct;
            if (content.IsSelected)
            {

                this.waiting.IsShow = true;
                this.waiting.Message = ("正在加载产品……");

                content.AsyncGetSelectedItemsForDatail(true, this.GetSelectedItemsForDatailCallbcak);
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需要引用的产品");
            }
        }


        /// <summary>
        /// Unlike the Import command, this checks that the frame holds a selection page before
        /// reading IsSelected, and reports a missing shop when it does not.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var content = mainFrame.Content as ISelectProduct;

            if (content != null)
            {
                if (content.IsSelected)
                {

                    this.waiting.IsShow = true;
                    this.waiting.Message = ("正在加载产品……");

                    content.AsyncGetSelectedItemsForDatail(true, this.GetSelectedItemsForDatailCallbcak);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("没有选择任何线上产品");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请先选择网店");
            }
        }
        public JSON.GTA.Entity.ICrossPlatform SelectedItems
        {
            get;
            private set;
        }

        private void GetSelectedItemsForDatailCallbcak(ThreadProxyCallbackResult obj)
        {
            this.waiting.IsShow = false;
            this.waiting.Message = ("");
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // Only the first item of the returned array is kept; an empty array leaves
                // SelectedItems null, and the dialog stays open with a prompt.
                SelectedItems = (obj.Result as JSON.GTA.Entity.ICrossPlatform[]).FirstOrDefault();

               
                if (SelectedItems != null)
                {
                    this.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择需要引用的产品");
                }
            }
        }



        private void mainFrame_ContentRendered(object sender, EventArgs e)
        {
            this.waiting.IsShow = false;
            this.waiting.Message = "";
        }

        private void mainFrame_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {

            this.waiting.IsShow = true;
            this.waiting.Message = ("正在加载产品……");
        }

        private void mainFrame_Navigating(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            this.waiting.IsShow = true;
            this.waiting.Message = ("正在加载产品……");
        }

        private void mainFrame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {

        }
    }
}
