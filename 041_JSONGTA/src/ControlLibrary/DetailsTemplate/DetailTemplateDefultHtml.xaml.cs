/*
 * Hosts an editor dialog for HTML detail content. The constructor seeds a small view model from an
 * optional TemplateHtml, the editor's image request is answered by a local or online picker, and
 * OK or Cancel sets DialogResult. After an OK close, the caller reads the edited HTML back through
 * ContentText.
 */
namespace JSON.GTA.ControlLibrary.DetailsTemplate
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using JSON.GTA.Entity;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.DetailsTemplate;
    using JSON.GTA.Utilities;

    /// <summary>
    /// 德理模板-Html类型
    /// </summary>
    public partial class DetailTemplateDefultHtml
    {
        ViewModel _viewModel;

        /// <summary>
        /// 构造德理模板-Html类型
        /// </summary>
        /// <param name="detail"></param>
        public DetailTemplateDefultHtml(TemplateHtml detail = null)
        {
            // The view model becomes DataContext before InitializeComponent, so bindings set up in
            // markup see it from the start; the passed content is copied in afterwards.
            this.DataContext = _viewModel = new ViewModel();
            this.InitializeComponent();
            if (detail != null)
            {
                _viewModel.Content = detail.Content;
            }
        }

        /// <summary>
        /// 在模板编辑器选中图片前
        /// </summary>
        public event EventHandler<SelectImageEventArgs> SelectOnlineBankImage;

        private void HtmlEditor_SelectOnlineBankImage(object sender, SelectImageUriEventArgs e)
        {
            IEnumerable<Uri> images;
            // The Local type opens a multi-select local picker that allows originals and repeats;
            // any other type opens the online picker. A false result from either picker sets
            // Cancel.
            if (e.Type == ControlLibrary.SelectImageType.Local)
            {
                e.Cancel = !SelectImageHelper.SelectLocalImages(out images, isMulti: true, isCanOrigin: true, isCanRepeat: true);
            }
            else
            {
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out images, true);
            }
            var imageUriStrings = images?.Select(o => o.OriginalString)?.ToArray();

            if (!e.Cancel)
            {
                List<Uri> imageUris = new List<Uri>();
                foreach (var imageUriString in imageUriStrings)
                {
                    Uri imageUri;
                    // Each picked string is completed by CompletionUri and kept only if it then
                    // parses as an absolute URI. Strings that fail are dropped silently, so Images
                    // may hold fewer entries than were picked.
                    if (Uri.TryCreate(StringUtility.CompletionUri(imageUriString), UriKind.Absolute, out imageUri))
                    {
                        imageUris.Add(imageUri);
                    }
                }
                e.Images = imageUris;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        public string ContentText { get { return this._viewModel.Content; } }

        class ViewModel
        {
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }


            string _content;
            public string Content
            {
                get
                {
                    return _content;
                }
                set
                {
                    // Content is raised only on a real change, so assigning the same string twice
                    // notifies once.
                    if (_content != value)
                    {
                        this._content = value;
                        this.OnPropertyChanged("Content");
                    }
                }
            }
        }
    }
}
