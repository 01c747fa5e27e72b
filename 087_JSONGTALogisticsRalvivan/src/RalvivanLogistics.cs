/*
 * Carrier adapter for LogisticsCompany.Ralvivan and LogisticsCompany.RedLine. CreateOrders keeps
 * only the orders whose destination the carrier accepts and opens the LogisticsOrders dialog for
 * them. QueryLogisticsInfo posts a SOAP envelope from GetPostDatas to the tracking service and
 * reads the "ack" element. On "Success" it returns the tracking number; any other outcome ends in
 * a thrown exception. GetPrintLabels collects one code per package and opens the PrintLabels
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Text;

using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using System.Xml;
using JSON.GTA.Utilities;
using System.Net;

namespace JSON.GTA.Logistics.Ralvivan
{
  internal class RalvivanLogistics : global::JSON.GTA.Logistics.ILogistics2, IDisposable
  {
    #region Construct
    public RalvivanLogistics(LogisticsCompany company)
    {
      Company = company;
    }
    #endregion

    #region ILogistics Members

    public LogisticsCompany Company
    {
      get;
      private set;
    }

    public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, JSON.GTA.API.Contract.ShopType type)
    {
      LogisticsOrder2[] array;
      switch (Company)
      {
        case LogisticsCompany.Ralvivan:
          // Country codes are compared case-sensitively. Orders with no receiver, no country, or a
          // code other than RU, UA or BY are dropped without notice. For example, orders to RU, US
          // and BY pass two of three.
          array = (from d in datas
                   where d.Receiver != null && d.Receiver.Country != null && (string.Compare(d.Receiver.Country.Code, "RU") == 0 || string.Compare(d.Receiver.Country.Code, "UA") == 0
              || string.Compare(d.Receiver.Country.Code, "BY")==0) select d).ToArray();
          if (array.Length == 0)
          {
            MessageBoxHelper.ShowMessage("俄速通仅支持俄罗斯、白俄罗斯及乌克兰的订单");
            return false;
          }
          break;
        case LogisticsCompany.RedLine:
          // RedLine accepts only RU, so an order to UA is dropped here but would pass for
          // Ralvivan.
          array = (from d in datas where d.Receiver != null && d.Receiver.Country != null && string.Compare(d.Receiver.Country.Code,"RU")==0 select d).ToArray();
          if (array.Length == 0)
          {
            MessageBoxHelper.ShowMessage("亚欧快运仅支持俄罗斯的订单");
            return false;
          }
          break;
        default: throw new ArgumentOutOfRangeException("Company");
      }
      // Only the filtered orders reach the dialog, and its return value becomes this method's
      // result.
      return LogisticsOrders.ShowDialog(Company, new ReadOnlyCollection<LogisticsOrder2>(array), type);
    }

    public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, JSON.GTA.API.Contract.ShopType type)
    {
      string[] acc=null;
      string err=null;
      // If the login check fails, no request is sent and err stays null, so the method still ends
      // by throwing.
      if (Helper.ValidationLogin(Company))
      {
        acc = Helper.GetAccount(Company);
        try
        {
          string postXml = GetPostDatas(acc[0], package.PackageCode);
          using (WebClient client = new WebClient())
          {
            client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            string value = Encoding.UTF8.GetString(
                client.UploadData(Helper.GetEstTrackNumService(Company), "POST", Encoding.UTF8.GetBytes(postXml)));

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(value);
            // On any "ack" other than "Success", the text of the first "errors" element becomes
            // the exception message. Network and XML exceptions are caught and only their message
            // is kept.
            if (xmlDoc.GetElementInnerText("ack") == "Success")
            {
                return new LogisticsResult2(xmlDoc.GetElementInnerText("trackingNumber"), null);
            }
            err = xmlDoc.GetElementsByTagName("errors")[0].InnerText;
          }
        }
        catch (System.Exception ex)
        {
            err = ex.Message;
        }
      }
      throw new Exception(err);
    }

    /// <summary>
    /// The token and order number are XML-escaped with SecurityElement.Escape, so characters such
    /// as "&lt;" or "&amp;" cannot break the envelope.
    /// </summary>
    private string GetPostDatas(string token, string orderNo)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
      sb.Append("<s:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
      sb.Append("<findTrackingNumberService xmlns=\"entity.orderonlinetool.api.fpx\">");
      sb.Append("<arg0 xmlns=\"\">" + SecurityElement.Escape(token) + "</arg0>");
      sb.Append("<arg1 xmlns=\"\">" + SecurityElement.Escape(orderNo) + "</arg1>");
      sb.Append("</findTrackingNumberService></s:Body></s:Envelope>");
      return sb.ToString();
    }

    public bool GetPrintLabels(LogisticsPackage[] packageList, JSON.GTA.API.Contract.ShopType type)
    {
      List<string> ids = new List<string>();
      foreach (var item in packageList)
      {
        // A non-blank PostAccountId takes precedence over PackageCode, and each package adds
        // exactly one code.
        if (!string.IsNullOrWhiteSpace(item.PostAccountId))
        {
          ids.Add(item.PostAccountId);
        }
        else
        {
          ids.Add(item.PackageCode);
        }
      }
      // ShowDialog returns a nullable bool, and its Value is returned as the print result.
      return new PrintLabels(ids.ToArray(), Company).ShowDialog().Value;
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
    }

    #endregion
    }
}
