/*
 * Forms a tree of search items, each counting how many items of a data source pass its own
 * OnFilter test. Assigning Children links each child's Parent, assigning ItemsSource recounts the
 * whole tree, and CountSingle adjusts counts for one added or removed item. A non-loose node
 * passes its children only the items it matches, while a loose node passes all items; Filter
 * applies the same rule to a single value. Selecting a node routes a Selected event up to the
 * root, and only the root raises it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 搜索器基类
    /// </summary>
    public abstract class SearchItemBase<T, TKey> : INotifyPropertyChanged
    {
        /// <summary>
        /// 搜索器事件归递参数
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TType"></typeparam>
        public class RouteEventArgs<TItem, TType> : EventArgs
        {
            public RouteEventArgs(SearchItemBase<TItem, TType> source)
            {
                Source = source;
            }
            /// <summary>
            /// 原始发送该事件的对象
            /// </summary>
            public SearchItemBase<TItem, TType> Source { get; private set; }
        }
        /// <summary>
        /// 当前搜索器被选中时发生的归递的事件，该事件会依次向上级归递到根(根节点的<see cref="Parent"/>为null)
        /// </summary>
        public event EventHandler<RouteEventArgs<T, TKey>> Selected;
        /// <summary>
        /// Forwards up the Parent chain. Only the root raises Selected, with itself as sender and
        /// the first selected node as Source, so handlers attached to non-root nodes are never
        /// called.
        /// </summary>
        protected void OnSelected(SearchItemBase<T, TKey> source)
        {
            if (Parent != null)
                Parent.OnSelected(source);
            else if (Selected != null)
                Selected(this, new RouteEventArgs<T, TKey>(source));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 通知属性变化
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// 搜索项的值
        /// </summary>
        public TKey Key { get; private set; }
        /// <summary>
        /// 指示当前搜索项是否被选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    // Only a change to true routes the Selected event; deselecting only raises the
                    // property notification.
                    if (value)
                        OnSelected(this);
                }
            }
        }
        /// <summary>
        /// 搜索项中符合条件的数量
        /// </summary>
        public int Count
        {
            get
            {
                return _count;
            }
            private set
            {
                if (_count != value)
                {
                    // Negative values are clamped to 0, so removing an item that was never counted
                    // leaves Count at 0 instead of -1.
                    if (value < 0)
                        _count = 0;
                    else
                        _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }
        /// <summary>
        /// 搜索项子项
        /// </summary>
        public SearchItemBase<T, TKey>[] Children
        {
            get
            {
                return _children;
            }
            protected set
            {
                if (_children != value)
                {
                    _children = value;
                    OnPropertyChanged("Children");
                    // Linking Parent here is what lets OnSelected and Filter walk upward through
                    // the tree.
                    if (_children != null)
                        foreach (var child in _children)
                            child.Parent = this;
                }
            }
        }
        /// <summary>
        /// 搜索器比较的项
        /// </summary>
        public IEnumerable<T> ItemsSource
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                // Recounts even when the same source is assigned again.
                Recount();
            }
        }
        private bool _isSelected;
        private int _count;

        private SearchItemBase<T, TKey>[] _children;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// 上级搜索器
        /// </summary>
        public SearchItemBase<T, TKey> Parent { get; private set; }
        /// <summary>
        /// 用于比较的数据源
        /// </summary>
        private IEnumerable<T> _source;
        /// <summary>
        /// 指示当前搜索器是否为松散搜索器
        /// </summary>
        public bool IsLoose { get; private set; }
        /// <summary>
        /// 构造<see cref="SearchItemBase{T,TKey}"/>
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="key">搜索关键字值</param>
        /// <param name="isLoose">是否为松散搜索器</param>
        public SearchItemBase(string title, TKey key, bool isLoose)
        {
            Title = title;
            Key = key;
            IsLoose = isLoose;
            // Both values equal the field defaults, so these assignments raise no notification and
            // route no Selected event.
            Count = 0;
            IsSelected = false;
        }
        /// <summary>
        /// 重新计算所有子项的数量
        /// </summary>
        public void Recount()
        {
            // Only this node's ItemsSource is walked. Child counts come from CountSingle passing
            // items down, and any ItemsSource set on a child is not used here.
            Reset();
            if (ItemsSource != null)
                foreach (var value in ItemsSource)
                    CountSingle(value, true);
        }
        /// <summary>
        /// 计算单个项与当前项的关系
        /// </summary>
        /// <param name="item">要计算的项</param>
        /// <param name="isAdd">是否为添加，否则为删除</param>
        public void CountSingle(T item, bool isAdd)
        {
            var isContained = OnFilter(item);
            //如果本级匹配当前项
            if (isContained)
                if (isAdd)
                    Count++;
                else
                    Count--;
            //如果当前搜索器是松散的，或者本级匹配，那么交付子级的数量统计
            if ((IsLoose || isContained) && Children != null)
                foreach (var item2 in Children)
                    item2.CountSingle(item, isAdd);
        }
        /// <summary>
        /// 重新所有项的数量为0
        /// </summary>
        public void Reset()
        {
            // Zeroes this node and every descendant, so Recount starts from a clean tree.
            Count = 0;
            if (Children != null)
                foreach (var item in Children)
                    item.Reset();
        }
        /// <summary>
        /// 验证指定项是否匹配该搜索器
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Filter(T value)
        {
            //获取第一个非松散的祖先
            SearchItemBase<T, TKey> ns = Parent;
            // Loose ancestors are skipped, and the first non-loose one checks its own ancestors
            // recursively. With a non-loose root, a loose middle node and a leaf, leaf.Filter is
            // true only when root.OnFilter and leaf.OnFilter both pass; the middle node's test is
            // ignored.
            while (ns != null && ns.IsLoose)
                ns = ns.Parent;
            //该祖先(若存在)与当前搜索器都匹配时才算匹配
            return (ns == null || ns.Filter(value)) && this.OnFilter(value);
        }
        /// <summary>
        /// 是否匹配搜索
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected abstract bool OnFilter(T value);
    }
}
