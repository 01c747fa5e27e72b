using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 消息框
    /// </summary>
    public static class MessageBoxHelper
    {
        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static bool Confirm(string title, string message, Window owner)
        {
            // The result is true only when the Confirm label comes back. Cancel, or closing the
            // window through the cancel button, gives false.
            return ShowDialogWindow(title, message, owner, new string[] { lang.ConfirmButton, lang.CancelButton }, lang.ConfirmButton, lang.CancelButton) == lang.ConfirmButton;
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool Confirm(string title, string message)
        {
            return Confirm(title, message, null);
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="message"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static bool Confirm(string message, Window owner)
        {
            return Confirm(lang.ConfirmTitle, message, owner);
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool Confirm(string message)
        {
            // The Window cast picks the (message, owner) overload instead of (title, message).
            return Confirm(message, (Window)null);
        }

        /// <summary>
        /// 是否
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static bool ConfirmYesNo(string title, string message, Window owner = null)
        {
            return ShowDialogWindow(title, message, owner, new string[] { lang.YesButton, lang.NoButton }, lang.YesButton, lang.NoButton) == lang.YesButton;
        }

        public static bool ConfirmYesNo(string message, Window owner = null)
        {
            return ConfirmYesNo(lang.ShowMessageTitle, message, owner);
        }

        /// <summary>
        /// 是否或取消
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static bool? ConfirmYesNoCancel(string title, string message, Window owner = null)
        {
            // Cancel, or any result other than Yes or No, maps to null. Callers must tell null
            // apart from false.
            var result = ShowDialogWindow(title, message, owner, new string[] { lang.YesButton, lang.NoButton, lang.CancelButton }, lang.YesButton, lang.CancelButton);
            if (result == lang.YesButton)
            {
                return true;
            }
            else if (result == lang.NoButton)
            {
                return false;
            }
            return null;
        }

        public static bool? ConfirmYesNoCancel(string message, Window owner = null)
        {
            return ConfirmYesNoCancel(lang.ShowMessageTitle, message, owner);
        }

        /// <summary>
        /// 消息框显示
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="is_detail"></param>
        public static void ShowMessage(string title, string message, bool is_detail = false)
        {
            MessageWindow.ShowMessage(title, message, null, null, is_detail);
        }

        /// <summary>
        /// 消息框显示
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="lockDetail"></param>
        public static void ShowMessage(string title, string message, LockDetail lockDetail, string searchText)
        {
            MessageWindow.ShowMessage(title, message, lockDetail, searchText, true);
        }

        /// <summary>
        /// 消息框显示
        /// </summary>
        /// <param name="message"></param>
        public static void ShowErrorMessage(string message)
        {
            ErrorMessageWindow.ShowMessage(lang.ShowMessageTitle, message);
        }

        /// <summary>
        /// 消息框显示
        /// </summary>
        /// <param name="message"></param>
        public static void ShowMessage(string message)
        {
            // Known error texts, in English or Chinese, are replaced or prefixed with a contact
            // hint. The checks are case-sensitive, and a null message throws here.
            if (message.IndexOf("database disk image is malformed") > -1)
            {
                message = "数据库损坏，请联系交易助手客服：800000000";
            }
            else if (message.IndexOf("does not contain a definition for") > -1 || message.IndexOf("未包含") > -1)
            {
                // Here the original text is kept under the hint so the cause is still visible.
                message = string.Join(Environment.NewLine, "源表格数据有问题，请联系在线客服：800000000", message);
            }
            else if (message.IndexOf("The operation has timed out") > -1 || message.IndexOf("请求被中止") > -1)
            {
                message = string.Join(Environment.NewLine, "网络连接超时，请稍后重试，如重试无效，请联系QQ客服：800000000", message);
            }
            ShowMessage(lang.ShowMessageTitle, message, false);
        }

        /// <summary>
        /// 消息框显示
        /// </summary>
        /// <param name="ex"></param>
        public static void ShowMessage(this Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            // Each level of the exception chain adds its message, its stack trace and a blank
            // line, outermost first.
            while (ex != null)
            {
                sb.AppendLine(ex.Message);
                sb.AppendLine(ex.StackTrace);
                sb.AppendLine();
                ex = ex.InnerException;
            }
            MessageWindow.ShowMessage("异常提示", sb.ToString(), null, null, false);
        }

        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="buttons"></param>
        /// <param name="defaultButton"></param>
        /// <param name="cancelButton"></param>
        /// <returns></returns>
        public static string ShowDialogWindow(string title, string message, Window owner, string[] buttons, string defaultButton, string cancelButton)
        {
            return DialogWindow.ShowDialog(title, message, owner, buttons, defaultButton, cancelButton);
        }

        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="buttons"></param>
        /// <param name="defaultButton"></param>
        /// <param name="cancelButton"></param>
        /// <returns></returns>
        public static string ShowDialogWindow(string title, string message, Window owner, string[] buttons, string defaultButton, string cancelButton, int seconds)
        {
            return DialogWindow.ShowDialogSecondsYes(title, message, owner, buttons, defaultButton, cancelButton, seconds);
        }

        public static bool ConfirmSecondsYes(string title, string message, Window owner, int seconds = 3)
        {
            // The button labels are hard-coded Chinese, not taken from lang, so the comparison
            // must use the same literal.
            return ShowDialogWindow(title, message, owner, new string[] { "是", "否" }, "是", "否", seconds) == "是";
        }

        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="buttons"></param>
        /// <param name="defaultButton"></param>
        /// <param name="cancelButton"></param>
        /// <returns></returns>
        public static string ShowDialogWindow(string title, Inline[] message, Window owner, string[] buttons, string defaultButton, string cancelButton)
        {
            return DialogWindow.ShowDialog(title, message, owner, buttons, defaultButton, cancelButton);
        }

        /// <summary>
        /// The same with one answer as both default and cancel button (017 MessageOrderInfo's
        /// product-source list, closed with its OK button).
        /// </summary>
        public static string ShowDialogWindow(string title, Inline[] message, Window owner, string[] buttons, string defaultButton)
        {
            return ShowDialogWindow(title, message, owner, buttons, defaultButton, defaultButton);
        }


        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="buttons"></param>
        /// <param name="defaultButton"></param>
        /// <param name="cancelButton"></param>
        /// <returns></returns>
        public static string ShowDialogWindowForClose(string title, string message, Window owner = null)
        {
            return DialogWindow.ShowDialogNoCopy(title, message, owner, new string[] { "关闭" }, "关闭", "关闭");
        }

        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="buttons"></param>
        /// <param name="defaultButton"></param>
        /// <param name="cancelButton"></param>
        /// <returns></returns>
        public static string ShowDialogWindow(string title, string message, string[] buttons, string defaultButton, string cancelButton)
        {
            return ShowDialogWindow(title, message, null, buttons, defaultButton, cancelButton);
        }

        public static string ShowDialogWindow(string title, string message, JSON.GTA.Entity.SettingKeys settingKeys, string[] buttons, string defaultButton, string cancelButton)
        {
            return ShowDialogWindow(title, message, settingKeys, buttons, defaultButton, cancelButton, false);
        }

        public static string ShowDialogWindow(string title, string message, JSON.GTA.Entity.SettingKeys settingKeys, string[] buttons, string defaultButton, string cancelButton, bool defaultCheck)
        {
            return DialogWindow.ShowDialogAndIsHint(title, message, settingKeys, null, buttons, defaultButton, cancelButton, defaultCheck);
        }
        public static string ShowDialogWindow(string title, string message, string CopyMessage, string copyTitle)
        {
            // Both the close button and the default button are "关闭", and the cancel button is
            // empty.
            return DialogWindow.ShowDialog(title, message, copyTitle, CopyMessage, null, new string[] { "关闭" }, "关闭", string.Empty);
        }


        public static string ShowDialogWindow(string title, string message, string CopyMessage)
        {
            return DialogWindow.ShowDialogCopyMessage(title, message, CopyMessage, null, new string[] { lang.ConfirmButton }, lang.ConfirmButton, string.Empty);
        }

        /// <summary>
        /// 消息确认
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="owner"></param>
        public static void ShowDialogMessage(string title, string message, Window owner = null)
        {
            ShowDialogWindow(title, message, owner, new string[] { lang.ConfirmButton }, lang.ConfirmButton, string.Empty);
        }

        /// <summary>
        /// 消息确认
        /// </summary>
        /// <param name="message"></param>
        /// <param name="owner"></param>
        public static void ShowDialogMessage(string message, Window owner = null)
        {
            ShowDialogMessage(lang.ShowMessageTitle, message, owner);
        }

        /// <summary>
        /// 在线生成物流面单取消后提示
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="owner"></param>
        /// <param name="uniqueKey"></param>
        public static void ShowDialogMessage(string title, string message, Window owner, string uniqueKey)
        {
            // With no key, there is no "don't remind again" option and a plain dialog is shown
            // every time.
            if (string.IsNullOrWhiteSpace(uniqueKey))
            {
                ShowDialogMessage(title, message, owner);
                return;
            }
            bool hasKey = CheckUniqueKey(uniqueKey);
            if (!hasKey)
            {
                // The key is recorded only when the dialog returns true, meaning the user ticked
                // the don't-remind box.
                var result = NoRemindDialog.ShowDialog(title, message, owner);
                if (result)
                {
                    RecordUniqueKey(uniqueKey);
                }
            }
            else
            {
                // A suppressed key still shows a non-modal message, not nothing.
                ShowMessage(title, message, false);
            }
        }

        /// <summary>
        /// Keys are stored one per line in the settings folder and are shared by all
        /// ShowDialogMessage callers.
        /// </summary>
        private static readonly string NoRemindDialogFile = Path.Combine(AppUtility.SettingsPath, "NoRemindDialog.dat");

        private static void RecordUniqueKey(string uniqueKey)
        {
            // The lock is on the path string. That only serializes callers inside this process.
            lock (NoRemindDialogFile)
            {
                List<string> temp = new List<string>();
                if (File.Exists(NoRemindDialogFile))
                {
                    temp.AddRange(File.ReadAllLines(NoRemindDialogFile));
                }
                // Keys already in the file are left as they are, so the file never holds
                // duplicates from this method.
                if (!temp.Contains(uniqueKey))
                {
                    temp.Add(uniqueKey);
                    File.WriteAllLines(NoRemindDialogFile, temp.ToArray());
                }
            }
        }

        private static bool CheckUniqueKey(string uniqueKey)
        {
            lock (NoRemindDialogFile)
            {
                if (File.Exists(NoRemindDialogFile))
                {
                    // The match is on the exact whole line, so keys containing line breaks never
                    // match.
                    return File.ReadAllLines(NoRemindDialogFile).Contains(uniqueKey);
                }
                return false;
            }
        }

        /// <summary>
        /// 显示另存为
        /// </summary>
        /// <param name="title"></param>
        /// <param name="filter"></param>
        /// <param name="saveFile"></param>
        /// <returns></returns>
        public static bool ShowSaveFileDialog(string title, string filter, out string saveFile, string fileName = "")
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Title = title;
            sfd.Filter = filter;
            // The filter index is 1-based. Zero ends up selecting the first filter.
            sfd.FilterIndex = 0;
            sfd.FileName = fileName;
            if (sfd.ShowDialog() == true)
            {
                saveFile = sfd.FileName;
                return true;
            }
            else
            {
                // saveFile is set to empty, not null, when the dialog is cancelled.
                saveFile = string.Empty;
                return false;
            }
        }
    }
}
