using System;
using SClib = JSON.GTA.ControlLibrary;
namespace JSON.GTA.UserInterface
{
    /// <summary>
    /// Implements IMessage by forwarding every overload unchanged to MessageBoxHelper, so every
    /// message in the application looks and behaves the same and this class never shows a window
    /// itself.
    /// </summary>
    public class Message : JSON.GTA.IUserInterface.IMessage
    {
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="message">消息</param>
        public void ShowMessage(string message)
        {
            // The single-argument overloads leave the title to MessageBoxHelper; pass a title
            // explicitly when the caption matters.
            SClib.MessageBoxHelper.ShowMessage(message);
        }

        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="message">消息</param>
        public void ShowMessage(string title, string message)
        {
            SClib.MessageBoxHelper.ShowMessage(title, message);
        }

        /// <summary>
        /// 显示模式消息
        /// </summary>
        /// <param name="message">消息</param>
        public void ShowDialogMessage(string message)
        {
            // The ShowDialogMessage overloads call the helper's modal variant, while the
            // ShowMessage overloads call its non-modal one; choose which pair to use by whether
            // the caller must wait for the user.
            SClib.MessageBoxHelper.ShowDialogMessage(message);
        }

        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="message">消息</param>
        public void ShowDialogMessage(string title, string message)
        {
            SClib.MessageBoxHelper.ShowDialogMessage(title, message);
        }

        /// <summary>
        /// 一条确认消息，带有确定和取消按钮
        /// </summary>
        /// <param name="message">消息</param>
        public Boolean Confirm(string title, string message)
        {
            return SClib.MessageBoxHelper.Confirm(title, message);
        }

        /// <summary>
        /// 一条确认消息，带有确定和取消按钮
        /// </summary>
        /// <param name="message">消息</param>
        public Boolean Confirm(string message)
        {
            return SClib.MessageBoxHelper.Confirm(message);
        }

        /// <summary>
        /// 一条确认消息，带有是和否按钮
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>用户选择的操作，返回true表示用户点击“是”，返回false表示用户点击“否”</returns>
        public Boolean ConfirmYesNo(string title, string message)
        {
            return SClib.MessageBoxHelper.ConfirmYesNo(title, message);
        }

        /// <summary>
        /// 一条确认消息，带有是和否按钮
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>用户选择的操作，返回true表示用户点击“是”，返回false表示用户点击“否”</returns>
        public Boolean ConfirmYesNo(string message)
        {
            return SClib.MessageBoxHelper.ConfirmYesNo(message);
        }

        /// <summary>
        /// 一条确认消息，带有是和否按钮
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>用户选择的操作，返回true表示用户点击“是”，返回false表示用户点击“否”，返回null表示用户取消了操作（点击了右上角的叉）</returns>
        public Boolean? ConfirmYesNoCancel(string title, string message)
        {
            // A Boolean? is returned so that closing the window is kept apart from answering No:
            // true means Yes, false means No and null means cancelled, so a caller must not treat
            // null as false.
            return SClib.MessageBoxHelper.ConfirmYesNoCancel(title, message);
        }

        /// <summary>
        /// 一条确认消息，带有是和否按钮
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>用户选择的操作，返回true表示用户点击“是”，返回false表示用户点击“否”，返回null表示用户取消了操作（点击了右上角的叉）</returns>
        public Boolean? ConfirmYesNoCancel(string message)
        {
            return SClib.MessageBoxHelper.ConfirmYesNoCancel(message);
        }

        /// <summary>
        /// 显示一个自定义按钮的消息（返回用户选择的按钮名称）
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="message">消息</param>
        /// <param name="buttons">按钮集合</param>
        /// <param name="defaultButton">默认按钮</param>
        /// <param name="cancelButton">用户点击左上角关闭按钮时返回的按钮名称</param>
        /// <returns>用户选择的按钮名称</returns>
        public string ShowDialogWindow(string title, string message, string[] buttons, string defaultButton, string cancelButton)
        {
            // The result is whichever button name the helper returns; when the window is closed,
            // cancelButton comes back, so callers should compare against the same strings they
            // passed in buttons and cancelButton.
            return SClib.MessageBoxHelper.ShowDialogWindow(title, message, buttons, defaultButton, cancelButton);
        }
    }
}
