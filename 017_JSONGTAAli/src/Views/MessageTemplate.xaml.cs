/*
 * Hosts a message template editor for the current shop, pointed at that shop's Config\Message
 * folder, and coordinates saving, uploading and closing around it. Both the save-and-close button
 * and the window's Closing event send pending edits to templateEdit.Save through
 * ThreadProxy.Execute. SaveCloseCallbck then closes the window and passes the result to the
 * caller's callback. Uploading opens a modal dialog and then reloads the editor's items.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Ali.Views.Message;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MessageTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class MessageTemplate : BaseWindow
    {
        #region 变量

        /// <summary>
        /// Caller-supplied callback, run after a successful save-close and when the window closes
        /// with no pending edits.
        /// </summary>
        private Action<ThreadProxyCallbackResult> CloseFunc;

        #endregion

        #region 构造函数

        public MessageTemplate(Action<ThreadProxyCallbackResult> func)
        {
            InitializeComponent();
            CloseFunc = func;
            // GetSavePath throws when there is no current shop, so shop lookup and button wiring
            // are skipped in the designer.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                templateEdit.SavePath = GetSavePath(AppContext.CurrentShop);

                templateEdit.UploadClick += TemplateEdit_UploadClick;
                templateEdit.SaveCloseClick += TemplateEdit_SaveCloseClick;

            }
            this.Closing += MessageTemplate_Closing;
        }

        private void TemplateEdit_SaveCloseClick(object sender, EventArgs e)
        {
            if (templateEdit.CurrentItem != null && templateEdit.CurrentItem.IsUpdated)
            {
                // If validation reports any error text, nothing is saved and the window stays
                // open.
                if (string.IsNullOrWhiteSpace((templateEdit.CurrentItem.Value as IDataErrorInfo).Error))
                {
                    // The window is not closed here; SaveCloseCallbck closes it once the save
                    // finishes without error.
                    ThreadProxy.Execute(templateEdit.Save, templateEdit.CurrentItem, SaveCloseCallbck);
                }
                return;
            }
            this.Close();
        }

        private void SaveCloseCallbck(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                // On a failed save, the error is shown and the window is kept open.
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }
            this.Close();
            if (CloseFunc != null)
            {
                CloseFunc(e);
            }
        }

        private void MessageTemplate_Closing(object sender, CancelEventArgs e)
        {
            if (templateEdit.CurrentItem != null && templateEdit.CurrentItem.IsUpdated)
            {
                // Yes starts the save; any other answer cancels the close so the edits are not
                // lost.
                if (MessageBoxHelper.Confirm("是否保存所有修改项？") == true)
                {
                    ThreadProxy.Execute(templateEdit.Save, templateEdit.CurrentItem, SaveCloseCallbck);
                }
                else
                {
                    e.Cancel = true;
                }
                return;
            }
            CloseFunc(new ThreadProxyCallbackResult("", true));
        }


        #endregion

        #region 上传模版

        private void TemplateEdit_UploadClick(object sender, EventArgs e)
        {
            // When templateEdit.IsUpLoad is false, the user must confirm that edits are saved
            // before the upload dialog opens.
            if (templateEdit.IsUpLoad || MessageBoxHelper.ConfirmYesNo("上传之前请先确定修改过的模版是否已保存"))
            {
                UploadMessageTemplate window = new UploadMessageTemplate(templateEdit.SavePath);
                window.ShowDialog();
                // ShowDialog blocks until the dialog closes, so the items reload only after the
                // upload.
                ThreadProxy.Execute(TemplateEdit.LoadItemsSource, templateEdit.LoadCallback);
            }
        }

        #endregion


        #region 公共方法

        public static string GetSavePath(JSON.GTA.Entity.OnlineShop currentShop)
        {
            if (currentShop == null) { throw new ArgumentNullException("currentShop"); }
            // For example, a PlatformPath of Shop gives Shop\Config\Message.
            return System.IO.Path.Combine(currentShop.PlatformPath, "Config", "Message");
        }

        #endregion

        #region 事件

        /// <summary>
        /// 插入关键字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Insert_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The key replaces the selected text in the originating TextBox, or is inserted at the
            // caret when nothing is selected.
            var keyValue = SendMessageTaskRecordData2.CreateKey((string)e.Parameter);
            ((TextBox)e.OriginalSource).SelectedText = keyValue;
        }

        /// <summary>
        /// 选择或取消选择模版触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            JSON.GTA.ControlLibrary.Message.TemplateInfo template = (e.Source as CheckBox).Tag as JSON.GTA.ControlLibrary.Message.TemplateInfo;
            // The template comes from the CheckBox's Tag and is applied on the thread proxy.
            ThreadProxy.Execute(TemplateEdit.SettingSource, template);
        }


        #endregion
    }
}
