/*
 * Lookup entry holding an ID or a country Code plus a display Name, with a fetch of the goods type
 * list from the carrier API. GetGoodsTypesByJson sends a GET with datas[1] verbatim as the
 * Authorization header, so callers pass the full header value. It maps each object in the reply's
 * Items array to a Types, taking ID from Id and Name from CName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// 类型
    /// </summary>
    public class Types
    {//类型
        public int ID { get; set; }//类型ID
        public string Name { get; set; }//类型名称

        public string Code { get; set; }//国家地区代码

        public Types(int id, string name)
        {
            ID = id;
            Name = name;
        }

        /// <summary>
        /// Only this constructor sets Code; the int one leaves it null, and the list fetch fills ID
        /// and Name only.
        /// </summary>
        public Types(string code, string name)
        {
            Code = code;
            Name = name;
        }
        public Types()
        { }

        public static List<Types> GetGoodsTypesByJson(string[] datas)
        {
            WebRequest request = WebRequest.Create(Helper.GetSubUri() + "api/Common/GetGoodsType");//如果是沙盒环境（"http://omsapi.uat.yunexpress.com/api/Common/GetGoodsType";）
            request.Method = "Get";
            request.Headers.Add("version", "1.0");
            request.Headers.Add("Authorization", datas[1]);
            string strret = null;
            using (WebResponse response = request.GetResponse())
            {
                using (StreamReader readers = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    strret = readers.ReadToEnd();
                }
            }

            if (!string.IsNullOrWhiteSpace(strret))
            {
                List<Types> ptypes = new List<Types>();
                // Parsing sits outside the try, so a malformed body surfaces as the JSON library's
                // own exception; an empty body returns null instead of a list.
                JObject jo = JObject.Parse(strret);
                try
                {
                    foreach (JObject jb in jo["Items"].Value<JArray>())
                    {
                        Types ptype = new Types();
                        ptype.ID = jb["Id"].Value<int>();
                        ptype.Name = jb["CName"].Value<string>();
                        ptypes.Add(ptype);
                    }
                    return ptypes;
                }
                catch (Exception ex)
                {
                    // The caught message is matched by text: that one becomes UnlicensedException,
                    // and any other failure becomes NotFoundServiceException.
                    if (ex.Message.Contains("值不能为 null。\r\n参数名: value"))
                    {
                        throw new UnlicensedException("验证码输入错误,请重新输入后再试！");
                    }
                    throw new NotFoundServiceException();
                }
            }
            return null;
        }

    }
}
