/*
 * An edit window that uses the caller's CaptureViewModel as its DataContext, so bound edits change
 * that same model. Saving calls UpdateBaseInfo and then closes the window. Each translate button
 * sits in a Popup attached to a TextBox and translates that box's text in place.
 */
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// UpdateBaseInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateBaseInfo : BaseWindow
    {
        private CaptureViewModel _captureViewModel;

        public UpdateBaseInfo(CaptureViewModel captureViewModel)
        {
            InitializeComponent();
            this.DataContext = _captureViewModel = captureViewModel;
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            _captureViewModel.UpdateBaseInfo();
            base.Close();
        }
        /// <summary>
        /// The button's parent must be a Popup, and the popup's PlacementTarget is the TextBox to
        /// translate. The popup is closed first, and empty or whitespace text is left untouched.
        /// </summary>
        private void TranslateButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Button;
            Popup parentPopup = button.Parent as Popup;
            if (parentPopup.IsOpen)
            {
                parentPopup.IsOpen = false;
            }
            TextBox text = parentPopup.PlacementTarget as TextBox;
            if (text != null && !string.IsNullOrWhiteSpace(text.Text))
            {
                text.IsEnabled = false;
                 // The box is disabled while the translation runs and is re-enabled whether or not
                 // it succeeds. On success, UpdateSource pushes the new text to the bound property
                 // straight away instead of waiting for the binding's trigger.
                 new TranslatorBLL().AsyncTranslate(text.Text, false, (isSuccess, result) =>
                {
                    if (isSuccess)
                    {
                        text.Text = result;
                        text.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                    }
                    text.IsEnabled = true;
                }); 
            }

        }

    }
}
