/*
 * Window whose code-behind only loads its XAML-defined interface and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ImporyDistributionProduct.xaml 的交互逻辑
    /// </summary>
    public partial class ImporyDistributionProduct : Window
    {
        public ImporyDistributionProduct()
        {
            InitializeComponent();
        }
    }
}
