using System.ComponentModel;
using System.Xml.Serialization;
using FastReport;
using Newtonsoft.Json;

namespace JSON.GTA.Controls.Print
{
    /// <summary>
    /// One setting of a print template's .config file. Each kind applies itself to the report in
    /// Process; Parent is the group that holds it and is not saved.
    /// </summary>
    public class Option : INotifyPropertyChanged
    {
        public Option()
        {
        }

        public Option(string title)
        {
            Title = title;
        }

        public string Title { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public Option Parent { get; set; }

        /// <summary>
        /// Applies the setting to the report; false when its target is not found. A plain value
        /// such as FixedOption has nothing to apply.
        /// </summary>
        public virtual bool Process(Report report)
        {
            return false;
        }

        /// <summary>
        /// FastReport measures objects in pixels at 96 per inch: 1 cm is 96 / 2.54, about 37.8 px.
        /// </summary>
        public static float CentimeterToPixel(float centimeter)
        {
            return centimeter * 96f / 2.54f;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
