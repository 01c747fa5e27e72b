/*
 * A dialog where the user picks product online states and a group for a product sync. The group
 * list comes from the caller and is bound through DownLoadProductViewModel. On OK, the chosen
 * states and group are copied into SelectOnlineStates and SelectGroup for the caller. The dialog
 * closes with true only if at least one state is chosen; otherwise it warns and stays open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// DownLoadProduct.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoadProduct : BaseWindow
    {
        private DownLoadProductViewModel viewModel;
        public DownLoadProduct(List<ProductGroupInfos> groups)
        {
            InitializeComponent();

            base.DataContext = viewModel = new DownLoadProductViewModel(groups);
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Cast requires every selected element to be a ProductOnlineState; a null selection
            // leaves SelectOnlineStates null and fails the check below.
            SelectOnlineStates = viewModel.SelectProductStatus?.Cast<ProductOnlineState>()?.ToArray();
            SelectGroup = viewModel.SelectGroup;
            if (SelectOnlineStates!=null && SelectOnlineStates.Any())
            {
                DialogResult = true;
                return;
            }
            MessageBoxHelper.ShowMessage("请选择要同步的状态！");
        }

        public ProductOnlineState[] SelectOnlineStates { get; private set; }
        public ProductGroupInfos SelectGroup { get; private set; }

        /// <summary>
        /// Pressing on the group text opens the combo's drop-down, so the text box acts as the way
        /// into the group list.
        /// </summary>
        private void txtGroup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            cmbGroup.IsDropDownOpen = true;
        }
    }
}
