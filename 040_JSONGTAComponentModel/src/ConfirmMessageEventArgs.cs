/*
 * Event data holding a message, plus a subclass adding a Result flag for handlers to answer it;
 * Result starts false.
 */
using System;

namespace JSON.GTA.ComponentModel
{
    public class MessageEventArgs : EventArgs
    {
        public String Message { get; private set; }
        public MessageEventArgs(String message)
        {
            this.Message = message;
        }
    }
    public class ConfirmMessageEventArgs : MessageEventArgs
    {
        public Boolean Result { get; set; }
        public ConfirmMessageEventArgs(String message)
            : base(message)
        {
        }
    }
}
