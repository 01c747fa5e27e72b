using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 上下架设置 logic for SetUpTheProducts.xaml
    /// </summary>
    public partial class SetUpTheProducts : BaseWindow
    {
        /// <summary>
        /// 上下架设置窗口，只加载界面。
        /// </summary>
        public SetUpTheProducts()
        {
            this.InitializeComponent();
        }
    }
}
