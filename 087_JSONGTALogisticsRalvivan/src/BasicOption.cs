/*
 * Immutable code, Chinese name and English name for one dropdown option, all set once in the
 * constructor; ToString returns the Chinese name, so a plain list shows it without a template.
 */
namespace JSON.GTA.Logistics.Ralvivan
{
    /// <summary>
    /// 下拉选项：代码、中文名、英文名(国家、产品、货物类型、申报单位)
    /// </summary>
    public class BasicOption
    {
        public BasicOption(string id, string nameCN, string nameEN)
        {
            Id = id;
            NameCN = nameCN;
            NameEN = nameEN;
        }

        public string Id { get; private set; }
        public string NameCN { get; private set; }
        public string NameEN { get; private set; }

        public override string ToString()
        {
            return NameCN;
        }
    }
}
