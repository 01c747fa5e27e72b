/*
 * Sets the EU responsible-person id and name on every product whose category id matches the
 * category chosen in the argument, and leaves other products as they are. The nested Info class
 * holds the chosen category and person. It checks that a category was picked and describes the
 * change for display. It also round-trips its three values through JSON, so a saved batch edit can
 * be replayed.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using System;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 修改全部欧盟责任人
    /// </summary>
    class AlterMsrEuProcessor : ProcessorBase<AliProduct, AlterMsrEuProcessor.Info>
    {
        public AlterMsrEuProcessor(OnlineShop currentShop)
        {
            // The shop is required and kept on the processor, but Process itself does not read it.
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");
            this.CurrentShop = currentShop;
        }
        public override string Title
        {
            get { return "修改全部欧盟责任人"; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterMsrEuProcessor"; }
        }

        public OnlineShop CurrentShop { get; private set; }



        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override AliProduct Process(AliProduct value, Info argument)
        {
            // Category ids must match exactly. With CategoryId 12 in the argument, a product in
            // category 12 gets both values, while a product in category 15 comes back untouched.
            // Id and name are copied together, even when either is empty.
            if (value.CategoryId == argument.CategoryId)
            {
                value.MsrEuId = argument.MsrEuId;
                value.MsrEuName = argument.MsrEuName;
            }
            return value;
        }


        /// <summary>
        /// 批量修改欧盟责任人信息
        /// </summary>
        public class Info : ProcessorConvert, IDataErrorInfo
        {
            /// <summary>
            /// Stays zero until a category is chosen, and the indexer treats zero as no selection.
            /// </summary>
            private long _categoryId;
            //欧盟责任人名称
            private string _msrEuName;
            //欧盟责任人Id
            private string _msrEuId;
            public long CategoryId
            {
                get { return _categoryId; }
                set
                {
                    // Each setter raises a change notification only when the value actually
                    // differs, so assigning the same value again stays silent.
                    if (_categoryId != value)
                    {
                        _categoryId = value;
                        this.OnPropertyChanged("CategoryId");
                    }
                }
            }
            public string MsrEuId
            {
                get { return _msrEuId; }
                set
                {
                    if (_msrEuId != value)
                    {
                        _msrEuId = value;
                        this.OnPropertyChanged("MsrEuId");
                    }
                }
            }
            public string MsrEuName
            {
                get { return _msrEuName; }
                set
                {
                    if (_msrEuName != value)
                    {
                        _msrEuName = value;
                        this.OnPropertyChanged("MsrEuName");
                    }
                }
            }
            public string Error
            {
                get
                {
                    // Only the category is validated, so an empty id or name passes. The result is
                    // empty when the category is valid, and otherwise it holds the single category
                    // message.
                    return string.Join(Environment.NewLine, new[] { this["CategoryId"] }.Where(e => !string.IsNullOrEmpty(e)));
                }
            }
            public string this[string columnName]
            {
                get
                {
                    if (columnName == "CategoryId")
                    {
                        // Zero and negative ids both count as no category selected.
                        if (this.CategoryId <= 0)
                        {
                            return "请先选择类目";
                        }
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// 返回用于批量修改 为对话框中“改变类别”属性值的文本形式时要显示的文本
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                return string.Format("将所有类目ID为“{0}”产品的欧盟责任人修改为“{1}”", this.CategoryId, this.MsrEuName);
            }

            /// <summary>
            /// 返回Json格式的文本
            /// </summary>
            /// <returns></returns>
            public override string SerializeObject()
            {
                // Writes exactly the three values that DeserializeObject reads back, under the
                // same key names.
                return base.SerializeObject(new { CategoryId = this.CategoryId, MsrEuId = this.MsrEuId, MsrEuName = this.MsrEuName });
            }

            public override void DeserializeObject(string Data)
            {
                JObject jObject = JObject.Parse(Data);
                // Values go through the property setters, so any bound view is notified of each
                // restored value that differs from the current one.
                this.CategoryId = jObject.Value<long>("CategoryId");
                this.MsrEuName = jObject.Value<string>("MsrEuName");
                this.MsrEuId = jObject.Value<string>("MsrEuId");

            }
        }
    }
}
