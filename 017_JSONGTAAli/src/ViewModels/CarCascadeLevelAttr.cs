/*
 * Describes one level of a car attribute cascade. Each level holds the attributes available at
 * that level and, as Children, the attribute list of the next level down, and takes its display
 * name from CarCascadeBLL.AttrNames by level index. Create builds the whole chain from an ordered
 * list of per-level collections, and SearchText holds a filter string for the level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.ViewModels
{
    public class CarCascadeLevelAttr : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Both collections are required. A null for either one throws ArgumentNullException.
        /// </summary>
        public CarCascadeLevelAttr(byte level, ObservableCollection<CarCascadeAttr> attrs, ObservableCollection<CarCascadeAttr> children)
        {
            this.Level = level;
            this.Children = children ?? throw new ArgumentNullException(nameof(children));
            this.Attrs = attrs ?? throw new ArgumentNullException(nameof(attrs));
        }

        #endregion

        #region Property

        public byte Level { get; private set; }

        /// <summary>
        /// Looked up on every read, so Level must be a valid index into CarCascadeBLL.AttrNames.
        /// </summary>
        public string Name
        {
            get { return CarCascadeBLL.AttrNames[this.Level]; }
        }

        public ObservableCollection<CarCascadeAttr> Attrs { get; private set; }

        /// <summary>
        /// The same collection instance that the next level receives as its Attrs when it is built
        /// by Create.
        /// </summary>
        public ObservableCollection<CarCascadeAttr> Children { get; private set; }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// The handler field is marked NonSerialized so that subscribers are left out of
        /// serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region 筛选

        private string _searchText;
        public string SearchText
        {
            get
            {
                return this._searchText;
            }
            set
            {
                if (this._searchText != value)
                {
                    this._searchText = value;
                    this.OnPropertyChanged(nameof(SearchText));
                }
            }
        }

        #endregion

        #region LevelAttrCollection Static Method

        /// <summary>
        /// N collections give N-1 levels, because the last collection only ever appears as the
        /// Children of the level before it. For example, 4 collections produce levels 0, 1 and 2. A
        /// single collection yields an empty result.
        /// </summary>
        public static IEnumerable<CarCascadeLevelAttr> Create(IList<ObservableCollection<CarCascadeAttr>> levelAttrs)
        {
            var results = new CarCascadeLevelAttr[levelAttrs.Count - 1];
            for (byte i = 0; i < results.Length; i++)
            {
                // Level i pairs collection i with collection i+1, so neighbouring levels share one
                // collection object.
                results[i] = new CarCascadeLevelAttr(i, levelAttrs[i], levelAttrs[i + 1]);
            }
            return results;
        }

        #endregion Static Method
    }
}
