/*
 * Describes one table column by name: whether it is shown, a Width in a chosen Unit, and
 * ActualWidth, the pixel width that Process writes to the column. The user sets Width, and
 * TableOption fills in ActualWidth by converting Width against the other columns and the table
 * width.
 */
using FastReport;
using FastReport.Table;

namespace JSON.GTA.Controls.Print
{
    public class TableColumnOption : Option
    {
        private Unit _unit;
        private bool _isVisible;
        private float _width;
        private float _actualWidth;

        public TableColumnOption()
        {

        }

        public TableColumnOption(string title, string columnName, Unit unit, bool isVisible, float width) : base(title)
        {
            ColumnName = columnName;
            Unit = unit;
            IsVisible = isVisible;
            Width = width;
        }

        public string ColumnName { get; set; }

        /// <summary>
        /// Unit decides how TableOption reads Width: as centimetres, as pixels, or as a ratio
        /// weight sharing the remaining table width.
        /// </summary>
        public Unit Unit
        {
            get { return this._unit; }
            set
            {
                if (this._unit != value)
                {
                    this._unit = value;
                    this.OnPropertyChanged("Unit");
                }
            }
        }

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

        public float Width
        {
            get { return this._width; }
            set
            {
                if (this._width != value)
                {
                    this._width = value;
                    this.OnPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// Process writes this value, not Width, to the report column.
        /// </summary>
        public float ActualWidth
        {
            get { return this._actualWidth; }
            set
            {
                if (this._actualWidth != value)
                {
                    this._actualWidth = value;
                    this.OnPropertyChanged("ActualWidth");
                }
            }
        }

        public override bool Process(Report Report)
        {
            // Only a FastReport TableColumn with this name is changed; any other object, or no
            // match, returns false.
            var b = Report.FindObject(ColumnName) as TableColumn;
            if (b != null)
            {
                b.Width = ActualWidth;
                b.Visible = IsVisible;
                return true;
            }

            return false;
        }
    }
}
