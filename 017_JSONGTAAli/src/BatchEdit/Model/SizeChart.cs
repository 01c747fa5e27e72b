/*
 * Batch-edits the size chart of products within one category. The user fills in an Info with a
 * category id and a size chart id. The Info validates itself through IDataErrorInfo, serializes to
 * JSON and raises change notifications. SetValue then puts the size chart id only on products in
 * that category. GetValue returns null, so no current value is read from products. The single
 * processor offered is built with the shop passed to the constructor.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class SizeChart : SimpleModelBase<SizeChart.Info>
    {
        public override string Category { get; set; } = "属性";
        private readonly JSON.GTA.Entity.OnlineShop _currentShop;

        /// <summary>
        /// A shop is required; null throws ArgumentNullException. The shop is later handed to
        /// AlterSizeChartProcessor.
        /// </summary>
        public SizeChart(JSON.GTA.Entity.OnlineShop currentShop)
        {

            if(currentShop==null)
            {
                throw new ArgumentNullException("currentShop");
            }

            _currentShop = currentShop;
        }

        #region Title 

        public override string Title
        {
            get { return "尺码表"; }
        }

        #endregion

        #region GenProcessors

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[] 
            {
                new AlterSizeChartProcessor(_currentShop)
            };
        }

        #endregion

        #region Get/Set Value

        protected override Info GetValue(AliProduct product)
        {
            return null;
        }

        /// <summary>
        /// Products in a different category are skipped and return false. In a matching category
        /// the id is assigned, and the result is true only if it differed. For example, with
        /// category 12 and a change from chart 3 to 7 it returns true; with category 13 it returns
        /// false and nothing changes.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, Info value)
        {
            bool isChanged = product.SizeChartId == value.SizeChartId;
            if (product.CategoryId == value.CategoryId)
            {
                product.SizeChartId = value.SizeChartId;
            }
            else
            {
                isChanged = true;
            }
            return !isChanged;
        }

        #endregion
        /// <summary>
        /// Holds the edit's parameters. PropertyChanged notifications and serialization come from
        /// ProcessorConvert, and validation comes from IDataErrorInfo.
        /// </summary>
        public class Info:ProcessorConvert, IDataErrorInfo
        {
            private Int64 _categoryId;
            /// <summary>
            /// Setters raise OnPropertyChanged only when the value really changes, so assigning the
            /// same id again sends no notification.
            /// </summary>
            public Int64 CategoryId
            {
                get { return _categoryId; }
                set {
                    if (this._categoryId != value)
                    {
                        this._categoryId = value;
                        this.OnPropertyChanged("CategoryId");
                    }
                }
            }

            private Int64 _sizeChartId;
            public Int64 SizeChartId
            {
                get { return _sizeChartId; }
                set
                {
                    if (this._sizeChartId != value)
                    {
                        this._sizeChartId = value;
                        this.OnPropertyChanged("SizeChartId");
                    }
                }
            }

            /// <summary>
            /// Joins the non-empty messages from both columns with newlines. Only CategoryId can
            /// produce a message, so for example CategoryId 0 yields that one message and
            /// CategoryId 5 yields an empty string.
            /// </summary>
            public string Error
            {
                get
                {
                    var erros = new[] { this["CategoryId"], this["SizeChartId"] };
                    var errStr = string.Join(System.Environment.NewLine, erros.Where(e => !string.IsNullOrEmpty(e)));
                    return errStr;
                }
            }

            /// <summary>
            /// Only CategoryId is validated: zero or a negative value returns a message. Every
            /// other column, SizeChartId included, returns an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    if (columnName == "CategoryId")
                    {
                        if (this.CategoryId <= 0)
                        {
                            return "请先选择类目";
                        }
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Builds a readable summary of the edit that shows both ids.
            /// </summary>
            public override string ToString()
            {
                return string.Format("将所有类目ID为“{0}”产品的尺码表修改为“{1}”", this.CategoryId, this.SizeChartId);
            }

            #region ReadWriteData

            /// <summary>
            /// Expects JSON with CategoryId and SizeChartId keys, the same names SerializeObject
            /// writes, so the two methods round-trip. Assigning through the properties raises
            /// change notifications.
            /// </summary>
            public override void DeserializeObject(string Data)
            {
                var jo = JObject.Parse(Data);
                CategoryId = (long)jo.Value<long>("CategoryId");
                SizeChartId = (long)jo.Value<long>("SizeChartId");
            }

            #endregion

            /// <summary>
            /// Serializes an anonymous object whose property names match the keys DeserializeObject
            /// reads.
            /// </summary>
            public override string SerializeObject()
            {
                return base.SerializeObject(new { CategoryId, SizeChartId });
            }
        }
    }
}
