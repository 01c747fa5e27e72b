/*
 * Applies paper size, margins, orientation, column layout and separator visibility to the report
 * page named Name, with all lengths held in centimetres and written to FastReport in millimetres.
 * When the page's column width changes, the change is passed on to the objects listed in
 * ZoomChildNames so they grow or shrink with the page. UpdateWidth and UpdateLeft are shared with
 * derived options for resizing and shifting named objects by a centimetre delta.
 */
using FastReport;
using FastReport.Table;

namespace JSON.GTA.Controls.Print
{
    public class PageOption : Option
    {
        private bool _landscape;
        /// <summary>
        /// Defaults are in centimetres: 21 by 29.7 paper with 0.5 side and 1 top and bottom
        /// margins, which Process writes as 210 by 297 mm and 5 and 10 mm.
        /// </summary>
        private float _paperWidth = 21;
        private float _paperHeight = 29.7f;
        private float _leftMargin = .5f;
        private float _topMargin = 1;
        private float _rightMargin = .5f;
        private float _bottomMargin = 1;
        private bool _showSeparator = true;
        private int _columnCount = 1;

        public PageOption()
        {
        }

        public PageOption(string title, string name, string[] zoomChildNames, string[] separatorNames, int columnCount)
            : base(title)
        {
            Name = name;
            ZoomChildNames = zoomChildNames;
            SeparatorNames = separatorNames;
            ColumnCount = columnCount;
        }

        /// <summary>
        /// Name identifies the target ReportPage; ZoomChildNames and SeparatorNames list other
        /// report objects by name.
        /// </summary>
        public string Name { get; set; }
        public string[] ZoomChildNames { get; set; }

        public string[] SeparatorNames { get; set; }

        public float PaperWidth
        {
            get { return this._paperWidth; }
            set
            {
                if (this._paperWidth != value)
                {
                    this._paperWidth = value;
                    this.OnPropertyChanged("PaperWidth");
                }
            }
        }

        public float PaperHeight
        {
            get { return this._paperHeight; }
            set
            {
                if (this._paperHeight != value)
                {
                    this._paperHeight = value;
                    this.OnPropertyChanged("PaperHeight");
                }
            }
        }

        public float LeftMargin
        {
            get { return this._leftMargin; }
            set
            {
                if (this._leftMargin != value)
                {
                    this._leftMargin = value;
                    this.OnPropertyChanged("LeftMargin");
                }
            }
        }

        public float TopMargin
        {
            get { return this._topMargin; }
            set
            {
                if (this._topMargin != value)
                {
                    this._topMargin = value;
                    this.OnPropertyChanged("TopMargin");
                }
            }
        }

        public float RightMargin
        {
            get { return this._rightMargin; }
            set
            {
                if (this._rightMargin != value)
                {
                    this._rightMargin = value;
                    this.OnPropertyChanged("RightMargin");
                }
            }
        }

        public float BottomMargin
        {
            get { return this._bottomMargin; }
            set
            {
                if (this._bottomMargin != value)
                {
                    this._bottomMargin = value;
                    this.OnPropertyChanged("BottomMargin");
                }
            }
        }

        public bool Landscape
        {
            get { return this._landscape; }
            set
            {
                if (this._landscape != value)
                {
                    this._landscape = value;
                    this.OnPropertyChanged("Landscape");
                }
            }
        }

        public bool ShowSeparator
        {
            get { return this._showSeparator; }
            set
            {
                if (this._showSeparator != value)
                {
                    this._showSeparator = value;
                    this.OnPropertyChanged("ShowSeparator");
                }
            }
        }

        public int ColumnCount
        {
            get { return this._columnCount; }
            set
            {
                if (this._columnCount != value)
                {
                    // Values of zero or below are stored as 1, so Process never divides by zero
                    // columns; a notification is raised whenever the incoming value differs from
                    // the stored one.
                    if (value > 0)
                    {
                        this._columnCount = value;
                    }
                    else
                    {
                        this._columnCount = 1;
                    }
                    this.OnPropertyChanged("ColumnCount");
                }
            }
        }

