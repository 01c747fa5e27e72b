/*
 * Modal window for cropping an image. The cropping control loads imageUrl through
 * EditImageViewModel, and the user picks a proportion type, drags the image with the left mouse
 * button and rotates it. OK stores the cut result in ImageUrl. When isVerifySize is set, OK
 * refuses results below a minimum size for the SKU and Square types.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// EditImage.xaml 的交互逻辑
    /// </summary>
    public partial class EditImage : BaseWindow
    {
        private EditImageViewModel _viewModel;
        /// <summary>
        /// types must hold at least one entry, because First() picks the starting proportion.
        /// </summary>
        public EditImage(string imageUrl,ImageProportionType[] types, bool isVerifySize = true)
        {
            InitializeComponent();
            this.isVerifySize = isVerifySize;
            DataContext = _viewModel = new EditImageViewModel(imageUrl);
            cmbTailor.ItemsSource = types;
            _viewModel.SelectProportionType = types.First();
        }

        /// <summary>
        /// Empty override, so the base window's mouse-down handling does not run for this window.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
        }

        public string ImageUrl { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // CutImage returns the saved image. A blank result means saving failed, and the dialog
            // stays open.
            this.ImageUrl = this.imageControl.CutImage();
            if (!string.IsNullOrWhiteSpace(this.ImageUrl))
            {
                if (this.isVerifySize)
                {
                    var image = ImageUtility.GetImageSize(this.ImageUrl);
                    // A result is rejected only when both sides are under the limit. For SKU,
                    // 700x900 fails but 700x1200 passes because its height reaches 1000. For
                    // Square, 790x790 fails but 790x810 passes.
                    if (_viewModel.SelectProportionType == ImageProportionType.SKU && image.Width < 750 && image.Height < 1000)
                    {
                        MessageBoxHelper.ShowMessage("图片不可小于750*1000！");
                        return;
                    }
                    else if (_viewModel.SelectProportionType == ImageProportionType.Square && image.Width < 800 && image.Height < 800)
                    {
                        MessageBoxHelper.ShowMessage("图片不可小于800*800！");
                        return;
                    }
                }
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("图片保存失败！");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            this.imageControl.SetImageSize();
        }

        Image movingObject = null;
        Point StartPosition = new Point(); 
        Point EndPosition = new Point(); 
        private bool isVerifySize;

        /// <summary>
        /// Records the grab point in the image's own coordinates. Moves count only while this same
        /// image is held.
        /// </summary>
        private void imageControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = sender as Image;
            movingObject = item;
            StartPosition = e.GetPosition(item);
        }

        private void imageControl_MouseMove(object sender, MouseEventArgs e)
        {
            var item = sender as Image;
            if (e.LeftButton == MouseButtonState.Pressed && sender == movingObject)
            {
                EndPosition = e.GetPosition(item);
                // Edits a modifiable clone of the transform group, whose first child must be a
                // TranslateTransform. GetPosition already reflects the applied translation, so
                // after each move the grab point is back at StartPosition and the delta adds only
                // the new movement.
                var transformGroup = ((item.RenderTransform as TransformGroup).CloneCurrentValue());
                if(transformGroup!=null)
                {
                    var translateTransform= transformGroup.Children[0] as TranslateTransform;
                    var xPositionChange = EndPosition.X-StartPosition.X;
                    var yPositionChange = EndPosition.Y - StartPosition.Y;
                    translateTransform.X += xPositionChange;
                    translateTransform.Y += yPositionChange;
                }
                item.RenderTransform = transformGroup;
            }
        }

        private void imageControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag in the preview phase, before other handlers see the button release.
            movingObject = null;
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           // A left click on the border rotates the image left.
           this.imageControl.RotateLeft();
        }

      
    }
}
