// Stand-in for FastReport .NET (not served here): a report is the object tree of a .frx file
// (XML), read and written back with the attributes it holds; the program finds objects by name
// and moves, sizes or hides them. Preparing, preview, printing and the designer are plain.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace FastReport
{
    public class Base
    {
        internal readonly List<Base> ChildObjects = new List<Base>();
        internal readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
        internal string TypeName;

        public string Name { get; set; }

        public Base Parent { get; internal set; }

        public Report Report
        {
            get
            {
                var b = this;
                while (b.Parent != null) b = b.Parent;
                return b as Report;
            }
        }

        /// <summary>Searches this object's children and their children by name.</summary>
        public Base FindObject(string name)
        {
            foreach (var c in ChildObjects)
            {
                if (c.Name == name) return c;
                var found = c.FindObject(name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>A copy, so objects may be deleted while it is walked.</summary>
        public List<Base> AllObjects
        {
            get
            {
                var list = new List<Base>();
                foreach (var c in ChildObjects)
                {
                    list.Add(c);
                    list.AddRange(c.AllObjects);
                }
                return list;
            }
        }

        public void Delete()
        {
            if (Parent != null)
            {
                Parent.ChildObjects.Remove(this);
                Parent = null;
            }
        }

        internal void AddChild(Base child)
        {
            child.Parent = this;
            ChildObjects.Add(child);
        }

        /// <summary>
        /// Any attribute the stub has no property for is kept as text and written back unchanged,
        /// so it survives a load and save. Unlike FastReport, which reads such attributes (fonts,
        /// borders, fills and the like) into properties, here they have no effect on layout,
        /// preview or printing.
        /// </summary>
        internal virtual void ReadAttribute(string name, string value)
        {
            if (name == "Name") Name = value;
            else Attributes[name] = value;
        }

        internal virtual void WriteAttributes(XmlWriter writer)
        {
            if (Name != null) writer.WriteAttributeString("Name", Name);
            foreach (var a in Attributes) writer.WriteAttributeString(a.Key, a.Value);
        }

        internal static float ToFloat(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        internal static string FromFloat(float f)
        {
            return f.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class ComponentBase : Base
    {
        private bool _visible = true;

        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        internal override void ReadAttribute(string name, string value)
        {
            switch (name)
            {
                case "Left": Left = ToFloat(value); break;
                case "Top": Top = ToFloat(value); break;
                case "Width": Width = ToFloat(value); break;
                case "Height": Height = ToFloat(value); break;
                case "Visible": Visible = bool.Parse(value); break;
                default: base.ReadAttribute(name, value); break;
            }
        }

        internal override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            if (Left != 0) writer.WriteAttributeString("Left", FromFloat(Left));
            if (Top != 0) writer.WriteAttributeString("Top", FromFloat(Top));
            if (Width != 0) writer.WriteAttributeString("Width", FromFloat(Width));
            if (Height != 0) writer.WriteAttributeString("Height", FromFloat(Height));
            if (!Visible) writer.WriteAttributeString("Visible", "false");
        }
    }

    public class ReportComponentBase : ComponentBase
    {
    }

    public class TextObject : ReportComponentBase
    {
        public string Text { get; set; }

        internal override void ReadAttribute(string name, string value)
        {
            if (name == "Text") Text = value;
            else base.ReadAttribute(name, value);
        }

        internal override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            if (Text != null) writer.WriteAttributeString("Text", Text);
        }
    }

    public class BandBase : ReportComponentBase
    {
    }

    /// <summary>A band printed once for each row of its data source.</summary>
    public class DataBand : BandBase
    {
        /// <summary>
        /// This gives only the text of the DataSource attribute, or null when it is missing.
        /// FastReport's DataBand.DataSource holds the data source object instead.
        /// </summary>
        public string DataSourceName
        {
            get { string s; return Attributes.TryGetValue("DataSource", out s) ? s : null; }
        }
    }

    public class PageBase : ComponentBase
    {
    }

    public class PageColumns
    {
        private int _count = 1;

        public int Count
        {
            get { return _count; }
            set { _count = value; }
        }

        public float Width { get; set; }

        public List<float> Positions { get; } = new List<float>();
    }

    /// <summary>Paper sizes and margins are in millimetres.</summary>
    public class ReportPage : PageBase
    {
        public ReportPage()
        {
            PaperWidth = 210;
            PaperHeight = 297;
            LeftMargin = TopMargin = RightMargin = BottomMargin = 10;
            Columns = new PageColumns();
        }

        public float PaperWidth { get; set; }
        public float PaperHeight { get; set; }
        /// <summary>
        /// Setting Landscape here leaves the paper sizes and margins as they are, unlike
        /// FastReport, which swaps PaperWidth and PaperHeight when Landscape changes. This stub
        /// swaps the two sizes only when Prepare lays a landscape page out.
        /// </summary>
        public bool Landscape { get; set; }
        public float LeftMargin { get; set; }
        public float TopMargin { get; set; }
        public float RightMargin { get; set; }
        public float BottomMargin { get; set; }
        public PageColumns Columns { get; private set; }

        internal override void ReadAttribute(string name, string value)
        {
            switch (name)
            {
                case "PaperWidth": PaperWidth = ToFloat(value); break;
                case "PaperHeight": PaperHeight = ToFloat(value); break;
                case "Landscape": Landscape = bool.Parse(value); break;
                case "LeftMargin": LeftMargin = ToFloat(value); break;
                case "TopMargin": TopMargin = ToFloat(value); break;
                case "RightMargin": RightMargin = ToFloat(value); break;
                case "BottomMargin": BottomMargin = ToFloat(value); break;
                case "Columns.Count": Columns.Count = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "Columns.Width": Columns.Width = ToFloat(value); break;
                case "Columns.Positions":
                    foreach (var p in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        Columns.Positions.Add(ToFloat(p));
                    break;
                default: base.ReadAttribute(name, value); break;
            }
        }

        internal override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            writer.WriteAttributeString("PaperWidth", FromFloat(PaperWidth));
            writer.WriteAttributeString("PaperHeight", FromFloat(PaperHeight));
            if (Landscape) writer.WriteAttributeString("Landscape", "true");
            writer.WriteAttributeString("LeftMargin", FromFloat(LeftMargin));
            writer.WriteAttributeString("TopMargin", FromFloat(TopMargin));
            writer.WriteAttributeString("RightMargin", FromFloat(RightMargin));
            writer.WriteAttributeString("BottomMargin", FromFloat(BottomMargin));
            if (Columns.Count != 1) writer.WriteAttributeString("Columns.Count", Columns.Count.ToString(CultureInfo.InvariantCulture));
            if (Columns.Width != 0) writer.WriteAttributeString("Columns.Width", FromFloat(Columns.Width));
            if (Columns.Positions.Count > 0)
                writer.WriteAttributeString("Columns.Positions", string.Join(",", Columns.Positions.ConvertAll(FromFloat)));
        }
    }
}
