/*
 * A WPF user control that shows one product image slot. The user can fill the slot from a local
 * file, a network address or an online background selection, edit the image, clear it, toggle its
 * watermark, or swap it with another slot by drag and drop. The current image is held in ImageUrl;
 * most actions write it through SetCurrentValue, while the drag-and-drop swap assigns it through
 * the property setters. Actions that add images store an object array of SourceObject and the
 * chosen paths in the clicked Hyperlink's Tag before calling AddImageHandler, so the handler reads
 * that data from the sender. Turning the watermark on is refused for network addresses and for
 * addresses that do not parse.
 */
using JSON.GTA.Entity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ProductImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductImageControl : UserControl
    {
        public ProductImageControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered defaults apply until a value is set: ImageWidth and ImageHeight start at 70,
        /// ImageNameRowHeight at 31, IsShowWatermark at true, the other flags at false and the
        /// reference-typed properties at null.
        /// </summary>
        public static readonly DependencyProperty ImageNameProperty = DependencyProperty.Register("ImageName", typeof(string), typeof(ProductImageControl), new PropertyMetadata(null));
        public static readonly DependencyProperty IsImagesNullVisibilityProperty = DependencyProperty.Register("IsImagesNullVisibility", typeof(bool), typeof(ProductImageControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsWatermarkProperty = DependencyProperty.Register("IsWatermark", typeof(bool), typeof(ProductImageControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsPdfProperty = DependencyProperty.Register("IsPdf", typeof(bool), typeof(ProductImageControl), new PropertyMetadata(false));
        public static readonly DependencyProperty ImageUrlProperty = DependencyProperty.Register("ImageUrl", typeof(string), typeof(ProductImageControl), new PropertyMetadata(null));
        public static readonly DependencyProperty IsSelectOnlineBankImageProperty = DependencyProperty.Register("IsSelectOnlineBankImage", typeof(bool), typeof(ProductImageControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsShowWatermarkProperty = DependencyProperty.Register("IsShowWatermark", typeof(bool), typeof(ProductImageControl), new PropertyMetadata(true));
        public static readonly DependencyProperty ItemTemplateNewProperty = DependencyProperty.Register("ItemTemplateNew", typeof(object), typeof(ProductImageControl), new PropertyMetadata(null));
        public static readonly DependencyProperty IsShowImageSizeProperty = DependencyProperty.Register("IsShowImageSize", typeof(bool), typeof(ProductImageControl), new PropertyMetadata(false));
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(int), typeof(ProductImageControl), new PropertyMetadata(70));
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(int), typeof(ProductImageControl), new PropertyMetadata(70));
        public static readonly DependencyProperty IsShowEditImageProperty = DependencyProperty.Register("IsShowEditImage", typeof(bool), typeof(ProductImageControl), new PropertyMetadata(false));
        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.Register("HasError", typeof(bool), typeof(ProductImageControl), new PropertyMetadata(false));
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(ProductImageControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ImageNameRowHeightProperty = DependencyProperty.Register("ImageNameRowHeight", typeof(int), typeof(ProductImageControl), new PropertyMetadata(31));
        /// <summary>
        /// AddImageHandler and AddWebClick hold delegates as dependency property values rather than
        /// CLR events. A caller assigns a handler to the property, and each assignment replaces the
        /// previous one instead of adding to it.
        /// </summary>
        public static readonly DependencyProperty AddImageHandlerProperty = DependencyProperty.Register("AddImageHandler", typeof(EventHandler<RoutedEventArgs>), typeof(ProductImageControl), new PropertyMetadata(null));
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register("SourceObject", typeof(object), typeof(ProductImageControl), new PropertyMetadata(null));
        public static readonly DependencyProperty AddWebClickProperty = DependencyProperty.Register("AddWebClick", typeof(EventHandler<ImageUrisEventArgs>), typeof(ProductImageControl), new PropertyMetadata(null));

        /// <summary>
        /// 图片名称
        /// </summary>
        public string ImageName
        {
            get { return (string)GetValue(ImageNameProperty); }
            set { SetValue(ImageNameProperty, value); }
        }

        /// <summary>
        /// 图片为空时是否显示
        /// </summary>
        public bool IsImagesNullVisibility
        {
            get { return (bool)GetValue(IsImagesNullVisibilityProperty); }
            set { SetValue(IsImagesNullVisibilityProperty, value); }
        }
        
        /// <summary>
        /// 是否添加水印
        /// </summary>
        public bool IsWatermark
        {
            get { return (bool)GetValue(IsWatermarkProperty); }
            set { SetValue(IsWatermarkProperty, value); }
        }
        /// <summary>
        /// 是否是pdf文件
        /// </summary>
        public bool IsPdf
        {
            get { return (bool)GetValue(IsPdfProperty); }
            set { SetValue(IsPdfProperty, value); }
        }

        public string ImageUrl
        {
            get { return (string)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }

        /// <summary>
        /// 是否选择在线背景
        /// </summary>
        public bool IsSelectOnlineBankImage
        {
            get { return (bool)GetValue(IsSelectOnlineBankImageProperty); }
            set { SetValue(IsSelectOnlineBankImageProperty, value); }
        }

        /// <summary>
        /// 控制是否显示水印在线编辑
        /// </summary>
        public bool IsShowWatermark
        {
            get { return (bool)GetValue(IsShowWatermarkProperty); }
            set { SetValue(IsShowWatermarkProperty, value); }
        }

        public object ItemTemplateNew
        {
            get { return (object)GetValue(ItemTemplateNewProperty); }
            set { SetValue(ItemTemplateNewProperty, value); }
        }

        public bool IsShowImageSize
        {
            get { return (bool)GetValue(IsShowImageSizeProperty); }
            set { SetValue(IsShowImageSizeProperty, value); }
        }

        public int ImageWidth
        {
            get { return (int)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public int ImageHeight
        {
            get { return (int)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public bool IsShowEditImage
        {
            get { return (bool)GetValue(IsShowEditImageProperty); }
            set { SetValue(IsShowEditImageProperty, value); }
        }

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        public int ImageNameRowHeight
        {
            get { return (int)GetValue(ImageNameRowHeightProperty); }
            set { SetValue(ImageNameRowHeightProperty, value); }
        }

        /// <summary>
        /// 选择本地图片后触发的事件句柄
        /// </summary>
        public EventHandler<RoutedEventArgs> AddImageHandler
        {
            get { return (EventHandler<RoutedEventArgs>)GetValue(AddImageHandlerProperty); }
            set { SetValue(AddImageHandlerProperty, value); }
        }

        public object SourceObject
        {
            get { return (object)GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        #region 事件处理

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // SetCurrentValue clears the image without replacing the property's value source, so a
            // binding on ImageUrl stays in place and receives the null.
            SetCurrentValue(ImageUrlProperty, default(string));
        }

        /// <summary>
        /// 在图片上按下鼠标事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only while the button is still held down. The image's Tag is the drag
            // payload, and an image with no Tag cannot be dragged.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                var image = (JSON.GTA.Controls.Image)sender;
                if (image.Tag != null)
                {
                    DragDrop.DoDragDrop(image, image.Tag, System.Windows.DragDropEffects.Move);
                }
            }
        }
        /// <summary>
        /// Swaps ImageUrl and IsWatermark between two controls. The dragged control comes from the
        /// drag data, and the drop target is the control stored in the receiving image's Tag.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            ProductImageControl target = null;
            //源头
            ProductImageControl source = e.Data.GetData(typeof(ProductImageControl)) as ProductImageControl;
            JSON.GTA.Controls.Image image = (JSON.GTA.Controls.Image)sender;
            if (image.Tag is ProductImageControl)
            {
                target = image.Tag as ProductImageControl;
            }
            // Nothing happens if either side is missing or if an image is dropped on its own slot.
            // For example, dropping slot A (url a, watermark on) onto slot B (url b, off) leaves A
            // with b/off and B with a/on.
            if (source != null && target != null && !ReferenceEquals(source, target))
            {
                //原始值保留
                string imageUrl = target.ImageUrl;
                bool isWatermark = target.IsWatermark;
                //本次赋值
                target.ImageUrl = source.ImageUrl;
                target.IsWatermark = source.IsWatermark;
                //拖动值被覆盖
                source.ImageUrl = imageUrl;
                source.IsWatermark = isWatermark;

            }
        }

        private void waterMark_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = (CheckBox)sender;
            if (checkbox.IsChecked == true)
            {
                // With a null ImageUrl no check runs, so the box stays checked.
                if (ImageUrl != null)
                {
                    Uri uri;
                    if (Uri.TryCreate(ImageUrl, UriKind.Absolute, out uri))
                    {
                        if (!uri.IsFile)
                        {
                            MessageBoxHelper.ShowMessage("网络图片不能添加水印！");
                            // Unchecking here reverts the checkbox the user just ticked, so a
                            // refused watermark never stays selected.
                            checkbox.IsChecked = false;
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("无效的图片地址，不能加水印");
                        checkbox.IsChecked = false;
                    }
                }
            }
        }


        private void AddLocal_Click(object sender, RoutedEventArgs e)
        {
            var hyper = (Hyperlink)sender;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "图像文件(*.jpg;*.jpg;*.jpeg;*.gif;*.png)|*.jpg;*.jpeg;*.gif;*.png";
            // The PDF filter replaces the image-only filter and is not added to it, so with IsPdf
            // set, PDF files become selectable.
            if (IsPdf)
            {
                dialog.Filter = "图像文件(*.jpg;*.jpg;*.jpeg;*.gif;*.png;*.pdf)|*.jpg;*.jpeg;*.gif;*.png;*.pdf";
            }

            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.ReadOnlyChecked = true;
            // Several files may be chosen. The first one becomes the slot's image, and the full
            // list goes to the handler through the Hyperlink's Tag.
            dialog.Multiselect = true;
            // Passing the owning window makes the dialog modal to it. A cancelled dialog changes
            // nothing and does not call the handler.
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                SetCurrentValue(ImageUrlProperty, dialog.FileNames.FirstOrDefault());
                // The Tag holds { SourceObject, file names } so that AddImageHandler, which
                // receives this Hyperlink as sender, can find the bound object and every selected
                // path.
                hyper.Tag = new object[] { SourceObject, dialog.FileNames };

                if (AddImageHandler != null)
                    AddImageHandler(sender, e);
            }
        }

        /// <summary>
        /// 选择网络图片Web事件
        /// </summary>
        public EventHandler<ImageUrisEventArgs> AddWebClick
        {
            get { return (EventHandler<ImageUrisEventArgs>)GetValue(AddWebClickProperty); }
            set { SetValue(AddWebClickProperty, value); }
        }

        /// <summary>
        /// 选择网络图片Web
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddWeb_Click(object sender, RoutedEventArgs e)
        {
            var hyper = (Hyperlink)sender;

            // Without an AddWebClick handler, the built-in SelectLocalOrNetworkImage dialog
            // supplies the addresses; otherwise the handler fills the Images of the event args.
            if (AddWebClick == null)
            {
                SelectLocalOrNetworkImage dialog = new SelectLocalOrNetworkImage() { };
                // The result is accepted only if the dialog returns true and its first value is
                // neither null nor whitespace.
                if (dialog.ShowDialog() == true && dialog.Value.FirstOrDefault() != null && !string.IsNullOrWhiteSpace(dialog.Value.FirstOrDefault()))
                {
                    SetCurrentValue(ImageUrlProperty, dialog.Value.FirstOrDefault());
                    hyper.Tag = new object[] { SourceObject, dialog.Value };

                    if (AddImageHandler != null)
                        AddImageHandler(sender, e);
                }

            }
            else
            {
                var args = new ImageUrisEventArgs(null);
                AddWebClick(sender, args);
                // The image is updated and AddImageHandler is called only when the check
                // IsEmptyAndGreaterThanZero passes on args.Images.
                if (args.Images.IsEmptyAndGreaterThanZero())
                {
                    SetCurrentValue(ImageUrlProperty, args.Images.FirstOrDefault());
                    // Like the local path, the Tag carries SourceObject together with every
                    // address returned, and the first address becomes ImageUrl.
                    hyper.Tag = new object[] { SourceObject, args.Images };

                    if (AddImageHandler != null)
                        AddImageHandler(sender, e);
                }
            }
        }
        #endregion
        /// <summary>
        /// 选择在线背景的图片
        /// </summary>
        public event EventHandler<RoutedEventArgs> SelectOnlineBankImage;

        /// <summary>
        /// Raises SelectOnlineBankImage only when at least one subscriber is attached.
        /// </summary>
        private void OnSelectOnlineBankImage(object sender, RoutedEventArgs e)
        {
            if (SelectOnlineBankImage != null)
                SelectOnlineBankImage(sender, e);
        }
        private void AddIsSelectOnlineBankImage_Click(object sender, RoutedEventArgs e)
        {
            var hyper = (Hyperlink)sender;
            // The second slot is null because no image has been chosen yet. Subscribers get
            // SourceObject from the Tag and make the choice themselves.
            hyper.Tag = new object[] { SourceObject, null };
            OnSelectOnlineBankImage(sender, e);
        }

        #region 图片编辑

        /// <summary>
        /// 编辑图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {


            // An empty or whitespace ImageUrl means there is nothing to edit, so no dialog opens.
            if (!string.IsNullOrWhiteSpace(ImageUrl))
            {
                // The editor receives a single-item list built from the current URL.
                var batchview = new BatchEditImage(new List<EditImageInfoModel> { new EditImageInfoModel(ImageUrl, false) }, false, null);
                if (batchview.ShowDialog() == true && batchview.ImgResult != null)
                {
                    string filePath;
                    // ImgResult is looked up by the original URL. If the dialog returns no entry
                    // for it, ImageUrl is left unchanged.
                    if (batchview.ImgResult.TryGetValue(ImageUrl, out filePath))
                    {
                        SetCurrentValue(ImageUrlProperty, filePath);
                    }

                }

            }
                

        }
        #endregion
        /// <summary>
        /// Toggles the watermark. Switching it off always succeeds. Switching it on requires an
        /// absolute file URI, as in waterMark_Checked, but it is set directly instead of reverting
        /// a checkbox.
        /// </summary>
        private void imageButton1_Click(object sender, RoutedEventArgs e)
        {
            if (!IsWatermark)
            {
                // When ImageUrl is null the flag is left false and no message is shown.
                if (ImageUrl != null)
                {
                    Uri uri;
                    if (Uri.TryCreate(ImageUrl, UriKind.Absolute, out uri))
                    {
                        if (!uri.IsFile)
                        {
                            MessageBoxHelper.ShowMessage("网络图片不能添加水印！");
                            return;
                        }
                        IsWatermark = true;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("无效的图片地址，不能加水印");
                        return;
                    }
                }
            }
            else
            {
                IsWatermark = false;
            }
        }
    }
}
