/*
 * Holds one grid column's saved layout (name, header text, width, visibility, number-range filter
 * setting, sort position and a version tag) and stores arrays of these as XML files in a Config
 * folder beside the executable. Create builds the list from the named columns of a container:
 * displayed columns go first at their display index, and hidden ones are appended after them. Read
 * and Save work on the same key, which GetFileName turns into the file path. Every setter raises
 * PropertyChanged only when the value actually changes. Sort also raises ActionEvent, so an owning
 * view model can reorder the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    [Serializable]
    public class GridViewColumnConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// Marked NonSerialized so that event subscribers are not carried along when instances of
        /// this [Serializable] class are serialized by the runtime formatter.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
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
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private string _header;
        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    OnPropertyChanged("Header");
                }
            }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        private double _width;
        public double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }
        
        private bool _isFilterRange;
        public bool IsFilterRange
        {
            get { return _isFilterRange; }
            set
            {
                if (_isFilterRange != value)
                {
                    _isFilterRange = value;
                    OnPropertyChanged("IsFilterRange");
                }
            }
        }

        private int _filterRange;
        public int FilterRange
        {
            get { return _filterRange; }
            set
            {
                if (_filterRange != value)
                {
                    _filterRange = value;
                    OnPropertyChanged("FilterRange");
                }
            }
        }

        /// <summary>
        /// Position of the column in the configured order, numbered 1..n by the view model. Setting
        /// it to a different value also raises ActionEvent, which the view model uses to settle two
        /// columns sharing one number.
        /// </summary>
        private int _sort;
        public int Sort
        {
            get { return _sort; }
            set
            {
                if (_sort != value)
                {
                    _sort = value;
                    OnPropertyChanged("Sort");
                    OnActionEvent();
                }
            }
        }
        
        private string _version;
        public string Version
        {
            get { return _version; }
            set
            {
                if (_version != value)
                {
                    _version = value;
                    OnPropertyChanged("Version");
                }
            }
        }

        /// <summary>
        /// Overload for when every named, non-fixed-width column of the container is eligible.
        /// Passing null as allColumns turns off that filter in the main overload.
        /// </summary>
        public static IList<GridViewColumnConfig> Create(DependencyObject container,
            List<MultiFonctionGridViewColumn> dislpayColumns)
        {
            return Create(container, null, dislpayColumns);
        }
        /// <summary>
        /// Raises ActionEvent with a null sender, so handlers cannot tell from the sender which
        /// column changed and must look at the whole list.
        /// </summary>
        private void OnActionEvent()
        {
            if (ActionEvent != null)
            {
                ActionEvent(null, EventArgs.Empty);
            }
        }
        public event EventHandler ActionEvent;
        /// <summary>
        /// Builds configs in display order. The list starts as dislpayColumns.Count null slots;
        /// each displayed column fills the slot at its display index, and every other eligible
        /// column is appended as hidden, in the name scope's enumeration order. Example: display
        /// [B, A] with named columns A, B, C gives [B visible, A visible, C hidden]. A displayed
        /// column that is fixed-width or outside allColumns leaves its slot null, and the config
        /// view model drops such nulls. Sort stays at 0 here.
        /// </summary>
        public static IList<GridViewColumnConfig> Create(DependencyObject container,
            IList<MultiFonctionGridViewColumn> allColumns,
            List<MultiFonctionGridViewColumn> dislpayColumns)
        {
            var list = new List<GridViewColumnConfig>(new GridViewColumnConfig[dislpayColumns.Count]);
            // Walks every name registered in the container's name scope. Entries that are not
            // MultiFonctionGridViewColumn are skipped, and the registered name becomes the
            // config's Name.
            foreach (var pair in (INameScopeDictionary)NameScope.GetNameScope(container))
            {
                var mfColumn = pair.Value as MultiFonctionGridViewColumn;
                // Fixed-width columns are never configurable. When allColumns is given, only its
                // members are kept.
                if (mfColumn != null && !mfColumn.IsFixedWidth && (allColumns == null || allColumns.Contains(mfColumn)))
                {
                    // A header that is not a string becomes null. IsFilterRange is true only for
                    // number filters.
                    var item = new GridViewColumnConfig
                    {
                        Name = pair.Key,
                        Header = mfColumn.Header as string,
                        Width = mfColumn.Width,
                        IsFilterRange = mfColumn.FilterType == FilterType.Number,
                        FilterRange = mfColumn.FilterRange
                    };
                    var index = dislpayColumns.IndexOf(mfColumn);
                    if (index >= 0)
                    {
                        item.IsVisible = true;
                        list[index] = item;
                    }
                    else
                    {
                        item.IsVisible = false;
                        list.Add(item);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Loads the array saved under key. Any failure, including a missing file or unreadable
        /// XML, returns null instead of throwing.
        /// </summary>
        public static GridViewColumnConfig[] Read(string key)
        {
            try
            {
                return SerializeHelper.Deserialize<GridViewColumnConfig[]>(GetFileName(key), SerializeType.Xml);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A null or empty array deletes the stored file instead of writing an empty one, so a
        /// later Read returns null. File.Delete does not throw when the file is absent.
        /// </summary>
        public static void Save(string key, GridViewColumnConfig[] items)
        {
            if (items == null || items.Length == 0)
            {
                File.Delete(GetFileName(key));
                return;
            }
            SerializeHelper.Serialize(items, GetFileName(key), SerializeType.Xml);
        }

        /// <summary>
        /// Maps a key to Config\&lt;key&gt;.xml under AppUtility.ExecPath and creates the Config
        /// folder on demand, so even Read can create it. Example: key "Orders" gives
        /// Config\Orders.xml.
        /// </summary>
        private static string GetFileName(string key)
        {
            var folder = Path.Combine(AppUtility.ExecPath, "Config");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return Path.Combine(folder, key + ".xml");
        }
    }
}
