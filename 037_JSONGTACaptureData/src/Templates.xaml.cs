/*
 * Edits a detail template in an HTML editor and forwards preview, save, default, add and delete
 * actions to TemplateViewModel. The constructor builds the view model from the add/edit flag, the
 * existing templates and the template being edited. AddButton then replaces the editor's toolbar
 * with fixed command groups plus one insert button per key from GetInsertButtonKey. An insert
 * button is disabled while the editor shows source. It inserts the view model's ImageHtml only
 * when the current Html does not already contain the bracketed key.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Editor;
using JSON.GTA.ControlLibrary.Editor.ViewModel;
using JSON.GTA.ControlLibrary.Editor.View;
using System;
using JSON.GTA.Entity;
using System.Text;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// 模板窗体
    /// </summary>
    public partial class Templates : BaseWindow
    {
        private JSON.GTA.Entity.OnlineShop _currentShop;
        private TemplateViewModel _templateViewModel;
        private string AddTemplateButtonFile = Path.Combine(AppUtility.ExecPath, "Capture", "CaptureXml", "AddTemplateButton.txt");

        #region ctor

        /// <summary>
        /// 模板编辑构造函数
        /// </summary>
        /// <param name="IsAdd">添加还是修改</param>
        /// <param name="listExistTemplates">模板集合</param>
        /// <param name="template">修改时的模板</param>
        public Templates(bool IsAdd, List<DetailTemplateEntity> listExistTemplates = null, DetailTemplateEntity template = null)
        {
            InitializeComponent();
            _currentShop = AppContext.CurrentShop;
            // The view model must exist before AddButton runs, because GetInsertButtonKey reads
            // its DetailsString.
            this.DataContext = _templateViewModel = new TemplateViewModel(IsAdd, listExistTemplates, template);
           
            AddButton();
        }
        #endregion

        #region 控件事件

        public void BtPre_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            // The preview is a complete XHTML page. The editor's content.css is linked through a
            // file URI built from the application folder, and the body is whatever
            // PreviewDetailHtml returns.
            sb.AppendLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            sb.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
            sb.AppendLine("<head>");
            sb.AppendLine(string.Format("<link rel='stylesheet' type='text/css' href='{0}' />", new Uri(System.IO.Path.Combine(AppUtility.ExecPath, "kindeditor\\themes\\default\\content.css")).AbsoluteUri));
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            sb.AppendLine(_templateViewModel.PreviewDetailHtml());
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
            // The preview window is owned by the window that hosts this one and is shown modally,
            // so this method returns only after it closes.
            Preview preveiw = new Preview(sb.ToString()){Owner=Window.GetWindow(this)};
            preveiw.ShowDialog();
        }

        public void BtSave_Click(object sender, RoutedEventArgs e)
        {
            // The window stays open when SaveAdd returns false, leaving the user's edits in place.
            if (_templateViewModel.SaveAdd())
            {

                Close();
            }
        }
        public void AddTemplate_Click(object sender, RoutedEventArgs e)
        {
            _templateViewModel.LoadAdd();
        }


        public void BtDefault_Click(object sender, RoutedEventArgs e)
        {
            _templateViewModel.SetDefault();
        }

        public void BtDelete_Click(object sender, RoutedEventArgs e)
        {
            // The window closes after Delete returns, whatever Delete did.
            _templateViewModel.Delete();
            Close();
        }
        #endregion

        #region add button

        /// <summary>
        /// 动态添加button
        /// </summary>
        public void AddButton()
        {
            List<string> buttonkeys = GetInsertButtonKey();
            // The capacity matches the key count, since one button is made per key.
            List<ButtonToolMenu> buttons = new List<ButtonToolMenu>(buttonkeys.Count);

            foreach (var key in buttonkeys)
            {
                // Each button uses the command name "InsertHtml", is labelled "插入" plus the key,
                // has no shortcut and shows the key in square brackets as its text: for a key K
                // the text is "[K]".
                ButtonToolMenu tool = new ButtonToolMenu("InsertHtml", key, "插入" + key, System.Windows.Forms.Keys.None, "[" + key + "]", ShowType.Text);
                tool.Executed += new EventHandler<ExecuteEventArgs>(InsertHtml_Executed);
                tool.CanExecuted += new EventHandler<CanExecuteEventArgs>(InsertHtml_CanExecuted);
                buttons.Add(tool);
            }
            KindEditorViewModel viewModel = this.editor.ViewModel;
            // Assigning ToolGroups replaces the whole toolbar, so only the commands listed here
            // appear, and the generated insert buttons form the last group.
            viewModel.ToolGroups = new ToolGroup[]{		
				new ToolGroup(
					editor.ViewModel.SourceCommand,
					editor.ViewModel.PreviewCommand,
                    editor.ViewModel.ClearHtmlCommand ,
					editor.ViewModel.SelectAllCommand,
					null,
					editor.ViewModel.UndoCommand,
					editor.ViewModel.RedoCommand),
				new ToolGroup(
					editor.ViewModel.BoldCommand,
					editor.ViewModel.ItalicCommand,
					editor.ViewModel.UnderlineCommand,
					editor.ViewModel.StrikeThroughCommand,
				    editor.ViewModel.SubscriptCommand,
					editor.ViewModel.SuperscriptCommand,
					null,
					editor.ViewModel.RemoveFormatCommand),
				new ToolGroup(
					editor.ViewModel.InsertOrderedListCommand,
					editor.ViewModel.InsertUnorderedListCommand,
					null,
					editor.ViewModel.IndentCommand,
					editor.ViewModel.OutdentCommand,
					null,
					editor.ViewModel.JustifyLeftCommand,
					editor.ViewModel.JustifyCenterCommand,
                    editor.ViewModel.JustifyRightCommand,
					editor.ViewModel.JustifyFullCommand,
					null,
					editor.ViewModel.QuickformatCommand),
				new ToolGroup(
					editor.ViewModel.TableCommand,
					editor.ViewModel.ImageCommand,
				    editor.ViewModel.LinkCommand,
					editor.ViewModel.UnlinkCommand,
					editor.ViewModel.HorizontalCommand,
					editor.ViewModel.TranslateCommand),
				new ToolGroup(
					editor.ViewModel.ParagraphCommand,
					editor.ViewModel.FontFamilyCommand,
					editor.ViewModel.FontSizeCommand,
					null,
					editor.ViewModel.ForeColorCommand,
					editor.ViewModel.BackColorCommand),
				new ToolGroup(buttons.ToArray())};
        }

        private void InsertHtml_CanExecuted(object sender, CanExecuteEventArgs e)
        {
            // Inserting is allowed only while the source-view command is unchecked.
            e.CanExecute = !this.editor.ViewModel.SourceCommand.IsChecked;
        }

        private void InsertHtml_Executed(object sender, ExecuteEventArgs e)
        {
            // With DetailsString "K" this looks for "[K]" in the current Html; if it is found, a
            // message is shown and nothing is inserted.
            if (_templateViewModel.Html.Contains("["+_templateViewModel.DetailsString+"]"))
            {
                MessageBoxHelper.ShowMessage("已添加了描述图片");
                return;
            }
            // The command name comes from the tool that fired, so the editor runs "InsertHtml"
            // with the HTML returned by ImageHtml.
            editor.ViewModel.ExecCommand(e.Owner.CommandName, _templateViewModel.ImageHtml());
        }


        /// <summary>
        /// 获取要添加的按钮
        /// </summary>
        public List<string> GetInsertButtonKey()
        {
            // The list holds a single key, DetailsString, so AddButton creates exactly one insert
            // button.
            List<string> insertButtons = new List<string>
            {
                _templateViewModel.DetailsString
               
            };
            return insertButtons;
        }

        #endregion
    }
}
