/*
 * Fills a "[Prefix]" placeholder in the text of the report object named Name with Prefix, then
 * applies the inherited position and visibility.
 */
using FastReport;
using System;

namespace JSON.GTA.Controls.Print
{
    public class PrefixVerticalItemOption : VerticalItemOption
    {
        private string _prefix;

        public PrefixVerticalItemOption()
        {
        }

        public PrefixVerticalItemOption(string title, Report report, string name, string prefix, bool isVisibility = true)
            : base(title, name, isVisibility)
        {
            Prefix = prefix;
        }

        public string Prefix
        {
            get { return this._prefix; }
            set
            {
                if (this._prefix != value)
                {
                    this._prefix = value;
                    this.OnPropertyChanged("Prefix");
                }
            }
        }

        public override bool Process(Report Report)
        {
            var b = Report.FindObject(Name) as ReportComponentBase;
            if (b != null)
            {
                var txtB = b as TextObject;
                if (txtB != null)
                {
                    // The replacement changes the report's own text, so once it has run the
                    // placeholder is gone and a later Process with a different Prefix changes
                    // nothing.
                    txtB.Text = txtB.Text.Replace("[Prefix]", Prefix);
                }

                // Reached only when the object exists; non-text objects skip the replacement but
                // still get Top and visibility.
                return base.Process(Report);
            }

            return false;
        }
    }
}
