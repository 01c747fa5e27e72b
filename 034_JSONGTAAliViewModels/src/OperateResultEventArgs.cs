/*
 * Carries the outcome of an operation to event handlers: a state value and an optional message
 * that defaults to null.
 */
using System;

namespace JSON.GTA.Ali.ViewModels
{
    public class OperateResultEventArgs : EventArgs
    {
        public OperateResultEventArgs(OperateState state, string message = null)
        {
            OperateState = state;
            Message = message;
        }

        public OperateState OperateState { get; private set; }
        public string       Message      { get; private set; }
    }
}
