/*
 * Trims a product's picture list down to a chosen number of images. The nested Info is a bindable
 * form. Picking SelectedType rebuilds SelectSource as the counts offered to the user, and
 * SelectedIndex is the zero-based choice from that list. IDataErrorInfo accepts only indexes 0 to
 * 11. Process keeps the first SelectedIndex + 1 pictures and drops the rest.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.BatchEditBase;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    internal class RemoveImagesProcessor : ProcessorBase<EbayItemBusinessProduct, RemoveImagesProcessor.Info>
    {
        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private int? _selectedType;
            public int? SelectedType
            {
                get { return _selectedType; }
                set
                {
                    if (_selectedType != value)
                    {
                        _selectedType = value;
                        OnPropertyChanged("SelectedType");

                        // Type 0 offers counts 1 to 12 and any other type offers 1 to 6. The list
                        // is rebuilt as a new array on each type change, so SelectSource always
                        // raises its notification.
                        List<int> selectSource = new List<int>();
                        if (value.Value == 0)
                        {
                            for (int i = 1; i <= 12; i++)
                            {
                                selectSource.Add(i);
                            }
                        }
                        else
                        {
                            for (int i = 1; i <= 6; i++)
                            {
                                selectSource.Add(i);
                            }
                        }
                        SelectSource = selectSource.ToArray();
                    }
                }
            }

            private int[] _selectSource;
            public int[] SelectSource
            {
                get { return _selectSource; }
                private set
                {
                    if (_selectSource != value)
                    {
                        _selectSource = value;
                        OnPropertyChanged("SelectSource");
                    }
                }
            }

            private int? _selectedIndex;
            public int? SelectedIndex
            {
                get { return _selectedIndex; }
                set
                {
                    if (_selectedIndex != value)
                    {
                        _selectedIndex = value;
                        OnPropertyChanged("SelectedIndex");
                    }
                }
            }

            #region IDataErrorInfo接口实现

            public string Error
            {
                get { return this["SelectedIndex"]; }
            }

            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "SelectedIndex":
                            // A null index fails both comparisons and so counts as invalid. The
                            // accepted range 0 to 11 spans the longest list, counts 1 through 12.
                            if (SelectedIndex >= 0 && SelectedIndex < 12)
                            {
                                return string.Empty;
                            }
                            return lang.InvalidValueMessage;
                        default:
                            return string.Empty;
                    }
                }
            }

            #endregion 

            public override string ToString()
            {
                // The text states how many pictures are kept, index + 1, and a null index formats
                // as an empty value.
                return string.Format("保留{0}张图片", SelectedIndex + 1);
            }
        }

        public override string Title
        {
            get { return lang.RemoveImagesProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "RemoveImagesProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override EbayItemBusinessProduct Process(EbayItemBusinessProduct value, Info argument)
        {
            // Despite its name, removeCount is the number of pictures kept. For example, 5
            // pictures and index 2 give RemoveRange(3, 2), leaving the first 3.
            int removeCount = argument.SelectedIndex.Value + 1;
            List<EbayPictures> imageList = new List<EbayPictures>();
            // A null picture array is treated as empty, and the product's array then stays null.
            if (value.PictureDetails.Picture != null)
            imageList.AddRange(value.PictureDetails.Picture);
            // The array is replaced only when there are more pictures than the kept count;
            // otherwise the product is untouched.
            if (imageList.Count > removeCount)
            {
                imageList.RemoveRange(removeCount, imageList.Count - removeCount);
                value.PictureDetails.Picture = imageList.ToArray();
            }
            return value;
        }
    }
}
