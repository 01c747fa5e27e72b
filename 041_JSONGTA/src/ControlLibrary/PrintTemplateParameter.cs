using System.Xml.Serialization;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// A parameter of a label print template (PrintTemplate): "[Name]" in the template's text is
    /// replaced by Value; Reset puts DefaultValue back. The template needs one named "Width" (the
    /// label's column width).
    /// </summary>
    public class PrintTemplateParameter
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Value")]
        public string Value { get; set; }

        [XmlAttribute("DefaultValue")]
        public string DefaultValue { get; set; }
    }
}
