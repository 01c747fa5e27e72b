/*
 * Removes from each product's group id list the ids that do not resolve to a known product group.
 * The argument gathers every distinct group id across the supplied products and looks each one up
 * in the shop's group tree. For any id it cannot find, it creates a placeholder group named 未知分组
 * with that id. The processor then walks the products with its own index counter and keeps only
 * the ids whose group is not a placeholder. Process must therefore be called once per product, in
 * the order of the array passed to the constructor.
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
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    ///清除无效的产品分组
    /// </summary>
    class ClearInvalidGroupProcessor : ProcessorBase<SortReadOnlyCollection<long>, ClearInvalidGroupProcessorArgument>

    {
        private readonly ProductGroupBLL _groupBLL;
        private AliProductItem[] _product;
        /// <summary>
        /// Holds the position of the product handled by the next Process call. It starts at 0 and
        /// advances only when an argument is present.
        /// </summary>
        public int index { get; set; }

        public ClearInvalidGroupProcessor(OnlineShop currentShop,AliProductItem[] product)
        {
            this.CurrentShop = currentShop;
            // The group data used for every lookup comes from this shop-specific instance.
            this._groupBLL = ProductGroupBLL.EnsureInstance(currentShop);
            this._product = product;
            this.index = 0;
        }

        public OnlineShop CurrentShop { get; private set; }

        public override string DataTemplateKey
        {
            get { return "NullDataTemplate"; }
        }

        public override string Title　　//分组名称不填，导入时报错的处理方式
        {
            get { return "清除无效产品分组（未知分组）"; }
        }

        protected override ClearInvalidGroupProcessorArgument GetArgumentDefault()
        {
            return new ClearInvalidGroupProcessorArgument(this._product, this._groupBLL);
        }

        protected override SortReadOnlyCollection<long> Process(SortReadOnlyCollection<long> value, ClearInvalidGroupProcessorArgument argument)
        {
            // The incoming collection is not read; the result is rebuilt from argument.Products at
            // the current index.
            if (argument != null)
            {
                //产品中的Id
                var allgroup = argument.GroupList.Where(g=>g.Name.IndexOf("未知分组")==-1);
                // Example: a product with GroupIds {10, 99}, where 10 is in the group tree and 99
                // is not, gives GroupList an entry for 10 and a placeholder for 99, so the result
                // is {10}. The result follows GroupList order, which is the order in which ids
                // first appear across all products, not this product's own order.
                List<long> result = new List<long>();
                // A product with null or no group ids yields an empty collection, not null.
                if (argument.Products[index].GroupIds != null && argument.Products[index].GroupIds.Any())
                {
                    foreach (var group in allgroup)
                    {
                        if (argument.Products[index].GroupIds.Count(d => d == group.Id) > 0)
                        {
                            result.Add(group.Id);
                        }
                    }

                }
                // Advances after the product is handled, so the next call works on the next
                // product in the array.
                index += 1;
                return new SortReadOnlyCollection<long>(result);
            }
            return null;
        }
    }

    class ClearInvalidGroupProcessorArgument : ProcessorConvert
    {
        private ProductGroupBLL _groupBLL;
        public ClearInvalidGroupProcessorArgument(AliProductItem[] product, ProductGroupBLL groupBLL)
        {
            // The products are required, but the group data source is not checked here.
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }
            this.Products = product;
            this._groupBLL = groupBLL;
            // Runs once, at construction, so groups added to the shop afterwards are not seen.
            this.GetGroupIds();　　//获取已有的产品分组列表
        }

        /// <summary>
        /// 获取分组中的所有分组Id
        /// </summary>
        private void GetGroupIds()
        {
            var tempGroupIds= new List<long>();
            var tempGroups = new List<AliProductGroup>();

            // An id already seen on an earlier product is skipped, so GroupList holds one entry
            // per distinct id.
            this.Products.ToList().ForEach(t => {
                if (t.GroupIds != null)
                    t.GroupIds.ToList().ForEach(id => {

                    if (!tempGroupIds.Contains(id))
                    {
                        tempGroupIds.Add(id);
                        // The whole group list is copied again for each new id before it is
                        // searched.
                        var group = GetGroup(id, this._groupBLL.Datas.ToList());
                        if (group != null)
                            tempGroups.Add(group) ;
                        else
                            tempGroups.Add(new AliProductGroup(id, string.Format("未知分组({0})", id), null));

                    } 
                });
            });

            GroupList = new ReadOnlyCollection<AliProductGroup>(tempGroups);
                 
        }

       

            private AliProductGroup GetGroup(long groupId ,List<AliProductGroup> groupList)
        {
            // This check also covers a group whose ChildGroups is null, because the recursive call
            // then receives null.
            if (groupList == null || groupList.Count < 1)
                return null;
            
                // Searches depth-first: each group is checked, then its children, before the next
                // sibling, and the first match wins.
                foreach (var e in groupList)
                {
                    if (e.Id == groupId)
                        return e;
                    else
                    {
                   var temp= GetGroup(groupId , e.ChildGroups?.ToList());
                    if (temp != null)
                        return temp;
                    }
                }
            return null;
        }

            private ReadOnlyCollection<AliProductGroup> _groupList;
        /// <summary>
        /// 分组列表
        /// </summary>
        public ReadOnlyCollection<AliProductGroup> GroupList
        {
            get { return this._groupList; }
            set
            {
                if (this._groupList != value)
                {
                    this._groupList = value;
                    this.OnPropertyChanged("GroupList");
                }
            }
        }

        private AliProductItem[] _products;
        public AliProductItem[] Products
        {
            get { return this._products; }
            set
            {
                if (this._products != value)
                {
                    this._products = value;
                    this.OnPropertyChanged("Products");
                }
            }
        }


        /// <summary>
        /// 返回用于批量修改 为对话框中“修改产品分组”属性值 的文本形式时要显示的文本
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "清除产品中的未知分组";
        }

        /// <summary>
        /// 返回Json格式的文本
        /// </summary>
        /// <returns></returns>
        public override string SerializeObject()
        {
            // Nothing is stored, because the argument is rebuilt from the product array each time,
            // so DeserializeObject has nothing to restore.
            return "";
        }

        public override void DeserializeObject(string Data)
        {
        }
    }
}
