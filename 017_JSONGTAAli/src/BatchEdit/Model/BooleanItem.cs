/*
 * A bindable yes/no option with an optional display name. Its setters raise PropertyChanged only
 * when the value actually changes, and it round-trips through a JSON object with Value and Name
 * keys.
 */
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 是/否选项（显示名和取值）：批量编辑模板里保存的是/否参数由它还原（ActionItem）
    /// </summary>
    public class BooleanItem : ProcessorConvert
    {
        private bool _value;
        private string _name;

        public bool Value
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

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public override string ToString()
        {
            // A null or empty Name falls back to the localized true or false text.
            return string.IsNullOrEmpty(Name) ? (Value ? lang.TrueText : lang.FalseText) : Name;
        }

        public override string SerializeObject()
        {
            // Only Value and Name are written, which are the two keys DeserializeObject reads
            // back.
            return base.SerializeObject(new { Value, Name });
        }

        public override void DeserializeObject(string Data)
        {
            // JObject.Parse throws if Data is not a JSON object; values are assigned through the
            // setters, so changed ones raise PropertyChanged.
            var jo = JObject.Parse(Data);
            Value = jo.Value<bool>("Value");
            Name = jo.Value<string>("Name");
        }
    }
}
