/*
 * Defines a saved filter for refund and dispute issues, plus one shared service that loads, saves,
 * deletes and applies such filters. Filters are persisted one per XML file, named by their GUID,
 * in a folder beneath the TaoBao platform path. The service reads them once at construction, sorts
 * them by OrderById and puts a no-condition filter first. Saving or deleting updates both the file
 * and the observable Filters collection, then rebuilds that collection in sorted order and raises
 * FilterConditionsChanged. FilterIssueInfo tests one issue against a filter, and every unset
 * criterion passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 退款维权管理：筛选器
    /// </summary>
    public class IssueFilter
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// 筛选器
        /// </summary>
        public string FilterName { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int OrderById { get; set; }
        /// <summary>
        /// 不筛选任何条件
        /// </summary>
        public bool IsEmpty { get; set; }
        #region
        /// <summary>
        /// 店铺名称
        /// </summary>
        public string[] Shops { get; set; }

        /// <summary>
        /// 留言状态
        /// </summary>
        public AliIssueStatusEnum[] IssueStatus { get; set; }

        /// <summary>
        /// 收货人：字符数小于此数值时才匹配
        /// </summary>
        public int? BuyersNameChar { get; set; }

        /// <summary>
        /// 收货人：单词数小于此数值时才匹配
        /// </summary>
        public int? BuyersNameWord { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        public string[] CountryName { get; set; }

        /// <summary>
        /// 选择范围：款项大于等于此数值
        /// </summary>
        public double? MinProductAmount { get; set; }
        /// <summary>
        /// 选择范围：款项小于等于此数值
        /// </summary>
        public double? MaxProductAmount { get; set; }

        /// <summary>
        /// 选择范围：最多可退=限额内款项大于等于此数值
        /// </summary>
        public double? MinLimitRefundAmount { get; set; }
        /// <summary>
        /// 选择范围：最多可退=限额内款项小于等于此数值
        /// </summary>
        public double? MaxLimitRefundAmount { get; set; }

        /// <summary>
        /// 商品外部ID：支持*通配符
        /// </summary>
        public string[] SkuCode { get; set; }

        /// <summary>
        /// 商品属性：支持*通配符
        /// </summary>
        public string[] SkuProperties { get; set; }
        #endregion
    }

    /// <summary>
    /// 退款维权管理：筛选件业务
    /// </summary>
    public class IssueFilterBLL : INotifyPropertyChanged
    {
        private static IssueFilterBLL bll;
        private string _directoryPath;

        /// <summary>
        /// 筛选件业务
        /// </summary>
        public static IssueFilterBLL Create()
        {
            // The instance is created on the first call and reused afterwards, so the filter
            // folder is scanned only when that first instance is built.
            if (bll == null)
            {
                bll = new IssueFilterBLL();
            }

            return bll;
        }



        private IssueFilterBLL()
        {
            _directoryPath = Path.Combine(OnlineShop.GetPlatformPath(ShopType.TaoBao), "Filter", "IssueManager");
            
            if (!Directory.Exists(_directoryPath))
            {
                Directory.CreateDirectory(_directoryPath);
            }

            this.Filters = new System.Collections.ObjectModel.ObservableCollection<IssueFilter>(this.GetFilterDatas());
        }



        #region Notify

        [NonSerialized] private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        #region public ObservableCollection<IssueFilter> Filters
        
        private System.Collections.ObjectModel.ObservableCollection<IssueFilter> _filters;

        public System.Collections.ObjectModel.ObservableCollection<IssueFilter> Filters
        {
            get { return _filters; }

            set
            {
                if (this._filters != value)
                {
                    _filters = value;

                    this.OnPropertyChanged("Filters");
                }
            }
        }

        #endregion

        private List<IssueFilter> GetFilterDatas()
        {
            var ret = new List<IssueFilter>();

            if (Directory.Exists(_directoryPath))
            {
                foreach (var filePath in Directory.GetFiles(_directoryPath, "*.xml", SearchOption.TopDirectoryOnly))
                {
                    // A file that fails to deserialize is skipped silently, so one bad file does
                    // not stop the rest from loading.
                    try
                    {
                        Guid id;

                        // Only files whose names parse as a GUID are loaded. The id comes from the
                        // file name rather than the XML content, so a renamed file gets the new
                        // id.
                        if (Guid.TryParse(Path.GetFileNameWithoutExtension(filePath), out id))
                        {
                            IssueFilter _filter = filePath.Deserialize<IssueFilter>(SerializeType.Xml);
                            _filter.Id = id;

                            ret.Add(_filter);
                        } 
                    } catch { }
                }
            }

            ret = ret.OrderBy(i=>i.OrderById).ToList();
            // The no-condition entry is added after sorting, so it sits at index 0 of the loaded
            // list. Its id is the empty Guid and its OrderById is 0.
            ret.Insert(0, new IssueFilter() { IsEmpty = true, }); //不筛选任何条件

            return ret;
        }


        /// <summary>
        /// 保存或修改将筛选模型保存为文件
        /// </summary>
        /// <param name="model">要筛选的模型</param>
        /// <returns>是否保存成功</returns>
        public bool SaveOrEditorFilterFile(IssueFilter model)
        {
            // A new filter is recognised by its empty Guid and given a fresh id, so the same call
            // serves both create and edit.
            if (model.Id == Guid.Empty)
            {
                model.Id = Guid.NewGuid();
            }

            string filePath = Path.Combine(_directoryPath, model.Id + ".xml");
            // The file is written before the collection is touched, so a serialization exception
            // propagates to the caller and leaves the in-memory list unchanged. Otherwise the
            // method returns true.
            model.Serialize(filePath, SerializeType.Xml);


            // Entries are matched by Id, so editing replaces the existing entry instead of adding
            // a duplicate.
            this.Filters.InsertOrReplaceForThread(model, (arg1, arg2) =>
            {
                return arg1.Id == arg2.Id;
            });

            this.OnFilterConditionsChanged(model.Id);

            return true;
        }


        /// <summary>
        /// 删除筛选器
        /// </summary>
        /// <param name="id">要删除的筛选器Id</param>
        /// <returns>是否删除成功</returns>
        public bool DeleteFilterFile(Guid id)
        {
            try
            {
                // File.Delete does not throw when the file is absent, so deleting an unsaved id
                // still removes it from the list and returns true. Other failures land in the
                // catch and return false.
                File.Delete(Path.Combine(_directoryPath, id + ".xml"));

                this.Filters.RemoveForThread(f => f.Id == id);

                this.OnFilterConditionsChanged(id);

                return true;
            } catch { }

            return false;
        }


        /// <summary>
        /// 匹配指定的售后信息
        /// </summary>
        public bool FilterIssueInfo(AliIssueInfo info, IssueFilter filter)
        {
            if (info == null)
            {
                return false;
            }

            // A null or no-condition filter accepts every non-null issue.
            if (filter == null || filter.IsEmpty)
            {
                return true;
            }


            // Each list criterion is skipped when it is null or empty. Otherwise the issue value
            // must equal one of the entries exactly, because Array Contains compares by equality
            // without any pattern matching.
            if (!(filter.CountryName == null || filter.CountryName.Length == 0) &&
                !filter.CountryName.Contains(info.Country))
            {
                return false;
            }

            if (!(filter.IssueStatus == null || filter.IssueStatus.Length == 0) &&
                !filter.IssueStatus.Contains(info.IssueStatus))
            {
                return false;
            }

            if (!Between(info.ProductAmount, filter.MinProductAmount, filter.MaxProductAmount))
            {
                return false;
            }

            if (!Between(info.LimitRefundAmount, filter.MinLimitRefundAmount, filter.MaxLimitRefundAmount))
            {
                return false;
            }


            if (!(filter.Shops == null || filter.Shops.Length == 0) &&
                !filter.Shops.Contains(info.CurrentShop.ShopIdentity))
            {
                return false;
            }

            if (!(filter.SkuCode == null || filter.SkuCode.Length == 0) &&
                !filter.SkuCode.Contains(info.SkuCode))
            {
                return false;
            }

            if (!(filter.SkuProperties == null || filter.SkuProperties.Length == 0) &&
                !filter.SkuProperties.Contains(info.SkuProperties))
            {
                return false;
            }


            if (filter.BuyersNameChar.HasValue)
            {
                // A null buyer name counts as length 0, and the name must be strictly shorter than
                // the limit. For example, with a limit of 10, a 10-character name is rejected and
                // a 9-character one passes.
                if ((info.BuyerName?.Length ?? 0) >= filter.BuyersNameChar.Value)
                {
                    return false;
                }
            }

            if (!this.CompareReceiver(info.BuyerName, filter.BuyersNameWord))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Names are split on ASCII spaces and full-width spaces, with empty pieces dropped, and
        /// must have fewer words than the limit. For example, a three-word name fails a limit of 3
        /// and passes a limit of 4. A blank name, or no limit at all, passes.
        /// </summary>
        private bool CompareReceiver(string receiver, int? wordCount)
        {
            if (wordCount != null)
            {
                if (string.IsNullOrWhiteSpace(receiver))
                {
                    return true;
                }

                var words = receiver.Split(new char[] { ' ', '　' }, StringSplitOptions.RemoveEmptyEntries);
                return words.Length < wordCount;
            }

            return true;
        }

        /// <summary>
        /// Lifted comparisons against null are false, so a null or non-positive bound is ignored.
        /// For example, min 10 and max 0 reject 5 but accept 50.
        /// </summary>
        private bool Between(double obj, double? min, double? max)
        {
            if (min > 0)
            {
                if (min > obj)
                    return false;
            }

            if (max > 0)
            {
                if (max < obj)
                    return false;
            }

            return true;
        }

        public event EventHandler FilterConditionsChanged;

        /// <summary>
        /// 引发有关筛选器的事件
        /// </summary>
        protected void OnFilterConditionsChanged(Guid id)
        {
            // The collection is replaced with a new sorted instance, which raises PropertyChanged
            // for Filters so bindings pick up the new order. Entries with a negative OrderById
            // sort ahead of the no-condition entry.
            this.Filters = new System.Collections.ObjectModel.ObservableCollection<IssueFilter>(this.Filters.OrderBy(i => i.OrderById));

            if (FilterConditionsChanged != null)
            {
                // The affected id is passed as the sender and the event args are null, so handlers
                // must read the id from the sender.
                FilterConditionsChanged(id, null);
            }
        }
    }
}
