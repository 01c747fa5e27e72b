using System;
using System.ComponentModel;
using System.Globalization;
using System.Printing;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// A paper size of the label print preview (PrintPreviewViewModel), in WPF units (1/96 inch):
    /// A4, A5 or a custom one whose width and height the user edits (PageSizeChanged).
    /// Saved in the preview's settings as "name;width;height".
    /// </summary>
    class PaperSize : INotifyPropertyChanged
    {
        private double _width;
        private double _height;

        public PaperSize(PageMediaSizeName pageMediaSizeName, double width, double height)
        {
            PageMediaSizeName = pageMediaSizeName;
            _width = width;
            _height = height;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The width or height changed.
        /// </summary>
        public event EventHandler PageSizeChanged;

        public PageMediaSizeName PageMediaSizeName { get; private set; }

        public double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnSizeChanged("Width");
                }
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnSizeChanged("Height");
                }
            }
        }

        /// <summary>
        /// The longer side (the page width when printing landscape).
        /// </summary>
        public double MaxValue
        {
            get { return Math.Max(Width, Height); }
        }

        /// <summary>
        /// The shorter side.
        /// </summary>
        public double MinValue
        {
            get { return Math.Min(Width, Height); }
        }

        /// <summary>
        /// The size the print ticket takes.
        /// </summary>
        public PageMediaSize PageMediaSize
        {
            get { return new PageMediaSize(PageMediaSizeName, Width, Height); }
        }

        public override string ToString()
        {
            return string.Join(";", PageMediaSizeName, Width.ToString(CultureInfo.InvariantCulture), Height.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads a size saved by ToString; null when there is none or it does not read.
        /// </summary>
        public static PaperSize CreateInstance(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            string[] parts = value.Split(';');
            PageMediaSizeName name;
            double width, height;
            if (parts.Length != 3 || !Enum.TryParse(parts[0], out name)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out width)
                || !double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out height))
            {
                return null;
            }
            return new PaperSize(name, width, height);
        }

        private void OnSizeChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                PropertyChanged(this, new PropertyChangedEventArgs("MaxValue"));
                PropertyChanged(this, new PropertyChangedEventArgs("MinValue"));
            }
            if (PageSizeChanged != null)
            {
                PageSizeChanged(this, EventArgs.Empty);
            }
        }
    }
}
