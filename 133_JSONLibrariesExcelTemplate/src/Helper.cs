/*
 * Finds the folder holding the running assembly and a temp folder beneath it, both read through
 * properties; the static constructor resets the temp folder once, before either property is first
 * read.
 */
using System;
using System.IO;
using System.Reflection;

namespace JSON.Libraries.ExcelTemplate
{
    static class Helper
    {
        static readonly String _tempDirectory;
        static readonly String _rootDirectory;

        static Helper()
        {
            _rootDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            _tempDirectory = Path.Combine(_rootDirectory, "_tempForExcel");

            // An existing temp folder is deleted recursively, and any failure is ignored; the
            // finally block recreates it either way.
            if (Directory.Exists(_tempDirectory))
            {
                try {
                    Directory.Delete(_tempDirectory, true);
                }catch
                {
                    
                }
                finally
                {
                    Directory.CreateDirectory(_tempDirectory);
                }

                
            }
            
        }

        public static string TempDirectory
        {
            get { return _tempDirectory; }
        }
        
        public static string RootDirectory
        {
            get { return _rootDirectory; }
        }



    }
}
