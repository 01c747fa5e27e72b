/*
 * Holds the GardeVia submission choices: a four-entry Ctypes list, a two-entry Electrles list, the
 * selected entry of each, and a sender address. The constructor builds both lists and preselects
 * their first entries, so a fresh instance already serializes with a complete selection, while
 * SenderAddress stays null until set. Every setter stores first and raises the inherited change
 * notification only when the value differs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 包世达网络提交参数
    /// </summary>
    [DataContract]
    public class GardeViaSubmitParameter : SubmitParameterBase
    {
        private List<Map> _ctypes;
        private List<Map> _electrles;
        private LogisticsAddress _senderAddress;
        private Map _selectCtypes;
        private Map _selectElectrles;

        /// <summary>
        /// 初始化
        /// </summary>
        public GardeViaSubmitParameter()
        {
            // Four Map choices with single-letter codes; index 0, code "O", becomes the default
            // through the next line.
            Ctypes = new List<Map>() { new Map("其它", "O"), new Map("礼品", "G"), new Map("文件", "D"), new Map("商品货样", "S") };
            SelectCtypes = Ctypes[0];
            // Both strings of each Electrles entry are the same text, so whichever part of the Map
            // is read yields the same value; the list must be set before the next line indexes it.
            Electrles = new List<Map>() { new Map("没电", "没电"), new Map("有电", "有电") };
            SelectElectrles = Electrles[0];
        }

        /// <summary>
        /// 物品类别
        /// </summary>
        [DataMember]
        public List<Map> Ctypes
        {
            get { return _ctypes; }
            set
            {
                if (_ctypes != value)
                {
                    _ctypes = value;
                    OnPropertyChanged("Ctypes");
                }
            }
        }

        /// <summary>
        /// 是否有电
        /// </summary>
        [DataMember]
        public List<Map> Electrles
        {
            get { return _electrles; }
            set
            {
                if (_electrles != value)
                {
                    _electrles = value;
                    OnPropertyChanged("Electrles");
                }
            }
        }

        /// <summary>
        /// 发件人地址
        /// </summary>
        [DataMember]
        public LogisticsAddress SenderAddress
        {
            get { return _senderAddress; }
            set
            {
                // LogisticsAddress is compared with !=; unless that type overloads the operator,
                // only assigning a different instance raises SenderAddress.
                if (_senderAddress != value)
                {
                    _senderAddress = value;
                    OnPropertyChanged("SenderAddress");
                }
            }
        }

        /// <summary>
        /// 选择的物品类别
        /// </summary>
        [DataMember]
        public Map SelectCtypes
        {
            get { return _selectCtypes; }
            set
            {
                if (_selectCtypes != value)
                {
                    _selectCtypes = value;
                    OnPropertyChanged("SelectCtypes");
                }
            }
        }

        /// <summary>
        /// 选择的是否有电
        /// </summary>
        [DataMember]
        public Map SelectElectrles
        {
            get { return _selectElectrles; }
            set
            {
                if (_selectElectrles != value)
                {
                    _selectElectrles = value;
                    OnPropertyChanged("SelectElectrles");
                }
            }
        }
    }
}
