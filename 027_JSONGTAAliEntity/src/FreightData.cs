/*
 * Describes one freight rate band: a country name or code, start and end weights, a one-piece
 * weight and charge, a continued-weight step with its price, and a registered charge. Each setter
 * notifies bindings only on a real change. The string indexer checks one property by name and
 * returns its message, or an empty string. Error joins every non-empty message with newlines.
 * Together they follow the shape of IDataErrorInfo, though the class declares only
 * INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    public class FreightData : INotifyPropertyChanged
    {
        [System.NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Combine(_propertyChanged, value); } remove { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Remove(_propertyChanged, value); } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #region 数据绑定属性

        private int _freightId; /* 1 编号  */
        public int FreightId
        {
            get { return _freightId; }
            set
            {
                if (_freightId != value)
                {
                    _freightId = value;
                    OnPropertyChanged("FreightId");
                }
            }
        }

        private string _cnName; /* 2 中文名称或简码  */
        public string CnName
        {
            get { return _cnName; }
            set
            {
                if (_cnName != value)
                {
                    _cnName = value;
                    OnPropertyChanged("CnName");
                }
            }
        }

        private int _startWeight; /* 开始重量  */
        public int StartWeight
        {
            get { return _startWeight; }
            set
            {
                if (_startWeight != value)
                {
                    _startWeight = value;
                    OnPropertyChanged("StartWeight");
                }
            }
        }

        private int _endWeight; /* 结束重量  */
        public int EndWeight
        {
            get { return _endWeight; }
            set
            {
                if (_endWeight != value)
                {
                    _endWeight = value;
                    OnPropertyChanged("EndWeight");
                }
            }
        }


        /// <summary>
        /// Nullable and set to 0 by its field, which is declared below the property; the indexer
        /// has no rule for it, so null passes.
        /// </summary>
        public int? OneWeight
        {
            get { return _oneWeight; }
            set
            {
                if (_oneWeight != value)
                {
                    _oneWeight = value;
                    OnPropertyChanged("OneWeight");
                }
            }
        }

        private int? _oneWeight = 0; /* 1件或1份重量  */
        /// <summary>
        /// Nullable one-piece charge starting at 0; like OneWeight, it has no validation rule.
        /// </summary>
        public double? OneWeightFreight
        {
            get { return _oneWeightFreight; }
            set
            {
                if (_oneWeightFreight != value)
                {
                    _oneWeightFreight = value;
                    OnPropertyChanged("OneWeightFreight");
                }
            }
        }
        private double? _oneWeightFreight = 0; /* 1件或1份运费  */

        private int _continueWeight; /* 续重  */
        public int ContinueWeight
        {
            get { return _continueWeight; }
            set
            {
                if (_continueWeight != value)
                {
                    _continueWeight = value;
                    OnPropertyChanged("ContinueWeight");
                }
            }
        }

        private double _continueWeightFreight; /* 续重价格  */
        public double ContinueWeightFreight
        {
            get { return _continueWeightFreight; }
            set
            {
                if (_continueWeightFreight != value)
                {
                    _continueWeightFreight = value;
                    OnPropertyChanged("ContinueWeightFreight");
                }
            }
        }

        /// <summary>
        /// Nullable, starting at 0, and not checked by the indexer.
        /// </summary>
        private double? _registeredFreight = 0; /* 申报运费  */
        public double? RegisteredFreight
        {
            get { return _registeredFreight; }
            set
            {
                if (_registeredFreight != value)
                {
                    _registeredFreight = value;
                    OnPropertyChanged("RegisteredFreight");
                }
            }
        }

        /// <summary>
        /// Returns the first failing rule for the named property, or string.Empty when it passes or
        /// has no rule, as for OneWeight or an unknown name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(CnName):
                        if (string.IsNullOrWhiteSpace(CnName))
                            return "国家中文名或简码不能为空!";
                        break;
                    case nameof(StartWeight):
                        // A start weight of 0 or less fails before the range check; e.g.
                        // StartWeight 0 with EndWeight 10 reports the must-be-positive message.
                        if (StartWeight <= 0)
                            return "开始重量必须大于0";
                        // Only start greater than end fails, so equal weights such as 10 and 10
                        // pass.
                        if (StartWeight > EndWeight)
                            return "开始重量必须小于结束重量";
                        break;
                    case nameof(EndWeight):
                        if (EndWeight <= 0)
                            return "结束重量必须大于0";
                        // The range rule is repeated so both weight fields show it; e.g.
                        // StartWeight 20 with EndWeight 10 flags both.
                        if (StartWeight > EndWeight)
                            return "开始重量必须小于结束重量";
                        break;
                    case nameof(ContinueWeight):
                        if (ContinueWeight <= 0)
                            return "续重必须大于0";
                        break;
                    case nameof(ContinueWeightFreight):
                        // The price is a double, so any positive fraction such as 0.01 passes.
                        if (ContinueWeightFreight <= 0)
                            return "单价必须大于0";
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 相关的错误提示
        /// </summary>
        public string Error
        {
            get
            {
                // Checks the five ruled properties in a fixed order and drops blank results; a
                // fresh object with nothing set yields five lines, one per rule, while a fully
                // valid one yields an empty string.
                return string.Join(Environment.NewLine, new[] { this[nameof(CnName)], this[nameof(StartWeight)], this[nameof(EndWeight)],
                    this[nameof(ContinueWeight)], this[nameof(ContinueWeightFreight)] }.Where(t => !string.IsNullOrWhiteSpace(t)));
            }
        }
        #endregion 数据绑定属性
    }
}
