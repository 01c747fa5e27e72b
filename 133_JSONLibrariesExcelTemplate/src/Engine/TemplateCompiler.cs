/*
 * Compiles a Razor template string into a .NET type at run time. Compile sets up a Razor host with
 * a unique class name, the caller's base class and the namespace imports. Razor turns the template
 * into a CodeDom tree, and a Model property, typed or dynamic, is added to the generated class.
 * The tree is then written out as C# and compiled in memory against the loaded assemblies that
 * have a file location. ModelMember and GetReferences both work from the base type, and
 * GetTypeName produces the C# spelling of the base class and model type. Razor parser errors and
 * C# compiler errors are reported together in one TemplateCompilationException.
 */
namespace JSON.Libraries.ExcelTemplate.Engine
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Web.Razor;
    using System.Web.Razor.Generator;
    using Microsoft.CSharp;

    /// <summary>
    /// 编译的结果：生成的类型及其源码
    /// </summary>
    public class CompileResult
    {
        public CompileResult(Type type, string sourceCode)
        {
            Type = type;
            SourceCode = sourceCode;
        }

        public Type Type { get; private set; }

        public string SourceCode { get; private set; }
    }

    /// <summary>
    /// 用 Razor 解析模板、生成以 baseType 为基类的 C# 类型，再用 CodeDom 在运行时编译。
    /// 非泛型的 TemplateBase 中 Model 以 dynamic 使用，TemplateBase&lt;TModel&gt; 中以 TModel 使用。
    /// </summary>
    public static class TemplateCompiler
    {
        private const string DefaultNamespace = "JSON.Libraries.ExcelTemplate.Engine.Compiled";

        /// <summary>
        /// 调试模式：编译出错时异常中带有生成的源码
        /// </summary>
        public static bool Debug { get; set; }

        /// <summary>
        /// 编译模板 source；namespaces 为模板中导入的命名空间，generatedNamespace 为生成类型的命名空间（null 时用默认的）
        /// </summary>
        public static CompileResult Compile(Type baseType, string source, IEnumerable<string> namespaces, string generatedNamespace)
        {
            // The "N" format gives 32 hex digits without dashes, so each compile gets its own
            // class name and repeated compiles of the same template do not clash. The same name is
            // used at the end to find the compiled type.
            string className = "Template_" + Guid.NewGuid().ToString("N");
            string ns = generatedNamespace ?? DefaultNamespace;
            // The generated body is placed in a method named Execute and calls Write and
            // WriteLiteral, so the base type has to provide members with those names or the C#
            // compile fails.
            var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
            {
                DefaultBaseClass = GetTypeName(baseType),
                DefaultClassName = className,
                DefaultNamespace = ns,
                GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral")
            };
            // These three imports are always present. Caller namespaces are appended after them,
            // and a null list adds nothing.
            host.NamespaceImports.Add("System");
            host.NamespaceImports.Add("System.Linq");
            host.NamespaceImports.Add("System.Collections.Generic");
            if (namespaces != null)
            {
                foreach (string item in namespaces)
                    host.NamespaceImports.Add(item);
            }

            GeneratorResults razor;
            using (var reader = new StringReader(source))
            {
                razor = new RazorTemplateEngine(host).GenerateCode(reader);
            }
            // The generated class is the first type of the first namespace in the unit. The Model
            // property is inserted as raw source text rather than as CodeDom objects.
            CodeTypeDeclaration type = razor.GeneratedCode.Namespaces[0].Types[0];
            type.Members.Add(new CodeSnippetTypeMember(ModelMember(baseType)));

            using (var provider = new CSharpCodeProvider())
            {
                string sourceCode;
                using (var writer = new StringWriter())
                {
                    // The C# text is kept so it can be compiled, returned in the result and, in
                    // Debug mode, attached to the exception.
                    provider.GenerateCodeFromCompileUnit(razor.GeneratedCode, writer, new CodeGeneratorOptions());
                    sourceCode = writer.ToString();
                }
                var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
                parameters.ReferencedAssemblies.AddRange(GetReferences(baseType));
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, sourceCode);
                if (results.Errors.HasErrors || razor.ParserErrors.Any())
                {
                    foreach (var error in razor.ParserErrors)
                        results.Errors.Add(new CompilerError(string.Empty, error.Location.LineIndex + 1, error.Location.CharacterIndex + 1, "Razor", error.Message));
                    // The generated C# is attached only when Debug is on. The template text is
                    // always passed.
                    throw new TemplateCompilationException(results.Errors, Debug ? sourceCode : null, source);
                }
                // The type is looked up by the same namespace-qualified name that was given to the
                // host.
                return new CompileResult(results.CompiledAssembly.GetType(ns + "." + className), sourceCode);
            }
        }

        /// <summary>
        /// 模板中 Model 的类型：泛型基类为 TModel，否则为 dynamic
        /// </summary>
        private static string ModelMember(Type baseType)
        {
            // Walks up the inheritance chain, so a class that derives indirectly from
            // TemplateBase<TModel> still gets a typed Model. For a base class Foo :
            // TemplateBase<Order>, the property is typed as the global-qualified Order and casts
            // base.Model to it.
            for (Type t = baseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(TemplateBase<>))
                {
                    string model = GetTypeName(t.GetGenericArguments()[0]);
                    return "        public new " + model + " Model { get { return (" + model + ")base.Model; } }\n";
                }
            }
            // When no TemplateBase<> is in the chain, Model is exposed as dynamic. This needs the
            // runtime binder assembly that GetReferences adds.
            return "        public new dynamic Model { get { return base.Model; } }\n";
        }

        private static string GetTypeName(Type type)
        {
            // Reflection writes nested types with '+' but C# uses '.'. The global:: prefix keeps
            // names from resolving against the generated namespace.
            if (!type.IsGenericType)
                return "global::" + type.FullName.Replace('+', '.');
            string name = type.GetGenericTypeDefinition().FullName;
            // The backtick arity suffix is cut off and the type arguments are named recursively.
            // For example, Dictionary<string, List<int>> becomes
            // global::System.Collections.Generic.Dictionary<global::System.String,
            // global::System.Collections.Generic.List<global::System.Int32>>.
            name = name.Substring(0, name.IndexOf('`')).Replace('+', '.');
            return "global::" + name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetTypeName)) + ">";
        }

        /// <summary>
        /// 引用当前程序域中已加载的程序集（模板可以使用其中的类型）
        /// </summary>
        private static string[] GetReferences(Type baseType)
        {
            // Dynamic assemblies and assemblies with no file location cannot be referenced by
            // path, so they are skipped.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .Select(a => a.Location)
                .ToList();
            // The binder, dynamic-attribute and base-type assemblies are added explicitly. The
            // list is then de-duplicated case-insensitively, because the same path may already
            // come from the loaded-assembly scan.
            assemblies.Add(typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly.Location);
            assemblies.Add(typeof(System.Runtime.CompilerServices.DynamicAttribute).Assembly.Location);
            assemblies.Add(baseType.Assembly.Location);
            return assemblies.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }
}
