/*
 * Wraps a compiled template type so it can be rendered. TemplateDescription compiles source
 * against a chosen base class through TemplateCompiler. The resulting Template creates a fresh
 * instance of the generated type for every Render, runs the optional initializer on it, and then
 * lets it render the model. Because no instance is reused, nothing set by the initializer or
 * during rendering carries over to the next call.
 */
namespace JSON.Libraries.ExcelTemplate.Engine
{
    /// <summary>
    /// 编译好的模板
    /// </summary>
    /// <typeparam name="TModel">模板模型的类型</typeparam>
    public interface ITemplate<TModel>
    {
        /// <summary>
        /// 以 model 为模型执行模板，返回生成的文本
        /// </summary>
        string Render(TModel model);
    }

    /// <summary>
    /// 编译好的模板：每次执行创建一个生成类型的实例，先交给初始化函数，再执行
    /// </summary>
    public class Template<TBase, TModel> : ITemplate<TModel>
        where TBase : TemplateBase
    {
        private readonly System.Type _type;
        private readonly System.Action<TBase> _initializer;

        public Template(System.Type type, string sourceCode, System.Action<TBase> initializer)
        {
            _type = type;
            SourceCode = sourceCode;
            _initializer = initializer;
        }

        /// <summary>
        /// 生成模板类型的源码
        /// </summary>
        public string SourceCode { get; private set; }

        public string Render(TModel model)
        {
            // The generated type needs a public parameterless constructor and must derive from
            // TBase, or this line throws.
            var template = (TBase)System.Activator.CreateInstance(_type);
            if (_initializer != null)
                _initializer(template);
            return template.Render(model);
        }
    }

    /// <summary>
    /// 以 T 为基类编译模板，T 的实例在执行前交给初始化函数
    /// </summary>
    public class TemplateDescription<T>
        where T : TemplateBase
    {
        private readonly System.Action<T> _initializer;

        public TemplateDescription(System.Action<T> initializer)
        {
            _initializer = initializer;
        }

        public ITemplate<object> Compile(string source, System.Collections.Generic.IEnumerable<string> namespaces)
        {
            // The compiled template is exposed with object as its model type, so Render accepts
            // any model.
            var result = TemplateCompiler.Compile(typeof(T), source, namespaces, null);
            return new Template<T, object>(result.Type, result.SourceCode, _initializer);
        }
    }
}
