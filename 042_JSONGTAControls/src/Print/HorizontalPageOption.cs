/*
 * Extends page settings with a split between a left and a right set of report objects whose
 * boundary follows LeftWidth. The difference between LeftWidth and DefaultLeftWidth, in
 * centimetres, widens the left objects, narrows the right ones by the same amount and shifts the
 * right ones along by it, so the right edge stays put.
 */
using FastReport;

namespace JSON.GTA.Controls.Print
{
    public class HorizontalPageOption : PageOption
    {
        private float _leftWidth;

        public HorizontalPageOption()
        {
        }

        public HorizontalPageOption(string title, string name, string[] zoomChildNames, string[] separatorNames,
            int columnCount, string[] leftChildNames, string[] rightChildNames, float defaultLeftWidth)
            : base(title, name, zoomChildNames, separatorNames, columnCount)
        {
            LeftChildNames = leftChildNames;
            RightChildNames = rightChildNames;
            // Both start equal, so a freshly built option makes no change until LeftWidth is
            // edited.
            LeftWidth = DefaultLeftWidth = defaultLeftWidth;
        }

        public float DefaultLeftWidth { get; set; }

        public float LeftWidth
        {
            get { return this._leftWidth; }
            set
            {
                if (this._leftWidth != value)
                {
                    this._leftWidth = value;
                    this.OnPropertyChanged("LeftWidth");
                }
            }
        }

        public string[] LeftChildNames { get; set; }

        public string[] RightChildNames { get; set; }

        public override bool Process(Report Report)
        {
            var result = base.Process(Report);

            var b = Report.FindObject(Name) as ReportPage;
            if (b != null)
            {
                // Example: DefaultLeftWidth 5 and LeftWidth 6 give a delta of 1, so left objects
                // grow, and right objects shrink and move right, by CentimeterToPixel(1).
                UpdateWidth(Report, LeftChildNames, LeftWidth - DefaultLeftWidth);
                UpdateWidth(Report, RightChildNames, -(LeftWidth - DefaultLeftWidth));
                UpdateLeft(b, RightChildNames, LeftWidth - DefaultLeftWidth);
                return true;
            }

            return false;
        }
    }
}
