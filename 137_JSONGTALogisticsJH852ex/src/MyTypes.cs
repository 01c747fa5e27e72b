/*
 * Name and value pair; ViewModels fills it from a shipping channel's name and code.
 */
namespace JSON.GTA.Logistics.JH852ex
{
    public class MyTypes
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
