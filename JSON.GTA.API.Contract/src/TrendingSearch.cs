/*
 * Fetches the hot search words and the soaring search words of a category from the program's
 * TrendingSearch service. The member is the logged-in one, read when the client is built. Both
 * calls return words of the shared TrendingWord shape, split into two subclasses so the two lists
 * have different types.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract.Client;

namespace JSON.GTA.TrendingSearch
{
    /// <summary>
    /// 类目的搜索热词与飙升词（程序自身服务的 TrendingSearch 服务：GetHotWords、GetSoarWords，按类目编号）
    /// </summary>
    public class TrendingSearchApi : ApiClientBase
    {
        public TrendingSearchApi()
            : base("TrendingSearch", ApiClient.GetMemberInfo())
        { }

        public List<HotWords> GetHotWords(long categoryId)
        {
            // A null reply gives an empty list, and GetSoarWords does the same.
            return Invoke<List<HotWords>>("GetHotWords", new { categoryId }) ?? new List<HotWords>();
        }

        public List<SoarWords> GetSoarWords(long categoryId)
        {
            return Invoke<List<SoarWords>>("GetSoarWords", new { categoryId }) ?? new List<SoarWords>();
        }
    }

    /// <summary>
    /// 一个搜索词：词、搜索次数、语言（"EN" 为英文）；Color 为商品页按搜索次数分的色级（1-8）
    /// </summary>
    public abstract class TrendingWord
    {
        public string Keyword { get; set; }

        public long SearchCnt { get; set; }

        public string Languages { get; set; }

        public int Color { get; set; }
    }

    /// <summary>
    /// 热搜词
    /// </summary>
    public class HotWords : TrendingWord
    {
    }

    /// <summary>
    /// 飙升词
    /// </summary>
    public class SoarWords : TrendingWord
    {
    }
}
