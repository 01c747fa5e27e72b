/*
 * Captures, once on first use, the location of the executing assembly and its directory, which
 * ShopDB uses to resolve relative database file paths.
 */
using System.IO;
using System.Reflection;

namespace JSON.GTA.DAL
{
    internal static class AppContextClearSpace
    {
        static AppContextClearSpace()
        {
            ExceFile = Assembly.GetExecutingAssembly().Location;
            RootPath = Path.GetDirectoryName(ExceFile);
        }

        public static string RootPath { get; private set; }
        public static string ExceFile { get; private set; }
    }
}
