/*
 * Drives an editable browser document as a rich-text editor. The constructor builds every toolbar
 * command, groups them for display and loads a blank page whose body is contenteditable. Document
 * commands run through ExecCommand, which either pastes HTML into the selection or calls the
 * document's execCommand. OnDocumentChanged then refreshes the toggle states and raises
 * HtmlChanged when the markup differs from _html. Source mode swaps the browser for the owner's
 * sourceText box and disables every document command. Table, image and link dialogs build HTML and
 * insert it the same way, while module insertion, translation and bank images go to the host
 * through events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using JSON.GTA.Entity;
using mshtml;

namespace JSON.GTA.ControlLibrary.Editor.ViewModel
{
    /// <summary>
    /// KindEditor 的视图模型：浏览器中的文档处于可编辑状态，工具栏的各命令按文档命令（execCommand）执行；
    /// 源码模式下编辑的是 HTML 文本。插入模块、本地商品、翻译等由宿主处理的操作以事件交给宿主。
    /// </summary>
    public class KindEditorViewModel : PropertyChangedObject
    {
        /// <summary>
        /// _owner supplies the sourceText box and windowsFormsHost that source mode shows and
        /// hides.
        /// </summary>
        private readonly KindEditor _owner;
        private readonly WebBrowser _browser;
        /// <summary>
        /// Last known HTML. It holds a value set before the page loads, and it is the baseline
        /// OnDocumentChanged compares against to decide whether HtmlChanged fires.
        /// </summary>
        private string _html = string.Empty;
        /// <summary>
        /// Set only in Browser_DocumentCompleted. Until then Body is null, QueryCommandState
        /// returns false and Html falls back to _html.
        /// </summary>
        private bool _isLoaded;
        private ITool[] _toolGroups;

        public KindEditorViewModel(KindEditor owner, WebBrowser browser)
        {
            _owner = owner;
            _browser = browser;
            // The image dialog allows local images unless the host sets this to false.
            CanLocalImage = true;

            // Source gets its own handler rather than a document command, because it switches the
            // view instead of editing the document.
            SourceCommand = Toggle("Source", "源代码");
            SourceCommand.Executed += Source_Executed;
            PreviewCommand = Button("Preview", "预览", Preview_Executed);
            // Clearing goes through the Html setter, so it works in both the browser and source
            // modes.
            ClearHtmlCommand = Button("ClearHtml", "清空", (s, e) => Html = string.Empty);
            SelectAllCommand = DocumentButton("SelectAll", "全选");
            UndoCommand = DocumentButton("Undo", "后退");
            RedoCommand = DocumentButton("Redo", "前进");
            BoldCommand = DocumentToggle("Bold", "粗体");
            ItalicCommand = DocumentToggle("Italic", "斜体");
            UnderlineCommand = DocumentToggle("Underline", "下划线");
            StrikeThroughCommand = DocumentToggle("StrikeThrough", "删除线");
            SubscriptCommand = DocumentToggle("Subscript", "下标");
            SuperscriptCommand = DocumentToggle("Superscript", "上标");
            RemoveFormatCommand = DocumentButton("RemoveFormat", "删除格式");
            InsertOrderedListCommand = DocumentToggle("InsertOrderedList", "编号");
            InsertUnorderedListCommand = DocumentToggle("InsertUnorderedList", "项目符号");
            IndentCommand = DocumentButton("Indent", "增加缩进");
            OutdentCommand = DocumentButton("Outdent", "减少缩进");
            JustifyLeftCommand = DocumentToggle("JustifyLeft", "左对齐");
            JustifyCenterCommand = DocumentToggle("JustifyCenter", "居中");
            JustifyRightCommand = DocumentToggle("JustifyRight", "右对齐");
            JustifyFullCommand = DocumentToggle("JustifyFull", "两端对齐");
            QuickformatCommand = Button("Quickformat", "一键排版", Quickformat_Executed);
            TableCommand = Button("Table", "表格", Table_Executed);
            ImageCommand = Button("Image", "图片", Image_Executed);
            LinkCommand = Button("Link", "超级链接", Link_Executed);
            UnlinkCommand = DocumentButton("Unlink", "取消超级链接");
            HorizontalCommand = DocumentButton("InsertHorizontalRule", "插入横线");
            TranslateCommand = Button("Translate", "翻译", (s, e) => Raise(Translate));
            // Option values are block tags passed to FormatBlock; for example, choosing 标题 2 runs
            // FormatBlock with "<h2>".
            ParagraphCommand = DocumentDropDown("FormatBlock", "段落",
                Options("段落", "<p>", "标题 1", "<h1>", "标题 2", "<h2>", "标题 3", "<h3>", "标题 4", "<h4>"));
            FontFamilyCommand = DocumentDropDown("FontName", "字体",
                Options("宋体", "宋体", "微软雅黑", "微软雅黑", "黑体", "黑体", "Arial", "Arial", "Times New Roman", "Times New Roman", "Verdana", "Verdana"));
            // Values 1 to 7 are the size levels FontSize takes, and the px labels are only display
            // text; for example, 14px sends 4.
            FontSizeCommand = DocumentDropDown("FontSize", "文字大小",
                Options("9px", 1, "10px", 2, "12px", 3, "14px", 4, "18px", 5, "24px", 6, "32px", 7));
            ForeColorCommand = DocumentDropDown("ForeColor", "文字颜色", Colors());
            BackColorCommand = DocumentDropDown("BackColor", "文字背景", Colors());

            // Each null inside a ToolGroup becomes a separator. The last group's tools are not
            // kept in properties and reach the host through InsertFromHost, TemplateToolMenu or
            // TranslateImages_Executed.
            ToolGroups = new ITool[]
            {
                new ToolGroup(SourceCommand, PreviewCommand, ClearHtmlCommand, SelectAllCommand, null, UndoCommand, RedoCommand),
                new ToolGroup(BoldCommand, ItalicCommand, UnderlineCommand, StrikeThroughCommand, SubscriptCommand, SuperscriptCommand, null, RemoveFormatCommand),
                new ToolGroup(InsertOrderedListCommand, InsertUnorderedListCommand, null, IndentCommand, OutdentCommand, null,
                    JustifyLeftCommand, JustifyCenterCommand, JustifyRightCommand, JustifyFullCommand, null, QuickformatCommand),
                new ToolGroup(TableCommand, ImageCommand, LinkCommand, UnlinkCommand, HorizontalCommand, TranslateCommand),
                new ToolGroup(ParagraphCommand, FontFamilyCommand, FontSizeCommand, null, ForeColorCommand, BackColorCommand),
                new ToolGroup(Button("InsertWedget", "插入模块", (s, e) => InsertFromHost(_insertWedget)),
                    Button("InsertLocalWedget", "插入本地模块", (s, e) => InsertFromHost(_insertLocalWedget)),
                    Button("InsertLocalWedgetNew", "插入本地模块(新)", (s, e) => InsertFromHost(_insertLocalWedgetNew)),
                    new TemplateToolMenu("InsertLocalProduct", "insertLocalProductTemplate"),
                    Button("TranslateImages", "翻译图片", TranslateImages_Executed)),
            };

            // The handler is subscribed before DocumentText is assigned, so the completion of this
            // first load is observed. The X-UA-Compatible meta asks the browser control for its
            // newest document mode.
            _browser.DocumentCompleted += Browser_DocumentCompleted;
            _browser.DocumentText = "<html><head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"/></head><body contenteditable=\"true\"></body></html>";
        }

        #region 命令

        public ToggleButtonToolMenu SourceCommand { get; private set; }
        public IToolMenu PreviewCommand { get; private set; }
        public IToolMenu ClearHtmlCommand { get; private set; }
        public IToolMenu SelectAllCommand { get; private set; }
        public IToolMenu UndoCommand { get; private set; }
        public IToolMenu RedoCommand { get; private set; }
        public IToolMenu BoldCommand { get; private set; }
        public IToolMenu ItalicCommand { get; private set; }
        public IToolMenu UnderlineCommand { get; private set; }
        public IToolMenu StrikeThroughCommand { get; private set; }
        public IToolMenu SubscriptCommand { get; private set; }
        public IToolMenu SuperscriptCommand { get; private set; }
        public IToolMenu RemoveFormatCommand { get; private set; }
        public IToolMenu InsertOrderedListCommand { get; private set; }
        public IToolMenu InsertUnorderedListCommand { get; private set; }
        public IToolMenu IndentCommand { get; private set; }
        public IToolMenu OutdentCommand { get; private set; }
        public IToolMenu JustifyLeftCommand { get; private set; }
        public IToolMenu JustifyCenterCommand { get; private set; }
        public IToolMenu JustifyRightCommand { get; private set; }
        public IToolMenu JustifyFullCommand { get; private set; }
        public IToolMenu QuickformatCommand { get; private set; }
        public IToolMenu TableCommand { get; private set; }
        public IToolMenu ImageCommand { get; private set; }
        public IToolMenu LinkCommand { get; private set; }
        public IToolMenu UnlinkCommand { get; private set; }
        public IToolMenu HorizontalCommand { get; private set; }
        public IToolMenu TranslateCommand { get; private set; }
        public IToolMenu ParagraphCommand { get; private set; }
        public IToolMenu FontFamilyCommand { get; private set; }
        public IToolMenu FontSizeCommand { get; private set; }
        public IToolMenu ForeColorCommand { get; private set; }
        public IToolMenu BackColorCommand { get; private set; }

        /// <summary>
        /// 工具栏（一组一行，组内的 null 为分隔符）
        /// </summary>
        public ITool[] ToolGroups
        {
            get { return _toolGroups; }
            set
            {
                // This is a reference comparison, so PropertyChanged is raised only when a
                // different array is assigned.
                if (_toolGroups != value)
                {
                    _toolGroups = value;
                    OnPropertyChanged("ToolGroups");
                }
            }
        }

        #endregion

        #region 属性与事件

        /// <summary>
        /// 插入的本地图片是否先上传（由宿主在 SelectOnlineBankImage 等事件中处理）
        /// </summary>
        public bool ImgIsUploadByOss { get; set; }

        /// <summary>
        /// 图片对话框是否可选本地图片
        /// </summary>
        public bool CanLocalImage { get; set; }

        /// <summary>
        /// 编辑的 HTML
        /// </summary>
        public string Html
        {
            get
            {
                // In source mode the text box holds the copy being edited, so it takes precedence
                // over the browser body.
                if (SourceCommand.IsChecked)
                {
                    return _owner.sourceText.Text;
                }
                var body = Body;
                // Before the page loads there is no body, so the cached _html is returned.
                return body != null ? body.InnerHtml ?? string.Empty : _html;
            }
            set
            {
                // _html is updated first, so OnDocumentChanged compares later user edits against
                // this value.
                _html = value ?? string.Empty;
                if (SourceCommand.IsChecked)
                {
                    _owner.sourceText.Text = _html;
                }
                else if (Body != null)
                {
                    // Before load only _html is kept; Browser_DocumentCompleted writes it into the
                    // body once the page is ready.
                    Body.InnerHtml = _html;
                }
                OnPropertyChanged("Html");
            }
        }

        /// <summary>
        /// 用户编辑改变了 HTML
        /// </summary>
        public event EventHandler HtmlChanged;

        public event EventHandler Translate;

        public event EventHandler TranslateImages;

        public event EventHandler<ImageUriEventArgs> TranslateImage;

        public event EventHandler<SelectImageUriEventArgs> SelectOnlineBankImage;

        /// <summary>
        /// The insertion events keep their handlers in private fields so that the toolbar lambdas
        /// can pass the delegate itself to InsertFromHost.
        /// </summary>
        private EventHandler<InsetHtmlEventArgs> _insertWedget;
        private EventHandler<InsetHtmlEventArgs> _insertLocalWedget;
        private EventHandler<InsetHtmlEventArgs> _insertLocalWedgetNew;
        private EventHandler<InsetHtmlEventArgs> _insertLocalProduct;

        public event EventHandler<InsetHtmlEventArgs> InsertWedget
        {
            add { _insertWedget += value; }
            remove { _insertWedget -= value; }
        }

        public event EventHandler<InsetHtmlEventArgs> InsertLocalWedget
        {
            add { _insertLocalWedget += value; }
            remove { _insertLocalWedget -= value; }
        }

        public event EventHandler<InsetHtmlEventArgs> InsertLocalWedgetNew
        {
            add { _insertLocalWedgetNew += value; }
            remove { _insertLocalWedgetNew -= value; }
        }

        public event EventHandler<InsetHtmlEventArgs> InsertLocalProduct
        {
            add { _insertLocalProduct += value; }
            remove { _insertLocalProduct -= value; }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 执行文档命令；InsertHtml 在光标处插入 HTML
        /// </summary>
        public void ExecCommand(string commandName, object value)
        {
            var document = _browser.Document;
            // Nothing runs before a document exists or in source mode, where the browser is
            // hidden.
            if (document == null || SourceCommand.IsChecked)
            {
                return;
            }
            if (commandName == "InsertHtml")
            {
                // InsertHtml is handled here rather than by execCommand. The HTML replaces the
                // current selection or, when there is no selection range, is appended to the end
                // of the body.
                var range = SelectionRange;
                if (range != null)
                {
                    range.pasteHTML(value as string ?? string.Empty);
                }
                else if (Body != null)
                {
                    Body.InnerHtml += value as string;
                }
            }
            else
            {
                document.ExecCommand(commandName, false, value);
            }
            // Every path that reaches this line refreshes the toggles and reports changed HTML
            // after the edit.
            OnDocumentChanged();
        }

        /// <summary>
        /// 在光标处插入 HTML
        /// </summary>
        public void AddHtml(string html)
        {
            ExecCommand("InsertHtml", html);
        }

        /// <summary>
        /// 选择模板插入（由宿主的 InsertWedget 给出模板内容）
        /// </summary>
        public void SelectTemplate()
        {
            InsertFromHost(_insertWedget);
        }

        /// <summary>
        /// 插入本地商品：宿主给出要插入的 HTML，没有宿主时取消
        /// </summary>
        public void localProductNew_Executed(object sender, InsetHtmlEventArgs e)
        {
            // Forwards the args to the InsertLocalProduct handlers and inserts nothing itself.
            // With no handler, the args are marked cancelled.
            if (_insertLocalProduct != null)
            {
                _insertLocalProduct(this, e);
            }
            else
            {
                e.IsCancel = true;
            }
        }

        #endregion

        #region 私有

        private HtmlElement Body
        {
            get { return _isLoaded && _browser.Document != null ? _browser.Document.Body : null; }
        }

        private IHTMLTxtRange SelectionRange
        {
            get
            {
                try
                {
                    // The selection is read from the DOM document by late binding. Any failure,
                    // including a missing document, gives null, and callers then append to the
                    // body or treat the selection as empty.
                    return ((dynamic)_browser.Document.DomDocument).selection.createRange() as IHTMLTxtRange;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Runs when the page is ready. It marks the editor loaded, writes the HTML cached while
        /// loading into the body, and hooks mouse-up, losing focus and key-up so that user edits
        /// reach OnDocumentChanged.
        /// </summary>
        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            _isLoaded = true;
            Body.InnerHtml = _html;
            _browser.Document.MouseUp += (s, args) => OnDocumentChanged();
            _browser.Document.LosingFocus += (s, args) => OnDocumentChanged();
            _browser.Document.Body.KeyUp += (s, args) => OnDocumentChanged();
        }

        /// <summary>
        /// 编辑后：刷新各开关按钮的状态，HTML 有变化时通知宿主
        /// </summary>
        private void OnDocumentChanged()
        {
            // Only tools implementing IToolMenuQuery refresh here; the document toggles get their
            // Query handler in DocumentToggle.
            foreach (var query in AllTools().OfType<IToolMenuQuery>())
            {
                query.OnQuery();
            }
            // Html is read after the refresh. For example, typing a letter makes the body's
            // InnerHtml differ from _html, so _html is updated and HtmlChanged fires once, while a
            // click that changes nothing fires no event.
            var html = Html;
            if (html != _html)
            {
                _html = html;
                Raise(HtmlChanged);
            }
        }

        /// <summary>
        /// Flattens ToolGroups one level, yielding the members of each ToolGroup (separators
        /// included) and any tool placed directly; callers filter the result by type.
        /// </summary>
        private IEnumerable<ITool> AllTools()
        {
            foreach (var tool in ToolGroups ?? new ITool[0])
            {
                var group = tool as ToolGroup;
                if (group != null)
                {
                    foreach (var item in group.Tools)
                    {
                        yield return item;
                    }
                }
                else
                {
                    yield return tool;
                }
            }
        }

        /// <summary>
        /// Invokes the handler with empty args only when it has subscribers.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The host fills InsetHtml. Nothing is inserted when no handler is attached, the host
        /// cancels, or the HTML is null or empty.
        /// </summary>
        private void InsertFromHost(EventHandler<InsetHtmlEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            var e = new InsetHtmlEventArgs();
            handler(this, e);
            if (!e.IsCancel && !string.IsNullOrEmpty(e.InsetHtml))
            {
                ExecCommand("InsertHtml", e.InsetHtml);
            }
        }

        private void Source_Executed(object sender, ExecuteEventArgs e)
        {
            // Html is copied into the text box before IsChecked changes, because the getter reads
            // the browser only while source mode is off.
            if (!SourceCommand.IsChecked)
            {
                _owner.sourceText.Text = Html;
                SourceCommand.IsChecked = true;
                _owner.sourceText.Visibility = Visibility.Visible;
                _owner.windowsFormsHost.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The text is read before IsChecked clears, then written into the body once the
                // browser view is back.
                var html = _owner.sourceText.Text;
                SourceCommand.IsChecked = false;
                _owner.sourceText.Visibility = Visibility.Collapsed;
                _owner.windowsFormsHost.Visibility = Visibility.Visible;
                if (Body != null)
                {
                    Body.InnerHtml = html;
                }
            }
            // Document_CanExecuted depends on IsChecked, so every menu is told to re-evaluate
            // whether it can run.
            foreach (var menu in AllTools().OfType<IToolMenu>())
            {
                menu.OnCanExecuteChanged();
            }
            // Refreshes the toggle states and raises HtmlChanged if the switch changed the markup.
            OnDocumentChanged();
        }

        private void Preview_Executed(object sender, ExecuteEventArgs e)
        {
            // The preview is a fixed file in the temp folder, overwritten each time. It is wrapped
            // with a UTF-8 charset matching the encoding used to write it.
            var file = Path.Combine(Path.GetTempPath(), "kindeditor-preview.html");
            File.WriteAllText(file, "<html><head><meta charset=\"utf-8\"/></head><body>" + Html + "</body></html>", Encoding.UTF8);
            ProcessHelper.OpenFile(file);
        }

        /// <summary>
        /// 一键排版：去掉全文的文字格式
        /// </summary>
        private void Quickformat_Executed(object sender, ExecuteEventArgs e)
        {
            // Both commands go through ExecCommand, so in source mode neither does anything, and
            // each one separately calls OnDocumentChanged.
            ExecCommand("SelectAll", null);
            ExecCommand("RemoveFormat", null);
        }

        private void Table_Executed(object sender, ExecuteEventArgs e)
        {
            var range = SelectionRange;
            var selection = range != null ? new SelectionHelper(range) : null;
            // The dialog's flag is true when there is no selection range or the selection is not
            // inside a table.
            var window = new View.Table(selection == null || !selection.HasTable) { Owner = Window.GetWindow(_owner) };
            if (window.ShowDialog() == true)
            {
                var table = window.ViewModel;
                var html = new StringBuilder();
                // The border colour is written as six hex digits; for example, R=255, G=0, B=128
                // gives #FF0080. The width carries its chosen unit, while the height is always in
                // px.
                html.AppendFormat("<table border=\"{0}\" style=\"border-collapse:collapse;border-color:#{1:X2}{2:X2}{3:X2};", table.BorderWidth, table.BorderColor.R, table.BorderColor.G, table.BorderColor.B);
                if (table.Width.HasValue)
                {
                    html.AppendFormat("width:{0}{1};", table.Width, table.WidthUnit);
                }
                if (table.Height.HasValue)
                {
                    html.AppendFormat("height:{0}px;", table.Height);
                }
                html.Append("\">");
                // Every cell holds a non-breaking space; for example, 2 rows by 3 columns yields 6
                // cells.
                for (int row = 0; row < table.Rows; row++)
                {
                    html.Append("<tr>");
                    for (int col = 0; col < table.Cols; col++)
                    {
                        html.Append("<td>&nbsp;</td>");
                    }
                    html.Append("</tr>");
                }
                html.Append("</table>");
                ExecCommand("InsertHtml", html.ToString());
            }
        }

        private void Image_Executed(object sender, ExecuteEventArgs e)
        {
            var selected = new List<IHTMLImgElement>();
            var range = SelectionRange;
            if (range != null)
            {
                // Only an image that is the selection's parent element is passed to the dialog for
                // editing; otherwise the dialog gets an empty array.
                var img = range.parentElement() as IHTMLImgElement;
                if (img != null)
                {
                    selected.Add(img);
                }
            }
            var window = new View.Image(selected.ToArray()) { Owner = Window.GetWindow(_owner), CanLocalImage = CanLocalImage };
            window.SelectImage += ImageWindow_SelectImage;
            if (window.ShowDialog() == true)
            {
                // All images the dialog returns are joined into one HTML string and inserted in a
                // single paste.
                ExecCommand("InsertHtml", string.Concat(window.GetImages().Select(image => image.ToHtml())));
            }
        }

        private void ImageWindow_SelectImage(object sender, SelectImageUriEventArgs e)
        {
            IEnumerable<Uri> images;
            // Local and online picks use SelectImageHelper, and a false result cancels. Every
            // other type goes to SelectOnlineBankImage, or is cancelled when the host has no
            // handler.
            switch (e.Type)
            {
                case SelectImageType.Local:
                    e.Cancel = !SelectImageHelper.SelectLocalImages(out images);
                    e.Images = images;
                    break;
                case SelectImageType.Online:
                    e.Cancel = !SelectImageHelper.SelectOnlineImages(out images);
                    e.Images = images;
                    break;
                default:
                    if (SelectOnlineBankImage != null)
                    {
                        SelectOnlineBankImage(this, e);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                    break;
            }
        }

        private void Link_Executed(object sender, ExecuteEventArgs e)
        {
            var range = SelectionRange;
            var selection = range != null ? new SelectionHelper(range) : null;
            // An existing link under the selection is edited in place rather than replaced.
            var anchor = selection != null && selection.HasLink ? selection.AElement : null;
            var window = new View.Link { Owner = Window.GetWindow(_owner) };
            if (anchor != null)
            {
                window.Uri = anchor.href;
                window.IsNewWindow = anchor.target == "_blank";
            }
            else if (range != null)
            {
                // With no link, the selected text is offered as the link text.
                window.Prompt = range.text;
            }
            if (window.ShowDialog() == true)
            {
                if (anchor != null)
                {
                    // The anchor is changed directly through the DOM rather than ExecCommand, so
                    // OnDocumentChanged is called here to report the edit.
                    anchor.href = window.Uri;
                    anchor.target = window.IsNewWindow ? "_blank" : string.Empty;
                    OnDocumentChanged();
                }
                else
                {
                    // The address and text of a new link are HTML-encoded, and the text falls back
                    // to the address when the prompt is empty.
                    ExecCommand("InsertHtml", string.Format("<a href=\"{0}\"{1}>{2}</a>",
                        System.Web.HttpUtility.HtmlAttributeEncode(window.Uri),
                        window.IsNewWindow ? " target=\"_blank\"" : string.Empty,
                        System.Web.HttpUtility.HtmlEncode(string.IsNullOrEmpty(window.Prompt) ? window.Uri : window.Prompt)));
                }
            }
        }

        /// <summary>
        /// 选中一张图片时翻译这张图片，否则翻译全部图片
        /// </summary>
        private void TranslateImages_Executed(object sender, ExecuteEventArgs e)
        {
            var range = SelectionRange;
            var img = range != null ? range.parentElement() as IHTMLImgElement : null;
            // Translating a single image needs both a selected image and a TranslateImage handler;
            // otherwise the TranslateImages event is raised.
            if (img != null && TranslateImage != null)
            {
                TranslateImage(this, new ImageUriEventArgs(new Uri(img.src)));
            }
            else
            {
                Raise(TranslateImages);
            }
        }

        /// <summary>
        /// Creates a button for the command name and label, with executed attached to its Executed
        /// event.
        /// </summary>
        private ButtonToolMenu Button(string commandName, string name, EventHandler<ExecuteEventArgs> executed)
        {
            var menu = new ButtonToolMenu(commandName, name, name);
            menu.Executed += executed;
            return menu;
        }

        private ToggleButtonToolMenu Toggle(string commandName, string name)
        {
            return new ToggleButtonToolMenu(commandName, name, name);
        }

        /// <summary>
        /// Document buttons pass their parameter to ExecCommand under the same command name and are
        /// disabled in source mode.
        /// </summary>
        private ButtonToolMenu DocumentButton(string commandName, string name)
        {
            var menu = Button(commandName, name, (s, e) => ExecCommand(commandName, e.Parameter));
            menu.CanExecuted += Document_CanExecuted;
            return menu;
        }

        /// <summary>
        /// Toggles add a Query handler so that OnDocumentChanged can set their state from
        /// queryCommandState.
        /// </summary>
        private ToggleButtonToolMenu DocumentToggle(string commandName, string name)
        {
            var menu = Toggle(commandName, name);
            menu.Executed += (s, e) => ExecCommand(commandName, e.Parameter);
            menu.CanExecuted += Document_CanExecuted;
            menu.Query += (s, e) => e.Value = QueryCommandState(commandName);
            return menu;
        }

        private DropDownButtonToolMenu DocumentDropDown(string commandName, string name, ToolMenuOption[] options)
        {
            var menu = new DropDownButtonToolMenu(commandName, name, name, Keys.None, options);
            // The value comes from the clicked option, otherwise the selected option, otherwise
            // the default option; if all three are null, the command runs with null.
            menu.Executed += (s, e) => ExecCommand(commandName, (e.Parameter as ToolMenuOption ?? menu.SelectedOption ?? menu.DefaultOption)?.Value);
            menu.CanExecuted += Document_CanExecuted;
            return menu;
        }

        private void Document_CanExecuted(object sender, CanExecuteEventArgs e)
        {
            e.CanExecute = !SourceCommand.IsChecked;
        }

        /// <summary>
        /// Returns false before load or if the query throws.
        /// </summary>
        private bool QueryCommandState(string commandName)
        {
            try
            {
                return _isLoaded && (bool)((dynamic)_browser.Document.DomDocument).queryCommandState(commandName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads alternating name and value items. An odd trailing item is dropped; for example, 5
        /// items give 2 options.
        /// </summary>
        private static ToolMenuOption[] Options(params object[] nameValues)
        {
            var options = new ToolMenuOption[nameValues.Length / 2];
            for (int i = 0; i < options.Length; i++)
            {
                options[i] = new ToolMenuOption((string)nameValues[i * 2], nameValues[i * 2 + 1]);
            }
            return options;
        }

        /// <summary>
        /// Used by both the text and background colour menus; each call builds a new array of nine
        /// options.
        /// </summary>
        private static ToolMenuOption[] Colors()
        {
            return Options("黑色", "#000000", "红色", "#FF0000", "橙色", "#FF9900", "黄色", "#FFFF00", "绿色", "#00FF00",
                "蓝色", "#0000FF", "紫色", "#800080", "灰色", "#808080", "白色", "#FFFFFF");
        }

        /// <summary>
        /// 以控件资源中的模板显示的菜单项
        /// </summary>
        private class TemplateToolMenu : ButtonToolMenu
        {
            private readonly string _dataTemplateKey;

            public TemplateToolMenu(string commandName, string dataTemplateKey)
                : base(commandName)
            {
                _dataTemplateKey = dataTemplateKey;
            }

            /// <summary>
            /// Returns the key given at construction (for example, insertLocalProductTemplate for
            /// the local product tool) in place of the base class's key.
            /// </summary>
            public override string DataTemplateKey
            {
                get { return _dataTemplateKey; }
            }
        }

        #endregion
    }
}
