/*
 * Declares the message, error and confirmation boxes that non-UI code shows;
 * UserInterfaceFactory.Message supplies the instance. Overloads without a title take only the
 * message text. ConfirmYesNoCancel returns a nullable bool to carry three outcomes.
 */
using System;

namespace JSON.GTA.IUserInterface
{
    /// <summary>
    /// 消息与确认框；实现在 JSON.GTA.UserInterface.dll 中，由界面工厂按名字加载。
    /// </summary>
    public interface IMessage
    {
        void ShowMessage(string message);

        void ShowMessage(Exception ex);

        void ShowErrorMessage(string message);

        void ShowMessage(string title, string message);

        void ShowDialogMessage(string message);

        void ShowDialogMessage(string title, string message);

        bool Confirm(string title, string message);

        bool Confirm(string message);

        bool ConfirmYesNo(string title, string message);

        bool ConfirmYesNo(string message);

        bool? ConfirmYesNoCancel(string title, string message);

        bool? ConfirmYesNoCancel(string message);

        string ShowDialogWindow(string title, string message, string[] buttons, string defaultButton, string cancelButton);
    }
}
