/*
 * Generic holder of seven values, with one type parameter per field, so each field can take any
 * type. Values are set only through the constructor, and every property has a private setter, so
 * an instance does not change after it is built. The property names are kept exactly as written,
 * mixed case included.
 */
namespace JSON.GTA.Logistics.LorvaTia
{
    /// <summary>
    /// 标签请求(sGetLabel)的JSON：RequestName、icID、TimeStamp、MD5、iType、cLabelKind、aNo
    /// </summary>
    public class a<TRequestName, TicID, TTimeStamp, TMD5, TiType, TcLabelKind, TaNo>
    {
        public a(TRequestName requestName, TicID icID, TTimeStamp timeStamp, TMD5 md5, TiType iType, TcLabelKind cLabelKind, TaNo aNo)
        {
            RequestName = requestName;
            this.icID = icID;
            TimeStamp = timeStamp;
            MD5 = md5;
            this.iType = iType;
            this.cLabelKind = cLabelKind;
            this.aNo = aNo;
        }

        public TRequestName RequestName { get; private set; }

        public TicID icID { get; private set; }

        public TTimeStamp TimeStamp { get; private set; }

        public TMD5 MD5 { get; private set; }

        public TiType iType { get; private set; }

        public TcLabelKind cLabelKind { get; private set; }

        public TaNo aNo { get; private set; }
    }
}
