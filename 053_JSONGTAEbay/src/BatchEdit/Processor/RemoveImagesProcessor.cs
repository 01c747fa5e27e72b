/*
 * Trims a product's picture list to its first N pictures, where N is the argument's SelectedIndex
 * plus one. Info is a bindable form: setting SelectedType rebuilds SelectSource as 1 to 12 when
 * the type is 0 and 1 to 6 otherwise, and the user picks SelectedIndex from that list. Validation
 * accepts SelectedIndex from 0 through 11.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.Commands;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    internal class RemoveImagesProcessor : JSON.GTA.BatchEditBase.ProcessorBase<EbayItemBusinessProduct, RemoveImagesProcessor.Info>
    {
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
            // SelectedIndex is a zero-based position, so 2 keeps 3 pictures; a null index throws
            // here.
            int length = argument.SelectedIndex.Value + 1;
            List<EbayPictures> ls = new List<EbayPictures>();
            // A null Picture array counts as empty, and in that case nothing is written back.
            if (value.PictureDetails.Picture != null)
            {
                ls.AddRange(value.PictureDetails.Picture);
            }
            // The array is replaced only when there are more pictures than the number to keep. For
            // example, 5 pictures with length 3 drop the last 2 and store a 3-element array.
            if (ls.Count > length)
            {
                ls.RemoveRange(length, ls.Count - length);
                value.PictureDetails.Picture = ls.ToArray();
            }
            return value;
        }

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
                get
                {
                    return _selectedType;
                }
                set
                {
                    if (_selectedType != value)
                    {
                        _selectedType = value;
                        this.OnPropertyChanged("SelectedType");
                        List<int> source = new List<int>();
                        // Setting SelectedType from a value to null stores null and raises the
                        // change, then throws at .Value.
                        if (value.Value == 0)
                        {
                            for (int i = 1; i <= 12; i++)
                            {
                                source.Add(i);
                            }
                        }
                        else
                        {
                            for (int i = 1; i <= 6; i++)
                            {
                                source.Add(i);
                            }
                        }
                        // A new array is built every time, so the reference check in SelectSource
                        // always sees a change.
                        SelectSource = source.ToArray();
                    }
                }
            }

            private int[] _selectSource;
            public int[] SelectSource
            {
                get
                {
                    return _selectSource;
                }
                private set
                {
                    if (_selectSource != value)
                    {
                        _selectSource = value;
                        this.OnPropertyChanged("SelectSource");
                    }
                }
            }

            private int? _selectedIndex;
            public int? SelectedIndex
            {
                get
                {
                    return _selectedIndex;
                }
                set
                {
                    if (_selectedIndex != value)
                    {
                        _selectedIndex = value;
                        this.OnPropertyChanged("SelectedIndex");
                    }
                }
            }

            public string Error
            {
                // Error reports on SelectedIndex only, the one validated field.
                get { return this["SelectedIndex"]; }
            }


            public string this[string columnName]
            {
                get
                {
                    if (columnName == "SelectedIndex")
                    {
                        // Lifted comparisons on int? are false for null, so an unset index fails
                        // validation; the valid range is 0 through 11.
                        return SelectedIndex >= 0 && SelectedIndex < 12 ? string.Empty : lang.InvalidValueMessage;
                    }
                    return string.Empty;
                }
            }

            public override string ToString()
            {
                // The fixed display template is filled with SelectedIndex + 1, the number of
                // pictures kept, so index 4 gives 5; a null index formats as an empty slot.
                string format = "保留{0}张图片";
                return string.Format(format, SelectedIndex + 1);
            }
        }
    }
}
