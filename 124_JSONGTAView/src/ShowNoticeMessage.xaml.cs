/*
 * Displays a notice in an embedded browser. A stored notice (nonzero Id) has its content fetched
 * through NoticeBLL in the background; otherwise the notice's own Content is shown. When an
 * AccountDAL is given, closing the window records the notice as looked at through a background
 * call. The link button opens the notice's Url and stays visible only for unstored notices that
 * have one.
 */
using System;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.DAL;
using System.Windows;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.View
{
    public partial class ShowNoticeMessage : BaseWindow
    {
        /// <summary>
        /// Kept for OnClosed and Lock_Click, which need its Id and Url after construction.
        /// </summary>
        private readonly GtaNotice gtaNotice;
        /// <summary>
        /// Null when the window is built through the one-argument constructor, so no read record is
        /// saved on close.
        /// </summary>
        private readonly AccountDAL accountDAL;
        /// <summary>
        /// An Id of zero means the notice is not stored, so its own Content is shown instead of
        /// being fetched.
        /// </summary>
        /// <summary>
        /// A notice pushed through the notice channel: no read record is kept.
        /// </summary>
        public ShowNoticeMessage(GtaNotice notice)
            : this(notice, null)
        {
        }

        public ShowNoticeMessage(GtaNotice notice, AccountDAL dal)
        {
            this.InitializeComponent();
            this.DataContext = notice;
            if (notice.Id != 0)
            {
                this.btnLock.Visibility = System.Windows.Visibility.Collapsed;
                this.isShowProgress.IsShow = true;
                // The progress indicator stays shown until the callback runs; on error the browser
                // is left without content.
                ThreadProxy.Execute<GtaNotice>(() => NoticeBLL.CreateInstance().Get(notice.Id), (result) =>
                {
                    this.isShowProgress.IsShow = false;
                    if (result.HasError)
                    {
                        JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    // The fetched notice is used only for display; gtaNotice keeps the object that
                    // was passed in.
                    this.webBrowser.DocumentText = ((GtaNotice)result.Result).Content;
                });
            }
            else
            {
                this.webBrowser.DocumentText = notice.Content;
            }
            this.gtaNotice = notice;
            this.accountDAL = dal;
            if (string.IsNullOrWhiteSpace(notice.Url))
                this.btnLock.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The hosted browser is disposed before the record is saved; the save uses only
            // gtaNotice.Id.
            this.windowsFormsHost.Dispose();
            this.webBrowser.Dispose();
            if (this.accountDAL!=null)
            {
                ThreadProxy.Execute(() =>
                {
                    this.accountDAL.SaveLookRecord(this.gtaNotice.Id);
                });
            }
            base.OnClosed(e);
        }

        private void Lock_Click(object sender, RoutedEventArgs e)
        {
            // Checked again here because the button is only hidden, not removed.
            if (!string.IsNullOrWhiteSpace(this.gtaNotice.Url))
            {
                WebUtility.OpenUrl(new Uri(this.gtaNotice.Url));
            }
        }
    }

}
