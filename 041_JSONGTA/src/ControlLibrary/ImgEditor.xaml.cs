/*
 * A WPF user control that shows an image inside a border whose aspect ratio follows a selected
 * size, and lets the user drag the image with the left mouse button. Setting UriSource passes the
 * image's display URL to the view model. Setting ImgSize updates the view model's selected size
 * and, when an image is present, resets the view box. A size change of the layout recomputes the
 * border's dimensions. The mouse handlers share the border's Tag as the last drag point: it is set
 * on button down, updated on each move and cleared on button up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ImgEditor.xaml 的交互逻辑
    /// </summary>
    public partial class ImgEditor : UserControl
    {
        /// <summary>
        /// Created in the constructor with a reference to this control; the property callbacks and
        /// mouse handlers all go through it.
        /// </summary>
        private readonly ImgEditorViewModel _viewModel;

        public static readonly DependencyProperty ImgSizeProperty = DependencyProperty.Register(nameof(ImgSize),
            typeof(ImgSizeInfo), typeof(ImgEditor), new PropertyMetadata(onChanged));
        public ImgSizeInfo ImgSize
        {
            get => (ImgSizeInfo)GetValue(ImgSizeProperty);
            set => SetValue(ImgSizeProperty, value);
        }

        private static void onChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value is ignored, so clearing ImgSize keeps the previously selected size in
            // the view model.
            if (e.NewValue != null)
            {
                var editor = (ImgEditor)d;
                editor._viewModel.SelectedSize = e.NewValue as ImgSizeInfo;
                // A new size needs a crop of its own proportions.
                if (editor._viewModel.HasImage)
                {
                    editor._viewModel.SetDefaultViewbox();
                }
            }
        }



        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register(nameof(UriSource),
            typeof(EditImageInfo), typeof(ImgEditor), new PropertyMetadata(null, OnUriSourceChanged));
        public EditImageInfo UriSource
        {
            get => (EditImageInfo)GetValue(UriSourceProperty);
            set => SetValue(UriSourceProperty, value);
        }
        private static void OnUriSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImgEditor)d).OnUriSourceChanged(e.NewValue as EditImageInfo, e.OldValue as EditImageInfo);
        }
        protected virtual void OnUriSourceChanged(EditImageInfo newValue, EditImageInfo oldValue)
        {
            // Only the display URL is passed on, and a null value leaves the current image as it
            // is.
            if (newValue != null)
            {
                this._viewModel.ImageDownload(newValue.DisplayImageUrl);
            }
        }
        public ImgEditor()
        {
            InitializeComponent();

            // The view model is the inner grid's context, so UriSource and ImgSize can be bound
            // in the context the editor is placed in.
            grid.DataContext = this._viewModel = new ImgEditorViewModel(this);
        }

        private void owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalcImgBdSize();
        }

        public void CalcImgBdSize()
        {
            if (CheckAccess())
            {
                if (this._viewModel?.SelectedSize != null)
                {
                    var size = this._viewModel.SelectedSize;
                    // The border fills whichever dimension is tighter: a 400 by 200 cell (ratio 2)
                    // with a 4 by 3 size (ratio 1.33) takes the first branch, giving height 200
                    // and width 200 * 4 / 3 = 266.7.
                    if (this.column0.ActualWidth / this.row0.ActualHeight > (double)size.Width / size.Height)
                    {
                        imgBd.Height = row0.ActualHeight;
                        imgBd.Width = imgBd.Height * size.Width / size.Height;
                    }
                    else
                    {
                        imgBd.Width = column0.ActualWidth;
                        imgBd.Height = imgBd.Width * size.Height / size.Width;
                    }
                }
            }
            else
            {
                // Invoke runs this same method synchronously on the UI thread, where the check
                // above then passes.
                this.Dispatcher.Invoke(new Action(CalcImgBdSize));
            }
        }


        private void imgBd_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Tag holds a Point only between a press on the border and its release, so moving
                // with the button held after a press elsewhere does nothing.
                if (imgBd.Tag is Point)
                    this.SetDrapPopupPosition(e, imgBd);
            }
        }

        private void SetDrapPopupPosition(MouseEventArgs e, FrameworkElement element)
        {
            if (element.Tag is Point)
            {
                var prev = (Point)element.Tag;
                var cur = e.GetPosition(imgBd);
                // Storing the current point makes each move report the offset from the previous
                // event, not from the drag start: from (10,10) to (13,8) gives ImageMove(3, -2).
                element.Tag = cur;
                var offsetX = cur.X - prev.X;
                var offsetY = cur.Y - prev.Y;
                this._viewModel.ImageMove(offsetX, offsetY);
            }
        }

        private void imgBd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.imgBd.Tag = null;
            this.imgBd.ReleaseMouseCapture();
            Cursor = null;
        }

        private void imgBd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.imgBd.CaptureMouse();
            // Capturing keeps move and release events coming to the border even when the pointer
            // leaves it, and marking the event handled stops it from reaching parent elements.
            this.imgBd.Tag = e.GetPosition(imgBd) as Point?;
            e.Handled = true;
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            this._viewModel.SetDefaultViewbox();
        }
    }
}
