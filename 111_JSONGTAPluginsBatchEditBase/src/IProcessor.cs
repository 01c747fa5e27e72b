namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// A batch-edit step that turns a value into a new one using an argument (the older set; see
    /// ProcessorBase).
    /// </summary>
    public interface IProcessor
    {
        string Title { get; }
        string DataTemplateKey { get; }
        bool HasError { get; }
        string Error { get; }
        object Process(object value, object argument);
        string GetDescribe(object argument);
        object GetArgument();
        string GetDisplayArgumnet();
        void SetArgument(object argument);
        void ResetArgument();
    }
}
