/*
 * Vehicle model cascade data for the platform's car attribute. It defines a simple attribute/value
 * pair and a read-only collection that groups selected pairs by level. A tree node type holds
 * lazily set children, selection and filtering, and passes selection changes up to its ancestors.
 * A byte-array lookup maps attribute ids to levels, and a saved template's content is either a
 * level collection or some other object such as a string or an array.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 车型库属性与属性值（速卖通的车型级联属性）
    /// </summary>
    public interface ICarCascadeVal
    {
        long AttrId { get; }

        long AttrValueId { get; }
    }

    public class CarCascadeVal : ICarCascadeVal
    {
        public CarCascadeVal(long attrId, long attrValueId)
        {
            AttrId = attrId;
            AttrValueId = attrValueId;
        }

        public long AttrId { get; protected set; }

        public long AttrValueId { get; protected set; }
    }

    /// <summary>
    /// 按级别（国家、品牌、车系、年份、车型、引擎）分组的车型属性值；以 JSON 的二维数组保存
    /// </summary>
    public class CarCascadeValCollection : ReadOnlyCollection<ReadOnlyCollection<CarCascadeVal>>
    {
        /// <summary>
        /// A null levels array gives an empty collection and each null level becomes an empty inner
        /// collection.
        /// </summary>
        public CarCascadeValCollection(IList<CarCascadeVal>[] levels)
            : base((levels ?? new IList<CarCascadeVal>[0]).Select(l => new ReadOnlyCollection<CarCascadeVal>(l ?? new CarCascadeVal[0])).ToList())
        {
        }

        /// <summary>
        /// 各级已选的车型属性（空的级别略过）
        /// </summary>
        public IEnumerable<ReadOnlyCollection<CarCascadeVal>> GetLevels()
        {
            // Keeps the outer order and yields only non-empty levels; e.g. levels with counts 2,
            // 0, 1 give two entries.
            return this.Where(level => level != null && level.Count > 0);
        }
    }

    /// <summary>
    /// 车型库树的一个节点（数据文件中的一条：编号、子节点数据位置与长度、名称、属性数据）。
    /// 选中状态改变时，节点自己和它的各级父节点都引发 SelectStatusChanged（Origin 为改变的节点）。
    /// </summary>
    public class CarCascadeAttr : CarCascadeVal, INotifyPropertyChanged
    {
        public event EventHandler<OriginEventArgs<CarCascadeAttr>> SelectStatusChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The base gets 0 and 0, which the parsed data then replaces.
        /// </summary>
        public CarCascadeAttr(CarCascadeAttr parent, int id, long position, long length, string name, string data, byte level)
            : base(0, 0)
        {
            Parent = parent;
            ID = id;
            Position = position;
            Length = length;
            Name = name;
            Data = data;
            Level = level;
            // 属性数据为 “属性编号,属性值编号”
            var numbers = Regex.Matches(data ?? string.Empty, @"\d+").Cast<Match>().Select(m => long.Parse(m.Value)).ToArray();
            if (numbers.Length > 0)
                AttrId = numbers[0];
            if (numbers.Length > 1)
                AttrValueId = numbers[1];
        }

        /// <summary>
        /// 树根（编号 0，级别 0），它的子节点是各个国家
        /// </summary>
        public static CarCascadeAttr CreateTopAttr()
        {
            // Length -1 is not 0, so the root is not treated as a leaf.
            return new CarCascadeAttr(null, 0, 0, -1, null, null, 0);
        }

        public CarCascadeAttr Parent { get; private set; }

        public int ID { get; private set; }

        public long Position { get; private set; }

        /// <summary>
        /// 子节点数据的长度，0 为叶子
        /// </summary>
        public long Length { get; private set; }

        public string Name { get; private set; }

        public string Data { get; private set; }

        public byte Level { get; private set; }

        private ReadOnlyCollection<CarCascadeAttr> _children;
        /// <summary>
        /// 子节点；尚未查询时为 null
        /// </summary>
        public ReadOnlyCollection<CarCascadeAttr> Children
        {
            get { return _children; }
            // Raises PropertyChanged on every assignment, even when the same collection is set
            // again.
            set { _children = value; OnPropertyChanged("Children"); }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Only a real change notifies. PropertyChanged fires before SelectStatusChanged,
                // which then climbs the ancestors.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    OnSelectStatusChanged(this);
                }
            }
        }

        public bool IsLeaf()
        {
            return Length == 0;
        }

        /// <summary>
        /// 从第一级到本级的名称（搜索按它匹配）
        /// </summary>
        public string FullDisplayName
        {
            get
            {
                var names = new List<string>();
                // Walks from this node up to the root and inserts each name at the front, so names
                // come out root-first; null or empty names, such as the root's, are skipped. E.g.
                // country A, brand B and this node C give "A B C".
                for (var attr = this; attr != null; attr = attr.Parent)
                {
                    if (!string.IsNullOrEmpty(attr.Name))
                        names.Insert(0, attr.Name);
                }
                return string.Join(" ", names);
            }
        }

        private Predicate<CarCascadeAttr> _filter;
        /// <summary>
        /// 子项的显示条件（车型选择控件的搜索）；设置后重算 DisplayChildren
        /// </summary>
        public Predicate<CarCascadeAttr> Filter
        {
            get { return _filter; }
            set
            {
                // Notifies for Filter and DisplayChildren on every assignment; Children itself is
                // left unchanged.
                _filter = value;
                OnPropertyChanged("Filter");
                OnPropertyChanged("DisplayChildren");
            }
        }

        /// <summary>
        /// 按 Filter 显示的子项（没有 Filter 时为全部子项）
        /// </summary>
        public CarCascadeAttr[] DisplayChildren
        {
            get
            {
                // Null until children are set, which differs from an empty array for a node set
                // with no children. Each read builds a new array.
                if (Children == null)
                    return null;
                return _filter == null ? Children.ToArray() : Children.Where(c => _filter(c)).ToArray();
            }
        }

        /// <summary>
        /// 已选的子项数
        /// </summary>
        public int SelectedQty
        {
            // Counts direct children only, not deeper descendants.
            get { return Children == null ? 0 : Children.Count(c => c.IsSelected); }
        }

        /// <summary>
        /// 选中状态随上级（与上级相同），而不是单独勾选或取消的
        /// </summary>
        public bool OnlySelfSelected()
        {
            // True at the root, or when this node's selection matches its parent's.
            return Parent == null || IsSelected == Parent.IsSelected;
        }

        private void OnSelectStatusChanged(CarCascadeAttr origin)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null call.
            var handler = SelectStatusChanged;
            if (handler != null)
                handler(this, new OriginEventArgs<CarCascadeAttr>(origin));
            // Recurses with the same origin, so the root's handlers see a change made anywhere
            // below it.
            if (Parent != null)
                Parent.OnSelectStatusChanged(origin);
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// 层次文件的一段：从编号 Position 起，连续各属性编号的级别（每个编号一个字节）
    /// </summary>
    public class CarCascadeLevel
    {
        public CarCascadeLevel(long position, byte[] levels)
        {
            Position = position;
            Levels = levels ?? new byte[0];
        }

        public long Position { get; private set; }

        public byte[] Levels { get; private set; }

        public bool TryGetLevel(long attrId, out byte level)
        {
            // Index is the offset from Position; e.g. Position 1000 with three levels finds 1002
            // at index 2. Both 999 and 1003 give level 0 and false.
            long index = attrId - Position;
            level = index >= 0 && index < Levels.Length ? Levels[index] : (byte)0;
            return index >= 0 && index < Levels.Length;
        }
    }

    /// <summary>
    /// 车型库模版（AliCommon.db 的 CarCascadeTemplates）；Content 为 CarCascadeValCollection，
    /// 数据读不出时为保存的原文
    /// </summary>
    public class CarCascadeTemp
    {
        public CarCascadeTemp(string title, CarCascadeValCollection content, bool isMotorbike)
        {
            Title = title;
            Content = content;
            IsMotorbike = isMotorbike;
        }

        public CarCascadeTemp(string title, string content)
        {
            Title = title;
            Content = content;
        }

        /// <summary>
        /// 按车型逐个选出的模版（CarCascadeConfirm 的车型列表；存为其 JSON，读回时是字符串）
        /// </summary>
        public CarCascadeTemp(string title, object[] carModels)
        {
            Title = title;
            Content = carModels;
        }

        /// <summary>
        /// 车型列表的模版（不是逐级的 CarCascadeValCollection）：五级、六级的类目都可用
        /// </summary>
        public bool IsNew
        {
            // True for string content, for an object array and also for null content.
            get { return !(Content is CarCascadeValCollection); }
        }

        /// <summary>
        /// 0 for a template not saved yet: the store inserts it then and writes the new row id back
        /// </summary>
        public long? ID { get; set; } = 0;

        public string Title { get; set; }

        public object Content { get; private set; }

        public bool IsMotorbike { get; private set; }

        public DateTime? ModifyTime { get; set; }

        /// <summary>
        /// 模版从第一级（国家）起逐级选择，中间不能有空的级别；摩托车只有 5 级
        /// </summary>
        public static bool VerifyContent(CarCascadeValCollection content, bool isMotorbike)
        {
            // Trailing empty levels are trimmed first. The remaining levels must number 1 to 5 for
            // a motorbike or 1 to 6 otherwise, and none may be empty. E.g. counts 1, 2, 0, 0 pass;
            // 1, 0, 3 fail on the empty middle level; null or all-empty content fails.
            int last = content == null ? -1 : content.Count - 1;
            while (last >= 0 && content[last].Count == 0)
                last--;
            return last >= 0 && last < (isMotorbike ? 5 : 6) && content.Take(last + 1).All(l => l.Count > 0);
        }
    }

    /// <summary>
    /// 事件的源头（例如选中状态改变的节点）
    /// </summary>
    public class OriginEventArgs<T> : EventArgs
    {
        public OriginEventArgs(T origin)
        {
            Origin = origin;
        }

        /// <summary>
        /// Set once in the constructor and read-only afterwards.
        /// </summary>
        public T Origin { get; private set; }
    }
}
