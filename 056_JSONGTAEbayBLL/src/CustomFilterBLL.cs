/*
 * Keeps the saved order filters as one ObservableCollection, mirrored by one XML file per filter
 * under the platform's Filter directory. A single lazily created instance loads every xml file
 * there and sorts them. SaveData and DeleteFilterFile change the file first, then the collection,
 * then raise FilterConditionsChanged with the affected Id.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// eBay 订单的自定义筛选：每个筛选一个 XML 文件（Platforms\Ebay\Filter\{Id}.xml）
    /// </summary>
    public class CustomFilterBLL
    {
        private static CustomFilterBLL _instances;
        private static readonly object _sync = new object();
        private readonly string _dirctoryPath = Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformPath(ShopType.Ebay), "Filter");

        private CustomFilterBLL()
        {
            Filters = new ObservableCollection<OrderFilterConditions>();
            if (Directory.Exists(_dirctoryPath))
            {
                var serializer = new XmlSerializer(typeof(OrderFilterConditions));
                foreach (var file in Directory.GetFiles(_dirctoryPath, "*.xml"))
                {
                    // If any file fails to deserialize, the exception leaves the constructor,
                    // CreateInstances throws, and _instances stays null, so the next call tries
                    // again.
                    using (var stream = File.OpenRead(file))
                        Filters.Add((OrderFilterConditions)serializer.Deserialize(stream));
                }
            }
            Sort();
        }

        public static CustomFilterBLL CreateInstances()
        {
            // The lock lets only one caller run the constructor, even when several call at once.
            lock (_sync)
            {
                if (_instances == null)
                    _instances = new CustomFilterBLL();
            }
            return _instances;
        }

        /// <summary>
        /// 筛选改变（保存或删除）
        /// </summary>
        public event EventHandler<FilterConditionsChangedEventArgs> FilterConditionsChanged;

        public ObservableCollection<OrderFilterConditions> Filters { get; private set; }

        /// <summary>
        /// 保存筛选（同一 Id 的替换）；名称为空或与别的筛选重名时不保存
        /// </summary>
        public bool SaveData(OrderFilterConditions data)
        {
            // Names are compared exactly and the filter's own Id is skipped, so saving a filter
            // again under its own name works, but renaming it to another filter's name returns
            // false.
            if (data == null || string.IsNullOrWhiteSpace(data.FileName) || Filters.Any(f => f.Id != data.Id && f.FileName == data.FileName))
                return false;
            // Guid.Empty is the IsEmpty placeholder; giving it a fresh Id makes saving it add a
            // new filter instead of overwriting one.
            if (data.Id == Guid.Empty)
                data.Id = Guid.NewGuid();
            Directory.CreateDirectory(_dirctoryPath);
            // File.Create truncates an existing file with the same Id, so a re-save replaces it.
            using (var stream = File.Create(FilePath(data.Id)))
                new XmlSerializer(typeof(OrderFilterConditions)).Serialize(stream, data);
            var old = Filters.FirstOrDefault(f => f.Id == data.Id);
            if (old != null)
                Filters.Remove(old);
            Filters.Add(data);
            Sort();
            OnFilterConditionsChanged(data.Id);
            return true;
        }

        public bool DeleteFilterFile(Guid id)
        {
            var old = Filters.FirstOrDefault(f => f.Id == id);
            if (old == null)
                return false;
            // A missing file is tolerated; the entry is still removed and the event still fires.
            if (File.Exists(FilePath(id)))
                File.Delete(FilePath(id));
            Filters.Remove(old);
            OnFilterConditionsChanged(id);
            return true;
        }

        private string FilePath(Guid id)
        {
            // The "N" format gives 32 hex digits with no hyphens.
            return Path.Combine(_dirctoryPath, id.ToString("N") + ".xml");
        }

        private void Sort()
        {
            // Orders by Sort, then FileName: (0,"B"), (1,"C"), (0,"A") become A, B, C. The list is
            // cleared and refilled, so bound views keep the same collection instance.
            var sorted = Filters.OrderBy(f => f.Sort).ThenBy(f => f.FileName).ToList();
            Filters.Clear();
            foreach (var f in sorted)
                Filters.Add(f);
        }

        private void OnFilterConditionsChanged(Guid id)
        {
            // A local copy keeps the delegate from turning null between the check and the call.
            var handler = FilterConditionsChanged;
            if (handler != null)
                handler(this, new FilterConditionsChangedEventArgs(id));
        }
    }
}
