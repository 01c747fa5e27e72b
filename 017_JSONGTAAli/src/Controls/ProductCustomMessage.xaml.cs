/*
 * A user control that shows a product's custom-development information and passes its button
 * clicks to the host as events. Dependency properties supply the source list, the product
 * reference and the product id. ProductId enables the download button only for a non-null,
 * non-zero id. IsOrderManage set to true hides the automatic and download buttons and shows a
 * checkbox. In that mode the save button raises UploadCustomInfo instead of SaveCustomInfo, and
 * upload events pass the checkbox state boxed as the sender.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductCustomMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCustomMessage : UserControl
    {
        public ProductCustomMessage()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register
            ("Source", typeof(IEnumerable<AliProductSource>), typeof(ProductCustomMessage), new PropertyMetadata(null));

        public IEnumerable<AliProductSource> Source
        {
            get { return (IEnumerable<AliProductSource>)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty ProductRefrenceProperty = DependencyProperty.Register
         ("ProductRefrence", typeof(AliProductRefrence), typeof(ProductCustomMessage), new PropertyMetadata(null));

        public AliProductRefrence ProductRefrence
        {
            get { return (AliProductRefrence)GetValue(ProductRefrenceProperty); }
            set { SetValue(ProductRefrenceProperty, value); }
        }

        /// <summary>
        /// The change callback receives the new value, so the download button follows every later
        /// change to ProductId.
        /// </summary>
        public static readonly DependencyProperty ProductIdProperty = DependencyProperty.Register
        ("ProductId", typeof(long?), typeof(ProductCustomMessage), new PropertyMetadata(null, (d, e) =>
        {
            ((ProductCustomMessage)d).OnProductIdSourceChanged(e.NewValue as long?);
        }));

        public long? ProductId
        {
            get { return (long?)GetValue(ProductIdProperty); }
            set { SetValue(ProductIdProperty, value); }
        }

        protected virtual void OnProductIdSourceChanged(long? newValue)
        {
            // A null or zero id disables download; any other value enables it.
            if (newValue == null || newValue == 0)
            {
                this.downButton.IsEnabled = false;
            }
            else
            {
                this.downButton.IsEnabled = true;
            }
        }

        public static readonly DependencyProperty IsOrderManageProperty = DependencyProperty.Register
     ("IsOrderManage", typeof(bool), typeof(ProductCustomMessage), new PropertyMetadata(false, (d, e) =>
     {
         ((ProductCustomMessage)d).OnIsOrderManageSourceChanged(e.NewValue as bool?);
     }));

        public bool IsOrderManage
        {
            get { return (bool)GetValue(IsOrderManageProperty); }
            set { SetValue(IsOrderManageProperty, value); }
        }

        protected virtual void OnIsOrderManageSourceChanged(bool? newValue)
        {
            // A bool boxed as bool? always has a value here; only a change to true alters
            // visibility, and a later change back to false leaves it as it is.
            if (newValue.Value)
            {
                this.automaticButton.Visibility = Visibility.Collapsed;
                this.downButton.Visibility = Visibility.Collapsed;
                this._checkBox.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 上传自定义开发信息事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> UploadCustomInfo;
        /// <summary>
        /// 保存自定义开发信息事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> SaveCustomInfo;
        /// <summary>
        /// 自动完成自定义开发信息
        /// </summary>
        public event EventHandler<RoutedEventArgs> AutoFillCustomInfo;
        /// <summary>
        /// 下载
        /// </summary>
        public event EventHandler<RoutedEventArgs> DownloadCustomInfo;

        private void UploadCustomInfo_Click(object sender, RoutedEventArgs e)
        {
            if (UploadCustomInfo != null)
            {
                // The sender argument is replaced by a boxed bool that is true only when the
                // checkbox is checked, so handlers must cast sender to bool, not to a control.
                UploadCustomInfo(_checkBox.IsChecked == true,e);
            }
        }

        private void SaveCustomInfo_Click(object sender, RoutedEventArgs e)
        {
            // In order-management mode the save button acts as an upload and uses the same
            // checkbox-state sender as UploadCustomInfo_Click.
            if (IsOrderManage)
            {
                if (UploadCustomInfo != null)
                {
                    UploadCustomInfo(_checkBox.IsChecked == true, e);
                }
            }
            else
            {
                if (SaveCustomInfo != null)
                {
                    SaveCustomInfo(sender, e);
                }
            }
        }

        private void AutoFillCustomInfo_Click(object sender, RoutedEventArgs e)
        {
            if (AutoFillCustomInfo != null)
            {
                // The original sender is passed on unchanged, unlike the upload path.
                AutoFillCustomInfo(sender, e);
            }
        }

        private void DownloadCustomInfo_Click(object sender,RoutedEventArgs e)
        {
            if (DownloadCustomInfo != null)
            {
                DownloadCustomInfo(sender, e);
            }
        }
    }
}
