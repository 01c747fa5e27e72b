/*
 * Holds an ordered, observable list of child print options and keeps each child's Parent pointing
 * at the group that currently contains it. Process passes the report to every child in list order,
 * so where two children write the same report object the later one wins. The static Up and Down
 * commands move a child one place within its parent's list, and the collection-change handler sees
 * that move. The XmlArrayItem attributes fix which option types, under which element names, the
 * list can hold when serialized.
 */
using System.Windows;
using System;
using FastReport;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Newtonsoft.Json;

namespace JSON.GTA.Controls.Print
{
    public class GroupOption : Option
    {
        private ObservableCollection<Option> _options;

        public GroupOption() { }

        /// <summary>
        /// Parents are set before the collection is built; the Options setter then sets them again
        /// and subscribes to the new collection.
        /// </summary>
        public GroupOption(string title, Option[] options) : base(title)
        {
            foreach (var o in options)
            {
                o.Parent = this;
            }
            Options = new ObservableCollection<Option>(options);
        }

        [XmlArray("Options")]
        [XmlArrayItem("CustomVerticalItemOption", typeof(CustomVerticalItemOption))]
        [XmlArrayItem("GroupOption", typeof(GroupOption))]
        [XmlArrayItem("HorizontalPageOption", typeof(HorizontalPageOption))]
        [XmlArrayItem("PageOption", typeof(PageOption))]
        [XmlArrayItem("TableColumnOption", typeof(TableColumnOption))]
        [XmlArrayItem("TableOption", typeof(TableOption))]
        [XmlArrayItem("VerticalItemOption", typeof(VerticalItemOption))]
        [XmlArrayItem("VerticalPanelOption", typeof(VerticalPanelOption))]
        [XmlArrayItem("PrefixVerticalItemOption", typeof(PrefixVerticalItemOption))]
        [XmlArrayItem("FixedOption", typeof(FixedOption))]
        public ObservableCollection<Option> Options
        {
            get { return _options; }
            set
            {
                // Detaches from the old collection first, so it no longer reparents items and its
                // items are no longer tied to this group.
                if (_options != null)
                {
                    _options.CollectionChanged -= Options_CollectionChanged;

                    foreach (var o in _options)
                    {
                        o.Parent = null;
                    }
                }

                _options = value;

                if (_options != null)
                {
                    foreach (var o in _options)
                    {
                        o.Parent = this;
                    }

                    _options.CollectionChanged += Options_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// For a Move, ObservableCollection reports the item in both OldItems and NewItems, so
        /// clearing parents before setting them leaves a moved item still parented to this group.
        /// </summary>
        public void Options_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var i in e.OldItems)
                {
                    ((Option)i).Parent = null;
                }
            }

            if (e.NewItems != null)
            {
                foreach (var i in e.NewItems)
                {
                    ((Option)i).Parent = this;
                }
            }
        }

        /// <summary>
        /// Returns true whenever a list exists, whatever the children return; false only when
        /// Options is null.
        /// </summary>
        public override bool Process(Report report)
        {
            if (Options != null)
            {
                foreach (var i in Options)
                {
                    i.Process(report);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Relies on Down_CanExecute having passed and does no null or bounds check; for example,
        /// the item at index 1 of 3 moves to index 2.
        /// </summary>
        private static void Down_Executed(Option option)
        {
            var group = option.Parent as GroupOption;
            var index = group.Options.IndexOf(option);
            group.Options.Move(index, index + 1);
        }

        /// <summary>
        /// False for an option with no GroupOption parent or one that is already last in its list.
        /// </summary>
        private static bool Down_CanExecute(Option option)
        {
            var group = option.Parent as GroupOption;
            return group != null && group.Options.IndexOf(option) < group.Options.Count - 1;
        }

        private static void Up_Executed(Option option)
        {
            var group = option.Parent as GroupOption;
            var index = group.Options.IndexOf(option);
            group.Options.Move(index, index - 1);
        }

        private static bool Up_CanExecute(Option option)
        {
            var group = option.Parent as GroupOption;
            return group != null && group.Options.IndexOf(option) > 0;
        }

        /// <summary>
        /// Shared by all groups; the option to move is the command parameter, and its own Parent
        /// decides which list changes.
        /// </summary>
        public static RelayCommand<Option> Down = new RelayCommand<Option>(Down_Executed, Down_CanExecute);
        public static RelayCommand<Option> Up = new RelayCommand<Option>(Up_Executed, Up_CanExecute);
    }
}
