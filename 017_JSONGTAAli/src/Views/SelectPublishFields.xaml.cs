/*
 * A dialog that lists the given fields with any earlier choice already selected, and returns the
 * user's choice in SelectedFields. Select closes it with DialogResult true only if at least one
 * field is chosen. Closing any other way asks for confirmation first.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectPublishFields.xaml 的交互逻辑
    /// </summary>
    public partial class SelectPublishFields : BaseWindow
    {
        public SelectPublishFields(System.Collections.ObjectModel.ReadOnlyCollection<Field> fields, Field[] selectedFields)
        {
            InitializeComponent();
            listBox.ItemsSource = fields;
            // A null or empty selectedFields opens the dialog with nothing selected.
            if (selectedFields != null && selectedFields.Length > 0) {
                foreach (var item in selectedFields) {
                    listBox.SelectedItems.Add(item);
                }
            }
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // DialogResult is still null when the window is closed without Select, so only that
            // path asks the user to confirm. Declining keeps the window open.
            if (this.DialogResult == null
                && !MessageBoxHelper.Confirm(Confirms.CloseWindow))
            {
                e.Cancel = true;
            }
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            if (Selected())
            {
                this.DialogResult = true;
            }
        }

        private bool Selected()
        {
            if (listBox.SelectedItems.Count > 0) {
                // SelectedFields is set only here, so it stays null if the dialog closes without a
                // successful Select.
                this.SelectedFields = listBox.GetSelectedItems<JSON.GTA.Ali.Entity.Field>();
                return true;
            }
            MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
            return false;
        }

        public JSON.GTA.Ali.Entity.Field[] SelectedFields {
            get;
            private set;
        }

        private void SelectALL_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectAll();
        }

        private void InvertSelect_Click(object sender, RoutedEventArgs e)
        {
            // Flips each item's selection. With A, B and C and only A selected, the result is B
            // and C.
            foreach (var item in listBox.Items)
            {
                if (listBox.SelectedItems.Contains(item))
                    listBox.SelectedItems.Remove(item);
                else
                    listBox.SelectedItems.Add(item);
            }
        }
    }
}
