/*
 * The SKU creation dialog uses a CreateSkuViewModel as its DataContext and offers a list of digit
 * counts. OK closes the dialog with a true result only when the view model reports no error text.
 * Callers then read their input through the ViewModel property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Magento.Views
{
    /// <summary>
    /// CreateSku.xaml 的交互逻辑
    /// </summary>
    public partial class CreateSku : BaseWindow
    {
        #region 构造函数

        public CreateSku()
        {
            InitializeComponent();

            // In the designer, neither the digit list nor the view model is created, so ViewModel
            // stays null there.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this) == false)
            {
                // The selectable digit counts are 1 through 8 and 10.
                this.digits.ItemsSource = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 10 };
                base.DataContext = _viewModel = new CreateSkuViewModel();
            }
        }

        #endregion

        #region 私有字段

        /// <summary>
        /// Being readonly, the field can be assigned only in the constructor, so ViewModel refers
        /// to the same instance for the window's whole life.
        /// </summary>
        private readonly CreateSkuViewModel _viewModel = null;

        #endregion


        #region 公共属性

        public CreateSkuViewModel ViewModel
        {
            get { return _viewModel; }
        }

        #endregion

        #region 事件处理

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Any error text that is not blank is shown to the user and keeps the dialog open;
            // null, empty or whitespace text lets it close with true.
            string msg = _viewModel.Error;

            if (string.IsNullOrWhiteSpace(msg) == false)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(msg);
                return;
            }

            base.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
        }

        #endregion
    }
}
