/*
 * Holds the category and the region quote template chosen for AlterNewNationalProcessor. Setting
 * SelectedCategoryId reloads NationTemplates from the shared template list, filtered to that
 * category and to templates without a category, so the template choice must follow the category
 * choice. Validation requires a positive category id and a template. Serialization stores only the
 * category id and the template's SeqId, and deserialization restores them in that order so the
 * template can be found in the reloaded list.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 重新指定产品分类的处理程序参数提供类
    /// </summary>
    internal class AlterProudctNationArgument : ProcessorConvert, IDataErrorInfo, ISelectedCategoryIdArgument
    {
        public AlterProudctNationArgument(OnlineShop currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            this.CurrentShop = currentShop;
        }
        /// <summary>
        /// 当前店铺
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }
        long? _selectedCategoryId;
        /// <summary>
        /// 产品类目
        /// </summary>
        public long? SelectedCategoryId
        {
            get
            {
                return _selectedCategoryId;
            }
            set
            {
                if (_selectedCategoryId != value)
                {
                    _selectedCategoryId = value;
                    this.OnPropertyChanged("SelectedCategoryId");

                    // The reload runs only when the id changes; assigning the same id keeps the
                    // current template list.
                    this.BeginLoadTemplate();
                }
            }
        }

        private void BeginLoadTemplate()
        {
            // Nothing is replaced when the shared list is null or empty or no category is set;
            // NationTemplates then keeps its previous contents.
            ObservableCollection<NewNationQuoteTemplate> temps = ProductBasisInfoBLL.CreateInstances().NationalTemps;
            if (temps != null)
            {
                if (temps.Any())
                {
                    if (this.SelectedCategoryId.HasValue)
                    {
                        // Templates with a null CategoryId apply to every category, so they appear
                        // for any selection alongside the category's own templates.
                        var filterTemplates = temps.WhereForThread(n => n.CategoryId == null || n?.CategoryId == this.SelectedCategoryId).ToList();
                        this.NationTemplates = new ReadOnlyCollection<NewNationQuoteTemplate>(filterTemplates);
                    }
                }
            }
        }

        NewNationQuoteTemplate _selectNationTemp;

        public NewNationQuoteTemplate SelectNationTemp
        {
            get
            {
                return this._selectNationTemp;
            }
            set
            {
                if (this._selectNationTemp != value)
                {
                    this._selectNationTemp = value;
                    this.OnPropertyChanged("SelectNationTemp");
                }
            }
        }

        ReadOnlyCollection<NewNationQuoteTemplate> _nationTemplates;

        public ReadOnlyCollection<NewNationQuoteTemplate> NationTemplates
        {
            get
            {
                return this._nationTemplates;
            }
            set
            {
                if (this._nationTemplates != value)
                {
                    this._nationTemplates = value;
                    this.OnPropertyChanged("NationTemplates");
                }
            }
        }

        #region IDataError

        /// <summary>
                 /// 为由类实现，以返回对象的错误消息。
                 /// </summary>
        public string Error
        {
            get
            {
                // Collects both property errors and joins the non-blank ones with line breaks; the
                // result is empty when both checks pass.
                var properties = new string[]
                {
                    this["SelectedCategoryId"],this["SelectNationTemp"]
                };
                return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 实现索引器，以返回列名称指定的对象的特定属性的错误消息。
        /// </summary>
        /// <param name="columnName">具有验证错误的属性的名称。</param>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedCategoryId":
                        // The negated comparison also catches null, since null > 0 is false, so
                        // null, 0 and negative ids all report the message.
                        if (!(this.SelectedCategoryId > 0))
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectNationTemp":
                        if (SelectNationTemp == null)
                        {
                            return "请选择一个的区域调价模板！";
                        }
                        break;
                }
                return string.Empty;
            }
        }

        #endregion

        public override string ToString()
        {
            // Shows the template through its own ToString.
            return string.Format("使用‘{0}’模板应用至产品中", this.SelectNationTemp);
        }

        public override string SerializeObject()
        {
            // Only the template's SeqId is stored; the template itself is looked up again on load.
            var t = new
            {
                SelectedCategoryId = this.SelectedCategoryId,
                SelectNationTempId = this.SelectNationTemp.SeqId
            };
            return base.SerializeObject(t);
        }

        public override void DeserializeObject(string Data)
        {
            JObject obj = JObject.Parse(Data);
            // Setting the category first triggers BeginLoadTemplate, which fills NationTemplates
            // before the lookup below; reversing these two steps would search a stale list or
            // none.
            SelectedCategoryId = obj.Value<long>("SelectedCategoryId");
            var SelectNationTempId = obj.Value<long>("SelectNationTempId");
            // When no loaded template has the stored SeqId, SelectNationTemp becomes null and
            // validation reports a missing template.
            SelectNationTemp = NationTemplates.FirstOrDefault(o => o.SeqId == SelectNationTempId);
        }
    }
}
