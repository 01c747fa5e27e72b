/*
 * Describes one command entry, such as a menu item, carrying a WPF command with its parameter and
 * target plus a nested list of child entries. The constructor creates the Children collection and
 * subscribes to its changes, so HasChild is recomputed after every add, remove or reset.
 * PropertyChanged fires only when that flag actually flips. Children has a private setter, which
 * keeps the subscription on the one collection callers read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.Controls
{
    public class ExecuteCommand : System.Windows.Input.ICommandSource, INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Mirrors Children.Count &gt; 0; starts false to match the empty collection built in the
        /// constructor.
        /// </summary>
        private bool _hasChild = false;

        public ExecuteCommand()
        {
            this.Children = new System.Collections.ObjectModel.ObservableCollection<ExecuteCommand>();
            this.Children.CollectionChanged += Children_CollectionChanged;
        }

        private void Children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Uses the count, not the change kind, so a Clear (Reset) also lands on the right
            // value.
            this.HasChild = this.Children.Count > 0;
        }

        public string Name { get; set; }

        #region ICommandSource 成员

        public System.Windows.Input.ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public System.Windows.IInputElement CommandTarget { get; set; }

        #endregion

        public System.Collections.ObjectModel.ObservableCollection<ExecuteCommand> Children { get; private set; }

        /// <summary>
        /// Handlers are stored in the NonSerialized field, so the delegate list is left out when
        /// the object is serialized.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this._propertyChanged, value);
            }
            remove
            {
                this._propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this._propertyChanged, value);
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local first means a handler removed between the null test and the call
            // can't leave a null to invoke.
            PropertyChangedEventHandler propertyChanged = this._propertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 是否存在子菜单
        /// </summary>
        public bool HasChild
        {
            get { return this._hasChild; }
            set
            {
                if (this._hasChild != value)
                {
                    this._hasChild = value;
                    this.OnPropertyChanged("HasChild");
                }
            }
        }
    }
}
