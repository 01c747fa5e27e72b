/*
 * Downloads the country list from Helper.GetCountryUrl, parses it as XML and builds Country
 * objects with Chinese name, English name and code. The method runs only after
 * Helper.ValidationLogin passes, and it reads the children of the root element in order.
 */
using System.Net;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using JSON.GTA;

namespace JSON.GTA.Logistics.Zalroria
{
   public class Country
    {
       /// <summary>
       /// 中文名称
       /// </summary>
       public string CnName { get; set; }


       /// <summary>
       /// 英文名称
       /// </summary>
       public string EnName { get; set; }


       /// <summary>
       /// 国家码
       /// </summary>
       public string Code { get; set; }
       /// <summary>
       /// 获取国家代码
       /// </summary>
       public List<Country> GetCountrysByJson(string[] datas)
       {
           // If login validation fails, the method returns null without contacting the server, so
           // callers must handle null as well as a list.
           if (!Helper.ValidationLogin())
           {
               return null;
           }
           using (WebClient wc = new WebClient())
           {
             string  xml=null;
               try
               {
                   // Any exception from the download or the UTF-8 decoding is replaced by
                   // NotFoundServiceException, and the original error is not passed on.
                   xml = System.Text.Encoding.UTF8.GetString(wc.DownloadData(Helper.GetCountryUrl));


               }
               catch
               {
                   throw new NotFoundServiceException();
               }
               if (xml != null)
               {
                   XmlDocument doc = new XmlDocument();
                   // With no resolver, the parser does not fetch external DTDs or entities named
                   // in the downloaded text.
                   doc.XmlResolver = null;
                   doc.LoadXml(xml);
                   XmlNodeList nodes = doc.SelectSingleNode("root").ChildNodes;
                   List<Country> list = new List<Country>();
                   Country country = null;
                   for (int i = 0; i < nodes.Count; i++)
                   {
                       // Child 0 is skipped and child 1 only triggers the status check. With five
                       // root children the list holds three countries, and with fewer than two an
                       // empty list comes back unchecked.
                       if (i != 0)
                       {
                           if (i == 1)
                           {
                               if (string.Compare(doc.GetElementInnerText("status"), "0") != 0)
                                   throw new UnlicensedException(doc.GetElementInnerText("error_message"));
                           }
                           else
                           {
                               country = new Country();
                               country.CnName = nodes[i].GetAttributeValue("country_cn");
                               country.EnName = nodes[i].InnerText;
                               country.Code = nodes[i].GetAttributeValue("country_short_en");
                               list.Add(country);
                           }
                       }
                       else
                       {
                           continue;
                       }
                   }
                   return list;
               }
           }
           return null;

       }



    }
}
