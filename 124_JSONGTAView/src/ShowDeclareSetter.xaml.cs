/*
 * Fills the window's combo box with the values of DeclareSetterInfo.DecalreReadType and has a
 * helper that checks a text value is a positive whole number, showing a message when it is not.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.View;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.View
{
    /// <summary>
    /// ShowDeclareSetter.xaml 的交互逻辑
    /// </summary>
    public partial class ShowDeclareSetter : BaseWindow
    {
        readonly DeclareSetterInfo _value;
        public ShowDeclareSetter()
        {
            InitializeComponent();
            // Enum.GetValues supplies every defined value of the enum as an item of the combo box.
            cbxDeclareType.ItemsSource = System.Enum.GetValues(typeof(DeclareSetterInfo.DecalreReadType));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 检查每次拉取订单数量值是否为空和是否为正整数
        /// </summary>
        /// <returns></returns>
        private bool checkNumber(string number)
        {
            // Blank or whitespace input counts as valid and returns true with no message.
            // Otherwise int.TryParse must succeed and give a value above 0: "5" passes, while "0",
            // "-3", "abc" or a number beyond int range fail. Each failure shows
            // MaxProductNumberInvalid and returns false.
            if (!string.IsNullOrWhiteSpace(number))
            {
                int _number;
                if (int.TryParse(number, out _number))
                {
                    if (_number <= 0)
                    {
                        MessageBoxHelper.ShowMessage(RSEntity.MaxProductNumberInvalid);
                        return false;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(RSEntity.MaxProductNumberInvalid);
                    return false;
                }
            }
            return true;
        }
    }
}
