/*
 * Dialog that uploads one image for an issue. The user picks an image online or from local files,
 * both picks go through productImages_SelectImage, and the first chosen URI becomes ImageUrl on
 * the nested view model bound as DataContext. The upload button raises IsWaiting and hands
 * ViewModels.UploadImage to ThreadProxy.Execute with DefaultCallBack as the callback.
 * DefaultCallBack clears the flag, shows any error, and closes the dialog with a success message
 * only when the result is true.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Interaction logic for IssueUploadImage.xaml
    /// </summary>
    public partial class IssueUploadImage : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor and shared by every handler; it is the window's
        /// DataContext, so property changes here reach the bindings.
        /// </summary>
        private readonly ViewModels _viewModels;

        public IssueUploadImage(AliIssueInfo issue)
        {
            InitializeComponent();
            // DataContext and the field get the same instance in one assignment, so handlers and
            // bindings never see different view models.
            this.DataContext = this._viewModels = new ViewModels(issue);
        }

        private void UploadImage_Click(object sender, RoutedEventArgs e)
        {
            // Raised before the work starts and cleared only in DefaultCallBack, so it stays set
            // for the whole upload.
            this._viewModels.IsWaiting = true;
            ThreadProxy.Execute<Boolean>(this._viewModels.UploadImage, DefaultCallBack, null);
        }

        void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // Cleared first so the waiting state ends on every outcome, including errors.
            this._viewModels.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error);
                return;
            }
            // The result is tested as a nullable Boolean, so a null or non-Boolean result counts
            // as failure and the dialog stays open without a message.
            if (result.Result as Boolean? == true)
            {
                this.DialogResult = true;
                MessageBoxHelper.ShowMessage("上传成功！");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void SelectOnline_Click(object sender, RoutedEventArgs e)
        {
            // The args are built here and filled in by productImages_SelectImage, which is called
            // directly rather than raised as an event.
            SelectImageEventArgs args = new SelectImageEventArgs(this._viewModels.IssueInfo.CurrentShop, JSON.GTA.Entity.SelectImageType.Online) { };
            productImages_SelectImage(this, args);
            var imageUrl = string.Empty;
            // Only the first returned URI is used, so a multi-image pick keeps one; a cancelled
            // pick or null list leaves imageUrl empty.
            if (args.Cancel == false && args.Images != null)
                imageUrl = args.Images.FirstOrDefault();

            // A blank result leaves the current ImageUrl untouched instead of clearing it.
            if (string.IsNullOrWhiteSpace(imageUrl) == false)
            {
                this._viewModels.ImageUrl = imageUrl;
            }
        }

        private void SelectLocal_Click(object sender, RoutedEventArgs e)
        {
            SelectImageEventArgs args = new SelectImageEventArgs(this._viewModels.IssueInfo.CurrentShop, JSON.GTA.Entity.SelectImageType.Local) { };
            productImages_SelectImage(this, args);
            var imageUrl = string.Empty;
            if (args.Cancel == false && args.Images != null)
                imageUrl = args.Images.FirstOrDefault();

            if (string.IsNullOrWhiteSpace(imageUrl) == false)
            {
                this._viewModels.ImageUrl = imageUrl;
            }
        }

        /// <summary>
        /// 选择图片
        /// </summary>
        private void productImages_SelectImage(object sender, SelectImageEventArgs e)
        {
            // Fills e for both sources the same way: Cancel is the negation of the helper's return
            // value, and Images is set only when not cancelled, as AbsoluteUri strings. Any other
            // Type leaves e unchanged.
            if (e.Type == JSON.GTA.Entity.SelectImageType.Local)
            {
                IEnumerable<Uri> Images;
                e.Cancel = !SelectImageHelper.SelectLocalImages(out Images, true, true, true);
                if (e.Cancel == false)
                {
                    e.Images = Images.Select(item => item.AbsoluteUri);
                }
            }
            else if (e.Type == JSON.GTA.Entity.SelectImageType.Online)
            {
                IEnumerable<Uri> Images;
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out Images, true);
                if (e.Cancel == false)
                {
                    e.Images = Images.Select(item => item.AbsoluteUri);
                }
            }
        }

        /// <summary>
        /// Bindable state for the dialog: the issue being handled, the chosen image URL and the
        /// waiting flag, plus the upload call that combines them.
        /// </summary>
        class ViewModels : INotifyPropertyChanged
        {
            private IssueOrderBLL _issueBLL;
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

            public ViewModels(AliIssueInfo issueInfo)
            {
                IssueInfo = issueInfo;
                // The business object is created once per view model and reused by UploadImage.
                _issueBLL = IssueOrderBLL.CreateInstance();
            }

            // Events
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            // Methods
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
            /// <summary>
            /// 等待
            /// </summary>
            private bool _isWaiting;

            public bool IsWaiting
            {
                get { return this._isWaiting; }
                set
                {
                    // Assigning the same value returns early, so no change notification is raised
                    // for it.
                    if (this._isWaiting == value)
                        return;
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }

            public AliIssueInfo IssueInfo { get; private set; }

            /// <summary>
            /// 图片路径
            /// </summary>
            private string _imageUrl;

            public string ImageUrl
            {
                get { return this._imageUrl; }
                set
                {
                    if (this._imageUrl == value)
                        return;
                    this._imageUrl = value;
                    this.OnPropertyChanged("ImageUrl");
                }
            }

            /// <summary>
            /// Sends the issue's IssueID, BuyerID and CurrentShop together with the current
            /// ImageUrl; the ImageUrl is not checked here and may still be null.
            /// </summary>
            public Boolean UploadImage()
            {
                return _issueBLL.UploadIssueImage(IssueInfo.IssueID, IssueInfo.BuyerID, this.ImageUrl, IssueInfo.CurrentShop);
            }
        }
    }
}
