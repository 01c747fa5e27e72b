/*
 * Exposes a lazily created shared instance that fetches notices, either a list of a given size and
 * type or a single notice by id. Each call is forwarded to the notice API client.
 */
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.BLL
{
    public class NoticeBLL
    {
        const string getListAPI = "http://203.0.113.10:8086/api/Notice/GetList";

        static NoticeBLL _noticeBLL;

        public static NoticeBLL CreateInstance() 
        {
            if (_noticeBLL == null)
                _noticeBLL = new NoticeBLL();
            return _noticeBLL;
        }

        public GtaNotice[] GetList(int size, GtaNoticeType noticeType)
        {
            return ApiClient.GetGtaNoticeClient().GetList(size, noticeType);
        }

        public GtaNotice Get(int id)
        {
            return ApiClient.GetGtaNoticeClient().Get(id);
        }
    }
}
