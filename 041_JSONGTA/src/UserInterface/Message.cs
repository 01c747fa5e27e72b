/*
 * Implements IMessage as a thin adapter: each member passes its arguments to the matching
 * MessageBoxHelper static method and returns that call's result. All display, wording and button
 * behaviour is therefore decided by MessageBoxHelper, and this class holds no state of its own.
 */
using System;
using JSON.GTA.IUserInterface;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.UserInterface
{
    /// <summary>
    /// Every overload can be called on an instance with no setup, since the class holds no fields.
    /// </summary>
    public class Message : IMessage
    {
        /// <summary>显示一条消息。</summary>
        /// <param name="message">消息内容</param>
        public void ShowMessage(string message)
        {
            MessageBoxHelper.ShowMessage(message);
        }

        /// <summary>
        /// The whole Exception object is passed on, so what is shown from it is chosen by the
        /// helper.
        /// </summary>
        public void ShowMessage(Exception ex)
        {
            MessageBoxHelper.ShowMessage(ex);
        }

        /// <summary>
        /// Differs from ShowMessage only in calling the helper's error variant.
        /// </summary>
        public void ShowErrorMessage(string message)
        {
            MessageBoxHelper.ShowErrorMessage(message);
        }

        /// <summary>显示一条消息。</summary>
        /// <param name="title">标题</param>
        /// <param name="message">消息内容</param>
        public void ShowMessage(string title, string message)
        {
            // Unlike the other overloads, this one passes an extra literal false as the helper's
            // third argument.
            MessageBoxHelper.ShowMessage(title, message, false);
        }

        /// <summary>显示一条消息（对话框模式）。</summary>
        /// <param name="message">消息内容</param>
        public void ShowDialogMessage(string message)
        {
            // The dialog variants differ from ShowMessage only in which helper method they call.
            MessageBoxHelper.ShowDialogMessage(message);
        }

        /// <summary>显示一条消息（对话框模式）。</summary>
        /// <param name="title">标题</param>
        /// <param name="message">消息内容</param>
        public void ShowDialogMessage(string title, string message)
        {
            MessageBoxHelper.ShowDialogMessage(title, message);
        }

        /// <summary>询问对话框：“是”-“否”。</summary>
        /// <param name="title">标题</param>
        /// <param name="message">消息内容</param>
        /// <returns>返回用户选择结果：<b>true</b>是，<b>false</b>否。</returns>
        public bool Confirm(string title, string message)
        {
            // Confirm and ConfirmYesNo both return bool but call separate helper methods, so their
            // dialogs may differ even though their doc comments match.
            return MessageBoxHelper.Confirm(title, message);
        }

        /// <summary>询问对话框：“是”-“否”。</summary>
        /// <param name="message">消息内容</param>
        /// <returns>返回用户选择结果：<b>true</b>是，<b>false</b>否。</returns>
        public bool Confirm(string message)
        {
            return MessageBoxHelper.Confirm(message);
        }

        /// <summary>询问对话框：“是”-“否”。</summary>
        /// <param name="title">标题</param>
        /// <param name="message">消息内容</param>
        /// <returns>返回用户选择结果：<b>true</b>是，<b>false</b>否。</returns>
        public bool ConfirmYesNo(string title, string message)
        {
            return MessageBoxHelper.ConfirmYesNo(title, message);
        }

        /// <summary>询问对话框：“是”-“否”。</summary>
        /// <param name="message">消息内容</param>
        /// <returns>返回用户选择结果：<b>true</b>是，<b>false</b>否。</returns>
        public bool ConfirmYesNo(string message)
        {
            return MessageBoxHelper.ConfirmYesNo(message);
        }
        /// <summary>询问对话框。</summary>
        /// <param name="title">标题</param>
        /// <param name="message">消息内容</param>
        /// <returns>返回用户选择结果：<b>true</b>是，<b>false</b>否。</returns>
        public bool? ConfirmYesNoCancel(string title, string message)
        {
            // The result is a nullable bool, so callers must handle null as a third outcome
            // besides true and false.
            return MessageBoxHelper.ConfirmYesNoCancel(title, message);
        }
        
        /// <summary>询问对话框。</summary>
        /// <param name="message">消息内容</param>
        /// <returns>返回用户选择结果：<b>true</b>是，<b>false</b>否。</returns>
        public bool? ConfirmYesNoCancel(string message)
        {
            return MessageBoxHelper.ConfirmYesNoCancel(message);
        }
        /// <summary>
        /// Returns the helper's string result; buttons, defaultButton and cancelButton are passed
        /// through without any checking here.
        /// </summary>
        public string ShowDialogWindow(string title, string message, string[] buttons, string defaultButton, string cancelButton)
        {
            return MessageBoxHelper.ShowDialogWindow(title , message, buttons, defaultButton, cancelButton);
        }
    }
}
