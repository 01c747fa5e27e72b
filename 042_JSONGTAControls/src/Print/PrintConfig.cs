/*
 * Holds the top-level print options that are read from and written back to an XML file, and
 * applies them to a report. Instances come from Load, which deserializes the file and records its
 * path in ConfigFile so that a later Save writes to the same file. Process hands the report to
 * each option in array order.
 */
using FastReport;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace JSON.GTA.Controls.Print
{
    public class PrintConfig
    {
        private PrintConfig()
        {
        }

        [XmlIgnore]
        public bool HasOptions
        {
            get { return Options != null && Options.Length > 0; }
        }

        [XmlArray("Options")]
        [XmlArrayItem("CustomVerticalItemOption", typeof(CustomVerticalItemOption))]
        [XmlArrayItem("GroupOption", typeof(GroupOption))]
        [XmlArrayItem("HorizontalPageOption", typeof(HorizontalPageOption))]
        [XmlArrayItem("PageOption", typeof(PageOption))]
        [XmlArrayItem("TableColumnOption", typeof(TableColumnOption))]
        [XmlArrayItem("TableOption", typeof(TableOption))]
        [XmlArrayItem("VerticalItemOption", typeof(VerticalItemOption))]
        [XmlArrayItem("VerticalPanelOption", typeof(VerticalPanelOption))]
        [XmlArrayItem("PrefixVerticalItemOption", typeof(PrefixVerticalItemOption))]
        [XmlArrayItem("FixedOption", typeof(FixedOption))]
        public Option[] Options { get; set; }

        /// <summary>
        /// Not written to the XML; Load sets it after deserialization.
        /// </summary>
        [XmlIgnore]
        public string ConfigFile { get; set; }

        public bool Save()
        {
            // Without a path nothing is written and false is returned; otherwise the whole object,
            // including all nested options, is serialized over the file.
            if (!string.IsNullOrWhiteSpace(ConfigFile))
            {
                var serializer = new XmlSerializer(typeof(PrintConfig));
                using (var writer = XmlWriter.Create(ConfigFile))
                {
                    serializer.Serialize(writer, this);
                    writer.Close();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Shared list of the three Unit values, in this order.
        /// </summary>
        public static Unit[] Units = new[] { Unit.Ratio, Unit.Centimeter, Unit.Pixel };

        public static PrintConfig Load(string configFile, Report report)
        {
            // A missing file gives null rather than an empty config.
            if (File.Exists(configFile))
            {
                PrintConfig config;
                var serializer = new XmlSerializer(typeof(PrintConfig));
                using (var reader = XmlReader.Create(configFile))
                {
                    config = serializer.Deserialize(reader) as PrintConfig;
                    reader.Close();
                }

                config.ConfigFile = configFile;
                return config;
            }

            return null;
        }

        /// <summary>
        /// A null Options array is treated as nothing to apply, and each option's own result is
        /// ignored.
        /// </summary>
        public void Process(Report report)
        {
            if (Options != null)
            {
                foreach (Option o in Options)
                {
                    o.Process(report);
                }
            }
        }
    }
}
