/*
 * Keeps the quick shipping templates as XML files, named by GUID, in a folder under the Ali
 * platform path. The templates are read once into an observable list. While reading, each template
 * gets its Id from its file name, its order filter matched by OrderFilterId among the saved custom
 * filters, and the nicknames of its shops. Save and delete write to or remove the file first, and
 * change the in-memory list only when that succeeds. Files on disk that change after the first
 * read are not picked up again.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 快捷发货模板（旧订单页 OrderManage 的快捷线上发货）：平台目录下 QuickTemplate 文件夹，每个模板一个 XML，
    /// 文件名是模板的 Id；模板的订单筛选按 OrderFilterId 取本地保存的筛选条件。
    /// </summary>
    public partial class QuickTemplateBLL
    {
        /// <summary>
        /// This stays null until Filters is first read.
        /// </summary>
        private ObservableCollection<QuickTemplateInfo> _filters;

        private static string TemplateDirectory
        {
            // The path is recomputed on each access from the platform path.
            get { return Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "QuickTemplate"); }
        }

        /// <summary>
        /// 全部快捷发货模板（第一次用到时读出）
        /// </summary>
        public ObservableCollection<QuickTemplateInfo> Filters
        {
            get
            {
                if (_filters == null)
                {
                    // The files are read only on the first access, and later calls return the same
                    // collection.
                    _filters = new ObservableCollection<QuickTemplateInfo>(ReadTemplates());
                }
                return _filters;
            }
        }

        private static QuickTemplateInfo[] ReadTemplates()
        {
            // A missing folder gives an empty list, and the folder is not created here.
            if (!Directory.Exists(TemplateDirectory))
            {
                return new QuickTemplateInfo[0];
            }
            // The saved filters are fetched once per read and shared by every template file. The
            // templates that are kept are sorted by CreateDateTime.
            var filters = CustomFilterBLL.CreateInstances().OldGetFilterDatas();
            return Directory.GetFiles(TemplateDirectory, "*.xml")
                .Select(file =>
                {
                    Guid id;
                    // A file whose name is not a GUID is skipped without notice.
                    if (!Guid.TryParse(Path.GetFileNameWithoutExtension(file), out id))
                        return null;
                    try
                    {
                        var template = file.Deserialize<QuickTemplateInfo>(SerializeType.Xml);
                        // The Id always comes from the file name, replacing any value in the XML.
                        template.Id = id;
                        // When no saved filter has a matching Id, OrderFilter is null.
                        template.OrderFilter = filters.FirstOrDefault(f => f.Id == template.OrderFilterId);
                        template.UseShopsName = UseShopsName(template);
                        return template;
                    }
                    catch
                    {
                        // A file that fails to deserialize is dropped, and the other templates
                        // still load.
                        return null;
                    }
                })
                .Where(t => t != null)
                .OrderBy(t => t.CreateDateTime)
                .ToArray();
        }

        private static string UseShopsName(QuickTemplateInfo template)
        {
            if (template.ShopAddressInfo == null)
                return string.Empty;
            // A shop that is not among AppContext.AssociatedShops is left out. Example: two
            // addresses whose shops are both found give "nickA,nickB".
            return string.Join(",", template.ShopAddressInfo
                .Select(a => AppContext.AssociatedShops.FirstOrDefault(s => s.ShopId == a.ShopId))
                .Where(s => s != null)
                .Select(s => s.Nickname));
        }

        /// <summary>
        /// 保存模板（新模板得到 Id 并加入 Filters）
        /// </summary>
        public bool SaveTemplate(QuickTemplateInfo template)
        {
            try
            {
                // An empty Id marks a template that has not been saved yet. Only then are a new Id
                // and CreateDateTime given.
                if (template.Id == Guid.Empty)
                {
                    template.Id = Guid.NewGuid();
                    template.CreateDateTime = DateTime.Now;
                }
                template.UpdateDateTime = DateTime.Now;
                // Only the filter's Id is written, so that reading can attach the filter object
                // again.
                template.OrderFilterId = template.OrderFilter == null ? Guid.Empty : template.OrderFilter.Id;
                template.UseShopsName = UseShopsName(template);
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(TemplateDirectory);
                // A template that already exists overwrites its own file, because the name comes
                // from its Id.
                template.Serialize(Path.Combine(TemplateDirectory, template.Id + ".xml"), SerializeType.Xml);
            }
            catch (Exception)
            {
                // On any failure the method returns false and Filters is not touched.
                return false;
            }
            // Reading Filters here loads the list from disk first if it has not been read yet.
            if (!Filters.Contains(template))
            {
                Filters.Add(template);
            }
            return true;
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        public bool DeleteTemplate(QuickTemplateInfo template)
        {
            try
            {
                // File.Delete does not throw when the file is absent, so a template that was never
                // saved still counts as deleted.
                File.Delete(Path.Combine(TemplateDirectory, template.Id + ".xml"));
            }
            catch (Exception)
            {
                return false;
            }
            // The template leaves the list only after the file delete has succeeded.
            Filters.Remove(template);
            return true;
        }
    }
}
