/*
 * Small dialog that asks for a count and returns it in Number when it closes with DialogResult
 * true.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views.CaiNiaoReceipt
{
    /// <summary>
    /// SubbagAdd.xaml 的交互逻辑
    /// </summary>
    public partial class SubbagAdd : BaseWindow
    {
        public int Number { get; set; }

        public SubbagAdd()
        {
            InitializeComponent();
        }

        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            int number;
            // Accepts only whole numbers above zero. "3" sets Number to 3 and closes the window,
            // while "0", "-1" or "abc" keep it open with an error and leave Number unchanged.
            if (Int32.TryParse(_number.Text, out number) && number > 0)
            {
                Number = number;
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("大包数量错误");
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
