/*
 * Dialog for a product video's ID and cover address. It prefills both boxes from the first
 * non-null entry of the given array, and on OK exposes the trimmed text through ID and Url.
 */
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using VideoInfo = JSON.GTA.Ali.Entity.VideoInfo;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 产品视频：填写视频 ID（平台视频的 MediaId）与封面地址，初值为产品的第一个视频
    /// </summary>
    public partial class VideoID : BaseWindow
    {
        public VideoID(VideoInfo[] videoInfos)
        {
            InitializeComponent();
            // A null array, or one holding only nulls, leaves the boxes as the markup sets them.
            var first = videoInfos?.FirstOrDefault(v => v != null);
            if (first != null)
            {
                txtId.Text = first.MediaId;
                txtUrl.Text = first.PosterUrl;
            }
        }

        /// <summary>
        /// 视频 ID
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// 封面地址
        /// </summary>
        public string Url { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Only the ID is required; a blank cover address is accepted as an empty Url.
            if (string.IsNullOrWhiteSpace(txtId.Text))
            {
                MessageBoxHelper.ShowMessage("请填写视频ID");
                return;
            }
            ID = txtId.Text.Trim();
            Url = txtUrl.Text.Trim();
            DialogResult = true;
        }
    }
}
