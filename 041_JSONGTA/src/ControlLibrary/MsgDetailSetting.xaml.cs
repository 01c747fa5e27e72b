/*
 * Dialog for editing message detail settings; it binds to a MsgDetailSettingViewModel and forwards
 * each button click to it, setting DialogResult to true only when the save succeeds.
 */
using JSON.GTA.Entity;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.ControlLibrary
{
        public partial class MsgDetailSetting : BaseWindow
        {
            private MsgDetailSettingViewModel _settingViewModel;
            public MsgDetailSetting()
            {
                InitializeComponent();
                DataContext = _settingViewModel = new MsgDetailSettingViewModel();
            }
            private void Save_Click(object sender, RoutedEventArgs e)
            {
                if(_settingViewModel.SaveDetailSetting())
                {
                    // Setting DialogResult closes the modal window; after a failed save the window
                    // stays open so the input can be corrected.
                    this.DialogResult = true;
                }
            }

            private void AddMessage_Click(object sender, RoutedEventArgs e)
            {
               _settingViewModel.AddMessage();
            }

            private void DeleteMessage_Click(object sender, RoutedEventArgs e)
            {
               _settingViewModel.DeleteMessage();
            }

    }
}
