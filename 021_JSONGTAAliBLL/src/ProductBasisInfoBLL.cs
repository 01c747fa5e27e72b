/*
 * A process-wide singleton, reached through CreateInstances, that holds the product basis data the
 * editors bind to. Regional price templates come from a DAL and are kept in NationalTemps, which
 * also backs TemplateItemsData; each save or delete goes to the DAL first and changes the list
 * only on success. Basis-product templates are stored one JSON file each in the BasisProduct
 * folder. Attribute templates and mobile detail templates are each one JSON file holding the whole
 * list, rewritten on every change through BasisInfoStore. Bindable properties raise
 * PropertyChanged with their names written as string literals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 产品的基础资料（全程序一份）：区域调价模板（公共库），产品编辑与批量修改的区域调价从中选；
    /// 产品资料模板、属性模板与手机详情模板（速卖通设置目录下的文件），服务器上的旧版区域调价模板
    /// </summary>
    public class ProductBasisInfoBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// 产品资料模板下拉框的第一项（未选）
        /// </summary>
        public const string NoBasisName = "请选择";

        /// <summary>
        /// Lazy&lt;T&gt; creates the single instance on first use; with the default mode,
        /// concurrent first calls still build only one.
        /// </summary>
        private static readonly Lazy<ProductBasisInfoBLL> _instance = new Lazy<ProductBasisInfoBLL>(() => new ProductBasisInfoBLL());

        /// <summary>
        /// The DAL is created once, when the singleton is built.
        /// </summary>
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
                // Read from the DAL on first access only. After that, the collection changes only
                // through SaveOrUpdateNationTemp and DeleteNationTemp.
                if (_nationalTemps == null)
                    _nationalTemps = new ObservableCollection<NewNationQuoteTemplate>(_nationDal.GetAll());
                return _nationalTemps;
            }
        }

        /// <summary>
        /// 详情模板的设置文件（采集导入所用的详情模板：Templates/Template 的 Name、Guid、Default、Header、Tail）
        /// </summary>
        public string TemplateSettingPath
        {
            get { return JSON.GTA.CaptureData.TemplateViewModel.TemplateSettingPath; }
        }

        private ObservableCollection<DetailTemplateEntity> _tmeplateList;
        /// <summary>
        /// 详情模板的下拉列表（采集导入时由设置文件载入，第一项为“请选择”）
        /// </summary>
        public ObservableCollection<DetailTemplateEntity> TmeplateList
        {
            get { return _tmeplateList; }
            set { _tmeplateList = value; OnPropertyChanged("TmeplateList"); }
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
            // A failed DAL save leaves the list untouched and returns false.
            if (!_nationDal.SaveOrUpdate(template))
                return false;
            // Matches by SeqId. A new template is appended, a different object with the same SeqId
            // replaces the old entry in place, and the same object is left as it is.
            var old = NationalTemps.FirstOrDefault(t => t.SeqId == template.SeqId);
            if (old == null)
                NationalTemps.Add(template);
            else if (old != template)
                NationalTemps[NationalTemps.IndexOf(old)] = template;
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 删除区域调价模板
        /// </summary>
        public bool DeleteNationTemp(NewNationQuoteTemplate template)
        {
            // A null template, or a failed DAL delete, returns false without touching the list.
            if (template == null || !_nationDal.Delete(template.SeqId))
                return false;
            NationalTemps.RemoveForThread(template);
            return true;
        }

        private object _selectNationalTemp;

        /// <summary>
        /// 编辑器中选中的区域调价模板（NewNationQuoteTemplate）
        /// </summary>
        public object SelectNationalTemp
        {
            get { return _selectNationalTemp; }
            set { _selectNationalTemp = value; OnPropertyChanged("SelectNationalTemp"); }
        }

        private GtaTemplateInfo _selectedOldNationalTemp;

        /// <summary>
        /// 选中的旧版区域调价模板
        /// </summary>
        public GtaTemplateInfo SelectedOldNationalTemp
        {
            get { return _selectedOldNationalTemp; }
            set { _selectedOldNationalTemp = value; OnPropertyChanged("SelectedOldNationalTemp"); }
        }

        private ObservableCollection<GtaTemplateInfo> _oldNationalTemps = new ObservableCollection<GtaTemplateInfo>();

        /// <summary>
        /// 服务器上的旧版区域调价模板（编辑器从 GtaTemplateInfoClient 取来）
        /// </summary>
        public ObservableCollection<GtaTemplateInfo> OldNationalTemps
        {
            get { return _oldNationalTemps; }
            set { _oldNationalTemps = value; OnPropertyChanged("OldNationalTemps"); }
        }

        private ObservableCollection<GtaTemplateInfo> _oldNationalTempsData = new ObservableCollection<GtaTemplateInfo>();

        /// <summary>
        /// 旧版区域调价模板中显示的那些
        /// </summary>
        public ObservableCollection<GtaTemplateInfo> OldNationalTempsData
        {
            get { return _oldNationalTempsData; }
            set { _oldNationalTempsData = value; OnPropertyChanged("OldNationalTempsData"); }
        }

        #region 产品资料模板

        private static string SettingPath
        {
            get { return OnlineShop.GetPlatformSettingPath(ShopType.Ali); }
        }

        private static string BasisFolder
        {
            get { return Path.Combine(SettingPath, "BasisProduct"); }
        }

        private ObservableCollection<BasisProductConfigInfo> _basisItems;

        /// <summary>
        /// 产品资料模板（第一项为“请选择”）
        /// </summary>
        public ObservableCollection<BasisProductConfigInfo> BasisItems
        {
            get
            {
                if (_basisItems == null)
                {
                    // The placeholder "请选择" is always the first item; saved templates follow,
                    // sorted by FileName.
                    var items = new List<BasisProductConfigInfo> { new BasisProductConfigInfo { FileName = NoBasisName } };
                    items.AddRange(BasisInfoStore.ReadFolder<BasisProductConfigInfo>(BasisFolder).OrderBy(b => b.FileName));
                    _basisItems = new ObservableCollection<BasisProductConfigInfo>(items);
                }
                return _basisItems;
            }
        }

        /// <summary>
        /// 保存产品资料模板（新的给一个编号），同编号的换成这一份
        /// </summary>
        public bool SaveData(BasisProductConfigInfo basis)
        {
            // A null template, a blank name or the placeholder name is refused.
            if (basis == null || string.IsNullOrWhiteSpace(basis.FileName) || basis.FileName == NoBasisName)
                return false;
            if (basis.ID == Guid.Empty)
                basis.ID = Guid.NewGuid();
            // Each template is stored as "{ID}.json", so saving again with the same ID overwrites
            // its file.
            BasisInfoStore.Write(Path.Combine(BasisFolder, basis.ID + ".json"), basis);
            // If this is the first access to BasisItems, the folder is read after the write above,
            // so it already holds the file. The freshly read copy is then replaced by the object
            // passed in.
            var old = BasisItems.FirstOrDefault(b => b.ID == basis.ID);
            if (old == null)
                BasisItems.AddForThread(basis);
            else if (old != basis)
                BasisItems[BasisItems.IndexOf(old)] = basis;
            return true;
        }

        /// <summary>
        /// 删除产品资料模板
        /// </summary>
        public void DeleteFilterFile(Guid id)
        {
            // The file and the list entry are removed separately; a missing file is skipped, and
            // the placeholder row is never removed.
            string file = Path.Combine(BasisFolder, id + ".json");
            if (File.Exists(file))
                File.Delete(file);
            BasisItems.RemoveAllForThread(b => b.ID == id && b.FileName != NoBasisName);
        }

        #endregion

        #region 属性模板

        private static string AttrTemplateFile
        {
            get { return Path.Combine(SettingPath, "CategoryProAttrTemplates.json"); }
        }

        /// <summary>
        /// 编辑器用的属性模板列表（由 GetAttrTems 读出后设置）
        /// </summary>
        public ObservableCollection<CategoryProAttrTemplate> ProductSystemAttrTems { get; set; }

        /// <summary>
        /// 保存的全部属性模板（类目的系统属性模板、自定义属性模板）
        /// </summary>
        public IEnumerable<CategoryProAttrTemplate> GetAttrTems()
        {
            return BasisInfoStore.ReadAll<CategoryProAttrTemplate>(AttrTemplateFile);
        }

        /// <summary>
        /// The whole file is read, changed in memory and written back only when change returns
        /// true. ProductSystemAttrTems is then replaced with a new collection; as an auto-property,
        /// it raises no PropertyChanged.
        /// </summary>
        private bool SaveAttrTems(Func<List<CategoryProAttrTemplate>, bool> change)
        {
            var items = GetAttrTems().ToList();
            if (!change(items))
                return false;
            BasisInfoStore.Write(AttrTemplateFile, items);
            ProductSystemAttrTems = new ObservableCollection<CategoryProAttrTemplate>(items);
            return true;
        }

        private static bool SameTemplate(CategoryProAttrTemplate a, CategoryProAttrTemplate b)
        {
            // Name and type must match. Category is compared only for system-property templates,
            // so a custom template with the same name counts as the same across categories.
            return a.TemplateName == b.TemplateName && a.TemplateType == b.TemplateType
                && (a.TemplateType != (int)TemplateType.SysProperty || a.CategoryId == b.CategoryId);
        }

        /// <summary>
        /// 保存属性模板：同名（系统属性模板还要同类目）的换成这一份
        /// </summary>
        public bool SaveAttrTemsData(CategoryProAttrTemplate template)
        {
            if (template == null || string.IsNullOrWhiteSpace(template.TemplateName))
                return false;
            // The time is stamped before saving. The change always returns true, so the file is
            // always rewritten.
            template.UpdateTime = DateTime.Now;
            return SaveAttrTems(items =>
            {
                items.RemoveAll(t => SameTemplate(t, template));
                items.Add(template);
                return true;
            });
        }

        /// <summary>
        /// 以 template 换掉名为 oldName 的模板
        /// </summary>
        public bool UpdateTemplate(CategoryProAttrTemplate template, string oldName)
        {
            if (template == null)
                return false;
            template.UpdateTime = DateTime.Now;
            return SaveAttrTems(items =>
            {
                // First the entry under the old name is removed, matched by type and, for system
                // properties, by category. Then any entry already holding the new identity is
                // removed, so a rename can't leave duplicates.
                items.RemoveAll(t => t.TemplateName == oldName && t.TemplateType == template.TemplateType
                    && (t.TemplateType != (int)TemplateType.SysProperty || t.CategoryId == template.CategoryId));
                items.RemoveAll(t => SameTemplate(t, template));
                items.Add(template);
                return true;
            });
        }

        /// <summary>
        /// 模板改名（系统属性模板按类目）
        /// </summary>
        public bool UpdateTemplateName(long categoryId, string oldName, string newName, TemplateType type)
        {
            if (string.IsNullOrWhiteSpace(newName))
                return false;
            return SaveAttrTems(items =>
            {
                var found = items.Where(t => t.TemplateName == oldName && t.TemplateType == (int)type
                    && (type != TemplateType.SysProperty || t.CategoryId == categoryId)).ToList();
                found.ForEach(t => { t.TemplateName = newName; t.UpdateTime = DateTime.Now; });
                // When nothing matches the old name, false is returned and the file is not
                // rewritten. Every match is renamed.
                return found.Count > 0;
            });
        }

        /// <summary>
        /// 删除类目的系统属性模板
        /// </summary>
        public bool DeleteProAttrTemplate(long categoryId, string name)
        {
            // Only system-property templates of this category and name are removed; the file is
            // written only if at least one was removed.
            return SaveAttrTems(items => items.RemoveAll(t => t.TemplateName == name && t.CategoryId == categoryId && t.TemplateType == (int)TemplateType.SysProperty) > 0);
        }

        /// <summary>
        /// 删除自定义属性模板
        /// </summary>
        public bool DeleteProCustomAttrTemplate(string name, TemplateType type)
        {
            // Matched by name and type alone, so templates of that type with this name are removed
            // from every category.
            return SaveAttrTems(items => items.RemoveAll(t => t.TemplateName == name && t.TemplateType == (int)type) > 0);
        }

        #endregion

        #region 手机详情模板

        private static string MobileTemplateFile
        {
            get { return Path.Combine(SettingPath, "MobileDetailTemplates.json"); }
        }

        private ObservableCollection<MobileDetailTemplate> _mobilePhoneItems;

        /// <summary>
        /// 保存的手机详情模板
        /// </summary>
        public ObservableCollection<MobileDetailTemplate> MobilePhoneItems
        {
            get
            {
                // The file is read on first access only; later changes go through SaveMobileDetail
                // and DeleteTemplate.
                if (_mobilePhoneItems == null)
                    _mobilePhoneItems = new ObservableCollection<MobileDetailTemplate>(BasisInfoStore.ReadAll<MobileDetailTemplate>(MobileTemplateFile));
                return _mobilePhoneItems;
            }
        }

        /// <summary>
        /// 保存手机详情模板（新的给一个编号），同名或同编号的换成这一份
        /// </summary>
        public bool SaveMobileDetail(MobileDetailTemplate template)
        {
            if (template == null || string.IsNullOrWhiteSpace(template.TempName))
                return false;
            if (template.ID == Guid.Empty)
                template.ID = Guid.NewGuid();
            // Other entries with the same ID or the same name are removed, so names stay unique,
            // before the template is added if it isn't already in the list.
            MobilePhoneItems.RemoveAllForThread(t => t != template && (t.ID == template.ID || t.TempName == template.TempName));
            if (!MobilePhoneItems.Contains(template))
                MobilePhoneItems.AddForThread(template);
            // The whole list is written back to the single file after every save.
            BasisInfoStore.Write(MobileTemplateFile, MobilePhoneItems.ToList());
            return true;
        }

        /// <summary>
        /// 删除手机详情模板
        /// </summary>
        public void DeleteTemplate(Guid id)
        {
            // The file is rewritten even when no template had this ID.
            MobilePhoneItems.RemoveAllForThread(t => t.ID == id);
            BasisInfoStore.Write(MobileTemplateFile, MobilePhoneItems.ToList());
        }

        #endregion
    }
}
