/*
 * Describes one context-menu entry as immutable data: a header, a command with optional parameter
 * and target, and optional child entries forming a submenu. Through ICommandSource it exposes the
 * command, parameter and target.
 */
namespace JSON.GTA.Ali.ViewModels
{
    using System.Windows.Input;

    public class ContextMenuItem : ICommandSource
    {
        public ContextMenuItem(string header,
           ICommand comand,
           object commandParameter = null,
           System.Windows.IInputElement commandTarget = null,
           ContextMenuItem[] childNodes = null)
        {
            this.Header = header;
            this.Command = comand;
            this.CommandParameter = commandParameter;
            this.CommandTarget = commandTarget;

            // Null when the entry has no submenu.
            this.ChildNodes = childNodes;
        }

        public string Header { get; private set; }

        public ContextMenuItem[] ChildNodes { get; private set; }
        public ICommand Command { get; private set; }
        public object CommandParameter { get; private set; }
        public System.Windows.IInputElement CommandTarget { get; private set; }
    }
}
