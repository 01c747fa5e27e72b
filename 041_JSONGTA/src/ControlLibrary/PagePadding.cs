/*
 * Holds four page margins as a bindable object and converts them to a WPF Thickness and to and
 * from a semicolon-separated string. Each side's setter raises change notifications for its own
 * name and for the computed Value, so bindings to Value refresh when any side changes. ToString
 * writes Left;Top;Right;Bottom and CreateInstance parses that same order back, so the two form a
 * round trip. CreateInstance falls back to default margins on empty input or a wrong part count.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    class PagePadding : INotifyPropertyChanged
    {
        #region 构造
        /// <summary>
        /// The first argument sets both Left and Right, and the second sets both Top and Bottom.
        /// </summary>
        public PagePadding(double LeftAndRight, double TopAndBottom)
        {
            this.Left = this.Right = LeftAndRight;
            this.Top = this.Bottom = TopAndBottom;
        }

        public PagePadding(double left, double top, double right, double bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        private double _left;
        public double Left
        {
            get { return _left; }
            set
            {
                // Exact double comparison skips notification when the same value is assigned
                // again; all four sides follow this pattern.
                if (_left != value)
                {
                    this._left = value;
                    this.OnPropertyChanged("Left");
                    // Value has no field or setter of its own, so this extra notification is the
                    // only way bindings to it learn that a side changed.
                    this.OnPropertyChanged("Value");
                }
            }
        }
        private double _right;

        public double Right
        {
            get { return _right; }
            set
            {
                if (_right != value)
                {
                    this._right = value;
                    this.OnPropertyChanged("Right");
                    this.OnPropertyChanged("Value");
                }
            }
        }

        private double _top;

        public double Top
        {
            get { return _top; }
            set
            {
                if (_top != value)
                {
                    this._top = value;
                    this.OnPropertyChanged("Top");
                    this.OnPropertyChanged("Value");
                }
            }
        }

        private double _bottom;

        public double Bottom
        {
            get { return _bottom; }
            set
            {
                if (_bottom != value)
                {
                    this._bottom = value;
                    this.OnPropertyChanged("Bottom");
                    this.OnPropertyChanged("Value");
                }
            }
        }

        public Thickness Value
        {
            // A new Thickness is built on each read; its argument order of left, top, right,
            // bottom matches the four-value constructor and ToString.
            get { return new Thickness(this.Left, this.Top, this.Right, this.Bottom); }
        }

        public override string ToString()
        {
            // For example, margins 10, 48, 10, 48 give "10;48;10;48"; the numbers are formatted
            // with the current culture.
            return string.Join(";", this.Left, this.Top, this.Right, this.Bottom);
        }

        public static PagePadding CreateInstance(string value)
        {
            // Default for null, blank or wrongly sized input: the first value for left and right,
            // and 48 for top and bottom.
            PagePadding result = new PagePadding(18.89763779527559d, 48);
            if (string.IsNullOrWhiteSpace(value))
            {
                return result;
            }
            string[] paddings = value.Split(';');
            // Exactly four parts are required, so "1;2;3" returns the default. A part that is not
            // a number makes double.Parse throw instead of falling back, and parsing uses the
            // current culture, as ToString does.
            return paddings.Length != 4 ? result : new PagePadding(double.Parse(paddings[0]), double.Parse(paddings[1]), double.Parse(paddings[2]), double.Parse(paddings[3]));
        }
    }
}
