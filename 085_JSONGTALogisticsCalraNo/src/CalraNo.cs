/*
 * Defines the sender address model for a logistics integration and builds channel and country
 * lists from a SOAP web service. The address model raises change notifications and reports a
 * validation message when its postcode is blank. TransWay and Country each open a client from
 * Helper.Create and pass the second element of the given string array to one service call. They
 * dispose the client, then map every object in the returned JSON array to an entity by exact key
 * names. CusIdAndToken fetches its credential array on first access and keeps it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// 寄件方
    /// </summary>
    class SendAddressInfo
        : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// NonSerialized must sit on a field, so the handler has its own backing field; this keeps
        /// subscribers out of binary serialization of the address object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Custom add and remove accessors send every subscription to the private delegate, so
        /// OnPropertyChanged can raise it directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Virtual so a subclass can add work around notification; when no handler is attached the
        /// delegate is null and nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _sendpostCode;
        public string SendPostCode
        {
            get { return _sendpostCode; }
            set
            {
                // String inequality compares text, not references, so assigning equal text raises
                // no event: setting "100000" twice notifies once, and null to null never notifies.
                if (_sendpostCode != value)
                {
                    _sendpostCode = value;
                    OnPropertyChanged("SendPostCode");
                }
            }
        }

        private string _sendCompany;
        /// <summary>
        /// 公司：
        /// </summary>
        public string SendCompany
        {
            get { return _sendCompany; }
            set
            {
                if (_sendCompany != value)
                {
                    _sendCompany = value;
                    OnPropertyChanged("SendCompany");
                }
            }
        }

        private string _sendContact;
        /// <summary>
        /// 联系人
        /// </summary>
        public string SendContact
        {
            get { return _sendContact; }
            set
            {
                if (_sendContact != value)
                {
                    _sendContact = value;
                    OnPropertyChanged("SendContact");
                }
            }
        }

        private string _sendTel;
        /// <summary>
        /// 电话
        /// </summary>
        public string SendTel
        {
            get { return _sendTel; }
            set
            {
                if (_sendTel != value)
                {
                    _sendTel = value;
                    OnPropertyChanged("SendTel");
                }
            }
        }

        private string _sendMobile;
        /// <summary>
        /// 手机
        /// </summary>
        public string SendMobile
        {
            get { return _sendMobile; }
            set
            {
                if (_sendMobile != value)
                {
                    _sendMobile = value;
                    OnPropertyChanged("SendMobile");
                }
            }
        }

        private string _sendAddress;
        /// <summary>
        /// 详细地址
        /// </summary>
        public string SendAddress
        {
            get { return _sendAddress; }
            set
            {
                if (_sendAddress != value)
                {
                    _sendAddress = value;
                    OnPropertyChanged("SendAddress");
                }
            }
        }

        /// <summary>
        /// SendCounty and SendCountry differ by one letter but are separate fields with separate
        /// notification names.
        /// </summary>
        private string _sendCounty;
        public string SendCounty
        {
            get { return _sendCounty; }
            set
            {
                if (_sendCounty != value)
                {
                    _sendCounty = value;
                    OnPropertyChanged("SendCounty");
                }
            }
        }

        private string _sendCountry;
        public string SendCountry
        {
            get { return _sendCountry; }
            set
            {
                if (_sendCountry != value)
                {
                    _sendCountry = value;
                    OnPropertyChanged("SendCountry");
                }
            }
        }

        private string _sendCity;
        public string SendCity
        {
            get { return _sendCity; }
            set
            {
                if (_sendCity != value)
                {
                    _sendCity = value;
                    OnPropertyChanged("SendCity");
                }
            }
        }

        private string _sendProvince;
        /// <summary>
        /// 省份编号
        /// </summary>
        public string SendProvince
        {
            get { return _sendProvince; }
            set
            {
                if (_sendProvince != value)
                {
                    _sendProvince = value;
                    OnPropertyChanged("SendProvince");
                }
            }
        }


        #region IDataErrorInfo 成员

        /// <summary>
        /// Joins the messages of the listed properties and drops blank ones; with only SendPostCode
        /// listed, the result is either an empty string or that single resource message.
        /// </summary>
        public string Error
        {
            get
            {
                // To validate another property here, add its indexer result to this array and a
                // matching branch in the indexer.
                string[] validationProperties = { this["SendPostCode"] };

                return string.Join(Environment.NewLine,
                    validationProperties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the resource message only for the column name "SendPostCode" when its value is
        /// null, empty or whitespace; any other name, including unknown ones, yields an empty
        /// string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "SendPostCode"
                    && string.IsNullOrWhiteSpace(SendPostCode))
                    return Properties.Resources.SendPostCodeNotNull;
                return string.Empty;
            }
        }

        #endregion
    }

    /// <summary>
    /// 运输方式
    /// </summary>
    public class TransWay
    {
        public string BaseChannelinfoid { get; set; }

        public string ChannelCode { get; set; }

        public string CnName { get; set; }

        public string EnName { get; set; }

        public string Reftime { get; set; }

        /// <summary>
        /// 您的时效
        /// </summary>
        public string ShorteniMage { get; set; }

        /// <summary>
        /// 根据json数据进行转化为运输方式
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static TransWay[] GetTransWaysByJson(string[] datas)
        {
            string result;
            // The using block disposes the client right after the one call; only the reply string
            // is used after it.
            using (CalraNo.Service.APIWebServiceSoapClient client = Helper.Create())
            {
                // The array must hold at least two elements, or indexing throws before any request
                // is sent.
                result = client.getChannel(datas[1]);
            }

            // An empty reply gives null rather than an empty array; any other reply must parse as
            // a JSON array.
            if (result.Length > 0)
            {
                List<TransWay> list = new List<TransWay>();
                TransWay entity = null;

                foreach (JToken jtoken in JArray.Parse(result))
                {
                    // Each array element must be a JSON object, or the cast throws and the whole
                    // list is lost.
                    JObject obj = (JObject)jtoken;
                    entity = new TransWay();

                    // Keys are matched case-sensitively with their mixed casing as written, for
                    // example "enname" and "reftime" in lower case next to "ChannelCode".
                    entity.BaseChannelinfoid = obj["base_Channelinfoid"].Value<String>();

                    entity.ChannelCode = obj["ChannelCode"].Value<String>();

                    entity.CnName = obj["CnName"].Value<String>();

                    entity.EnName = obj["enname"].Value<String>();

                    entity.Reftime = obj["reftime"].Value<String>();

                    entity.ShorteniMage = obj["shortenimage"].Value<String>();


                    list.Add(entity);
                }

                return list.ToArray(); 
            }

            return null;
        }
    }

    /// <summary>
    /// 国家
    /// </summary>
    public class Country 
    {
        /// <summary>
        /// 英文缩写
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// 英文名称
        /// </summary>
        public string EnName { get; set; }

        /// <summary>
        /// 中文名称
        /// </summary>
        public string CnName { get; set; }

        /// <summary>
        /// 国家代码
        /// </summary>
        public string BasePlaceId { get; set; }

        /// <summary>
        /// 根据json数据进行转化为国家信息
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static Country[] GetCountrysByJson(string[] datas)
        {
            string result;
            using (CalraNo.Service.APIWebServiceSoapClient client = Helper.Create())
            {
                result = client.getCountry(datas[1]);
            }

            // Unlike TransWay, a null, empty or whitespace reply does not give null but ends in
            // the exception at the bottom.
            if (!string.IsNullOrWhiteSpace(result))
            {

                // These checks run before parsing, since the error reply is plain text and would
                // make JArray.Parse throw; the Chinese or English key message becomes an
                // UnlicensedException that carries the raw reply.
                if (result.IndexOf("密钥不正确") != -1)
                {
                    throw new UnlicensedException(result);
                }

                if (result.IndexOf("API key is not correct") != -1)
                {
                    throw new UnlicensedException(result);
                }

                List<Country> list = new List<Country>();
                Country entity = null;

                foreach (JToken jtoken in JArray.Parse(result))
                {
                    JObject obj = (JObject)jtoken;
                    entity = new Country();

                    entity.ShortName = obj["ShortName"].Value<String>();

                    entity.EnName = obj["EnName"].Value<String>();

                    // The service keys differ in case from the property names ("Cnname",
                    // "Base_placeId"), so they must stay exactly as written.
                    entity.CnName = obj["Cnname"].Value<String>();

                    entity.BasePlaceId = obj["Base_placeId"].Value<String>();

                    list.Add(entity);
                }

                return list.ToArray();
            }

            // Reached only when the reply is null, empty or whitespace.
            throw new Exception("从皇家物流获取国家列表失败，请稍后重试或联系客服");
            
        }
    }

    /// <summary>
    /// 皇家物流账号和Token AccountCode和accessToken
    /// </summary>
    public class CusIdAndToken
    {
        /// <summary>
        /// Filled on the first read of CusIdToken through LogisticsClientHelper.Read; later reads
        /// return the same array. If Read returns null, the next read calls it again.
        /// </summary>
        private string[] _cusIdToken = null;
        /// <summary>
        /// 客户ID和token
        /// </summary>
        public string[] CusIdToken { get { if (_cusIdToken == null) { _cusIdToken = LogisticsClientHelper.Read(LogisticsCompany.CalraNo); } return _cusIdToken; } }
    }
}
