/*
 * A window for uploading a product that creates its own AddProductViewModel and uses it as the
 * data context for its bindings.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.ViewModels;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// 上传商品窗口
    /// </summary>
    public partial class AddProduct : BaseWindow
    {
        AddProductViewModel _addViewModel;

        public AddProduct()
        {
            InitializeComponent();
            DataContext = _addViewModel = new AddProductViewModel();
        }
    }
}
