using System;
using System.IO;

namespace JSON.GTA.Controls.Print
{
    /// <summary>
    /// Where the template designer keeps its files: the templates it offers lie under
    /// TemplatePath, and the report being edited is saved to DesignerFile first.
    /// </summary>
    public static class DesignerUtils
    {
        public static string TemplatePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintTemplates"); }
        }

        public static string DesignerFile
        {
            get { return Path.Combine(Path.GetTempPath(), "Print.frx"); }
        }
    }
}
