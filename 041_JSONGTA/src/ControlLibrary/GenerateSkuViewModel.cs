/*
 * Builds SKU codes from a text template made of bracketed placeholders: attribute serial names
 * such as "[Color]" and a counter such as "[1,3]". The template is loaded from and written back to
 * MerchantCodeTemplate.txt in the shop database folder. ExampleCtion renders a preview from the
 * first value of each attribute. SaveMethods parses the counter and passes the template, the
 * models, the start number and the format to the caller's action.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.ObjectModel;

using JSON.GTA.BLL;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
   public class GenerateSkuViewModel : INotifyPropertyChanged
    {
        public string path;

        public Action<string, ReadOnlyCollection<DisplaySkuModel>, int, string> ConvertMethods;

        [field: NonSerializedAttribute]
        private PropertyChangedEventHandler _propertyChanged;

        private bool _isWaiting;

        private string _waitMessage;

        private ReadOnlyCollection<DisplaySkuModel> _displaySkuModels;

        private DisplaySkuModel _attribute;

        /// <summary>
        /// The models array must hold at least one element, because the first one becomes Attribute
        /// and serves as the default placeholder; a null array throws in the ReadOnlyCollection
        /// constructor.
        /// </summary>
        public GenerateSkuViewModel(DisplaySkuModel[] displaySkuModels, Action<string, ReadOnlyCollection<DisplaySkuModel>, int, string> convertMethods)
        {
            this._displaySkuModels = new ReadOnlyCollection<DisplaySkuModel>(displaySkuModels);
            this.ConvertMethods = convertMethods;
            path = AppContext.CurrentShop.GetShopDBPath(true);
            if (File.Exists(path + "MerchantCodeTemplate.txt"))
            {
                BuildFormat = File.ReadAllText(path + "MerchantCodeTemplate.txt");
            }
            // The label list is each model's serial name followed by the counter label, in that
            // order.
            Labels = new List<string>();
            if (_displaySkuModels?.Count > 0)
            {
                foreach (var attr in _displaySkuModels)
                {
                    Labels.Add(attr.SerialNames);
                }
            }
            Labels.Add("自增编号");
            this.Attribute = this._displaySkuModels[0];
            ExampleCtion();
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (null != this._propertyChanged)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        public string WaitMessage
        {
            get
            {
                return this._waitMessage;
            }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        public ReadOnlyCollection<DisplaySkuModel> DisplaySkuModels
        {
            get
            {
                return this._displaySkuModels;
            }
            set
            {
                if (this._displaySkuModels != value)
                {
                    this._displaySkuModels = value;
                    this.OnPropertyChanged("DisplaySkuModels");
                }
            }
        }

        public DisplaySkuModel Attribute
        {
            get
            {
                return this._attribute;
            }
            set
            {
                if (this._attribute != value)
                {
                    this._attribute = value;
                    this.OnPropertyChanged("Attribute");
                }
            }
        }

        private string _buildFormat;

        public string BuildFormat
        {
            get
            {
                return this._buildFormat;
            }
            set
            {
                if (this._buildFormat != value)
                {
                    this._buildFormat = value;
                    this.OnPropertyChanged("BuildFormat");
                    // Every change is saved to disk at once, including the value loaded in the
                    // constructor and the default from Generate.
                    File.WriteAllText(path + "MerchantCodeTemplate.txt", BuildFormat);
                }
            }
        }

        /// <summary>
        /// Does nothing for a blank template. It runs on a background thread via ThreadProxy, so
        /// ConvertMethods also runs off the UI thread.
        /// </summary>
        public void SaveMethods()
        {
            if (!string.IsNullOrWhiteSpace(BuildFormat))
            {
                int start;
                string format;
                GrowId(BuildFormat, out start, out format);
                this.ConvertMethods(BuildFormat, this.DisplaySkuModels, start, format);
            }
        }

        /// <summary>
        /// Reads the first "[n,m]" placeholder: n is the start and m the digit count, padded as a
        /// format of m zeros. For example, "[1,3]" gives start 1 and format "000". With no
        /// placeholder, start is 0 and format is "0".
        /// </summary>
        private void GrowId(string sku, out int start, out string format)
        {
            start = 0;
            int digits = 0;
            if (sku != null)
            {
            Match match = Regex.Match(sku, @"\[\d+,\d+\]");
         
                if (match != null)
                {
                    MatchCollection numbers = Regex.Matches(match.ToString(), @"\d+");
                    if (numbers != null && numbers.Count == 2)
                    {
                        int.TryParse(numbers[0].ToString(), out start);
                        int.TryParse(numbers[1].ToString(), out digits);
                    }
                }
            }


            format = "0";
            // The loop runs digits minus one times, so any digit count of 0 or 1 still yields a
            // single "0".
            for (int i = 1; i < digits; i++)
            {
                format = string.Format(format + "{0}", "0");
            }
        }

        /// <summary>
        /// A missing template is replaced by the default before rendering the preview.
        /// </summary>
        public void ExampleCtion()
        {
            if (BuildFormat == null)
            {
                Generate();
            }
            Example = BuildFormat;
            int start;
            string format;
            GrowId(Example, out start, out format);
            // Every counter placeholder shows start minus one in the parsed format. For example,
            // "Code-[Color]-[1,3]" becomes "Code-[Color]-000".
            this.Example = Regex.Replace(Example, @"\[\d+,\d+\]", string.Format("{0:" + format + "}", start - 1));
            foreach (var i in DisplaySkuModels)
            {
                // Each attribute that has a name and values replaces its placeholder with its
                // first value's name, so with first value "Red" the preview becomes
                // "Code-Red-000".
                if (i.Names != null && i.Values.Length > 0)
                {
                    this.Example = this.Example.Replace(string.Format("[{0}]", i.SerialNames), i.Values[0]?.Name);
                }
            }
        }

        public void Reduction()
        {
            Generate();
        }

        /// <summary>
        /// The default template is "Code-[" followed by the first model's serial name and "]". It
        /// is assigned through BuildFormat, so it is also written to the template file.
        /// </summary>
        private void Generate()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Code");
            sb.Append("-");
            sb.Append("[");
            sb.Append(DisplaySkuModels[0]?.SerialNames);
            sb.Append("]");
            BuildFormat = sb.ToString();
        }

        private string _example;

        public string Example
        {
            get
            {
                return _example;
            }
            set
            {
                if (this._example != value)
                {
                    _example = value;
                    this.OnPropertyChanged("Example");
                }
            }
        }

        private List<string> _labels;

        public List<string> Labels
        {
            get { return _labels; }
            set
            {
                if (this._labels != value)
                {
                    _labels = value;
                    this.OnPropertyChanged("Labels");
                }
            }
        }
    }
}
