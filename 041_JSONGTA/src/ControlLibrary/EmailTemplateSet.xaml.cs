/*
 * Window for editing email templates held in the shared EmailTemplateBLL singleton, with a subject
 * box and an HTML editor. The constructor turns every parameter in SendEmailTask.AllParameters
 * into a display name for the Keys drop-down and into an InsertHtml toolbar button. That button
 * inserts the parameter's key into the HTML body, while InsertKey_Click puts the selected key into
 * the subject instead. New, save, reset and delete go straight to the singleton, and ShowDialog
 * can preselect a template by Guid before showing the window.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary.Editor;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ToolBar = JSON.GTA.ControlLibrary.Editor.ToolBar;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// EmailTemplateSet.xaml 的交互逻辑
    /// </summary>
    public partial class EmailTemplateSet : BaseWindow
    {
        /// <summary>
        /// 初始化邮件模板弹出窗口
        /// </summary>
        public EmailTemplateSet()
        {
            InitializeComponent();
            //初始化显示参数
            string[] keys = new string[SendEmailTask.AllParameters.Count];
            // The array is filled in the enumeration order of AllParameters, which also fixes the
            // order of the drop-down entries and the toolbar buttons.
            int i = 0;
            foreach (EmailParameters parameter in SendEmailTask.AllParameters)
            {
                keys[i] = parameter.GetDisplayName();
                i++;
            }
            this.Keys.ItemsSource = keys;
            List<ButtonToolMenu> toolMenus = new List<ButtonToolMenu>(keys.Length);
            foreach (string parameter in keys)
            {
                // Each button gets the command name InsertHtml, the display name, lang.Insert plus
                // the display name, no shortcut key, the parameter key looked up from the display
                // name, and ShowType.Text. Its two events are wired to the handlers below.
                ButtonToolMenu toolMenu = new ButtonToolMenu("InsertHtml", parameter, lang.Insert + parameter, System.Windows.Forms.Keys.None, SendEmailTask.GetParameterKey(parameter), ShowType.Text);

                toolMenu.Executed += InsertHtml_Executed;
                toolMenu.CanExecuted += InsertHtml_CanExecuted;
                toolMenus.Add(toolMenu);
            }
            // Replaces the editor's toolbar with six groups: five of built-in editor commands, and
            // a last group holding the parameter buttons built above.
            editor.ViewModel.ToolGroups = new ToolGroup[]{
                new ToolGroup(
                    editor.ViewModel.SourceCommand,
                    editor.ViewModel.PreviewCommand,
                    editor.ViewModel.ClearHtmlCommand,
                    editor.ViewModel.SelectAllCommand,
                    ToolBar.Current,
                    editor.ViewModel.UndoCommand,
                    editor.ViewModel.RedoCommand),
                new ToolGroup(
                    editor.ViewModel.BoldCommand,
                    editor.ViewModel.ItalicCommand,
                    editor.ViewModel.UnderlineCommand,
                    editor.ViewModel.StrikeThroughCommand,
                    editor.ViewModel.SubscriptCommand,
                    editor.ViewModel.SuperscriptCommand,
                    ToolBar.Current,
                    editor.ViewModel.RemoveFormatCommand),
                new ToolGroup(
                    editor.ViewModel.InsertOrderedListCommand,
                    editor.ViewModel.InsertUnorderedListCommand,
                    ToolBar.Current,
                    editor.ViewModel.IndentCommand,
                    editor.ViewModel.OutdentCommand,
                    ToolBar.Current,
                    editor.ViewModel.JustifyLeftCommand,
                    editor.ViewModel.JustifyCenterCommand,
                    editor.ViewModel.JustifyRightCommand,
                    editor.ViewModel.JustifyFullCommand,
                    ToolBar.Current,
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
                    ToolBar.Current,
                    editor.ViewModel.ForeColorCommand,
                    editor.ViewModel.BackColorCommand),
                new ToolGroup(toolMenus.ToArray()),
            };
            // Binds the window to the shared template singleton, so the same list and selection
            // are seen every time the window is opened.
            this.DataContext = EmailTemplateBLL.Instance;
        }

        /// <summary>
        /// 是否可插入html
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsertHtml_CanExecuted(object sender, JSON.GTA.ControlLibrary.Editor.CanExecuteEventArgs e)
        {
            // Parameter buttons are disabled while the editor's source command is checked.
            e.CanExecute = !editor.ViewModel.SourceCommand.IsChecked;
        }

        /// <summary>
        /// 插入html
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsertHtml_Executed(object sender, JSON.GTA.ControlLibrary.Editor.ExecuteEventArgs e)
        {
            // Passes the owning button's command name and the parameter key set in the constructor
            // to the editor, which performs the insertion.
            editor.ViewModel.ExecCommand(e.Owner.CommandName, e.Parameter);
        }

        /// <summary>
        /// 在主题中插入参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsertKey_Click(object sender, RoutedEventArgs e)
        {
            // The drop-down holds display names, so the key is looked up from the selected name
            // before insertion.
            string key = SendEmailTask.GetParameterKey((string)this.Keys.SelectedItem);
            StringBuilder sb = new StringBuilder();
            // The key replaces the current selection: text before SelectionStart is kept, the
            // selected span is dropped, and text after it is kept. For "Dear X!" with X selected
            // (start 5, length 1) and a six-character key, the result is "Dear " + key + "!" and
            // the caret moves to 5 + 6 = 11.
            int index = this.subject.SelectionStart;
            if (this.subject.SelectionStart > 0)
            {
                sb.Append(this.subject.Text.Substring(0, index));
            }
            sb.Append(key);
            if (index + this.subject.SelectionLength < this.subject.Text.Length)
            {
                sb.Append(this.subject.Text.Substring(index + this.subject.SelectionLength));
            }
            this.subject.Text = sb.ToString();
            // Focus is restored before the caret is moved, and the caret is placed just after the
            // inserted key.
            this.subject.Focus();
            this.subject.SelectionStart = index + key.Length;
        }

        /// <summary>
        /// 下拉列表框选中后使文本框获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Keys_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.subject.Focus();
        }

        /// <summary>
        /// 新建按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void New_Click(object sender, RoutedEventArgs e)
        {
            // Yes saves first and abandons the new item if saving fails. No starts a new template
            // without saving. A result with no value does nothing.
            bool? result = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmIsSave, this);
            if (result.HasValue)
            {
                if (result.Value)
                {
                    if (!EmailTemplateBLL.Instance.Save())
                    {
                        return;
                    }
                }
                EmailTemplateBLL.Instance.New();
            }
        }

        /// <summary>
        /// 保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (EmailTemplateBLL.Instance.Save())
            {
                MessageBoxHelper.ShowMessage(lang.SaveSuccess);
            }
        }

        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            EmailTemplateBLL.Instance.Reset();
        }

        /// <summary>
        /// 删除按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            EmailTemplateBLL.Instance.Delete();
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        /// <param name="value">选中的模板</param>
        /// <param name="owner">父窗体</param>
        public static void ShowDialog(EmailTemplate value, Window owner)
        {
            // The window is built before the selection changes. The match is made by Guid, so the
            // selected item is the singleton's own instance rather than the passed object.
            var window = new EmailTemplateSet();
            window.Owner = owner;
            if (value != null)
            {
                // If no item has that Guid, FirstOrDefault yields null and the selection is
                // cleared. A null value leaves the previous selection unchanged.
                EmailTemplateBLL.Instance.SelectedItem = EmailTemplateBLL.Instance.Items.FirstOrDefault(tmp => tmp.Guid == value.Guid);
            }
            window.ShowDialog();
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
