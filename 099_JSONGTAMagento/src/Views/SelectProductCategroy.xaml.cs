/*
 * Shows a dialog for picking product categories. The buttons close it with true or false, and the
 * caller then reads the picked ids from CategoryIds.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Magento.Controls;

namespace JSON.GTA.Magento.Views
{
    /// <summary>
    /// 选择产品分类窗口
    /// </summary>
    public partial class SelectProductCategroy : BaseWindow
    {
        public SelectProductCategroy()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the ids from the productCategory control each time it is accessed, so callers
        /// should read it after the dialog returns true.
        /// </summary>
        public int[] CategoryIds 
        {
            get { return productCategory.Items.ToArray(); }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
