/*
 * Compiles template source into an executable template. Each Compile overload first rejects null
 * or empty source. It then hands TemplateCompiler a base type, the source and the namespaces, and
 * wraps the returned Type and generated source in a Template instance. The untyped overloads
 * compile against TemplateBase with an object model; the generic ones compile against
 * TemplateBase<TModel>. Debug has no storage of its own and reads and writes TemplateCompiler's
 * static flag, so every caller sees the same value.
 */
namespace JSON.Libraries.ExcelTemplate.Engine
{
    using System.Collections.Generic;
    using System.Linq;

    public static class Template
    {
        /// <summary>
        /// 设置和获取调试标志。
        /// </summary>
        /// <remarks>
        /// 当你设置调试标志为 true 时，模板引擎会进入调试模式。
        /// 当有编译异常发生时可以通过异常对象查看生成的源码。
        /// 只有在模板编译发生异常时才有效。
        /// </remarks>
        public static bool Debug
        {
            // Both accessors go straight through to TemplateCompiler.Debug, so setting this from
            // any caller changes it for all callers.
            get { return TemplateCompiler.Debug; }
            set { TemplateCompiler.Debug = value; }
        }

        /// <summary>
        /// 将模板源码编译为可执行类型，模板模型的类型为动态类型。
        /// 使用动态类型模型绑定模板时，编译速度快，但执行速度较慢。
        /// 适用于编译速度高于执行效率的情况。
        /// </summary>
        /// <param name="source">模板源码。</param>
        /// <returns>编译次行的可执行类型。</returns>
        public static ITemplate<object> Compile(string source)
        {
            // Passes an empty sequence rather than null, so the overload below always gets a
            // non-null namespace list.
            return Compile(source, Enumerable.Empty<string>());
        }

        /// <summary>
        /// 将模板源码编译为可执行类型，模板模型的类型为动态类型。
        /// 使用动态类型模型绑定模板时，编译速度快，但执行速度较慢。
        /// 适用于编译速度高于执行效率的情况。
        /// </summary>
        /// <param name="source">模板源码。</param>
        /// <param name="namespaces">模板中要导入的命名空间。</param>
        /// <returns>编译次行的可执行类型。</returns>
        public static ITemplate<object> Compile(string source, IEnumerable<string> namespaces)
        {
            // Null and "" both throw here before any compiler work; whitespace-only source is not
            // rejected.
            if (string.IsNullOrEmpty(source))
            {
                throw new System.ArgumentException("模板源码不能为空！", "source");
            }

            // The result carries both the compiled Type and the generated SourceCode; the final
            // argument is passed as null.
            var result = TemplateCompiler.Compile(typeof(TemplateBase), source, namespaces, null);
            // Pairing TemplateBase with object lets the returned ITemplate<object> accept a model
            // of any type.
            return new Template<TemplateBase, object>(result.Type, result.SourceCode, null);
        }

        /// <summary>
        /// 将模板源码编译为可执行类型，模板模型的类型被明确指定。
        /// 使用指定类型的模型绑定时，编译速度较慢，但执行速度较快。
        /// 适用于执行效率高于编译速度的情况。
        /// </summary>
        /// <typeparam name="TModel">模板模型的类型。</typeparam>
        /// <param name="source">模板源码。</param>
        /// <returns>编译次行的可执行类型。</returns>
        public static ITemplate<TModel> Compile<TModel>(string source)
        {
            return Compile<TModel>(source, Enumerable.Empty<string>());
        }

        /// <summary>
        /// 将模板源码编译为可执行类型，模板模型的类型被明确指定。
        /// 使用指定类型的模型绑定时，编译速度较慢，但执行速度较快。
        /// 适用于执行效率高于编译速度的情况。
        /// </summary>
        /// <typeparam name="TModel">模板模型的类型。</typeparam>
        /// <param name="source">模板源码。</param>
        /// <param name="namespaces">模板中要导入的命名空间。</param>
        /// <returns>编译次行的可执行类型。</returns>
        public static ITemplate<TModel> Compile<TModel>(string source, IEnumerable<string> namespaces)
        {
            if (string.IsNullOrEmpty(source))
            {
                throw new System.ArgumentException("模板源码不能为空！", "source");
            }

            // Compiling against TemplateBase<TModel> gives the generated class a Render(TModel)
            // entry point instead of the object one.
            var result = TemplateCompiler.Compile(typeof(TemplateBase<TModel>), source, namespaces, null);
            return new Template<TemplateBase<TModel>, TModel>(result.Type, result.SourceCode, null);
        }

        /// <summary>
        /// 创建一个模板描述对象，用于进行各种配置。
        /// </summary>
        /// <typeparam name="T">模板基类型，用于配置。</typeparam>
        /// <param name="inializer">用于初始化模板基类的函数。</param>
        /// <returns>一个模板描述对象。</returns>
        public static TemplateDescription<T> WithBaseType<T>(System.Action<T> inializer = null)
            where T : TemplateBase
        {
            // Only stores the initializer, which is null by default; nothing is compiled until the
            // description is used.
            return new TemplateDescription<T>(inializer);
        }
    }
}
