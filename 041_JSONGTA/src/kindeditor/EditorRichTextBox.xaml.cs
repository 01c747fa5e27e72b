/*
 * A WPF rich-text editor control that keeps the FlowDocument of a RichTextBox in step with an Html
 * dependency property holding a small HTML subset of paragraphs, img tags and ol/ul lists. When
 * Html changes, load hands the fetch of every img src to ThreadProxy.Execute. In the callback, the
 * nested ViewModel rebuilds the document blocks from the HTML and the fetched image bytes. When
 * the user edits, the TextChanged handler serialises the blocks back to HTML and writes it into
 * Html with SetCurrentValue. The IsTextChanged flag is shared by both directions so that neither
 * update sets off the other. The ViewModel also supplies the toolbar: a numbered list, a bulleted
 * list and an insert-image button that inserts the chosen images at the caret.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Editor;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Controls;
using Image = JSON.GTA.Controls.Image;

namespace JSON.GTA.kindeditor
{
    /// <summary>
    /// EditorRichTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class EditorRichTextBox : UserControl

    {
        /// <summary>
        /// Created in the constructor; it owns the toolbar commands and the waiting state that the
        /// progress bar binds to.
        /// </summary>
        private ViewModel viewModel;
        /// <summary>
        /// Re-entrancy guard shared by load and _richTextBox_TextChanged; while it is true, neither
        /// direction starts. load holds it until its callback finishes, so a second Html change
        /// that arrives during a pending load is ignored.
        /// </summary>
        bool IsTextChanged;

        #region 依赖属性

        /// <summary>
        /// The ViewModel needs this control for its commands. It is created after
        /// InitializeComponent has built _itemsControl and cProgressBar, which it then feeds.
        /// </summary>
        public EditorRichTextBox()
        {
            InitializeComponent();
            this.viewModel = new ViewModel(this);
            this._itemsControl.ItemsSource = viewModel.ToolGroups;
            this.cProgressBar.DataContext = this.viewModel;
        }

        /// <summary>
        /// The HTML text of the editor. Setting it from a binding or code reloads the document
        /// through HtmlOnChanged, and user edits are written back into it.
        /// </summary>
        public string Html
        {
            get
            {
                return (string)GetValue(HtmlProperty);
            }
            set
            {
                SetValue(HtmlProperty, value);
            }
        }

        /// <summary>
        /// Used only as the shop argument of the NewAddImages dialog in Image_Executed.
        /// </summary>
        public OnlineShop CurrentShop
        {
            get
            {
                return (OnlineShop)GetValue(CurrentShopProperty);
            }

            set
            {
                SetValue(CurrentShopProperty, value);
            }
        }

        /// <summary>
        /// Opens the NewAddImages dialog modally and returns its ImageUrls only when the dialog
        /// result is true; cancelling or closing gives null. The ViewModel's image command calls
        /// this.
        /// </summary>
        public string[] Image_Executed()
        {
            var dialog = new NewAddImages(null, CurrentShop);
            var dialogResult = dialog.ShowDialog();
            if (dialogResult == true)
            {
                return dialog.ImageUrls;
            }
            return null;
        }

        /// <summary>
        /// Defaults to null, so the dialog gets no shop until one is bound.
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty =
      DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(EditorRichTextBox), new PropertyMetadata(null));

        /// <summary>
        /// HtmlOnChanged runs on every change of the value, including the SetCurrentValue call made
        /// by the TextChanged handler; IsTextChanged is what stops that call from reloading the
        /// document.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty =
           DependencyProperty.Register("Html", typeof(string), typeof(EditorRichTextBox), new PropertyMetadata(null, HtmlOnChanged));

        protected static void HtmlOnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A non-string new value arrives as null, which load treats as an empty document:
            // GetImageByte returns an empty map and HtmlToFlowDocument clears the blocks.
            var html = e.NewValue as string;
            ((EditorRichTextBox)(sender)).load(html);
        }

        /// <summary>
        /// Sets the guard and a waiting message, then passes GetImageByte and the HTML to
        /// ThreadProxy.Execute. The callback ends the wait and shows any error in a message box;
        /// otherwise it rebuilds the RichTextBox from the HTML and the image map.
        /// </summary>
        public  void load(string html)
        {
            if (!IsTextChanged)
            {
                IsTextChanged = true;
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在加载....";
                // The result maps each img URL to an ImageResult; HtmlToFlowDocument needs it
                // because AddImage looks up every image by its URL.
                ThreadProxy.Execute(viewModel.GetImageByte, html, delegate(ThreadProxyCallbackResult obj)
                {

                    viewModel.IsWaiting = false;
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                    }
                    else
                    {
                        var results = obj.Result as Dictionary<string, ImageResult>;
                        viewModel.HtmlToFlowDocument(html, results, _richTextBox);
                    }
                    // Released only after the rebuild, so the TextChanged events raised while
                    // filling the document are skipped and do not write Html back. On error the
                    // document is left unchanged.
                    IsTextChanged = false;
                });
            }
}

        #endregion

       

        /// <summary>
        /// Serialises the whole document on every text change. Setting the guard around
        /// SetCurrentValue keeps HtmlOnChanged from reloading the document the user is typing in,
        /// and SetCurrentValue keeps an existing binding on Html in place instead of replacing it
        /// with a local value.
        /// </summary>
        private void _richTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {


            if (!IsTextChanged)
            {
                IsTextChanged = true;
                // If serialising throws, FlowDocumentToHtml shows the error and returns null, so
                // Html becomes null.
                this.SetCurrentValue(HtmlProperty, viewModel.FlowDocumentToHtml(_richTextBox.Document));
                IsTextChanged = false;
            }
          
        }


        /// <summary>
        /// Holds the toolbar commands, the waiting state bound by the progress bar, and the
        /// conversion between HTML and FlowDocument. Own gives it access to the control's
        /// RichTextBox and image dialog.
        /// </summary>
        private class ViewModel : NotifyPropertyBase
        {

            /// <summary>
            /// The items source of the toolbar ItemsControl; it raises a change notification only
            /// when a different array instance is set.
            /// </summary>
            public ITool[] ToolGroups
            {
                get
                {
                    return _toolGroups;
                }
                set
                {
                    if (this._toolGroups != value)
                    {
                        this._toolGroups = value;
                        OnPropertyChanged("ToolGroups");
                    }
                }
            }

            public IToolMenu InsertOrderedListCommand
            {
                get { return this._insertOrderedListCommand; }
            }

            public IToolMenu InsertUnorderedListCommand
            {
                get { return this._insertUnorderedListCommand; }
            }

            /// <summary>
            /// Switching waiting off also resets WaitMessage to null, so finishing code does not
            /// clear the message itself.
            /// </summary>
            public bool IsWaiting
            {
                get
                {
                    return this._isWaiting;
                }
                set
                {

                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                        if (!this._isWaiting)
                        {
                            WaitMessage = null;
                        }
                    }
                }
            }

            public string WaitMessage
            {
                get
                {
                    return this._waitMessage;
                }
                set
                {

                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            public IToolMenu ImageCommand
            {
                get { return this._imageCommand; }
            }

            /// <summary>
            /// The control this view model serves; the commands reach _richTextBox and the image
            /// dialog through it.
            /// </summary>
            public EditorRichTextBox Own { get; set; }

            ToggleButtonToolMenu _insertOrderedListCommand;
            ToggleButtonToolMenu _insertUnorderedListCommand;
            ITool[] _toolGroups;

            bool _isWaiting;
            string _waitMessage;
            ButtonToolMenu _imageCommand;

            /// <summary>
            /// Wires three toolbar items. The numbered-list button runs Command_Executed1, the
            /// bulleted-list button runs Command_Executed and the image button runs Image_Executed.
            /// </summary>
            public ViewModel(EditorRichTextBox own)
            {
                Own = own;
                _insertOrderedListCommand = new ToggleButtonToolMenu("InsertOrderedList", "OrderedList", "编号列表");
                _insertOrderedListCommand.Executed += Command_Executed1;
                _insertOrderedListCommand.CanExecuted += Command_CanExecuted;
                _insertOrderedListCommand.Query += Command_Query; ;
                _insertUnorderedListCommand = new ToggleButtonToolMenu("InsertUnorderedList", "UnorderedList", "项目列表");
                _insertUnorderedListCommand.Executed += Command_Executed;
                _insertUnorderedListCommand.CanExecuted += Command_CanExecuted;
                _insertUnorderedListCommand.Query += Command_Query;

                _imageCommand = new ButtonToolMenu("InsertHtml", "Image", "插入图片", showType: ShowType.Image);
                _imageCommand.Executed += Image_Executed;
                _imageCommand.CanExecuted += Command_CanExecuted;

                // The toolbar shows its items in this array order: numbered list, bulleted list,
                // image.
                ToolGroups = new ITool[] { InsertOrderedListCommand, InsertUnorderedListCommand
                    , ImageCommand
                };

            }

            /// <summary>
            /// Asks the control for image URLs and fetches their bytes through ThreadProxy and
            /// StaticConfiguration.GetImagesByte. It then inserts each image at the caret between
            /// two line breaks, in the order the dialog returned the URLs.
            /// </summary>
            void Image_Executed(object sender, ExecuteEventArgs e)
            {
                string[] images =Own.Image_Executed();
                
                if ( images.IsEmptyAndGreaterThanZero())
                {
                    IsWaiting = true;
                    WaitMessage = "正在加载图片....";
                    ThreadProxy.Execute(StaticConfiguration.GetImagesByte,images, delegate(ThreadProxyCallbackResult obj)
                    {
                        IsWaiting = false;
                        if (obj.HasError)
                        {
                            MessageBoxHelper.ShowMessage(obj.Error.Message);
                        }
                        else
                        {
                            // AddImage indexes this map by each URL, so every entry of images has
                            // to be a key in it.
                            var results = obj.Result as Dictionary<string,ImageResult>;
                            foreach (var imgUrl in images)
                            {
                                
                                var img = AddImage(imgUrl, results);
                                Own._richTextBox.CaretPosition.InsertLineBreak();
                                // Building an InlineUIContainer with a TextPointer inserts the
                                // image at that position, here the end of the current selection,
                                // so no further reference to the container is needed.
                                var inlineUIContainer = new InlineUIContainer(img, Own._richTextBox.Selection.End);
                                Own._richTextBox.CaretPosition.InsertLineBreak();
                              
                            }
                        }
                    });
                }
            }


            void Command_Query(object sender, QueryEventArgs e)
            {

            }

            void Command_CanExecuted(object sender, CanExecuteEventArgs e)
            {

            }

            /// <summary>
            /// The numbered-list button toggles decimal numbering on the current selection through
            /// the built-in WPF editing command.
            /// </summary>
            void Command_Executed1(object sender, ExecuteEventArgs e)
            {
                EditingCommands.ToggleNumbering.Execute(null, Own._richTextBox);
            }


            /// <summary>
            /// The bulleted-list button toggles bullets on the current selection through the
            /// built-in WPF editing command.
            /// </summary>
            void Command_Executed(object sender, ExecuteEventArgs e)
            {


                EditingCommands.ToggleBullets.Execute(null, Own._richTextBox);

            }




            /// <summary>
            /// Collects every img src URL from the HTML in two passes and hands the list to
            /// StaticConfiguration.GetImagesByte. Blank src values are dropped and duplicates are
            /// kept, while empty or whitespace HTML returns an empty map without a fetch. Example:
            /// &lt;p&gt;a&lt;img src='x.png' &gt;&lt;/p&gt; yields ["x.png"].
            /// </summary>
            public Dictionary<string, ImageResult> GetImageByte(string html)
            {
                if (string.IsNullOrWhiteSpace(html))
                {
                    return new Dictionary<string, ImageResult>();
                }
                List<string> imgUrls = new List<string>(); ;
                // Finds each img tag, up to its first '>'.
                Regex regex = new Regex(@"(<img[^>]*?>)", RegexOptions.IgnoreCase);

                MatchCollection matchCollection = regex.Matches(html);
                if (matchCollection.Count > 0)
                {
                    foreach (Match match in matchCollection)
                    {
                        // Captures the src value, quoted or not, into the imgUrl group; the
                        // capture stops at whitespace, a quote or an angle bracket.
                        Regex imgRegex = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>",
                            RegexOptions.IgnoreCase);

                        MatchCollection imgMatchCollection = imgRegex.Matches(match.Groups[0].Value);
                        if (imgMatchCollection.Count > 0)
                        {
                            foreach (var itemM in imgMatchCollection)
                            {
                                var imgUrl = ((Match)itemM).Groups["imgUrl"].Value;
                                if (!string.IsNullOrWhiteSpace(imgUrl))
                                {
                                    imgUrls.Add(imgUrl);

                                }

                            }
                        }
                    }
                }
                return StaticConfiguration.GetImagesByte(imgUrls.ToArray());

            }


            /// <summary>
            /// Rebuilds the RichTextBox from the HTML subset. A top-level regex splits the HTML
            /// into p elements, bare img tags and ol/ul elements in document order, and text
            /// outside these matches is not used. Each piece becomes Paragraph or List blocks
            /// collected in objects; then the document is cleared and refilled. An exception is
            /// shown in a message box and ends the rebuild.
            /// </summary>
            public void HtmlToFlowDocument(string html, Dictionary<string, ImageResult> results, RichTextBox richTextBox)
            {
                try
                {
                    List<object> objects = new List<object>();
                    if (!string.IsNullOrWhiteSpace(html))
                    {
                        // The lazy [\w\W]*? stops at the first matching closing tag, so a nested
                        // list ends at the inner </ol> or </ul>.
                        Regex r = new Regex(@"(<p[^>]*?>[\w\W]*?<\/p>|<img[^>]*?>|<ol[^>]*?>[\w\W]*?<\/ol>|<ul[^>]*?>[\w\W]*?<\/ul>)", RegexOptions.IgnoreCase);
                        var matchCollection = r.Matches(html);
                        if (matchCollection.Count > 0)
                        {
                            System.Windows.Documents.List list = new System.Windows.Documents.List();
                            foreach (var m in matchCollection)
                            {
                                // Removes the p open and close tags so that only the inner content
                                // remains in tmp.
                                Regex pRegex = new Regex(@"</?[p|P][^>]*>", RegexOptions.IgnoreCase);
                                string tmp = pRegex.Replace(((Match)m).Groups[0].Value, "");
                                // The image path needs the literal text "<img src=", in any case,
                                // inside the piece.
                                if (tmp.IndexOf("<img src=", StringComparison.OrdinalIgnoreCase) > -1)
                                {
                                    Regex imgRegex = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>",
                           RegexOptions.IgnoreCase);
                                    var imgMatches = imgRegex.Matches(tmp);
                                    if (imgMatches.Count > 0)
                                    {
                                        // Each img match gets its own Paragraph: text before the
                                        // tag goes in first as a decoded Run, then the image, and
                                        // text after the last image is added to the last
                                        // paragraph. Example: "a<img src='x'>b<img src='y'>c"
                                        // gives the paragraphs [a, x] and [b, y, c].
                                        int i = 0;
                                        foreach (Match imgMatch in imgMatches)
                                        {
                                            Paragraph paragraph = new Paragraph();

                                            // Uses > 0 rather than >= 0 because a tag at the very
                                            // start has no leading text to emit.
                                            if (tmp.IndexOf(imgMatch.Groups[0].Value) > 0)
                                            {
                                                string pText = tmp.Substring(0, tmp.IndexOf(imgMatch.Groups[0].Value));
                                                paragraph.Inlines.Add(new Run { Text = System.Web.HttpUtility.HtmlDecode(pText) });
                                                tmp = tmp.Substring(tmp.IndexOf(imgMatch.Groups[0].Value));
                                            }

                                            var inlineUIContainer = new InlineUIContainer();
                                            // Groups[1] is the imgUrl group, the only capture
                                            // group in the pattern.
                                            var img = AddImage(imgMatch.Groups[1].Value, results);
                                            inlineUIContainer.Child = img;
                                            paragraph.Inlines.Add(inlineUIContainer);
                                            // Cuts the tag off the front; the previous step has
                                            // moved tmp so that it starts with this tag.
                                            tmp = tmp.Substring(imgMatch.Groups[0].Value.Length);
                                            if (imgMatches.Count == i + 1 && !string.IsNullOrEmpty(tmp))
                                            {
                                                paragraph.Inlines.Add(new Run { Text = HttpUtility.HtmlDecode(tmp) });
                                            }

                                            // Zero margin removes the default paragraph spacing of
                                            // a FlowDocument.
                                            paragraph.Margin = new Thickness(0);
                                            objects.Add(paragraph);
                                            i++;


                                        }

                                    }

                                }
                                else if (tmp.IndexOf("<ul><li>", StringComparison.OrdinalIgnoreCase) > -1)
                                {
                                    // A ul directly followed by li ("<ul><li>", any case) becomes
                                    // a bulleted list, with each li as one ListItem holding a
                                    // single decoded Run. The li regex itself is case-sensitive,
                                    // and tags inside an li stay as literal text after decoding.
                                    pRegex = new Regex(@"<li>([\w\W]*?)</li>");

                                    list = new System.Windows.Documents.List();
                                    list.MarkerStyle = TextMarkerStyle.Disc;
                                    if (pRegex.IsMatch(tmp))
                                    {
                                        foreach (var itemMath in pRegex.Matches(tmp))
                                        {

                                            var run = new Run() { Text = HttpUtility.HtmlDecode(((Match)itemMath).Groups[1].Value) };
                                            var paragraph = new Paragraph();
                                            paragraph.Margin = new Thickness(0);
                                            paragraph.Inlines.Add(run);

                                            list.ListItems.Add(new ListItem(paragraph));
                                        }
                                    }
                                    // A list with no matched li adds no block.
                                    if (list.ListItems.Count > 0)
                                        objects.Add(list);
                                }

                                else if (tmp.IndexOf("<ol><li>", StringComparison.OrdinalIgnoreCase) > -1)
                                {
                                    // Same as the bulleted case but with Decimal markers. Because
                                    // the ul check runs first, a piece that contains both
                                    // "<ul><li>" and "<ol><li>" becomes a bulleted list.
                                    pRegex = new Regex(@"<li>([\w\W]*?)</li>");

                                    list = new System.Windows.Documents.List();
                                    list.MarkerStyle = TextMarkerStyle.Decimal;
                                    if (pRegex.IsMatch(tmp))
                                    {
                                        foreach (var itemMath in pRegex.Matches(tmp))
                                        {

                                            var run = new Run() { Text = HttpUtility.HtmlDecode(((Match)itemMath).Groups[1].Value) };
                                            var paragraph = new Paragraph();
                                            paragraph.Margin = new Thickness(0);
                                            paragraph.Inlines.Add(run);
                                            list.ListItems.Add(new ListItem(paragraph));


                                        }

                                    }
                                    if (list.ListItems.Count > 0)
                                        objects.Add(list);
                                }
                                else
                                {
                                    // Any other piece, such as a plain paragraph, becomes one
                                    // decoded Run; an empty <p></p> still yields an empty
                                    // paragraph.
                                    var run = new Run() { Text = HttpUtility.HtmlDecode(tmp) };
                                    var paragraph = new Paragraph();
                                    paragraph.Margin = new Thickness(0);
                                    paragraph.Inlines.Add(run);
                                    objects.Add(paragraph);
                                }

                            }
                        }


                    }
                    // Runs even when the HTML is empty, so setting Html to null or blank empties
                    // the editor.
                    richTextBox.Document.Blocks.Clear();
                    if (objects.IsEmptyAndGreaterThanZero())
                    {
                        for (int i = 0; i < objects.Count(); i++)
                        {

                            // Blocks are added in match order; objects holds only Paragraph and
                            // List instances.
                            if (objects[i] is System.Windows.Documents.List)
                            {
                                richTextBox.Document.Blocks.Add(objects[i] as System.Windows.Documents.List);
                            }
                            if (objects[i] is System.Windows.Documents.Paragraph)
                            {
                                richTextBox.Document.Blocks.Add(objects[i] as System.Windows.Documents.Paragraph);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }

            /// <summary>
            /// Builds an image element for a URL and stores the URL in ToolTip, which the
            /// serialisers read back as the src. The URL must be a key in results, or the indexer
            /// throws KeyNotFoundException. When the fetch reported an error, no bitmap is decoded
            /// and the element keeps its default size.
            /// </summary>
            private static Image AddImage(String imgUrl, Dictionary<string, ImageResult> results)
            {
                var imageResult = results[imgUrl];
                var img = new Image();
                img.ToolTip = imgUrl;
                if (!imageResult.HasError)
                {
                    BitmapImage bi = new BitmapImage();
                    img.IsEnabled = true;
                    bi.BeginInit();
                    // OnLoad reads the whole stream during EndInit, so the MemoryStream can be
                    // disposed right afterwards.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    using (Stream ms = new MemoryStream(imageResult.Bytes))
                    {
                        bi.StreamSource = ms;
                        bi.EndInit();
                        bi.Freeze();
                    }
                    img.UriSource = imgUrl;
                    // Images larger than 200 in either dimension are shown at 30% of the bitmap
                    // size. Example: 1000x600 becomes 300x180, while 150x150 keeps its natural
                    // size.
                    if (bi.Height > 200 || bi.Width > 200)
                    {
                        img.Height = bi.Height * 0.3;
                        img.Width = bi.Width * 0.3;
                    }

                }
                img.Stretch = System.Windows.Media.Stretch.Uniform;
                return img;
            }





            /// <summary>
            /// Joins the HTML of each top-level block in order, and an empty document gives an
            /// empty string. On an exception it shows the full exception text and returns null.
            /// </summary>
            public string FlowDocumentToHtml(FlowDocument fd)
            {
                try
                {
                    string html = "";
                    foreach (Block bl in fd.Blocks)
                    {
                        html = BlockConvert(html, bl);
                    }
                    return html;
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.ToString());
                    return null;
                }

            }

            /// <summary>
            /// Appends one block's HTML to html and returns the result. A Paragraph goes through
            /// NewMethod1, a List is flattened by NewMethod into text and image entries, and any
            /// other block type adds nothing.
            /// </summary>
            static string BlockConvert(string html, Block block)
            {
                if (block is Paragraph)
                {
                    Paragraph paragraph = block as Paragraph;
                    html = NewMethod1(html, paragraph);
                }
                else if (block is System.Windows.Documents.List)
                {
                    System.Windows.Documents.List list = block as System.Windows.Documents.List;
                    List<HtmlDataType> htmlDataTypes = new List<HtmlDataType>();
                    List<List<HtmlDataType>> htmlDataTypess = new List<List<HtmlDataType>>();
                    List<HtmlDataType> tmpHtmlDataTypes = new List<HtmlDataType>();
                   NewMethod(block, htmlDataTypes);

                    // Groups neighbouring entries: a new group starts when the current group has
                    // no entry of the item's type. Example: Text a, Text b, Image x, Text c gives
                    // [a, b], [x], [c].
                    foreach (var item in htmlDataTypes)
                    {
                        if (!tmpHtmlDataTypes.Contains(o => o.Type == item.Type))
                        {
                            if (tmpHtmlDataTypes.IsEmptyAndGreaterThanZero())
                            {
                                htmlDataTypess.Add(tmpHtmlDataTypes);
                            }
                            // A fresh list is needed because the previous one now belongs to
                            // htmlDataTypess.
                            tmpHtmlDataTypes = new List<HtmlDataType>();
                            tmpHtmlDataTypes.Add(item);
                        }
                        else
                        {
                            tmpHtmlDataTypes.Add(item);
                        }
                    }
                    if (tmpHtmlDataTypes.IsEmptyAndGreaterThanZero())
                    {
                        htmlDataTypess.Add(tmpHtmlDataTypes);

                    }
                    if (htmlDataTypess.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in htmlDataTypess)
                        {
                            if (item.IsEmptyAndGreaterThanZero())
                            {
                                // A text group becomes one ul, or an ol when the marker is
                                // Decimal, with one li per entry. An image group is written as
                                // bare img tags outside any list, so an image in a list item
                                // splits the list in two. Nested lists use the outer list's tag.
                                if (item.FirstOrDefault().Type == HtmlType.Text)
                                {
                                    string ListTag = "ul";
                                    if (list.MarkerStyle == TextMarkerStyle.Decimal)
                                        ListTag = "ol";
                                    html += "<" + ListTag + ">";
                                    foreach (var tmp in item)
                                    {
                                        html += "<li>" + tmp.Text + "</li>";
                                    }
                                    html += "</" + ListTag + ">";
                                }
                                else
                                {
                                    foreach (var tmp in item)
                                    {
                                        html += tmp.Text;
                                    }
                                }
                            }

                        }
                    }
                }

                return html;
            }

            /// <summary>
            /// Serialises one Paragraph. Run text is HTML-encoded and collected, then written as a
            /// &lt;p&gt; when an image interrupts it or at the end. Inlines other than Run and
            /// InlineUIContainer, such as LineBreak or Bold, add nothing. Example: Run "a&lt;b",
            /// image x, Run "c" gives &lt;p&gt;a&amp;lt;b&lt;/p&gt;&lt;img src='x'
            /// &gt;&lt;p&gt;c&lt;/p&gt;.
            /// </summary>
            private static string NewMethod1(string html, Paragraph paragraph)
            {
                string tmp = string.Empty;
                foreach (Inline inline in paragraph.Inlines)
                {
                    if (inline is Run)
                    {
                        tmp = tmp + HttpUtility.HtmlEncode((inline as Run).Text);
                    }
                    else if (inline is InlineUIContainer)
                    {
                        // Whitespace-only text is not written, so an empty paragraph adds nothing.
                        if (!string.IsNullOrWhiteSpace(tmp))
                        {
                            html = html + "<p>" + tmp + "</p>";
                            tmp = string.Empty;
                        }
                        InlineUIContainer inlineUIContainer = (InlineUIContainer)inline;
                        if (inlineUIContainer.Child is Image)
                        {
                            // The URL comes from the ToolTip that AddImage set.
                            string imgUrl = ((Image)inlineUIContainer.Child).ToolTip.ToString();
                            html = html + "<img src='" + imgUrl + "' >";
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(tmp))
                {
                    html = html + "<p>" + tmp + "</p>";
                }
                return html;
            }

            /// <summary>
            /// Walks the items of a List depth-first. It adds one Text entry for each stretch of
            /// non-blank encoded text and one Image entry, holding a complete img tag, for each
            /// image. Text is split at images as in NewMethod1, and nested Lists recurse into the
            /// same collection.
            /// </summary>
            private static void NewMethod(Block block, List<HtmlDataType> htmlDataTypes)
            {
                System.Windows.Documents.List list = block as System.Windows.Documents.List;
                if (list.ListItems.Count > 0)
                {
                    foreach (var blocks in list.ListItems)
                    {
                        foreach (Block item_block in blocks.Blocks)
                        {
                            if (item_block is Paragraph)
                            {
                                Paragraph paragraph = item_block as Paragraph;
                                string tmp = string.Empty;
                                foreach (Inline inline in paragraph.Inlines)
                                {
                                    if (inline is Run)
                                    {
                                        tmp = tmp + HttpUtility.HtmlEncode((inline as Run).Text);
                                    }
                                    else if (inline is InlineUIContainer)
                                    {
                                        if (!string.IsNullOrWhiteSpace(tmp))
                                        {
                                            htmlDataTypes.Add(new HtmlDataType(tmp, HtmlType.Text));
                                            tmp = string.Empty;
                                        }
                                        InlineUIContainer inlineUIContainer = (InlineUIContainer)inline;
                                        if (inlineUIContainer.Child is Image)
                                        {
                                            string imgUrl = ((Image)inlineUIContainer.Child).ToolTip.ToString();
                                            htmlDataTypes.Add(new HtmlDataType("<img src='" + imgUrl + "' >", HtmlType.Image));
                                        }
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(tmp))
                                {
                                    htmlDataTypes.Add(new HtmlDataType(tmp, HtmlType.Text));
                                }
                            }
                            else if (item_block is System.Windows.Documents.List)
                            {
                                NewMethod(item_block, htmlDataTypes);
                            }
                        }


                    }


                }
            }



        }


        /// <summary>
        /// One piece of list content made by NewMethod: Text holds either encoded HTML text or a
        /// complete img tag, and Type says which.
        /// </summary>
        private class HtmlDataType
        {
            public string Text { get; private set; }
            public HtmlType Type { get; private set; }
            public HtmlDataType(string text, HtmlType type)
            {
                this.Text = text;
                this.Type = type;
            }
        }

        /// <summary>
        /// BlockConvert wraps Text entries in li tags and writes Image entries unchanged.
        /// </summary>
        public enum HtmlType
        {
            Text,
            Image

        }
    }





}
