/*
 * Contract for per-shop video records: bulk save, delete by an id list, single update, full list,
 * and a paged search.
 */
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL
{
  public  interface IVideoDAL
    {      
        bool Delete(List<int> values);
        /// <summary>
        /// Returns only one page of items and reports a total count through the out parameter, for
        /// paging on the caller's side.
        /// </summary>
        VideoInfo[] GetPageItems(int ShopId, int currentPage, int pageSize, out int totalCount, string SerchText);
        int Saves(List<VideoInfo> values);
        List<VideoInfo> GetItems(int ShopId);
        bool  Update(VideoInfo values);
    }
}
