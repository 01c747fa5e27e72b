/*
 * Describes one captured image, with its address, file name, download and upload results and a
 * failure message. Only IsSelect and IsWatermark raise PropertyChanged; the other properties are
 * plain, so bindings do not see later changes to them.
 */
using System.ComponentModel;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 采集导入时的一张图片（主图、详情图或全部图片中的一张）：地址、文件名，是否选中、是否已加水印
    /// </summary>
    public class ImageInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the two notifying properties.
        /// </summary>
        private bool _isSelect;
        private bool _isWatermark;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 图片地址（网络地址，或下载、加水印后的本地文件）
        /// </summary>
        public string ImageUri { get; set; }

        /// <summary>
        /// 图片文件名
        /// </summary>
        public string ImageName { get; set; }

        /// <summary>
        /// 下载到本地是否成功（失败时 Message 为原因）
        /// </summary>
        public bool IsDownloadSuccess { get; set; }

        /// <summary>
        /// 上传（加水印）是否成功（失败时 Message 为原因）
        /// </summary>
        public bool IsUploadSuccess { get; set; }

        /// <summary>
        /// 下载或上传失败的原因
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Raises the change event on every set, even when the value is the same.
        /// </summary>
        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                _isSelect = value;
                OnPropertyChanged("IsSelect");
            }
        }

        public bool IsWatermark
        {
            get { return _isWatermark; }
            set
            {
                _isWatermark = value;
                OnPropertyChanged("IsWatermark");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
