/*
 * Dialog where the user pastes tracking numbers one per line. OK normalizes them into
 * TrackingNumbers and closes with true; Cancel closes without setting a result.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 录入单号
    /// </summary>
    public partial class InputTrackingNumber : BaseWindow
    {
        public InputTrackingNumber()
        {
            InitializeComponent();
        }
        public InputTrackingNumber(int index,string toolTip)
        {
            InitializeComponent();
        }

        /// <summary>
        /// 录入的单号
        /// </summary>
        public string[] TrackingNumbers { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.trackingNumber.Text))
            {
                // Splitting on both CR and LF turns "a\r\nb" into "a", "" and "b"; the empty
                // pieces are dropped below.
                string[] trackingCodes = this.trackingNumber.Text.Split(new char[]{'\r','\n'});

                List<string> list = new List<string>();
                string tradcknumber;
                foreach (var item in trackingCodes)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        tradcknumber = item.Trim().ToUpper();
                        // Duplicates are compared after trimming and upper-casing. For example, "
                        // ab1", "AB1 " and "c2" yield AB1 and C2.
                        if (!list.Contains(tradcknumber))
                        {
                            list.Add(tradcknumber);
                        }
                    }
                }
                this.TrackingNumbers = list.ToArray();
                DialogResult = true;
            }
            else
            {
                // Blank or whitespace-only input keeps the dialog open and returns focus to the
                // box.
                MessageBoxHelper.ShowMessage(lang.NoInputTrackingNumber);
                this.trackingNumber.Focus();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
