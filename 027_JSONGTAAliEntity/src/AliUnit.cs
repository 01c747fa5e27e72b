/*
 * Holds an Id with CnName, EnName and an optional EnNames, and round-trips them through JSON.
 * SerializeObject passes the four values as an anonymous object to the base class overload.
 * DeserializeObject reads the same four keys back with Newtonsoft's JObject, so the key names in
 * both methods must stay in step.
 */
using Newtonsoft.Json.Linq;
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 可继续序列化的ali通用类
    /// </summary>
    public class AliUnit : ProcessorConvert
    {
        /// <summary>
        /// Id must be positive, and CnName and EnName must be non-blank; whitespace-only names also
        /// raise ArgumentNullException. EnNames is never checked and may be null.
        /// </summary>
        public AliUnit(int id, string cnName, string enName, string enNames)
        {
            if (id <= 0)
            {
                throw new ArgumentOutOfRangeException("id");
            }

            if (string.IsNullOrWhiteSpace(cnName))
            {
                throw new ArgumentNullException("cnName");
            }

            if (string.IsNullOrWhiteSpace(enName))
            {
                throw new ArgumentNullException("enName");
            }

            this.Id = id;
            this.CnName = cnName;
            this.EnName = enName;
            this.EnNames = enNames;
        }

        public AliUnit(int id, string cnName, string enName)
            : this(id, cnName, enName, null)
        { }

        /// <summary>
        /// Builds an unchecked instance with Id 0 and null names, which DeserializeObject can fill
        /// in afterwards.
        /// </summary>
        public AliUnit() { }

        public int Id { get; private set; }

        public string CnName { get; private set; }

        public string EnName { get; private set; }

        public string EnNames { get; private set; }

        public override string ToString()
        {
            // For example, CnName "A" and EnName "b" give "A(b)" when EnNames is null or empty,
            // and "A(b/c)" when EnNames is "c".
            if (string.IsNullOrEmpty(EnNames))
            {
                return string.Format("{0}({1})", CnName, EnName);
            }
            else
            {
                return string.Format("{0}({1}/{2})", CnName, EnName, EnNames);
            }
        }

        public override string SerializeObject()
        {
            return base.SerializeObject(new { this.Id, this.CnName, this.EnName, this.EnNames });
        }

        public override void DeserializeObject(string Data)
        {
            // JObject.Parse throws on malformed JSON. The values read are assigned as they are,
            // without the constructor's checks.
            var obj = JObject.Parse(Data);
            this.Id = obj.Value<int>("Id");
            this.CnName = obj.Value<string>("CnName");
            this.EnName = obj.Value<string>("EnName");
            this.EnNames = obj.Value<string>("EnNames");
        }
    }
}
