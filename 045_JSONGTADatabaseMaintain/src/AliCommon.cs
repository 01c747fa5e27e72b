/*
 * Keeps a local SQLite file of Ali logistics services in step through the base DBMaintain:
 * CreateOrUpgrade calls Create when the file is missing and Upgrade when it exists, and the base
 * class receives the number 2 and the script name AliCommon.Sql. The Upgrade override receives one
 * version number and a transaction. It sends version 1 to a full reload of the server-flagged rows
 * of ALI_LOGISTICS and version 2 to a single tracking-pattern change. Every step runs its SQL on
 * the caller's transaction and connection, so committing or rolling back is left to the caller.
 */
using System.Data.SQLite;

#region Usings

using System.IO;
using System.Text;
using JSON.GTA.Entity;

#endregion

namespace JSON.GTA.DatabaseMaintain
{
    public class AliCommon : DBMaintain
    {

        /// <summary>
        /// Built once per instance from a relative path, so the file it names depends on how
        /// DatabaseInfo turns that path into FullFilePath; both branches of CreateOrUpgrade use
        /// this same object.
        /// </summary>
        readonly DatabaseInfo dbInfo = new DatabaseInfo(@"Platforms\Ali\Data\Ali_Common.s3db", string.Empty); 

        /// <summary>
        /// The 2 passed here equals the highest version the Upgrade switch handles; the script name
        /// goes to the base class unchanged.
        /// </summary>
        public AliCommon()
            : base(2, "AliCommon.Sql")
        {
        }

        /// <summary>
        /// Handles one version per call; any number other than 1 or 2 falls through the switch and
        /// changes nothing. Unlike the overrides in WSOrder and WSProduct, this one does not call
        /// base.Upgrade afterwards.
        /// </summary>
        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            switch (version)
            {
                case 1:
                    Upgrade1(transaction);
                    break;
                case 2:
                    Upgrade2(transaction);
                    break;
            }
        }

