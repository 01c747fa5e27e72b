/*
 * Lets the user choose which message kinds to download, order messages and/or site messages, and
 * an optional date range. The range comes from the dateTimeRang control. The Download button
 * checks the choices before closing with true, so a true result means at least one kind is
 * checked. It also means the range is not reversed.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 下载消息
    /// </summary>
    public partial class DownloadMessage : JSON.GTA.ControlLibrary.BaseWindow
    {
        public DownloadMessage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 是否下载订单消息.
        /// </summary>
        public bool IsOrderMessage
        {
            // IsChecked is a nullable bool, so comparing to true treats both null and false as
            // unchecked.
            get { return this.orderMessage.IsChecked == true; }
        }
        /// <summary>
        /// 是否是 站内消息 消息
        /// </summary>
        public bool IsMessageCenter
        {
            get { return this.messageCenter.IsChecked == true; }
        }

        /// <summary>
        /// 开始时间.
        /// </summary>
        public DateTime? StartDateTime
        {
            get { return this.dateTimeRang.StartDateTime; }
        }
        /// <summary>
        /// 结束时间.
        /// </summary>
        public DateTime? EndDateTime
        {
            get { return this.dateTimeRang.EndDateTime; }
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            if (IsOrderMessage || IsMessageCenter)
            {
                // Either end of the range may be null, meaning open-ended. Only a range with both
                // ends set and start after end is rejected, and the dialog stays open.
                if (StartDateTime != null && EndDateTime != null && StartDateTime > EndDateTime)
                {
                    MessageBoxHelper.ShowDialogMessage(Lang.EndTimeMustBeGreaterThanStartTime, null);
                    return;
                }
                this.DialogResult = true;
            }
            else
            {
                // Reached when neither box is checked. DialogResult is not set, so the window
                // stays open for another try.
                MessageBoxHelper.ShowDialogMessage(Lang.ChooseAtLeastOneMessageTypes, this);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
