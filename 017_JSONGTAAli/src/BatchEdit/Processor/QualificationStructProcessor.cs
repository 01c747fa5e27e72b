/*
 * Batch processor for a product's category qualifications: Index 0 replaces them with the entries
 * ticked in the argument, and Index 1 clears them. The Info argument is a bindable model. Setting
 * its CategoryID loads that category's qualification list in the background through the BLL and
 * fills Qualifications when the call returns. Process later reads the ticked items from that
 * array. Index is fixed at construction and copied into Info by GetArgumentDefault, so processor
 * and argument agree on the mode.
 */
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BatchEditBase;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class QualificationStructProcessor : ProcessorBase<CategoryQualification[], QualificationStructProcessor.Info>
    {
        public QualificationStructProcessor(int index)
        {
            this.Index = index;
        }
        public int Index { get; set; }
        public override string Title
        {
            get
            {
                // Only 0 has its own title; 1 and any other value both show the clear title.
                switch (this.Index)
                {
                    case 0:
                        return "修改";
                    case 1:
                        return "清空";
                    default:
                        return "清空";
                }
            }
        }

        public override string DataTemplateKey
        {
            get { return "QualificationStructProcessor"; }
        }
        protected override string VerifyArgument(Info argument)
        {
            // Only the modify mode is checked, and only once Qualifications has been loaded. The
            // ticked entries are tested with IsEmptyAndGreaterThanZero, and a prompt to tick items
            // is returned when that test fails.
            if (this.Index == 0)
            {
                if (argument.Qualifications != null)
                {
                    if (!argument.Qualifications.Where(i => i.IsCheckBox).IsEmptyAndGreaterThanZero())
                    {
                        return "请勾选需要修改的资质信息";
                    }
                }
            }

            return string.Empty;

        }

        protected override Info GetArgumentDefault()
        {
            return new Info(this.Index);
        }

        protected override CategoryQualification[] Process(CategoryQualification[] value, Info argument)
        {
            // Clear mode returns null as the new value, whatever the current value holds.
            if (this.Index == 1)
            {
                //清空修改
                return null;
            }
            // Modify mode ignores the current value and keeps only the ticked entries of the
            // loaded list.
            return argument.Qualifications.Where(i => i.IsCheckBox).ToArray();
        }

        /// <summary>
        /// Bindable argument model; each setter raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public class Info : INotifyPropertyChanged
        {
            private int _index;
            /// <summary>
            /// 0 = 添加和修改,1=清空
            /// </summary>
            public int Index
            {
                get
                {
                    return _index;
                }
                // Private, so Index is set only through the constructor.
                private set
                {
                    if (this._index != value)
                    {
                        this._index = value;
                        this.OnPropertyChanged("Index");
                    }
                }
            }
            /// <summary>
            /// NonSerialized keeps subscribed handlers out of serialization of Info.
            /// </summary>
            [System.NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public Info(int index)
            {
                this.Index = index;
            }
            private long _categoryID;
            private CategoryQualification[] _qualifications;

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
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            /// <summary>
            /// 类目id
            /// </summary>
            public long CategoryID
            {
                get { return this._categoryID; }
                set
                {
                    if (this._categoryID != value)
                    {
                        this._categoryID = value;
                        OnPropertyChanged("CategoryID");
                        // Clear mode needs no list, so the load starts only for other modes. The
                        // waiting flag and message show progress until the callback runs.
                        if (this.Index != 1)
                        {
                            this.IsWaiting = true;
                            this.WaitMessage = "正在获取资质信息";
                            // On an error the message is shown and Qualifications keeps its
                            // previous value. On success the result is cast with as, so a result
                            // of another type sets Qualifications to null.
                            JSON.GTA.Utilities.ThreadProxy.Execute(JSON.GTA.Ali.BLL.ProductCategory2BLL.CreateInstance(AppContext.CurrentShop).CategoryQualificationsList, this.CategoryID, obj => {
                                // Setting IsWaiting to false already nulls WaitMessage; the next
                                // line then sets it to an empty string.
                                this.IsWaiting = false;
                                this.WaitMessage = "";
                                if (obj.HasError)
                                {
                                    JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage(obj.Error.Message);
                                    return;
                                }
                                this.Qualifications = obj.Result as CategoryQualification[];

                            }, null);
                           

                        }
                        
                    }
                }
            }


            public CategoryQualification[] Qualifications
            {
                get { return this._qualifications; }
                set
                {
                    if (this._qualifications != value)
                    {
                        this._qualifications = value;
                        OnPropertyChanged("Qualifications");
                    }
                }
            }
            private bool _isWaiting;

            public bool IsWaiting
            {
                get { return this._isWaiting; }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                        // Ending the wait always clears the message, so stale progress text is not
                        // left behind.
                        if (!this._isWaiting)
                        {
                            this.WaitMessage = null;
                        }
                    }
                }
            }
            private string _waitMessage;

            public string WaitMessage
            {
                get { return this._waitMessage; }
                set
                {
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            public override string ToString()
            {
                // The text depends only on whether Qualifications is null, not on Index.
                if (this.Qualifications == null)
                {
                    return "清空资质信息";
                }
                return "修改资质信息";
            }
        }
    }
}
