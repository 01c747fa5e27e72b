/*
 * Keeps only the first or last N characters of each selected locale entry of a multilingual
 * subject. N is parsed from the argument text, and the ReserveWay given to the constructor chooses
 * which end is kept and which Title is shown.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class KeepNumberMultilingual : SubjectMultilingual<string>
    {
        public enum ReserveWay : byte
        { 
            /// <summary>
            /// 保留前面几位
            /// </summary>
            Before,
            /// <summary>
            /// 保留后面几位
            /// </summary>
            Later
        }
        public KeepNumberMultilingual(ReserveWay reserveWay)
        {
            this.ReserveWayHandle = reserveWay;
        }
        public ReserveWay ReserveWayHandle { get; set; }
        public override string DataTemplateKey
        {
            get { return "KeepNumberProcessor"; }
        }
        public override string Title
        {
            get
            {
                if (this.ReserveWayHandle == ReserveWay.Later)
                {
                    return "保留后几位";
                }
                return "保留前几位";
            }
        }
        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected override string ConvertString(string value, string argument)
        {
            int reserveNumber = 0;
            // A non-numeric or empty argument leaves reserveNumber at 0, which keeps nothing:
            // "ABCDEF" with "x" becomes an empty string.
            int.TryParse(argument, out reserveNumber);
            if (this.ReserveWayHandle == ReserveWay.Before)
            {
                //将要保留的数据不能大于原数据
                if (!string.IsNullOrWhiteSpace(value) && value.Length > reserveNumber)
                {
                    // Applies only when the value is longer than N: "ABCDEF" with "3" gives "ABC",
                    // while "AB" with "3" is returned whole. Null or blank values are never cut.
                    return value.Substring(0, reserveNumber);
                }
            }
            else if (this.ReserveWayHandle == ReserveWay.Later)
            {
                //将要保留的数据不能大于原数据
                if (!string.IsNullOrWhiteSpace(value) && (value.Length - reserveNumber) >= 0)
                {
                    // Takes the last N characters when N is at most the length: "ABCDEF" with "2"
                    // gives "EF", and "AB" with "3" is returned whole.
                    return value.Substring(value.Length - reserveNumber);
                }
            }
            return value;
        }

        protected override KeyValuePair<ReadOnlyCollection<CommonModel>, string> Process(KeyValuePair<ReadOnlyCollection<CommonModel>, string> value, string argument)
        {
            return this.ConvertString(value, argument);
        }
    }
}
