/*
 * Keeps a list of XML-persisted records of type T, one file per record named by its Guid inside
 * the folder a subclass supplies, and exposes them for UI binding. The constructor loads every
 * readable file into Items and selects the first one. CurrentItem is the buffer the user edits,
 * and SelectedItem points into Items. Changing SelectedItem offers to save pending edits, then
 * copies the chosen record into CurrentItem. Save, Delete, Reset and New all work through this
 * pair, prompting the user through UserInterfaceFactory.Message.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using JSON.GTA.Entity;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 模块化文件夹存储
    /// </summary>
    public abstract class SerializerBaseBLL<T> : INotifyPropertyChanged
        where T : SerializerBase<T>, new()
    {
        /// <summary>
        /// CurrentItem must exist before InitItems runs, because selecting the first loaded record
        /// compares its Guid with CurrentItem and copies into it.
        /// </summary>
        public SerializerBaseBLL()
        {
            CurrentItem = new T();
            InitItems();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        protected abstract string GetDirectoryPath();


        #region 属性

        private T _currentItem;
        

        /// <summary>
        /// This class only ever assigns a fresh new T() here, so the buffer never aliases an entry
        /// of Items; assigning null throws.
        /// </summary>
        public T CurrentItem
        {
            get
            {
                return _currentItem;
            }
            private set
            {
                if (!Object.ReferenceEquals(_currentItem, value))
                {
                    if (null == value)
                    {
                        throw new ArgumentNullException("CurrentItem");
                    }

                    _currentItem = value;

                    OnPropertyChanged("CurrentItem");
                }
            }
        }

        private T _selectedItem;

        /// <summary>
        /// A different reference first triggers the offer to save edits in CurrentItem, then loads
        /// the new selection into CurrentItem, while null switches to a blank new record. The Guid
        /// test skips copying when CurrentItem already holds that record, as happens right after
        /// Save adds a new entry and selects it.
        /// </summary>
        public T SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (!Object.ReferenceEquals(_selectedItem, value))
                {
                    if (IsNeedSaveCurrentItem())
                    {
                        Save();
                    }

                    _selectedItem = value;

                    if (null != _selectedItem)
                    {
                        if (_selectedItem.Guid != CurrentItem.Guid)
                        {
                            _selectedItem.Copy(CurrentItem);
                        }
                        IsNew = false;
                    }
                    else
                    {
                        IsNew = true;
                        CurrentItem = new T();
                    }
                    OnPropertyChanged("SelectedItem");
                }
            }
        }
        
        /// <summary>
        /// Starts true so that an instance with no stored files treats CurrentItem as a new record.
        /// </summary>
        private bool _isNew=true;

        public bool IsNew
        {
            get { return _isNew; }
            private set
            {
                if (_isNew != value)
                {
                    _isNew = value;
                    OnPropertyChanged("IsNew");
                }
            }
        }

        #endregion

        #region 文件方法

        private void InitItems()
        {
            Items = new ObservableCollection<T>();
            DirectoryPath = GetDirectoryPath();
            // When the folder is missing it is created and loading stops with Items empty, so
            // SelectedItem stays null and IsNew stays true.
            if (!Directory.Exists(DirectoryPath))
            {
                Directory.CreateDirectory(DirectoryPath);
                return;
            }

            var files = Directory.GetFiles(DirectoryPath, "*.xml");
            var serializer = new XmlSerializer(typeof(T));

            foreach (var file in files)
            {
                Guid guid;
                // Files whose name is not a Guid are ignored, for example notes.xml.
                if(!Guid.TryParse(Path.GetFileNameWithoutExtension(file),out guid))
                {
                    continue;
                }
                T item = null;
                // Unreadable or malformed files are skipped silently, and the Guid check below
                // also drops a file whose content carries a different Guid than its name.
                try
                {
                    using (var stream = new FileStream(file, FileMode.Open))
                    {
                        item = serializer.Deserialize(stream) as T;
                    }
                }
                catch
                { }
                if (null != item &&  guid == item.Guid)
                {
                    Items.Add(item);
                }
            }

            // Goes through the SelectedItem setter, which copies the first record into CurrentItem
            // and clears IsNew; with no items this does nothing, because _selectedItem is already
            // null.
            SelectedItem = Items.FirstOrDefault();
        }

        /// <summary>
        /// A new record counts as modified once it is no longer empty, and an existing one when
        /// Equals finds it differs from its list entry. The user is asked only when there is a
        /// change, and true comes back only on confirmation.
        /// </summary>
        private bool IsNeedSaveCurrentItem()
        {
            bool isModified;
            if (IsNew)
            {
                isModified = !CurrentItem.IsEmpty;
            }
            else
            {
                isModified = !SelectedItem.Equals(CurrentItem);
            }
            return isModified && UserInterfaceFactory.Message.Confirm(Confirms.ModifyItem);
        }

        /// <summary>
        /// Example: Guid 0f8fad5b-d9cb-469f-a165-70867728950e maps to
        /// DirectoryPath\0f8fad5b-d9cb-469f-a165-70867728950e.xml, the naming InitItems requires.
        /// </summary>
        private String GetFilePath(T item)
        {
            return Path.Combine(DirectoryPath, item.Guid.ToString() + ".xml");
        }
        

        #endregion

        #region 访问成员

        public string DirectoryPath
        {
            get;
            private set;
        }

         
        public ObservableCollection<T> Items
        {
            get;
            private set;
        }
        #endregion

        #region 访问方法

        /// <summary>
        /// A non-blank CurrentItem.Error blocks writing and is shown in the SaveFail message
        /// instead. Otherwise the file is overwritten first, so Items changes only after a
        /// successful write.
        /// </summary>
        public virtual bool Save()
        {
            var error = CurrentItem.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var stream = new FileStream(GetFilePath(CurrentItem), FileMode.Create))
                {
                    serializer.Serialize(stream, CurrentItem);
                }

                // An entry with the same Guid is updated in place. Otherwise a new instance is
                // filled, added and selected, which keeps list entries distinct from CurrentItem
                // and sets IsNew to false.
                var item = Items.FirstOrDefault(tmp => tmp.Guid == CurrentItem.Guid);
                if (null != item)
                {
                    CurrentItem.Copy(item);
                }
                else
                {
                    item = new T();
                    CurrentItem.Copy(item);
                    Items.Add(item);
                    SelectedItem = item;
                }

                return true;
            }

            UserInterfaceFactory.Message.ShowMessage(String.Format(Formats.SaveFail, error));

            return false;
        }

        public virtual bool Delete()
        {
            // A blank new record is discarded without asking, and anything else needs
            // confirmation. File.Delete does not throw when the file does not exist.
            if ((IsNew && CurrentItem.IsEmpty) || UserInterfaceFactory.Message.Confirm(Confirms.DeleteItem))
            {

                File.Delete(GetFilePath(CurrentItem));

                var itemIndex = Items.IndexOf(tmp => tmp.Guid == CurrentItem.Guid);
                // Reselecting the first item afterwards reloads CurrentItem. A record that was
                // never in the list just gets a fresh buffer.
                if (-1 != itemIndex)
                {
                    Items.RemoveAt(itemIndex);
                }
                else
                {
                    CurrentItem = new T(); ;
                }
                SelectedItem = Items.FirstOrDefault();

                return true;
            }
            return false;
        }

        public virtual bool Reset()
        {
            // Copies the stored entry back over CurrentItem, discarding edits; does nothing for a
            // new record.
            if (null != SelectedItem && UserInterfaceFactory.Message.Confirm(Confirms.ResetItem))
            {
                SelectedItem.Copy(CurrentItem);
                return true;
            }

            return false;
        }

        public virtual void New()
        {
            // When nothing was selected, the setter does nothing, so the assignment below still
            // guarantees a fresh buffer.
            SelectedItem = null;
            CurrentItem = new T();
        }

        #endregion
        
    }
}
