using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 发布关联了营销模块的产品前选择发布的语言（017 ProductsManageViewModel.LanguagesConfigurationShowDialog）：
    /// isRelease 为是否确认发布，isMultilin 为是否发布多语言
    /// </summary>
    public partial class ProductLanguagesSelect : BaseWindow
    {
        public bool isMultilin;

        public bool isRelease;

        public ProductLanguagesSelect()
        {
            InitializeComponent();
        }

        private void Release_Click(object sender, RoutedEventArgs e)
        {
            isMultilin = rbMultilin.IsChecked == true;
            isRelease = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            isRelease = false;
            Close();
        }
    }
}
