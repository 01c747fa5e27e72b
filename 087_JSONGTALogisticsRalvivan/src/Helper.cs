/*
 * Builds the endpoint addresses for the two logistics carriers and checks for a saved account
 * token. GetHost maps each LogisticsCompany to its base address, and the channel-list,
 * order-submission and tracking-number methods add fixed service paths to it. GetAccount treats a
 * saved account as usable only when it is a single non-blank token. ValidationLogin uses
 * GetAccount first and falls back to asking the user for a token.
 */
using JSON.GTA.Logistics;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Ralvivan
{
  internal static class Helper
  {
    #region Field
    public static readonly string MultPrintUrl = "http://label.ralvivan.cc/orderprint/multiple";
    public static readonly string PeihuoPrintUrl = "http://label.ralvivan.cc/orderprint/peihuo";
    #endregion

    #region Method
    /// <summary>
    /// 特定物流公司访问地址
    /// </summary>
    /// <param name="company">物流公司对象</param>
    /// <returns>物流公司的访问地址</returns>
    private static string GetHost(LogisticsCompany company)
    {
      // Only LogisticsCompany.Ralvivan and LogisticsCompany.RedLine have addresses, so every
      // public URL method throws ArgumentOutOfRangeException for any other carrier.
      switch (company)
      {
        case LogisticsCompany.Ralvivan: return "http://api.ralvivan.cc/";
        case LogisticsCompany.RedLine: return "http://api.tea-post.com/";
        default: throw new ArgumentOutOfRangeException("company");
      }
    }

    /// <summary>
    /// 获取渠道信息链接
    /// </summary>
    /// <param name="company">物流公司对象</param>
    /// <returns>渠道信息链接</returns>
    public static string GetChannelUrl(LogisticsCompany company)
    {
      return GetHost(company) + "OrderOnline/products.xml";
    }

    /// <summary>
    /// 预报服务地址
    /// </summary>
    /// <param name="company">物流公司</param>
    /// <returns>预报服务地址</returns>
    public static string GetEstSeverice(LogisticsCompany company)
    {
      return GetHost(company) + "OrderOnline/ws/OrderOnlineService.dll";
    }

    /// <summary>
    /// 物流查询服务地址
    /// </summary>
    /// <param name="company">物流公司</param>
    /// <returns>物流查询服务地址</returns>
    public static string GetEstTrackNumService(LogisticsCompany company)
    {
      return GetHost(company) + "OrderOnlineTool/ws/OrderOnlineToolService.dll";
    }
    /// <summary>
    /// 获取已保存的账号Token
    /// </summary>
    /// <param name="company">物流公司对象</param>
    /// <returns>账号信息，无效时返回null</returns>
    public static string[] GetAccount(LogisticsCompany company)
    {
      // The stored record must have exactly one non-blank entry; an empty array, extra entries or
      // a whitespace token all give null.
      string[] acc = LogisticsClientHelper.Read(company);

      if (acc != null && acc.Length == 1 &&
        !string.IsNullOrWhiteSpace(acc[0]))
      {
        return acc;
      }
      return null;
    }
    public static bool ValidationLogin(LogisticsCompany company)
    {
      if (GetAccount(company) != null) return true;

      // With no valid saved token, the user is prompted, and the check passes if the dialog
      // returns any non-blank text.
      return !string.IsNullOrWhiteSpace(InputTokenDialog.ShowDialog(company, null));
    }
    #endregion
  }
}
