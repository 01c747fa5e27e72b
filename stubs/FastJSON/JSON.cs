// Stand-in for fastJSON (not served here): JSON text of an object, written by Newtonsoft.Json.
namespace FastJSON
{
    public static class JSON
    {
        public static string ToJSON(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
    }
}
