/*
 * Holds an order rule's filter and the actions it applies (products, notes and tags), and keeps
 * ExecuteRule, a readable summary of those actions, in step with them. Replacing Tags, Notes or
 * Products through their setters raises a change notification and then rebuilds the summary via
 * ExecuteRuleConvert. Changing OrderFilter only notifies. Nothing here listens to the collections
 * themselves, so items added or removed in place leave ExecuteRule as it was until
 * ExecuteRuleConvert is called.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity.Filter
{
    public class AliOrderRule : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps subscribed handlers out of serialized copies of the rule.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private OrderFilter _orderFilter;
        public OrderFilter OrderFilter
        {
            get { return _orderFilter; }
            set
            {
                // This is a reference comparison, so only assigning a different OrderFilter
                // instance raises the event.
                if (_orderFilter != value)
                {
                    _orderFilter = value;

                    OnPropertyChanged("OrderFilter");
                }
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<MemberMark> _tags = new System.Collections.ObjectModel.ObservableCollection<MemberMark>();
        public System.Collections.ObjectModel.ObservableCollection<MemberMark> Tags
        {
            get { return _tags; }
            set
            {
                if (_tags != value)
                {
                    _tags = value;
                    OnPropertyChanged("Tags");
                    // The summary is rebuilt for each newly assigned collection, so ExecuteRule
                    // shows the tags just set.
                    ExecuteRuleConvert();
                }
            }
        }

        private string _notes;
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    OnPropertyChanged("Notes");

                    ExecuteRuleConvert();
                }
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<Product> _products = new System.Collections.ObjectModel.ObservableCollection<Product>();
        public System.Collections.ObjectModel.ObservableCollection<Product> Products
        {
            get { return _products; }
            set
            {
                if (_products != value)
                {
                    _products = value;
                    OnPropertyChanged("Products");

                    ExecuteRuleConvert();
                }
            }
        }

        private string _executeRule;
        /// <summary>
        /// 执行规则
        /// </summary>
        public string ExecuteRule
        {
            get { return _executeRule; }
            // The setter is private, so ExecuteRuleConvert is the only writer.
            private set
            {
                if (_executeRule != value)
                {
                    _executeRule = value;
                    OnPropertyChanged("ExecuteRule");
                }
            }
        }

        /// <summary>
        /// Builds one line per non-empty action, in the fixed order products, notes, tags, joined
        /// with CRLF. For example, products whose ToString gives A and B plus note x produce
        /// "添加产品：A,B" followed by a line "添加备注：x". With nothing set the result is an empty string.
        /// </summary>
        public void ExecuteRuleConvert()
        {
            var list = new List<string>();

            // The null-conditional with == true treats a null Products the same as an empty one.
            if (Products?.Any() == true)
            {
                list.Add(string.Format("添加产品：{0}", string.Join(",", Products.Select(s => s.ToString()))));
            }
            if (!string.IsNullOrWhiteSpace(Notes))
            {
                list.Add(string.Format("添加备注：{0}", Notes));
            }
            // Tags are added only when IsEmptyAndGreaterThanZero returns true for them.
            if (Tags.IsEmptyAndGreaterThanZero())
            {
                list.Add(string.Format("添加标记：{0}", string.Join(",", Tags.Select(o => o))));
            }

            ExecuteRule = string.Join("\r\n", list);
        }
    }
}
