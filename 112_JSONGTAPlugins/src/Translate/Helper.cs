using System.Text.RegularExpressions;

namespace JSON.GTA.Plugins.Translate
{
    internal static class Helper
    {

        /// <summary>
        /// Returns false for null, empty or whitespace text. It also returns false when the target
        /// is English (matched without regard to case) and every character is in the 0x00-0xFF
        /// range, since such text is taken to need no translation.
        /// </summary>
        public static bool NeedTranslate(string source, string toLanguage)
        {
            if (string.IsNullOrWhiteSpace(source) 
                || string.Compare("EN", toLanguage, true) == 0 
                && !Regex.IsMatch(source, @"[^\x00-\xff]"))
            {
                return false;
            }
            return true;
        }


    }
}
