/*
 * Applies a chosen regional price template to each product and marks the product as using the
 * newer national quote type. The argument class lets the user pick a category, and that choice
 * reloads the list of selectable templates; the user then picks one template from that list.
 * Validation requires both choices. Serialization stores the category and the template's SeqId,
 * and restoring re-selects the template from the reloaded list, so the category must be restored
 * first.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.ComponentModel;


namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AlterNewNationalProcessorNew : ProcessorBase<AliProduct, AlterProudctNationArgumentNew>
    {
        private readonly OnlineShop _currentShop;
        public AlterNewNationalProcessorNew(OnlineShop currentShop)
        {
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");
            _currentShop = currentShop;
            // Places this processor under the area-pricing-by-spec-attribute heading held by the
            // base class.
            this.Category = "按规格属性区域定价";
            
        }

        public override string DataTemplateKey 
        {
            get { return "AlterNewNationalProcessorNew"; }
        }

        public override string Title
        {
            get { return "修改选中的产品"; }
        }

        protected override AlterProudctNationArgumentNew GetArgumentDefault()
        {
            return new AlterProudctNationArgumentNew(_currentShop);
        }

        protected override AliProduct Process(AliProduct value, AlterProudctNationArgumentNew argument)
        {

            // With no argument the product is returned unchanged. Otherwise the quote type is
            // switched before the template is applied.
            if (argument != null)
            {
                value.SelectNationalQuoteType = NationalQuoteType.New;
                // The result of this check on the template's NewAttrs decides which of the two
                // configuration routines receives the template and the product.
                if (argument.SelectNationTemp.NewAttrs.IsEmptyAndGreaterThanZero())
                {
                    NationalQuoteConfiguration.AppliNational1(argument.SelectNationTemp, value);
                }
                else
                {
                    NationalQuoteConfiguration.AppliNational(argument.SelectNationTemp, value);
                }
            }
            return value;
        }
    }
    class AlterProudctNationArgumentNew : ProcessorConvert, IDataErrorInfo, ISelectedCategoryIdArgument
    {
        public AlterProudctNationArgumentNew(OnlineShop currentShop)
        {


            if (currentShop == null)
                throw new ArgumentNullException("currentShop");

            CurrentShop = currentShop;

        }
        public OnlineShop CurrentShop { get; private set; }

        private long? _selectedCategoryId;
        public long? SelectedCategoryId
        {
            get { return _selectedCategoryId; }
            set
            {
                // Only a real change reloads the templates, so setting the same category twice
                // does not read the template data again.
                if (_selectedCategoryId != value)
                {
                    _selectedCategoryId = value;
                    this.OnPropertyChanged("SelectedCategoryId");
                    BeginLoadTemplate();
                }
            }
        }

        /// <summary>
        /// 开始加载属性
        /// </summary>
        private void BeginLoadTemplate()
        {
            var d = ProductBasisInfoBLL.CreateInstances().TemplateItemsData;
            // When no template data is loaded, or the category is null, NationTemplates keeps its
            // previous value.
            if (d != null && d.Any())
            {
                if (this.SelectedCategoryId.HasValue)
                {
                    // The chosen category id is not used in this filter. Having any value is
                    // enough, and every category shows the same set of templates.
                    var d3 = d.WhereForThread(l => !l.CategoryId.HasValue);//只加载公有的模板
                    this.NationTemplates = new ReadOnlyCollection<NewNationQuoteTemplate>(d3?.ToList());
                }
            }
        }

        private NewNationQuoteTemplate _selectNationTemp;
        /// <summary>
        /// 选中的模板
        /// </summary>
        public NewNationQuoteTemplate SelectNationTemp
        {
            get { return _selectNationTemp; }
            set
            {
                if (_selectNationTemp != value)
                {
                    _selectNationTemp = value;
                    this.OnPropertyChanged("SelectNationTemp");
                }
            }
        }

        private ReadOnlyCollection<NewNationQuoteTemplate> _nationTemplates;
        /// <summary>
        /// 可选的模板
        /// </summary>
        public ReadOnlyCollection<NewNationQuoteTemplate> NationTemplates
        {
            get { return _nationTemplates; }
            set
            {
                if (_nationTemplates != value)
                {
                    _nationTemplates = value;
                    this.OnPropertyChanged("NationTemplates");
                }
            }
        }

        public string Error
        {
            get
            {
                // Both checks run on every read and blank messages are dropped. The result is
                // therefore empty only when both a category and a template are chosen.
                return string.Join(Environment.NewLine, new[] { this["SelectedCategoryId"], this["SelectNationTemp"] }.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedCategoryId":
                        // The lifted comparison is false for null, so null, 0 and -3 all produce
                        // the message, while 5 passes.
                        if (!(this.SelectedCategoryId > 0))
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectNationTemp":
                        if (this.SelectNationTemp == null)
                        {
                            return "请选择一个的区域调价模板！";
                        }
                        break;
                }
                return string.Empty;
            }
        }
        public override string ToString()
        {
            // Reads SelectNationTemp directly, so it is meant for an argument that has already
            // passed validation.
            return "使用‘" + this.SelectNationTemp.ToString() + "’模板应用至产品中";
        }

        public override string SerializeObject()
        {
            // Stores the template by its SeqId rather than as a whole object. Like ToString, it
            // needs a selected template.
            return base.SerializeObject(new
            {
                SelectedCategoryId = this.SelectedCategoryId,
                SelectNationTempId = this.SelectNationTemp.SeqId,
            });
        }

        public override void DeserializeObject(string Data)
        {
            JObject jObject = JObject.Parse(Data);
            // This is set first because its setter reloads NationTemplates, which the lookup below
            // searches.
            this.SelectedCategoryId = jObject.Value<long>("SelectedCategoryId");
            long SelectNationTempId = jObject.Value<long>("SelectNationTempId");

            // Yields null when no template with the stored SeqId is in the reloaded list, and
            // validation then reports the missing template.
            this.SelectNationTemp = this.NationTemplates.FirstOrDefault(o => o.SeqId == SelectNationTempId);
        }
    }

}
