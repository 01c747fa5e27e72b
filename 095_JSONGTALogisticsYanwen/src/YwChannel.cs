/*
 * A shipping channel with an id and a display name; ToString returns the name, so list controls
 * display it.
 */
namespace JSON.GTA.Logistics.Yanwen
{
    public class YwChannel
    {
        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public YwChannel(string id, string name)
        {
            Id = id;
            Name = name;
        }
        public override string ToString()
        {
            return this.Name;
        }
    }
}
