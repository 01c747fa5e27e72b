/*
 * Base for one recipient row of a message task: it keeps the row's argument values and, when
 * executed, substitutes them into the shared template before passing the text to the subclass's
 * SendMessage.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Tasks;
using System;
using System.Windows;
using JSON.GTA.Infrastructure;

namespace JSON.GTA.Ali.Views.Message
{
    [Serializable]
    public abstract class SendMessageTaskRecordData : TaskRecordData
    {
        public String[] Arguments { get; private set; } 

        protected override bool OnExecute(object[] parameters)
        {
            MessageBLL bll = (MessageBLL)parameters[0];
            var content = (string)parameters[1];
            var argumentKeys = (string[])parameters[2];
            if (argumentKeys != null)
            {
                // Keys and arguments pair by index, so a row needs at least as many values as
                // keys; each "[key]" is replaced, e.g. "Hi [k]" with value "Ann" becomes "Hi Ann".
                for (int i = 0; i < argumentKeys.Length; i++)
                {
                    content = content.Replace(CreateKey(argumentKeys[i]), Arguments[i]);
                }
            }
            return SendMessage(bll, content);
        }

        public SendMessageTaskRecordData(string[] arguments)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }
            if (arguments.Length == 0)
            {
                throw new ArgumentOutOfRangeException("arguments");
            }
            this.Arguments = arguments;
        }

        protected abstract bool SendMessage(MessageBLL bll, string content);

        public static string CreateKey(string key)
        {
            return string.Format("[{0}]", key);
        }
    }
}
