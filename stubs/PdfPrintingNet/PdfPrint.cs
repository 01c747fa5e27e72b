// Stand-in for PdfPrintingNet (not served here). Printing is a device's work: the file is handed
// to the system's own "print to" action for the named printer, which prints it where a PDF reader
// is installed.
using System;
using System.Diagnostics;
using System.IO;

namespace PdfPrintingNet
{
    public class PdfPrint
    {
        public enum Status
        {
            Ready,
            FileNotFound,
            PrintError,
        }

        /// <summary>The two texts are the library's licence holder and key; a stand-in has none to check.</summary>
        public PdfPrint(string company, string licenseKey)
        {
        }

        public string PrinterName { get; set; }

        public Status Print(string filePath, string password)
        {
            if (!File.Exists(filePath))
            {
                return Status.FileNotFound;
            }
            try
            {
                var info = new ProcessStartInfo(filePath)
                {
                    Verb = "printto",
                    Arguments = "\"" + PrinterName + "\"",
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                };
                using (Process.Start(info))
                {
                }
                return Status.Ready;
            }
            catch (Exception)
            {
                return Status.PrintError;
            }
        }
    }
}