        private void Upgrade2(SQLiteTransaction transaction)
        {
            // Changes only the YANWEN_JYT row: the first alternative is the pattern Upgrade1
            // inserts, and the second also accepts exactly eleven digits, so 12345678901 now
            // matches where two trailing letters were needed before. If no row has that service
            // name, zero rows are updated and no error is raised.
            using (var cmd = new SQLiteCommand(@"update [ALI_LOGISTICS] set [TRACKINGNO_REGEX] = '(^[A-Za-z0-9]{11}[a-zA-z]{2}$)|(^[0-9]{11}$)' where [SERVICE_NAME] = 'YANWEN_JYT';", transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rebuilds the server-flagged rows: it deletes every row with IS_SERVER = 1, then inserts
        /// 31 fixed rows that all carry IS_SERVER = 1. Rows with any other flag value survive, and
        /// a repeat run leaves the same set rather than duplicates.
        /// </summary>
        private void Upgrade1(SQLiteTransaction transaction)
        {
            // All statements are joined into one text, one per line, and sent as a single command,
            // so the delete always runs before the inserts. If any statement fails,
            // ExecuteNonQuery throws and the caller's transaction decides the fate of the ones
            // already run.
            var sql = new StringBuilder();
            // Must stay first: without it each run would add a second copy of every row below.
            sql.AppendLine("delete from ALI_LOGISTICS where IS_SERVER = 1;");

            // Each row gives company, display name, service name, a minimum and a maximum day
            // count, a tracking-number pattern, an order value and the server flag. The minimum is
            // never above the maximum in any row here (5 and 12 in this one). This pattern needs
            // two letters, nine digits and two letters, as in AB123456789CD.
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('EMS','DHL Global Mail','EMS_SH_ZX_US',5,12,'(^[a-zA-Z]{2}[0-9]{9}[a-zA-Z]{2}$)',105,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('EMS','EMS','EMS',5,10,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',90,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('SEP','Sweden Post','SEP',15,60,'(^[a-zA-Z0-9]{1,64}$)',155,1);");
            // Alternatives joined by | let one row accept several lengths: 123456789012 (12
            // digits) matches, while a 13-digit number matches none of the three.
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('FEDEX','Fedex IP','FEDEX',3,7,'(^[0-9]{12}$)|(^[0-9]{15}$)|(^[0-9]{22}$)',60,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('SPSR','SPSR','SPSR',15,30,'(^[0-9]{9}$)',176,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('UPS','UPS Expedited','UPSE',3,5,'(^[a-zA-Z0-9]{11}$)|(^[a-zA-Z0-9]{18}$)',20,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('YANWEN','Special Line-YW','YANWEN_AM',15,60,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',176,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ITELLA','ITELLA','ITELLA',8,25,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',110,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('EMS','ePacket','EMS_ZX_ZX_US',7,20,'(^[a-zA-Z]{2}[0-9]{9}[a-zA-Z]{2}$)',100,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('FEDEX','Fedex IE','FEDEX_IE',3,7,'(^[0-9]{12}$)|(^[0-9]{15}$)|(^[0-9]{22}$)',60,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('HKPAP','HongKong Post Air Parcel','HKPAP',15,40,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',140,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('EMS','e-EMS','E_EMS',5,7,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',100,1);");
            // This pattern has no surrounding parentheses; with a single alternative it anchors
            // the same way as the parenthesised ones.
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('SF','SF Express','SF',2,5,'^[0-9]{12}$',80,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CPAM','China Post Registered Air Mail','CPAM',15,40,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',110,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CPAM','Russian Air','CPAM_HRB',15,30,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',176,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ACOMMERCE','aCommerce','ACOMMERCE',3,5,'(^[a-zA-Z0-9]{1,66}$)',12,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('HKPAM','HongKong Post Air Mail','HKPAM',15,40,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',130,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CTR','CTR-LAND PICKUP','CTR_LAND_PICKUP',18,34,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',177,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('TOLL','TOLL','TOLL',3,7,'(^[0-9]{12}$)',122,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CHP','Swiss Post','CHP',15,60,'(^[a-zA-Z0-9]{1,64}$)',150,1);");
            // The second alternative starts with the literal bb followed by ten digits, as in
            // bb1234567890; the first takes nine digits alone.
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ZTORU','ZTO Express to Russia','ZTORU',20,25,'(^[0-9]{9}$)|(^bb[0-9]{10}$)',165,1);");
            // The doubled quote in Seller''s is SQL escaping for one apostrophe. This row carries
            // the largest order value in the list, 5000, and its pattern takes 6 to 30 letters or
            // digits.
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('Other','Seller''s Shipping Method','Other',39,60,'(^[a-zA-Z0-9]{6,30}$)',5000,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ARAMEX','Aramex','ARAMEX',7,20,'(^[a-zA-Z0-9]{1,64}$)',160,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CPAP','China Post Air Parcel','CPAP',15,40,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',120,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('TNT','TNT','TNT',2,5,'(^[a-zA-Z]{2}[0-9]{9}[a-zA-Z]{2}$)|(^[0-9]{9}$)',70,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('JNE','JNE','JNE',3,5,'(^[a-zA-Z0-9]{1,66}$)',11,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ECONOMIC139','139 ECONOMIC Package','ECONOMIC139',20,30,'(^[0-9]{12}$)',175,1);");
            // Upgrade2 later rewrites this pattern for the same service name, adding an
            // eleven-digit alternative.
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('YANWEN','China Post Ordinary Small Packet Plus','YANWEN_JYT',15,60,'(^[A-Za-z0-9]{11}[a-zA-z]{2}$)',110,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('SGP','Singapore Post','SGP',15,60,'(^[a-zA-Z0-9]{1,64}$)',145,1);");
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('DHL','DHL','DHL',2,5,'^[0-9]{10}$',50,1);");
            // This row carries the smallest order value in the list, 10; its pattern allows 11 or
            // 18 letters and digits.
            sql.AppendLine(
                @"INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('UPS','UPS Express Saver','UPS',1,3,'(^[a-zA-Z0-9]{11}$)|(^[a-zA-Z0-9]{18}$)',10,1);");

            // Bound to the transaction's own connection so that the command takes part in that
            // transaction.
            using (var cmd = new SQLiteCommand(sql.ToString(), transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Decides between the two base entry points by file presence alone: a missing file leads
        /// to Create and an existing one to Upgrade, with no check of the file's contents here.
        /// </summary>
        public void CreateOrUpgrade()
        {
            if (File.Exists(dbInfo.FullFilePath))
            {
                Upgrade(this.dbInfo);
            }
            else
            {
                Create(this.dbInfo);
            }
        }
    }
}
