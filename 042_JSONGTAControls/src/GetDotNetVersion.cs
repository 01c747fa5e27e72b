/*
 * Reads the .NET Framework 4.x Release number from the 32-bit view of the local machine registry
 * and turns it into a version label. Get45PlusFromRegistry supplies the number that
 * CheckFor45PlusVersion takes.
 */
using Microsoft.Win32;

namespace JSON.GTA.Controls
{
    public static class GetDotNetVersion
    {
        /// <summary>
        /// 获取.net 4.5以上版本的Release号
        /// </summary>
        public static int Get45PlusFromRegistry()
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                // A missing key or missing value both give 0, which CheckFor45PlusVersion maps to
                // its not-detected text.
                if (baseKey != null && baseKey.GetValue("Release") != null)
                {
                    // The value is unboxed as int, so it must be stored as a DWORD.
                    return (int)baseKey.GetValue("Release");
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 通过释放返回.NET Framework版本
        /// </summary>
        public static string CheckFor45PlusVersion(int releaseKey)
        {
            // Thresholds run from highest down, so the first match is the newest version whose
            // minimum is reached. For example, 461900 fails 528040 but passes 461808 and returns
            // "4.7.2".
            if (releaseKey >= 528040)
                return "4.8";
            if (releaseKey >= 461808)
                return "4.7.2";
            if (releaseKey >= 461308)
                return "4.7.1";
            if (releaseKey >= 460798)
                return "4.7";
            if (releaseKey >= 394802)
                return "4.6.2";
            if (releaseKey >= 394254)
                return "4.6.1";
            if (releaseKey >= 393295)
                return "4.6";
            if (releaseKey >= 379893)
                return "4.5.2";
            if (releaseKey >= 378675)
                return "4.5.1";
            if (releaseKey >= 378389)
                return "4.5";
            return "No 4.5 or later version detected";
        }
    }
}
