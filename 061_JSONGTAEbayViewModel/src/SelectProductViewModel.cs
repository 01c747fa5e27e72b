/*
 * Builds the product manager's search tree. Each ProductSearchItem holds a title plus allowed
 * local and online statuses, and Filter tests a product against them, optionally with a keyword
 * and site. CreateNodeList is the only way to build nodes, because the constructor is private.
 * Setting ChildNodes links each child back through Parent, and TryGetSelectedItem walks the tree
 * to find the chosen node. RecommendationCompare adapts an EqualsComparer delegate into an
 * IEqualityComparer for LINQ or collection use.
 */
namespace JSON.GTA.Ebay.ViewModel
{
    using JSON.GTA.Ebay.BLL;
    using JSON.GTA.Ebay.Entity;
    using JSON.GTA.Entity;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Collections.Generic;

    public class RecommendationCompare<T> : IEqualityComparer<T>
    {
        /// <summary>
        /// May be null, in which case Equals reports every pair as unequal, even an item compared
        /// with itself.
        /// </summary>
        private EqualsComparer<T> _equalsComparer;

        public RecommendationCompare(EqualsComparer<T> equalsComparer)
        {
            _equalsComparer = equalsComparer;
        }

        #region IEqualityComparer<T> 成员

        public bool Equals(T x, T y)
        {
            return _equalsComparer != null && _equalsComparer(x, y);
        }

        /// <summary>
        /// toString
        /// </summary>
        public int GetHashCode(T obj)
        {
            // Hashes by ToString, so items the delegate treats as equal must also produce the same
            // text. Otherwise hash-based users such as Distinct or HashSet will keep both.
            return obj.ToString().GetHashCode();
        }

        #endregion IEqualityComparer<T> 成员
    }

    /// <summary>
    /// 商品搜索项目 ViewModel
    /// </summary>

    public class ProductSearchItem : INotifyPropertyChanged
    {
        #region 私有变量

        private ProductSearchItem[] _childNodes;

        #endregion 私有变量

        #region 构造函数

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="title">标题</param>
        private ProductSearchItem(string title,
             ProductLocalStatus[] localStatusList = null, ProductOnLineStatus[] onlineStatusList = null, ProductSearchItem[] childNodes = null)
        {
            // Whitespace-only titles are rejected too, not just null, and all of them raise
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(title))
            {
                throw new ArgumentNullException("title");
            }

            Title = title;

            // Goes through the ChildNodes setter so that every child gets this node as Parent.
            ChildNodes = childNodes;

            // A missing status list becomes an empty array. Since Filter needs both lists to
            // contain the product's status, such a node matches nothing.
            if (onlineStatusList == null)
            {
                OnlineStatusList = new ProductOnLineStatus[0];
            }
            else
            {
                OnlineStatusList = onlineStatusList;
            }

            if (localStatusList == null)
            {
                LocalStatusList = new ProductLocalStatus[0];
            }
            else
            {
                LocalStatusList = localStatusList;
            }
        }
        #endregion 构造函数

        #region 属性

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// 父节点
        /// </summary>
        public ProductSearchItem Parent { get; private set; }

        /// <summary>
        /// 过滤器
        /// </summary>
        public ProductLocalStatus[] LocalStatusList { get; private set; }

        /// <summary>
        /// 过滤器
        /// </summary>
        public ProductOnLineStatus[] OnlineStatusList { get; private set; }

        /// <summary>
        /// 子节点
        /// </summary>
        public ProductSearchItem[] ChildNodes
        {
            get
            {
                return _childNodes;
            }
            protected set
            {
                // Children are constructed before their parent, so their Parent is filled in only
                // when the parent assigns them here. Assigning a new array relinks the new
                // children but leaves earlier children still pointing at this node.
                _childNodes = value;
                if (_childNodes != null)
                {
                    foreach (ProductSearchItem item in _childNodes)
                    {
                        item.Parent = this;
                    }
                }
            }
        }

        #endregion 属性

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged 成员

        #region 属性

        private bool _isSelected;

        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // Raised so that bindings see selections made from code, such as the root
                    // being selected in CreateNodeList.
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// 是否已加载数据
        /// </summary>
        public bool IsLoadDatas
        {
            get;
            private set;
        }

        #endregion 属性

        #region 公开方法

