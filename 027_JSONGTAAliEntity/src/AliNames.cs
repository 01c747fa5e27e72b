/*
 * Pairs a source id and type with multilingual display names, kept both as a key-to-name
 * dictionary and as a flat "key|name;key|name" string; each setter fills the other form.
 */
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    public class AliNames
    {
        public long SourceID { get; set; }
        /// <summary>
        /// 多语言显示名称
        /// </summary> 
        private Dictionary<string, string> _language = new Dictionary<string, string>();
        public Dictionary<string, string> Language
        {
            get 
            {
                // Never returns null: a null field is replaced with an empty dictionary on read.
                if (_language == null)
                    _language = new Dictionary<string, string>();
                return _language;
            }
            set 
            {
                _language = value;
                if (_language != null)
                {
                    foreach (KeyValuePair<string, string> item in _language)
                    {
                        _value = _value + item.Key + "|" + item.Value + ";";
                    }
                    _value = Value.TrimEnd(';');
                }
            }
        }

        private string _value = "";
        public string Value
        {
            get { return _value; }
            set 
            {
                _value = value;
                if (!string.IsNullOrEmpty(_value))
                {
                    // Entries are split on ';' and then on '|', and only pieces with exactly two
                    // parts are added; "en|Red;zh" adds en→Red and skips zh. Dictionary.Add throws
                    // on a key that is already present.
                    var pair = _value.Split(';');
                    foreach (var item in pair)
                    {
                        var key = item.Split('|');
                        if (key.Length == 2)
                        {
                            _language.Add(key[0], key[1]);
                        }
                    }
                }
            }
        }
        public ALI_CATEGORY_LANGUAGE_TYPE SourceType { get; set; }
    }
}
