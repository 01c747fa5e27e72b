/*
 * Represents one entry in a tree of logistics commands: a company node whose children are actions
 * such as submit, query or print. Entries come from four Create overloads: recursively from XML
 * Item elements, from a built-in company enum with three fixed action children, from a display
 * name and event, or from a company with ready-made children that are re-parented. A child with no
 * Value of its own borrows Value and Name from its Parent. DisplayName is built from Event and
 * Name whenever no explicit display name was given. Changing Sort raises PropertyChanged and then
 * ActionEvent, while IsSelect raises only PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流配置的其中一项
    /// </summary>
    public class LogisticsConfigItem : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// NonSerialized keeps subscribers out of binary serialization of the item.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 需要界面通知属性值更改时发生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        /// <summary>
        /// 提供属性更改页的方法。
        /// </summary>
        /// <param name="propertyName">发生更改的属性名称。</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Browsable

        public override string ToString()
        {
            // Lists and combo boxes that call ToString show the computed DisplayName.
            return DisplayName;
        }


        private int _sort;
        /// <summary>
        /// 顺序
        /// </summary>
        public int Sort
        {
            get { return _sort; }
            set
            {
                if (_sort != value)
                {
                    _sort = value;
                    OnPropertyChanged("Sort");
                    // ActionEvent fires after PropertyChanged and only on a real change. It passes
                    // null as sender, so handlers cannot learn from the sender which item changed.
                    OnActionEvent();
                }
            }
        }

        /// <summary>
        /// 引发ActionEvent事件
        /// </summary>
        private void OnActionEvent()
        {
            if (ActionEvent != null)
            {
                ActionEvent(null, EventArgs.Empty);
            }
        }
        /// <summary>
        /// 被操作事件事件
        /// </summary>
        public event EventHandler ActionEvent;

        private bool _isSelect;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                if (_isSelect != value)
                {
                    _isSelect = value;
                    OnPropertyChanged("IsSelect");
                }
            }
        }

        /// <summary>
        /// 值
        /// </summary>
        private string _value;
        public string Value
        {
            // An empty or null own value falls back to the parent's value. This is how the action
            // children built from a company enum, or an XML Item without a Value attribute, report
            // their company's value. Chains of empty values walk up to the nearest ancestor that
            // has one.
            get
            {
                // 如果此项的值为空且父项不为空
                if (string.IsNullOrEmpty(_value) && Parent != null)
                {
                    return Parent.Value;// 返回父项的值
                }
                else
                {
                    return _value;// 返回此项的值
                }
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        private string _name;
        public string Name
        {
            // The fallback tests _value, not _name. So an item without a Value reports its
            // parent's Name even when it has a Name of its own, and an item with a Value but no
            // Name returns its own empty name.
            get
            {
                // 如果此项的值为空且父项不为空
                if (string.IsNullOrEmpty(_value) && Parent != null)
                {
                    return Parent.Name;// 返回父项的名称
                }
                else
                {
                    return _name;// 返回此项的名称
                }
            }
        }

        /// <summary>
        /// 事件
        /// </summary>
        public LogisticsOperateEvents Event { get; private set; }
        /// <summary>
        /// 是否新功能
        /// </summary>
        public bool IsNew { get; private set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string Icon { get; private set; }
        /// <summary>
        /// 父项
        /// </summary>
        public LogisticsConfigItem Parent { get; private set; }
        /// <summary>
        /// 参数
        /// </summary>
        public LabelType Parameter { get; private set; }
        /// <summary>
        /// 子项
        /// </summary>
        public ReadOnlyCollection<LogisticsConfigItem> Children { get; private set; }

        /// <summary>
        /// 显示名
        /// </summary>
        private const string SubmitTitleFormat = "提交到{0}";
        private const string QueryTitleFormat = "从{0}更新物流信息";
        private const string PrintTitleFormat = "生成{0}标签";
        private const string QueryFreightTitle = "试算运费";
        /// <summary>
        /// Filled with the name followed by the label type; see the GetLabels case below.
        /// </summary>
        private const string LabelTypeFormat = "生成{0}标签 {1}";
        private const string PaymentTitle = "充值";
        public string DisplayName
        {
            // Worked example: an action child with Event Submit under a company whose Name is P
            // has no display name of its own, so it shows 提交到P. With Event GetLabels and Parameter
            // L it shows 生成P10x10标签, a space, then whatever DisplayHelper.GetDisplayName returns
            // for L. QueryFreight, Payment and AboutUs ignore Name entirely.
            get
            {
                // 如果显示名不为空则返回
                if (string.IsNullOrEmpty(_displayName))
                {
                    // Without an explicit display name the text depends on Event; any event not
                    // listed here falls back to Name.
                    switch (Event)
                    {
                        case LogisticsOperateEvents.Submit:
                            return string.Format(SubmitTitleFormat, Name);// 如果事件为Submit字符串则返回SubmitTitleFormat格式化后的Name
                        case LogisticsOperateEvents.Query:
                            return string.Format(QueryTitleFormat, Name);// 如果事件为Query字符串则返回QueryTitleFormat格式化后的Name
                        case LogisticsOperateEvents.Print:
                            return string.Format(PrintTitleFormat, Name);// 如果事件为Print字符串则返回PrintTitleFormat格式化后的Name
                        case LogisticsOperateEvents.GetLabels:
                            return string.Format(LabelTypeFormat, Name + "10x10", DisplayHelper.GetDisplayName(Parameter));// 如果事件为GetLabels则返回LabelTypeFormat格式化后的字符串
                        case LogisticsOperateEvents.QueryFreight:
                            return QueryFreightTitle;// 如果事件为QueryFreight 则返回QueryFreightTitle
                        case LogisticsOperateEvents.Payment:
                            return PaymentTitle;// 如果事件为Payment则返回PaymentTitle
                        case LogisticsOperateEvents.AboutUs:
                            return "联系我们";
                        default:
                            return Name;// 否则返回Name
                    }
                }
                else
                {
                    return _displayName;// 返回显示名
                }
            }
        }
        /// <summary>
        /// 显示名
        /// </summary>
        private string _displayName;

        #endregion

        #region Create 创建项

        /// <summary>
        /// The company node gets its description as both Name and display name, and the enum
        /// member's name as Value. Its three children carry only an Event and a Parent, so they
        /// take Value and Name from the company and build DisplayName from the Submit, Query and
        /// Print formats.
        /// </summary>
        internal static LogisticsConfigItem Create(LogisticsCompanyEnum logisticsCompanyEnum)
        {
            var events = new[] { LogisticsOperateEvents.Submit, LogisticsOperateEvents.Query, LogisticsOperateEvents.Print };
            var item = new LogisticsConfigItem();
            item._name = DisplayHelper.GetDescription(logisticsCompanyEnum);
            item._value = logisticsCompanyEnum.ToString();
            item._displayName = DisplayHelper.GetDescription(logisticsCompanyEnum);
            List<LogisticsConfigItem> children = new List<LogisticsConfigItem>();
            foreach (var e in events)
            {
                var child = new LogisticsConfigItem();
                child.Event = e;
                child.Parent = item;
                children.Add(child);
            }
            item.Children = new ReadOnlyCollection<LogisticsConfigItem>(children);
            return item;
        }

        /// <summary>
        /// 创建Item
        /// </summary>
        /// <param name="node"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        internal static LogisticsConfigItem Create(XmlNode node, LogisticsConfigItem parent = null)
        {
            LogisticsConfigItem added = new LogisticsConfigItem();
            // 添加物流方式
            added._value = node.GetAttributeValue("Value");
            // 名称
            added._name = node.GetAttributeValue("Name");
            // 显示的名称
            added._displayName = node.GetAttributeValue("DisplayName");
            LogisticsOperateEvents evento;
            // A missing or unrecognised Event attribute becomes None instead of failing the whole
            // load.
            if (!Enum.TryParse(node.GetAttributeValue("Event"), out evento))
            {
                evento = LogisticsOperateEvents.None;
            }
            // 枚举label类型
            added.Event = evento;
            LabelType labelType;
            // Parameter follows the same rule: anything not parseable as LabelType becomes
            // LabelType.None.
            if (!Enum.TryParse(node.GetAttributeValue("Parameter"), out labelType))
            {
                labelType = LabelType.None;
            }
            added.Parameter = labelType;
            // The comparison is exact and case-sensitive: only the text True sets IsNew, while
            // true or 1 do not.
            added.IsNew = node.GetAttributeValue("IsNew") == "True";// 是否是新功能
            string icon = node.GetAttributeValue("Icon");//获得图片的路径
            if (!string.IsNullOrWhiteSpace(icon))
            {
                // The icon name is resolved under the program's Logistics\Icon folder. Icon stays
                // null when the attribute is blank or the file is absent, so consumers must allow
                // for a missing image.
                string imageIcon = Path.Combine(AppUtility.ExecPath, "Logistics", "Icon", icon);
                if (File.Exists(imageIcon))
                    added.Icon = imageIcon;// 如果路径存在的话则将路径返回
            }
            added.Parent = parent;// 父项
            // 如果该节点下有子节点
            if (node.HasChildNodes)
            {
                // Children stays null for an element with no child nodes, but becomes an empty
                // list when the only child nodes are text or comments; code reading Children must
                // handle both.
                List<LogisticsConfigItem> items = new List<LogisticsConfigItem>();

                foreach (XmlNode childnode in node.ChildNodes)
                {
                    if (childnode.NodeType == XmlNodeType.Element && childnode.Name == "Item")
                    {
                        // The recursion passes this item as parent, so nested Items can inherit
                        // its Value and Name to any depth.
                        items.Add(Create(childnode, added));
                    }
                }
                // 创建项的子项
                added.Children = new ReadOnlyCollection<LogisticsConfigItem>(items);
            }
            return added;
        }

        /// <summary>
        /// 创建Item
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="operateEvent"></param>
        /// <returns></returns>
        public static LogisticsConfigItem Create(string displayName, LogisticsOperateEvents operateEvent)
        {
            // Builds a free-standing entry with no Value, Name, Parent or Children. Its
            // DisplayName is the given text unless that text is empty, in which case Event decides
            // it.
            return new LogisticsConfigItem
            {
                _displayName = displayName,
                Event = operateEvent
            };
        }

        /// <summary>
        /// Each given child is re-parented to the new company node, replacing any Parent it had
        /// before. No display name is set, so DisplayName is derived from Event and Name.
        /// </summary>
        internal static LogisticsConfigItem Create(LogisticsCompany company, LogisticsConfigItem[] children)
        {
            var item = new LogisticsConfigItem();
            item._name = DisplayHelper.GetDisplayName(company);
            item._value = company.ToString();
            item.Children = new ReadOnlyCollection<LogisticsConfigItem>(children);
            foreach (var child in children)
            {
                child.Parent = item;
            }
            return item;
        }

        #endregion
    }
}
