/*
 * Declares a window deriving from BaseWindow whose parameterless constructor runs no code and sets
 * up no state.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// BatchModifyProduct.xaml 的交互逻辑
    /// </summary>
    public partial class BatchModifyProduct : BaseWindow
    {
        public BatchModifyProduct()
        {
        }
    }
}
