/*
 * Holds a product-detail text style (size, weight, alignment, colour) that Newtonsoft serializes
 * under lower-case JSON names. Each setter stores a value and raises PropertyChanged only when the
 * value differs. Two implicit operators convert to and from the DetailsTemplate style type by
 * matching enum numbers.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace JSON.GTA.Ali.Entity
{
    public class ProdocutDetailNewStyle : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized can only mark fields, so the event uses this backing delegate with
        /// explicit add/remove accessors to keep subscribers out of formatter serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// Checks for subscribers first, because invoking a null delegate would throw.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private FontSizeType? _fontSize = FontSizeType.px12;
        /// <summary>
        /// Without StringEnumConverter the size serializes as a number, e.g. px16 becomes 16, while
        /// FontWeight and Align serialize as names such as "bold" or "left".
        /// </summary>
        [JsonProperty(PropertyName = "fontSize")]
        public FontSizeType? FontSize
        {
            get { return this._fontSize; }
            set
            {
                // Assigning the current value raises nothing, so listeners see only real changes.
                if (this._fontSize != value)
                {
                    this._fontSize = value;
                    OnPropertyChanged("FontSize");
                }
            }
        }

        private FontWeightType? _fontWeight = FontWeightType.normal;
        [JsonProperty(PropertyName = "fontWeight")]
        [JsonConverter(typeof(StringEnumConverter))]
        public FontWeightType? FontWeight
        {
            get { return this._fontWeight; }
            set
            {
                if (this._fontWeight != value)
                {
                    this._fontWeight = value;
                    OnPropertyChanged("FontWeight");
                }
            }
        }

        private AlignType? _align = AlignType.left;
        [JsonProperty(PropertyName = "align" )]
        [JsonConverter(typeof(StringEnumConverter))]
        public AlignType? Align
        {
            get { return this._align; }
            set
            {
                if (this._align != value)
                {
                    this._align = value;
                    OnPropertyChanged("Align");
                }
            }
        }

        private string _color = "#000000";
        [JsonProperty(PropertyName = "color")]
        public string Color
        {
            get
            {
                // A nine-character value is treated as #AARRGGBB: "#FF112233" is returned as
                // "#112233", but a value with another alpha, such as "#80112233", comes back
                // unchanged.
                if (_color.Length == 9)
                {
                    return _color.Replace("#FF", "#"); 
                }
                return _color;
            }
            set
            {
                if (this._color != value)
                {
                    this._color = value;
                    OnPropertyChanged("Color");
                }
            }
        }

        /// <summary>
        /// 详情模板（JSON.GTA.DetailsTemplate）的文字样式转为产品详情的样式（字号、对齐按同一顺序的值对应，加粗之外都是常规）
        /// </summary>
        public static implicit operator ProdocutDetailNewStyle(JSON.GTA.DetailsTemplate.ProdocutDetailNewStyle style)
        {
            // A null template style converts to null rather than a default style.
            if (style == null)
                return null;
            // Size and alignment are cast through int, so they depend on the template enums using
            // the same numbers; Color is not copied and stays "#000000".
            return new ProdocutDetailNewStyle
            {
                FontSize = (FontSizeType?)(int?)style.FontSize,
                FontWeight = style.FontWeight == null ? (FontWeightType?)null : style.FontWeight == JSON.GTA.DetailsTemplate.FontWeightType.Bold ? FontWeightType.bold : FontWeightType.normal,
                Align = (AlignType?)(int?)style.Align
            };
        }

        /// <summary>
        /// 产品详情的文字样式转回详情模板的样式（上面转换的逆向：加粗之外都是常规，“请选择”的对齐为自动）
        /// </summary>
        public static implicit operator JSON.GTA.DetailsTemplate.ProdocutDetailNewStyle(ProdocutDetailNewStyle style)
        {
            // A null style converts to null.
            if (style == null)
                return null;
            // Size None (11) or null becomes null; a weight of null stays null, bold maps to Bold,
            // and any other weight maps to Normal.
            return new JSON.GTA.DetailsTemplate.ProdocutDetailNewStyle
            {
                FontSize = style.FontSize == null || style.FontSize == FontSizeType.None ? (JSON.GTA.DetailsTemplate.FontSizeType?)null : (JSON.GTA.DetailsTemplate.FontSizeType?)(int?)style.FontSize,
                FontWeight = style.FontWeight == null ? (JSON.GTA.DetailsTemplate.FontWeightType?)null : style.FontWeight == FontWeightType.bold ? JSON.GTA.DetailsTemplate.FontWeightType.Bold : JSON.GTA.DetailsTemplate.FontWeightType.Normal,
                Align = (JSON.GTA.DetailsTemplate.AlignType?)(int?)style.Align
            };
        }
    }
}
