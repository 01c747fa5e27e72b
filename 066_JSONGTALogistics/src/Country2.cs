/*
 * An immutable country record of code, English name and Chinese name, set once by the constructor;
 * ToString returns the Chinese name.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 国家
    /// </summary>
    public class Country2
    {
        public Country2(string code, string nameEN, string nameCN)
        {
            Code = code;
            NameEN = nameEN;
            NameCN = nameCN;
        }

        /// <summary>
        /// 国家简码
        /// </summary>
        public string Code { get; private set; }

        public string NameEN { get; private set; }

        public string NameCN { get; private set; }

        public override string ToString()
        {
            return NameCN;
        }
    }
}
