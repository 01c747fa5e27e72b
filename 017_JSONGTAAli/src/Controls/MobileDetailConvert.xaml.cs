/*
 * Dialog for the mobile image filter's minimum width and height. On construction it loads the
 * stored pair into imageFilter. OK saves the pair and closes with true, and Cancel closes with
 * false without saving.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Controls
{
    public partial class MobileDetailConvert : BaseWindow
    {
        public MobileDetailConvert()
        {
            InitializeComponent();
            var s = MobileImageFilter.ReadSetting();
            this.imageFilter.MinWidth = s.Item1;
            this.imageFilter.MinHeight = s.Item2;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            MobileImageFilter.SaveSetting(this.imageFilter.MinWidth, this.imageFilter.MinHeight);
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

    }

}