        public override bool Process(Report Report)
        {
            var b = Report.FindObject(Name) as ReportPage;
            if (b != null)
            {
                // Captured before any change so the width difference can be passed to the zoom
                // children afterwards.
                var oldWidth = b.Columns.Width;
                if (b.Landscape)
                {
                    b.PaperWidth = PaperHeight * 10;
                    b.PaperHeight = PaperWidth * 10;
                }
                else
                {
                    b.PaperWidth = PaperWidth * 10;
                    b.PaperHeight = PaperHeight * 10;
                }
                b.Landscape = Landscape;
                // Multiplying by 10 converts the stored centimetres to the millimetres FastReport
                // page properties use.
                b.LeftMargin = LeftMargin * 10;
                b.TopMargin = TopMargin * 10;
                b.RightMargin = RightMargin * 10;
                b.BottomMargin = BottomMargin * 10;

                // The multi-column layout is rebuilt only when the template page already has more
                // than one column; a single-column page ignores ColumnCount and gets the whole
                // printable width.
                if (b.Columns.Count > 1)
                {
                    // Example: 210 mm paper with 5 mm margins leaves 200; three columns with 5 mm
                    // gaps leave 190, so each column is about 63.33 mm wide, placed at 0, 68.33
                    // and 136.67.
                    var width = b.PaperWidth - b.LeftMargin - b.RightMargin;
                    width -= (ColumnCount - 1) * 5;
                    b.Columns.Count = ColumnCount;
                    b.Columns.Width = width / ColumnCount;
                    b.Columns.Positions.Clear();
                    for (int i = 0; i < ColumnCount; i++)
                    {
                        if (i == 0)
                        {
                            b.Columns.Positions.Add(0);
                        }
                        else
                        {
                            b.Columns.Positions.Add(i * (b.Columns.Width + 5));
                        }
                    }
                }
                else
                {
                    b.Columns.Width = b.PaperWidth - b.LeftMargin - b.RightMargin;
                }

                // The column width change is divided by 10 to get the centimetres UpdateWidth
                // expects; a column 20 mm wider passes 2.
                UpdateWidth(Report, ZoomChildNames, (b.Columns.Width - oldWidth) / 10);

                // Each listed object that exists is shown or hidden by ShowSeparator; names that
                // resolve to nothing are skipped.
                if (SeparatorNames != null)
                {
                    foreach (var name in SeparatorNames)
                    {
                        var v = Report.FindObject(name) as ComponentBase;
                        if (v != null)
                        {
                            v.Visible = ShowSeparator;
                        }
                    }
                }

                // True once the page is found, whether or not any named child exists.
                return true;
            }

            return false;
        }

        /// <summary>
        /// addedValue is in centimetres: a ReportPage among the names gets it as millimetres added
        /// to PaperWidth, and any other component gets it converted to pixels added to Width. Names
        /// that resolve to nothing are skipped.
        /// </summary>
        protected void UpdateWidth(Report Report, string[] names, float addedValue)
        {
            var delta = addedValue * 10;
            var deltaPixel = PageOption.CentimeterToPixel(addedValue);
            foreach (var name in names)
            {
                var v = Report.FindObject(name) as ComponentBase;
                if (v != null)
                {
                    if (v is ReportPage)
                    {
                        ((ReportPage)(object)v).PaperWidth += delta;
                    }
                    else
                    {
                        v.Width += deltaPixel;
                    }
                }
            }
        }

        /// <summary>
        /// Shifts each named object right by addedValue centimetres converted to pixels, or left
        /// for a negative value; it searches only the given page, whereas UpdateWidth searches the
        /// whole report.
        /// </summary>
        protected void UpdateLeft(PageBase page, string[] names, float addedValue)
        {
            var deltaPixel = PageOption.CentimeterToPixel(addedValue);
            foreach (var name in names)
            {
                var v = page.FindObject(name) as ComponentBase;
                if (v != null)
                {
                    v.Left += deltaPixel;
                }
            }
        }
    }
}