        /// <summary>
        /// 搜索过滤器
        /// </summary>
        /// <param name="value"></param>
        /// <param name="keyWord"></param>
        /// <returns></returns>
        public virtual bool Filter(EbayProductBasicInfo value, string keyWord, string site)
        {
            // With no keyword, a product matches on site and the two status lists alone. A site of
            // 所有站点 ('all sites') matches every product's site.
            if (string.IsNullOrWhiteSpace(keyWord))
            {
                if ((site == "所有站点" || value.Site == site)
                    && LocalStatusList.Contains(value.LocalStatus)
                    && OnlineStatusList.Contains(value.ListingStatus))
                {
                    return true;
                }
            }
            else if (site == "所有站点" || value.Site == site)
            {
                // The same site and status conditions gate the keyword tests, so a product outside
                // this node's statuses never matches, whatever the keyword.
                if (value != null && !string.IsNullOrWhiteSpace(keyWord)
                 && LocalStatusList.Contains(value.LocalStatus)
                           && OnlineStatusList.Contains(value.ListingStatus))
                {
                    Int32 seqReult = 0;
                    bool seqArg = false;
                    // A numeric keyword is also tried as a SeqID. For example, keyword "123"
                    // matches SeqID 123, and it still matches a title such as "Case 123B" through
                    // the checks below.
                    seqArg = Int32.TryParse(keyWord, out seqReult);

                    // 如果 seqID 则返回
                    if (seqArg && value.SeqID == seqReult)
                    {
                        return true;
                    }

                    //itemID 搜索
                    if (value.ItemID == keyWord)
                    {
                        return true;
                    }

                    //如果是标题，则返回
                    if (value.Title.IndexOf(keyWord, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }

                    //如果 Sku 则返回
                    if (value.Sku != null
                         && value.Sku.IndexOf(keyWord, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                }
            }
            // Reached when the site or statuses do not match, or when the keyword hits none of
            // SeqID, ItemID, title or Sku.
            return false;
        }

        /// <summary>
        /// 查找被选中的项
        /// </summary>
        /// <param name="selectedItem"></param>
        /// <returns></returns>
        public bool TryGetSelectedItem(out ProductSearchItem selectedItem)
        {
            // The search is depth-first and pre-order: a selected node wins before its children
            // are checked. Among children, the first selected subtree in array order is returned.
            if (this.IsSelected)
            {
                selectedItem = this;
                return true;
            }
            else
            {
                if (this.ChildNodes != null)
                {
                    foreach (ProductSearchItem item in this.ChildNodes)
                    {
                        if (item.TryGetSelectedItem(out selectedItem))
                        {
                            return true;
                        }
                    }
                }
            }

            // Also reached for unselected leaf nodes, whose ChildNodes is null.
            selectedItem = null;
            return false;
        }

        /// <summary>
        /// 产品管理的搜索树：全部产品（回收站以外），其下待发布（按本地状态）、线上产品（按线上状态）和回收站；最初选中“全部产品”
        /// </summary>
        public static ProductSearchItem CreateNodeList()
        {
            // Includes None, which the 线上产品 node and its children leave out, so products whose
            // ListingStatus is None show only outside that branch.
            var online = new[] { ProductOnLineStatus.None, ProductOnLineStatus.Active, ProductOnLineStatus.Completed, ProductOnLineStatus.Ended };
            // Leaves out Delete, so deleted products match only the 回收站 node.
            var kept = new[] { ProductLocalStatus.None, ProductLocalStatus.Changed, ProductLocalStatus.New, ProductLocalStatus.PublishFail, ProductLocalStatus.Draft };
            var root = new ProductSearchItem("全部产品", kept, online, new[]
            {
                new ProductSearchItem("待发布产品", new[] { ProductLocalStatus.New, ProductLocalStatus.Changed, ProductLocalStatus.PublishFail, ProductLocalStatus.Draft }, online, new[]
                {
                    new ProductSearchItem("新增", new[] { ProductLocalStatus.New }, online),
                    new ProductSearchItem("修改过", new[] { ProductLocalStatus.Changed }, online),
                    new ProductSearchItem("发布失败", new[] { ProductLocalStatus.PublishFail }, online),
                    new ProductSearchItem("草稿", new[] { ProductLocalStatus.Draft }, online),
                }),
                new ProductSearchItem("线上产品", kept, new[] { ProductOnLineStatus.Active, ProductOnLineStatus.Completed, ProductOnLineStatus.Ended }, new[]
                {
                    new ProductSearchItem("销售中", kept, new[] { ProductOnLineStatus.Active }),
                    new ProductSearchItem("售罄", kept, new[] { ProductOnLineStatus.Completed }),
                    new ProductSearchItem("已下架", kept, new[] { ProductOnLineStatus.Ended }),
                }),
                new ProductSearchItem("回收站", new[] { ProductLocalStatus.Delete }, online),
            });
            // With the root selected, TryGetSelectedItem returns the root until the root's
            // IsSelected is cleared, because it checks a node before its children.
            root.IsSelected = true;
            return root;
        }
        #endregion 公开方法
    }
}
