/*
 * Replaces one group ID with another in each product's group list. The argument builds its source
 * choices from the distinct group IDs across the selected products. It looks each one up in the
 * shop's group tree and labels it as unknown when it is absent. Targets come from the shop groups
 * held by the same ProductGroupBLL. Process acts only on lists that contain the source ID, and the
 * argument's validation, summary text and JSON round-trip all work on the two IDs.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 替换指定分组：所选产品中属于“原分组”的，改为属于“新分组”，其余分组不变
    /// </summary>
    class GroupAppointReplaceProcessor : ProcessorBase<SortReadOnlyCollection<long>, GroupAppointReplaceProcessorArgument>
    {
        private readonly ProductGroupBLL _groupBLL;
        private readonly AliProductItem[] _products;

        public GroupAppointReplaceProcessor(OnlineShop currentShop, AliProductItem[] products)
        {
            this._groupBLL = ProductGroupBLL.EnsureInstance(currentShop);
            this._products = products;
        }

        public override string Title
        {
            get { return "替换指定分组"; }
        }

        public override string DataTemplateKey
        {
            get { return "GroupAppointReplaceProcessor"; }
        }

        protected override GroupAppointReplaceProcessorArgument GetArgumentDefault()
        {
            return new GroupAppointReplaceProcessorArgument(this._products, this._groupBLL);
        }

        protected override SortReadOnlyCollection<long> Process(SortReadOnlyCollection<long> value, GroupAppointReplaceProcessorArgument argument)
        {
            // A product without groups, or without the source group, comes back as the same
            // instance, unchanged.
            if (value == null || !value.Contains(argument.SourceGroupId))
                return value;
            // The source is removed and the target is added only if missing. For example, [3,5,8]
            // with 5→9 gives [3,8,9], while [3,5,9] with 5→9 gives [3,9].
            var list = value.Where(id => id != argument.SourceGroupId).ToList();
            if (!list.Contains(argument.TargetGroupId))
                list.Add(argument.TargetGroupId);
            return new SortReadOnlyCollection<long>(list);
        }
    }

    /// <summary>
    /// 替换指定分组的参数：原分组从所选产品已有的分组中选（未知的分组也列出），新分组从店铺的分组中选
    /// </summary>
    class GroupAppointReplaceProcessorArgument : ProcessorConvert, IDataErrorInfo
    {
        private readonly ProductGroupBLL _groupBLL;
        private long _sourceGroupId;
        private long _targetGroupId;

        public GroupAppointReplaceProcessorArgument(AliProductItem[] products, ProductGroupBLL groupBLL)
        {
            if (products == null)
            {
                throw new ArgumentNullException("products");
            }
            this._groupBLL = groupBLL;
            var groups = new List<AliProductGroup>();
            // Products with a null GroupIds are skipped, and each ID appears once in first-seen
            // order, e.g. products with [4,7] and [7,2] give 4, 7, 2.
            foreach (var id in products.Where(p => p.GroupIds != null).SelectMany(p => p.GroupIds).Distinct())
            {
                // An ID found nowhere in the shop tree still appears, named with its number, so it
                // can still be chosen as the source.
                groups.Add(Find(id, groupBLL.Datas) ?? new AliProductGroup(id, string.Format("未知分组({0})", id), null));
            }
            this.GroupList = new ReadOnlyCollection<AliProductGroup>(groups);
        }

        /// <summary>
        /// 所选产品已有的分组
        /// </summary>
        public ReadOnlyCollection<AliProductGroup> GroupList { get; private set; }

        /// <summary>
        /// 店铺的分组
        /// </summary>
        public IEnumerable<AliProductGroup> ShopGroups
        {
            get { return _groupBLL.Datas; }
        }

        public long SourceGroupId
        {
            get { return _sourceGroupId; }
            set
            {
                if (_sourceGroupId != value)
                {
                    _sourceGroupId = value;
                    OnPropertyChanged("SourceGroupId");
                }
            }
        }

        public long TargetGroupId
        {
            get { return _targetGroupId; }
            set
            {
                if (_targetGroupId != value)
                {
                    _targetGroupId = value;
                    OnPropertyChanged("TargetGroupId");
                }
            }
        }

        /// <summary>
        /// Searches depth-first through ChildGroups and returns the first group with a matching Id,
        /// or null. A null collection at any level ends that branch.
        /// </summary>
        private static AliProductGroup Find(long id, IEnumerable<AliProductGroup> groups)
        {
            if (groups == null)
                return null;
            foreach (var group in groups)
            {
                if (group.Id == id)
                    return group;
                var child = Find(id, group.ChildGroups);
                if (child != null)
                    return child;
            }
            return null;
        }

        private string GroupName(long id)
        {
            // The selected products' groups are checked first, then the shop tree. An ID found in
            // neither shows as its bare number.
            var group = Find(id, GroupList) ?? Find(id, _groupBLL.Datas);
            return group == null ? id.ToString() : group.Name;
        }

        public override string ToString()
        {
            return string.Format("“{0}”替换为“{1}”", GroupName(SourceGroupId), GroupName(TargetGroupId));
        }

        public string Error
        {
            // Concatenates both messages with no separator; the result is empty when both IDs are
            // set.
            get { return this["SourceGroupId"] + this["TargetGroupId"]; }
        }

        public string this[string columnName]
        {
            get
            {
                // Zero is treated as nothing chosen.
                if (columnName == "SourceGroupId" && SourceGroupId == 0)
                    return "请选择要替换的分组";
                if (columnName == "TargetGroupId" && TargetGroupId == 0)
                    return "请选择新的分组";
                return string.Empty;
            }
        }

        public override string SerializeObject()
        {
            return base.SerializeObject(new { SourceGroupId, TargetGroupId });
        }

        public override void DeserializeObject(string Data)
        {
            // A missing key reads as 0, which validation then reports as unselected.
            var jo = JObject.Parse(Data);
            SourceGroupId = jo.Value<long>("SourceGroupId");
            TargetGroupId = jo.Value<long>("TargetGroupId");
        }
    }
}
