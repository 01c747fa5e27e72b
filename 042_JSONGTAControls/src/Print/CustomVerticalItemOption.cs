/*
 * Positions and shows or hides the report object named Name through the inherited vertical-item
 * handling, then writes Content into it as its text.
 */
using FastReport;

namespace JSON.GTA.Controls.Print
{
    public class CustomVerticalItemOption : VerticalItemOption
    {
        private string _content;

        public CustomVerticalItemOption()
        {
        }

        public CustomVerticalItemOption(string title, Report report, string name, bool isVisible, string content)
            : base(title, name, isVisible)
        {
            this.Content = content;
        }

        public string Content
        {
            get { return this._content; }
            set
            {
                if (this._content != value)
                {
                    this._content = value;
                    this.OnPropertyChanged("Content");
                }
            }
        }

        public override bool Process(Report Report)
        {
            // Runs first so Top and visibility are applied even when the object is not a
            // TextObject; its result is ignored, and true is returned only for a TextObject.
            base.Process(Report);

            var b = Report.FindObject(Name) as TextObject;
            if (b != null)
            {
                b.Text = Content;
                return true;
            }

            return false;
        }
    }
}
