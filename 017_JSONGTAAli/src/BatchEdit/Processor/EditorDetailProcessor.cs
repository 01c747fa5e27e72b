/*
 * Adds or replaces product description blocks for one locale and one detail type (web or mobile).
 * The handle passed to the constructor picks the mode: "Add" puts blocks in front, "Behind"
 * appends them, and any other value replaces the list. Process finds the DeTailLocale for
 * argument.LocaleType and edits it in place, or creates one if it is missing. IsAdd caps how many
 * blocks of each type a list may hold when adding. EditDetailInfo carries the user's blocks,
 * locale and detail type, and round-trips them through SerializeObject and DeserializeObject.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 编辑产品描述
    /// </summary>
    public class EditorDetailProcessor : ProcessorBase<ReadOnlyCollection<DeTailLocale>, EditDetailInfo>
    {
        /// <summary>
        /// Mode string compared against the exact values "Add" and "Behind"; any other value, null
        /// included, means replace.
        /// </summary>
        private readonly string _handle;

        public EditorDetailProcessor(string handle)
        {
            this._handle = handle;
        }
        /// <summary>
        /// 名称
        /// </summary>
        public override string Title
        {
            get
            {
                if (_handle == "Add")
                {
                    return "前面添加描述";
                }
                else if (_handle == "Behind")
                {
                    return "后面添加描述";
                }
                else
                {
                    return "替换描述";
                }
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "DescribeProcessor";
            }
        }

        protected override EditDetailInfo GetArgumentDefault()
        {
            return new EditDetailInfo();
        }

        /// <summary>
        /// The details list is a new list, but it holds the same DeTailLocale objects as the input,
        /// so the matched entry is changed on the caller's objects as well as in the returned
        /// collection.
        /// </summary>
        protected override ReadOnlyCollection<DeTailLocale> Process(ReadOnlyCollection<DeTailLocale> value, EditDetailInfo argument)
        {
            List<DeTailLocale> details = new List<DeTailLocale>();
            // When the guard fails, details stays empty and a new entry for the locale is added
            // below.
            if (value.IsEmptyAndGreaterThanZero())
            {
                details = value.ToList();
            }

            var arg = details.FirstOrDefault(o => o.LocaleType == argument.LocaleType);//转换成对应语言
            if (arg != null)
            {
                switch (argument.DetailType)
                {
                    case DetailType.WebDetail:

                        // Add and Behind merge only into an existing list that passes this guard;
                        // otherwise all three modes just assign a copy of the argument blocks, and
                        // IsAdd limits are not applied.
                        if (arg.WebDetail.IsEmptyAndGreaterThanZero())
                        {
                            if (_handle == "Add")
                            {
                                // IsAdd is checked against the growing list, so limits count
                                // blocks added earlier in this loop. With 14 HTML blocks present
                                // and three new HTML blocks, only the first is inserted.
                                foreach (var data in argument.Datas)
                                {
                                    if (IsAdd(arg.WebDetail, data))
                                    {
                                        // Inserting each block at index 0 reverses their order:
                                        // Datas [A, B] produces [B, A, ...existing].
                                        arg.WebDetail.Insert(0, data);
                                    }
                                }
                            }
                            else if (_handle == "Behind")
                            {
                                foreach (var data in argument.Datas)
                                {
                                    if (IsAdd(arg.WebDetail, data))
                                    {
                                        arg.WebDetail.Add(data);
                                    }
                                }
                            }
                            else
                            {
                                // Replace mode ignores the IsAdd limits and discards the existing
                                // blocks.
                                arg.WebDetail = argument.Datas.ToList();
                            }
                        }
                        else
                        {
                            arg.WebDetail = argument.Datas.ToList();
                        }
                        break;
                    case DetailType.MobileDetail:

                        if (arg.MobileDetail.IsEmptyAndGreaterThanZero())
                        {
                            if (_handle == "Add")
                            {
                                foreach (var data in argument.Datas)
                                {
                                    if (IsAdd(arg.MobileDetail, data))
                                    {
                                        arg.MobileDetail.Insert(0, data);
                                    }
                                }
                            }
                            else if (_handle == "Behind")
                            {
                                foreach (var data in argument.Datas)
                                {
                                    if (IsAdd(arg.MobileDetail, data))
                                    {
                                        // Appending keeps the order of Datas, unlike the
                                        // front-insert branch.
                                        arg.MobileDetail.Add(data);
                                    }

                                }
                            }
                            else
                            {
                                arg.MobileDetail = argument.Datas.ToList();
                            }
                        }
                        else
                        {
                            arg.MobileDetail = argument.Datas.ToList();
                        }
                        break;
                }
            }
            else
            {
                // No entry exists for the locale, so a new one is built holding only the selected
                // detail type; a DetailType other than web or mobile adds an entry with neither
                // list set.
                var deTail = new DeTailLocale();

                deTail.LocaleType = argument.LocaleType;
                switch (argument.DetailType)
                {
                    case DetailType.WebDetail:
                        deTail.WebDetail = argument.Datas.ToList();
                        break;
                    case DetailType.MobileDetail:
                        deTail.MobileDetail = argument.Datas.ToList();
                        break;
                }

                details.Add(deTail);
            }
            // Wrapped in a new ReadOnlyCollection; the entry objects themselves are the ones that
            // were modified.
            return new ReadOnlyCollection<DeTailLocale>(details);
        }

        /// <summary>
        /// 判断是否可添加
        /// </summary>
        /// <param name="productDetails"></param>
        /// <param name="productDetail"></param>
        /// <returns></returns>
        public bool IsAdd(List<ProductDetailNew> productDetails, ProductDetailNew productDetail)
        {
            // Per-type caps compared against blocks of that type already in the list: dynamic 2,
            // HTML 15, image 30, media 1, text 30, text-image 15. A list with 15 HTML blocks
            // rejects another HTML block. A null list or an unlisted type is always allowed.
            if (productDetails != null)
            {
                if (productDetail is ProductDetailNewForDynamic)
                {
                    if (productDetails.Where(o => o is ProductDetailNewForDynamic).Count() >= 2)
                    {
                        return false;
                    }
                }
                else if (productDetail is ProductDetailNewForHtml)
                {
                    if (productDetails.Where(o => o is ProductDetailNewForHtml).Count() >= 15)
                    {
                        return false;
                    }
                }
                else if (productDetail is ProductDetailNewForImge)
                {
                    if (productDetails.Where(o => o is ProductDetailNewForImge).Count() >= 30)
                    {
                        return false;
                    }
                }
                else if (productDetail is ProductDetailNewForMedia)
                {
                    if (productDetails.Where(o => o is ProductDetailNewForMedia).Count() >= 1)
                    {
                        return false;
                    }
                }
                else if (productDetail is ProductDetailNewForText)
                {
                    if (productDetails.Where(o => o is ProductDetailNewForText).Count() >= 30)
                    {
                        return false;
                    }
                }
                else if (productDetail is ProductDetailNewFroTextImage)
                {
                    if (productDetails.Where(o => o is ProductDetailNewFroTextImage).Count() >= 15)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// 编辑产品描述
    /// </summary>
    public class EditDetailInfo : ProcessorConvert
    {
        /// <summary>
        /// Backing field for the preview toggle's label; the initial text matches IsPreviewMode
        /// being false.
        /// </summary>
        private string _textContent = "预览模式";
        private bool _isPreviewMode;
        private ObservableCollection<ProductDetailNew> _datas;
        private Locale _localeType;
        private DetailType _detailType;
        /// <summary>
        /// 文本内容
        /// </summary>
        public string TextContent
        {
            get
            {
                return _textContent;
            }

            set
            {
                if (_textContent != value)
                {
                    _textContent = value;
                    this.OnPropertyChanged("TextContent");
                }
            }
        }

        /// <summary>
        /// 预览模式
        /// </summary>
        public bool IsPreviewMode
        {
            get
            {
                return _isPreviewMode;
            }

            set
            {
                if (_isPreviewMode != value)
                {
                    _isPreviewMode = value;
                    this.OnPropertyChanged("IsPreviewMode");
                    // The label follows the flag: true shows the simple-mode text, false the
                    // preview-mode text. It is set only when the flag actually changes.
                    TextContent = value ? "简单模式" : "预览模式";
                }
            }
        }

        /// <summary>
        /// 数据结果
        /// </summary>
        public ObservableCollection<ProductDetailNew> Datas
        {
            get
            {
                return _datas;
            }

            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }

        /// <summary>
        /// 语言类型
        /// </summary>
        public Locale LocaleType
        {
            get
            {
                return _localeType;
            }

            set
            {
                if (_localeType != value)
                {
                    _localeType = value;
                    this.OnPropertyChanged("LocaleType");
                }
            }
        }

        /// <summary>
        /// 描述类型
        /// </summary>
        public DetailType DetailType
        {
            get { return _detailType; }
            set
            {
                if (_detailType != value)
                {
                    _detailType = value;
                    this.OnPropertyChanged("DetailType");
                }
            }
        }

        /// <summary>
        /// Summary text with the block count, such as three blocks giving the count-3 string; an
        /// empty or null Datas gives an empty string.
        /// </summary>
        public override string ToString()
        {
            if (Datas != null && Datas.Count > 0)
            {
                return string.Format("描述{0}个", Datas.Count);
            }
            return string.Empty;
        }

        /// <summary>
        /// Locale and detail type go in as enum values, and the blocks are first turned into a
        /// single string by ProductDetailNew.ToConvertString before the inherited serializer runs.
        /// </summary>
        public override string SerializeObject()
        {
            var data = new
            {
                LocaleType = LocaleType,
                DetailType = DetailType,
                Datas = ProductDetailNew.ToConvertString(Datas.ToList(), false)
            };
            return base.SerializeObject(data);
        }

        /// <summary>
        /// Reads the same three keys SerializeObject writes: the enums as integers and Datas as the
        /// string that CreateInstance turns back into blocks. Each setter raises its change
        /// notification.
        /// </summary>
        public override void DeserializeObject(string Data)
        {
            JObject jobj = JObject.Parse(Data);
            this.LocaleType = (Locale)jobj.Value<int>("LocaleType");
            this.DetailType = (DetailType)jobj.Value<int>("DetailType");
            string datas = jobj.Value<string>("Datas");
            Datas = new ObservableCollection<ProductDetailNew>(ProductDetailNew.CreateInstance(datas));
        }
    }
}
