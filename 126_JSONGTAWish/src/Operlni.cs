/*
 * Wraps the kernel32 INI profile functions to read and write key/value pairs in a section. Every
 * call takes the file path as an argument.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace JSON.GTA.Wish
{
    public class Operlni
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string Key, string value, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string Key, string defValue, StringBuilder retValue, int size, string filePath);

        public static string strFilePath { get; set; }

        public static string ReadIni(string section, string Key, string defValue, string filePath)
        {
            // The value is read into a 255-character buffer, so longer values come back truncated.
            // A missing key yields defValue.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(section, Key, defValue, temp, 255, filePath);
            return temp.ToString();
        }

        public static void WriteIni(string section, string Key, string Value, string filePath)
        {
            WritePrivateProfileString(section, Key, Value, filePath);
        }
    }
}
