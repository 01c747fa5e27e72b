/*
 * A list of TranslateModule entries carrying a time string and character count.
 */
using System.Collections.Generic;

namespace JSON.GTA.ControlLibrary
{
    public class SelectTime : List<TranslateModule>
    {
        public string CountTime { get; set; }
        public double CountCharacter { get; set; }
    }
}
