// Stand-in for FastReport .NET (not served here): settings, texts and errors of the library.
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace FastReport.Utils
{
    public static class Config
    {
        public static class ApplicationSettings
        {
            /// <summary>Where the designer keeps its settings, such as the last folder ("FilePath").</summary>
            public static RegistryKey BaseKey
            {
                get { return Registry.CurrentUser.CreateSubKey(@"Software\FastReport"); }
            }
        }
    }

    public static class Res
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "Designer,DefaultName", "Untitled.frx" },
        };

        public static string Get(string id)
        {
            string text;
            return Texts.TryGetValue(id, out text) ? text : id;
        }
    }

    /// <summary>Thrown when a template's expressions do not compile.</summary>
    public class CompilerException : Exception
    {
        public CompilerException(string message) : base(message)
        {
        }
    }
}

namespace FastReport.Designer
{
    public static class DesignerLang
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "lang22", "Report (*.frx)" },
        };

        public static string Get(string id)
        {
            string text;
            return Texts.TryGetValue(id, out text) ? text : id;
        }
    }
}
