/*
 * Holds a print template loaded from an XML file: a Value text with bracketed placeholders, plus
 * named parameters, one of which must be named Width. CreateInstance deserializes the file and
 * remembers its path. CreateTemplateStr puts each parameter's value into the text to produce
 * TemplateStr. Save writes the current state back to that path and rebuilds TemplateStr. Reset
 * restores every parameter to its default before saving.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using JSON.GTA.Exceptions;

namespace JSON.GTA.ControlLibrary
{
    [XmlRoot("PrintTemplate")]
    public class PrintTemplate
    {
        [XmlElement("Value")]
        public string Value { get; set; }

        [XmlAttribute("DataType")]
        public string DataType { get; set; }

        private PrintTemplateParameter[] _parameters;
        [XmlArrayItem("Parameter", typeof(PrintTemplateParameter))]
        public PrintTemplateParameter[] Parameters
        {
	        get { return _parameters; }
	        set 
	        {
                // Rejects null, then requires a Width entry. WidthParameter is assigned before
                // that check, so a missing Width leaves it null and throws
                // ErrorReportTemplateException without storing the array.
                if (value == null)
                    throw new ArgumentNullException("Parameters");

                if (value != null)
                    WidthParameter = value.FirstOrDefault<PrintTemplateParameter>(item => item.Name == "Width");

                if (WidthParameter == null)
                    throw new ErrorReportTemplateException();

                _parameters = value;
	        }
        }

        /// <summary>
        /// 宽度模板参数
        /// </summary>
        [XmlIgnore]
        public PrintTemplateParameter WidthParameter { get; private set; }

        /// <summary>
        /// 生成的模板
        /// </summary>
        [XmlIgnore]
        public string TemplateStr { get; private set; }

        public void CreateTemplateStr()
        {
            var result = this.Value;

            // Parameters must already be set. Each [Name] token is replaced; for example, Value
            // "W=[Width]" with Width "80" gives "W=80".
            foreach (var item in this.Parameters)
            {
                result = result.Replace(string.Format("[{0}]", item.Name), item.Value);
            }

            this.TemplateStr = result;
        }

        public static PrintTemplate CreateInstance(string xmlFile)
        {
            PrintTemplate result;

            var serializer = new XmlSerializer(typeof(PrintTemplate));

            // FileMode.Open needs the file to exist. TemplateStr stays null until
            // CreateTemplateStr or Save runs.
            using (var fs = new FileStream(xmlFile, FileMode.Open))
            {
                result = serializer.Deserialize(fs) as PrintTemplate;
                fs.Close();
            }

            if (result != null)
            {
                result._xmlFile = xmlFile;
            }

            return result;
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        public Boolean Save()
        {
            // Only instances made by CreateInstance have a path; any other instance returns false
            // without writing. The private path field is not written to the XML.
            if (!string.IsNullOrWhiteSpace(this._xmlFile))
            {
                var serializer = new XmlSerializer(typeof(PrintTemplate));

                using (var fs = new FileStream(this._xmlFile, FileMode.Create))
                {
                    serializer.Serialize(fs, this);
                    fs.Close();
                }

                CreateTemplateStr();

                return true;
            }

            return false;
        }

        /// <summary>
        /// 恢复默认
        /// </summary>
        public Boolean Reset()
        {
            if (!string.IsNullOrWhiteSpace(this._xmlFile))
            {

                foreach (var itme in this.Parameters)
                {
                    itme.Value = itme.DefaultValue;
                }

                return Save();
            }

            return false;
        }

        private string _xmlFile;
    }
}
