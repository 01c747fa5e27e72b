using System;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 产品的基础资料（全程序一份）：区域调价模板（公共库），产品编辑与批量修改的区域调价从中选
    /// </summary>
    public class ProductBasisInfoBLL
    {
        private static readonly Lazy<ProductBasisInfoBLL> _instance = new Lazy<ProductBasisInfoBLL>(() => new ProductBasisInfoBLL());

        private readonly INationQuoteTemplateDAL _nationDal = DALFactory.EnsureInstance.CreateNationQuoteTemplateDAL();

        private ObservableCollection<NewNationQuoteTemplate> _nationalTemps;

        private ProductBasisInfoBLL()
        {
        }

        public static ProductBasisInfoBLL CreateInstances()
        {
            return _instance.Value;
        }

        /// <summary>
        /// 全部区域调价模板（第一次用到时从库中读出）
        /// </summary>
        public ObservableCollection<NewNationQuoteTemplate> NationalTemps
        {
            get
            {
                if (_nationalTemps == null)
                    _nationalTemps = new ObservableCollection<NewNationQuoteTemplate>(_nationDal.GetAll());
                return _nationalTemps;
            }
        }

        /// <summary>
        /// 选模板时列出的区域调价模板
        /// </summary>
        public ObservableCollection<NewNationQuoteTemplate> TemplateItemsData
        {
            get { return NationalTemps; }
        }

        /// <summary>
        /// 保存区域调价模板：新模板加入列表，已有的（同 SeqId）换成新的一份
        /// </summary>
        public bool SaveOrUpdateNationTemp(NewNationQuoteTemplate template)
        {
            if (!_nationDal.SaveOrUpdate(template))
                return false;
            var old = NationalTemps.FirstOrDefault(t => t.SeqId == template.SeqId);
            if (old == null)
                NationalTemps.Add(template);
            else if (old != template)
                NationalTemps[NationalTemps.IndexOf(old)] = template;
            return true;
        }
    }
}
