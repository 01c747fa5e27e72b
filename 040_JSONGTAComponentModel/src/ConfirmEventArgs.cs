/*
 * Event data carrying a value and a Result flag that handlers may clear; Result starts true.
 */
using System;

namespace JSON.GTA.ComponentModel
{
    public class ConfirmEventArgs<TType> : EventArgs
    {
        public ConfirmEventArgs(TType type)
        {
            this.Type = type;
            this.Result = true;
        }
        public TType Type { get; private set; }
        public bool Result { get; set; }
    }
}
