/*
 * Carries one named text Value and an AllowExpressions flag as a print option, with no Process
 * override here; its setters raise property-change notifications only when the new value differs
 * from the stored one.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace JSON.GTA.Controls.Print
{
    public class FixedOption : Option
    {
        private string _value;
        private bool _allowExpressions;

        public FixedOption()
        {

        }
        public FixedOption(string title, string name, bool allowExpressions, string value) : base(title)
        {
            Name = name;
            AllowExpressions = allowExpressions;
            Value = value;
        }

        /// <summary>
        /// Name is a plain auto-property, so changing it raises no change notification, unlike
        /// Value and AllowExpressions.
        /// </summary>
        public string Name { get; set; }
        public string Value

        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public bool AllowExpressions
        {
            get { return _allowExpressions; }

            set
            {
                if (_allowExpressions != value)
                {
                    _allowExpressions = value;
                    OnPropertyChanged("AllowExpressions");
                }
            }
        }
    }
}
