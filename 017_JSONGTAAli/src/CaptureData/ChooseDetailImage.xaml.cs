/*
 * Edits the view model's detail image list in place with three actions: delete the checked images,
 * check all images, or flip every check.
 */
using System.Linq;
using System.Windows.Controls;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 采集导入的详情图片（MatchingProduct 的详情一步）：勾选详情图片，删除、全选、反选
    /// </summary>
    public partial class ChooseDetailImage : UserControl
    {
        private readonly CaptureDataViewModels _viewModel;

        public ChooseDetailImage(CaptureDataViewModels viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
        }

        /// <summary>
        /// 从详情图片中去掉勾选的
        /// </summary>
        public void Delete_Click()
        {
            // The checked images are copied to an array first, so removing them does not change
            // the collection while it is being enumerated.
            foreach (var image in _viewModel.DetailsImages.Where(i => i.IsSelect).ToArray())
            {
                _viewModel.DetailsImages.Remove(image);
            }
        }

        public void SelectAll_Click()
        {
            foreach (var image in _viewModel.DetailsImages)
            {
                image.IsSelect = true;
            }
        }

        public void Inverse_Click()
        {
            foreach (var image in _viewModel.DetailsImages)
            {
                // Each image's flag is flipped on its own, so a check set by hand becomes
                // unchecked.
                image.IsSelect = !image.IsSelect;
            }
        }
    }
}
