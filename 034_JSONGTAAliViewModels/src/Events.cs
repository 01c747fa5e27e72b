/*
 * Two event-argument types that carry a product value or a progress message text. Each value is
 * set once in the constructor and is read-only from outside.
 */
using System;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.ViewModels
{
    public class ProductChangedEventArgs : EventArgs
    {
        public ProductChangedEventArgs(AliProduct newValue)
        {
            NewValue = newValue;
        }

        public AliProduct NewValue { get; private set; }
    }

    public class ProgressMessageEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public ProgressMessageEventArgs(string message)
        {
            Message = message;
        }
    }
}
