/*
 * Holds the mobile-description blocks to add and round-trips them through JSON. SerializeObject
 * stores Datas, converted by MobileDetail.ConvertTo, under a "Datas" key, and DeserializeObject
 * reads that string back with MobileDetail.CreateInstance. The Datas setter raises change
 * notification only when a different collection is assigned.
 */
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 前面/后面添加手机描述的参数（EditMobileDetailProcessor）：要添加的描述块，保存为手机描述的 JSON（MobileDetail.ConvertTo）。
    /// </summary>
    public class EditMobileDetailInfo : ProcessorConvert
    {
        private ObservableCollection<MobileDetail> _datas;

        /// <summary>
        /// 要添加的描述块
        /// </summary>
        public ObservableCollection<MobileDetail> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }

        public override string ToString()
        {
            if (Datas != null && Datas.Count > 0)
            {
                // The summary shows the block count, e.g. three blocks give "手机描述3块"; with no
                // blocks it is empty.
                return string.Format("手机描述{0}块", Datas.Count);
            }
            return string.Empty;
        }

        public override string SerializeObject()
        {
            return base.SerializeObject(new { Datas = MobileDetail.ConvertTo(Datas?.ToArray()) });
        }

        public override void DeserializeObject(string Data)
        {
            var datas = MobileDetail.CreateInstance(JObject.Parse(Data).Value<string>("Datas"));
            // A null result from CreateInstance leaves Datas null rather than an empty collection.
            Datas = datas == null ? null : new ObservableCollection<MobileDetail>(datas);
        }
    }
}
