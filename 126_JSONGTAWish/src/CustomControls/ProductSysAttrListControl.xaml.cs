/*
 * A user control whose code-behind only loads its XAML layout; the list's content comes from that
 * layout.
 */
using System.Windows.Controls;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// 产品的类目（系统）属性列表：显示编辑中产品的属性及其值（DataContext 为产品编辑的视图模型）
    /// </summary>
    public partial class ProductSysAttrListControl : UserControl
    {
        public ProductSysAttrListControl()
        {
            InitializeComponent();
        }
    }
}
