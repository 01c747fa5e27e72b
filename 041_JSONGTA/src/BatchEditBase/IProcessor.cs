/*
 * Contract for one batch-edit step: Process maps a value using an argument, and callers can get,
 * set, reset and show that argument as text or a description.
 */
using System;

namespace JSON.GTA.BatchEditBase
{
    public interface IProcessor
    {
        string Title { get; }
        string DataTemplateKey { get; }
        bool HasError { get; }
        string Error { get; }
        string Category { get; set; }
        object Process(object value, object arg);
        string GetDescribe(object argument);
        object GetArgument();
        string GetDisplayArgumnet();
        void SetArgument(object argument);
        void ResetArgument();
        Type GetTypes();
    }
}
