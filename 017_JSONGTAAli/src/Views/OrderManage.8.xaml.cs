/*
 * Holds two private settings classes for the OrderManage page, a callback that ends an export by
 * clearing the page's waiting flag and then reporting either the error or success in a message
 * box, and an ImageEntity whose path change raises PropertyChanged for bound views.
 */
#region

using System.ComponentModel;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using Page = System.Windows.Controls.Page;
#endregion

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    ///     OrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManage : Page
    {
        #region Class
        private class ObjectColum
        {
            public string LocalRemark { get; set; }

            public string shippingWay { get; set; }
        }
        private class BatchConfig
        {
            public string isTranslate { get; set; }

            public bool isWeight { get; set; }

            public bool isCKG { get; set; }

            public bool isDeclareInfo { get; set; }

            public bool isSku { get; set; }
        }
        #endregion

        #region 导出
        /// <summary>
        /// Clears IsWaiting before checking the result, so the busy state ends on both the error
        /// and the success path.
        /// </summary>
        private void zw(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            if (result.HasError)
            {
                // On error, shows the error's text and returns early, so the success message is
                // skipped.
                MessageBoxHelper.ShowMessage(result.Error.ToString());
                return;
            }
            MessageBoxHelper.ShowMessage("导出成功。");
        } 
        #endregion
    }

    /// <summary>
    /// 图片轮播image
    /// </summary>
    public class ImageEntity : INotifyPropertyChanged
    {
        private string _imagePath;
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }

            set
            {
                // Only a different value is stored and announced, so assigning the same path
                // raises no event.
                if (_imagePath != value)
                {
                    _imagePath = value;
                    OnPropertyChanged("ImagePath");
                }
            }
        }


        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event is null when nothing has subscribed, and this check avoids invoking it in
            // that case.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
