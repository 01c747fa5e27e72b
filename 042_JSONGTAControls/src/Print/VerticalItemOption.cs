/*
 * Positions one report component vertically and sets its visibility from Top and IsVisible,
 * looking the component up by Name. GetHeight lets a panel stack items, with a hidden or missing
 * component counting as zero height.
 */
using FastReport;

namespace JSON.GTA.Controls.Print
{
    public class VerticalItemOption : Option
    {
        private float _top;
        /// <summary>
        /// Visible by default, both here and through the constructor's optional argument.
        /// </summary>
        private bool _isVisible = true;

        public VerticalItemOption()
        {
        }

        public VerticalItemOption(string title, string name, bool isVisible = true)
            : base(title)
        {
            Name = name;
            IsVisible = isVisible;
        }

        public string Name { get; set; }
        public bool IsVisible
        {
            get { return this._isVisible; }
            set
            {
                if (this._isVisible != value)
                {
                    this._isVisible = value;
                    this.OnPropertyChanged("IsVisible");
                }
            }
        }

        public float Top
        {
            get { return this._top; }
            set
            {
                if (this._top != value)
                {
                    this._top = value;
                    this.OnPropertyChanged("Top");
                }
            }
        }

        /// <summary>
        /// Returns the component's Height only when IsVisible is set and the component exists; it
        /// reads the report's current height, not a stored value.
        /// </summary>
        public float GetHeight(Report Report)
        {
            if (IsVisible)
            {
                var b = Report.FindObject(Name) as ReportComponentBase;
                if (b != null)
                {
                    return b.Height;
                }

                return 0;
            }

            return 0;
        }

        public override bool Process(Report Report)
        {
            var b = Report.FindObject(Name) as ReportComponentBase;
            if (b != null)
            {
                // Top is copied unchanged, so it is in the same units as the component's Top.
                b.Top = Top;
                b.Visible = IsVisible;
                return true;
            }

            return false;
        }
    }
}
