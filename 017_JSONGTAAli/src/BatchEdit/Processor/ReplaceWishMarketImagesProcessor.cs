/*
 * Writes new rectangular and square marketing images into a product's list of CommonModel entries,
 * where the entry named "1" is the rectangle and "2" is the square. The nested MarketingInfo
 * argument holds the two images in its Models list, together with Rectangle and Square flags that
 * pick which ones to apply. It raises its own PropertyChanged events instead of deriving from
 * ProcessorConvert. Process updates a matching entry's Value, adds the argument's entry when none
 * matches, or builds a new list when the input is null, so callers must use the returned list.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;
using System.Linq;
using JSON.GTA.Caching;
using System.ComponentModel;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 1,批量替换比率:营销图片替换(wish)
    /// </summary>
    class ReplaceWishMarketImagesProcessor : ProcessorBase<System.Collections.Generic.List<CommonModel>, ReplaceWishMarketImagesProcessor.MarketingInfo>
    {
        public override string Title
        {
            get { return "批量替换营销图"; }
        }
        public override string DataTemplateKey
        {
            get
            {
                return "ChangeMarketingImage";
            }
        }
        public class MarketingInfo : INotifyPropertyChanged, IDataErrorInfo
        {
            // 下面是属性改变触发事件需要的声明  
            [global::System.NonSerialized]
            private global::System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// The event is backed by a field marked NonSerialized, so handlers are left out of
            /// binary serialization of the argument.
            /// </summary>
            public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }

            /// <summary>
            /// 发生属性改变触发的事件  
            /// </summary>  
            /// <param name="propertyName">发生改变的对象</param>  

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Both flags default to true, so by default both images are applied.
            /// </summary>
            private bool _rectangle = true;
            public bool Rectangle
            {
                get
                {
                    return this._rectangle;
                }
                set
                {
                    if (this._rectangle != value)
                    {
                        this._rectangle = value;
                        this.OnPropertyChanged("Rectangle");
                    }
                }
            }
            private bool _square = true;
            public bool Square
            {
                get
                {
                    return this._square;
                }
                set
                {
                    if (this._square != value)
                    {
                        this._square = value;
                        this.OnPropertyChanged("Square");
                    }
                }
            }
            /// <summary>
            /// The default Models hold one entry per image with null values; Process looks them up
            /// by the same names "1" and "2".
            /// </summary>
            private System.Collections.Generic.List<CommonModel> _models = new System.Collections.Generic.List<CommonModel>{ 
            new CommonModel("1", null),new CommonModel("2", null)};
            public System.Collections.Generic.List<CommonModel> Models{
                get
                {
                    return this._models;
                }
                set
                {
                    if (this._models != value)
                    {
                        this._models = value;
                        this.OnPropertyChanged("Models");
                    }
                }
            }
            public string Error
            {
                get { return this.GetError(); }
            }
            public string this[string columnName]
            {
                // No column ever reports an error, so any combination of flags and images is
                // accepted.
                get { return string.Empty; }
            }
            public override string ToString()
            {
                return "批量营销图片";
            }
        }
        protected override MarketingInfo GetArgumentDefault()
        {
            return new MarketingInfo();
        }

        protected override System.Collections.Generic.List<CommonModel> Process(System.Collections.Generic.List<CommonModel> value, MarketingInfo argument)
        {
             // When the input already has a "1" entry, only its Value is overwritten. Otherwise
             // the argument's own CommonModel object is added to the list, or becomes the only
             // item of a new list.
             if (argument.Rectangle)
            {
               CommonModel rectangle = argument.Models.FirstOrDefault(s => s.Name=="1");
               if (value != null)
               {
                   CommonModel rect = value.FirstOrDefault(s => s.Name == "1");
                   if (rect != null)
                   {
                       rect.Value = rectangle.Value;
                   }
                   else
                   {
                       value.Add(rectangle);
                   }
               }
               else
               {
                   value = new System.Collections.Generic.List<CommonModel>() { rectangle };
               }
           }
             // Trace with a null input and both flags true: the rectangle step creates
             // [rectangle], then this step finds no "2" and appends square, giving [rectangle,
             // square].
             if (argument.Square)
             {
                 CommonModel square = argument.Models.FirstOrDefault(s => s.Name == "2");
                 if (value != null)
                 {
                     CommonModel rect = value.FirstOrDefault(s => s.Name == "2");
                     if (rect != null)
                     {
                         rect.Value = square.Value;
                     }
                     else
                     {
                         value.Add(square);
                     }
                 }
                 else
                 {
                     // With a null input and Rectangle off, an empty "1" entry is placed first, so
                     // the list still has the rectangle slot before the square: ["1" with null,
                     // square].
                     value = new System.Collections.Generic.List<CommonModel>() { new CommonModel("1", null), square };
                 }
             }
            return value;
        }
    }
}
