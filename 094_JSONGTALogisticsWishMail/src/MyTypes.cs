/*
 * Name/value pair whose ToString returns Name, so list controls display the name.
 */
namespace JSON.GTA.Logistics.WishMail
{
    /// <summary>
    /// 类型
    /// </summary>
    public class MyTypes
    {
        public string Name { set; get; }
        public string Value { set; get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
