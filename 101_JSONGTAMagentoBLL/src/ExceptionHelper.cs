/*
 * Sends exceptions from Base callbacks to subscribers of the static Process event, or rethrows
 * them when nobody has subscribed.
 */
using System;

namespace JSON.GTA.Magento.BLL
{
    public static class ExceptionHelper
    {
        public static event EventHandler<ExceptionEventArgs> Process;

        internal static void OnProcess(object sender, Exception e)
        {
            if (Process != null)
            {
                Process(sender, new ExceptionEventArgs(e));
            }
            else
            {
                // With no subscriber the error is rethrown on whatever thread invoked Callback.
                throw e;
            }
        }
    }

    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception{ get; private set; }

        public ExceptionEventArgs(Exception e)
        {
            this.Exception = e;
        }
    }
}
