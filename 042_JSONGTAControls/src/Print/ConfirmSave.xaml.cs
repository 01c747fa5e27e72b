/*
 * Modal choice between Save, Save As and Cancel. The constructor flag can hide the Save button,
 * and in that case Save As becomes the default button. Every button sets Result and closes the
 * window with DialogResult true, so callers must read Result to learn which choice was made.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Controls.Print
{
    /// <summary>
    /// ConfirmSave.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmSave : Window
    {
        public ConfirmSave(Boolean canSave)
        {
            InitializeComponent();
            if (canSave)
            {
                this.save.Visibility = Visibility.Visible;
                this.save.IsDefault = true;
            }
            else
            {
                this.save.Visibility = Visibility.Collapsed;
                this.saveAs.IsDefault = true;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            this.Result = ConfirmSaveResult.Save;
            this.DialogResult = true;
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            this.Result = ConfirmSaveResult.SaveAs;
            this.DialogResult = true;

        }

        public ConfirmSaveResult Result { get; private set; }

        private void CancelSave_Click(object sender, RoutedEventArgs e)
        {
            this.Result = ConfirmSaveResult.Cancel;
            // Cancel also closes with DialogResult true; only Result tells it apart from a save.
            this.DialogResult = true;
        }
    }
}
