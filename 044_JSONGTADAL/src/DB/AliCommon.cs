/*
 * Maintains the AliCommandDB SQLite database. CreateOrUpgrade asks the base class to create it
 * when its file is missing, and to upgrade it otherwise. The constructor gives the base a target
 * version of 10 and the AliCommon.Sql script name. The Upgrade override maps a version number to
 * one private step, which runs schema or data SQL on the connection of the transaction it is
 * given. The steps build on each other, because later ones alter tables that earlier ones create:
 * step 7 needs step 6, step 9 needs step 8, and step 5 needs step 3.
 */
using JSON.GTA.Entity;
using System.Data.SQLite;
using System.IO;
using System.Text;
namespace JSON.GTA.DAL.DB
{
	/// <summary>
	/// Every step runs its SQL through a command bound to the given transaction, so a rollback by
	/// the caller undoes that step together with the rest of the transaction.
	/// </summary>
	public class AliCommon : DBMaintain
	{
		/// <summary>
		/// The 10 passed here equals the highest version case handled in Upgrade below.
		/// </summary>
		public AliCommon() : base(10, "AliCommon.Sql")
		{
		}
		protected override void Upgrade(SQLiteTransaction tran, int version)
		{
			// Versions 2 through 10 each run exactly one step. Any other number, including 1,
			// matches no case and returns without running SQL, and unlike AliIssueDB this override
			// never calls the base implementation.
			switch (version)
			{
				case 2:
					this.Upgrade2(tran);
					break;
				case 3:
					this.Upgrade3(tran);
					break;
				case 4:
					this.Upgrade4(tran);
					break;
				case 5:
					this.Upgrade5(tran);
					break;
				case 6:
					this.Upgrade6(tran);
					break;
				case 7:
					this.Upgrade7(tran);
					break;
				case 8:
					this.Upgrade8(tran);
					break;
				case 9:
					this.Upgrade9(tran);
					break;
				case 10:
					this.Upgrade10(tran);
					break;
			}
		}
		/// <summary>
		/// Adds a nullable Features column to ALI_PRODUCT_CATEGORY, a table that no step here
		/// creates. The table must already exist, or ExecuteNonQuery throws. Existing rows read
		/// NULL in the new column.
		/// </summary>
		private void Upgrade10(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("alter table [ALI_PRODUCT_CATEGORY] add column [Features] VARCHAR(2000);");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Adds IsMotorbike to the CarCascadeTemplates table that Upgrade8 creates, so it depends
		/// on step 8 having run. Rows already present read NULL rather than false.
		/// </summary>
		private void Upgrade9(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("alter table [CarCascadeTemplates] add column [IsMotorbike] bool;");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Creates CarCascadeTemplates with an autoincrement ID, a required title and content, and
		/// two required timestamps. It then adds a unique index on Title in a second command on the
		/// same transaction.
		/// </summary>
		private void Upgrade8(SQLiteTransaction tran)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("CREATE TABLE [CarCascadeTemplates] (");
			stringBuilder.AppendLine("  [ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, ");
			stringBuilder.AppendLine("  [Title] VARCHAR(256) NOT NULL, ");
			stringBuilder.AppendLine("  [Content] TEXT NOT NULL, ");
			stringBuilder.AppendLine("  [ModifyTime] DATETIME NOT NULL, ");
			stringBuilder.AppendLine("  [CreateTime] DATETIME NOT NULL);");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), tran.Connection, tran))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
			// The index must be created after the table it names. Because it is unique, inserting
			// a row whose Title equals an existing row's Title fails.
			SQLiteCommand sQLiteCommand2 = new SQLiteCommand("CREATE UNIQUE INDEX [IX_CarCascadeTemplates_Title] ON [CarCascadeTemplates] ([Title]);", tran.Connection, tran);
			using (sQLiteCommand2)
			{
				sQLiteCommand2.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Adds IsConverPrice to AliNationalQuoteTemplate, which Upgrade6 creates, so running it on
		/// a database without step 6 throws.
		/// </summary>
		private void Upgrade7(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("alter table [AliNationalQuoteTemplate] add column [IsConverPrice] bool;");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Creates AliNationalQuoteTemplate keyed by an autoincrement SeqId. Only TempName is
		/// required, and no constraint stops two rows from sharing a name or a category. Attrs is
		/// plain text with no length bound.
		/// </summary>
		private void Upgrade6(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("create table [AliNationalQuoteTemplate](");
			stringBuilder.AppendLine("[SeqId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, ");
			stringBuilder.AppendLine("[CategoryId] INTEGER,");
			stringBuilder.AppendLine("[CategoryName] nvarchar(200),");
			stringBuilder.AppendLine("[TempName] VARCHAR(200) NOT NULL,");
			stringBuilder.AppendLine("[ConfigurationType] int,");
			stringBuilder.AppendLine("[IsSelectCategory] bool,");
			stringBuilder.AppendLine("[Attrs] text");
			stringBuilder.AppendLine(");");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Rebuilds ALI_PRODUCT_CATEGORYATTRIBUTE_TEMPLATE so that TEMPLATE_TYPE joins the primary
		/// key, which SQLite's ALTER TABLE cannot change in place. One command text runs four
		/// statements in order: create the copy, copy the rows, drop the original, rename the copy.
		/// Copying before the drop keeps the data, and renaming only after the drop frees the name.
		/// </summary>
		private void Upgrade5(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("CREATE TABLE [ALI_PRODUCT_CATEGORYATTRIBUTE_TEMPLATE_temp] (");
			stringBuilder.AppendLine("  [CATEGORYID] INTEGER NOT NULL, ");
			stringBuilder.AppendLine("  [TEMPLATENAME] VARCHAR(200) NOT NULL, ");
			stringBuilder.AppendLine(" [CATEGORYATTRIBUTE] VARCHAR(5000),  ");
			stringBuilder.AppendLine(" [UPDATETIME] DATE,  ");
			// Existing rows are copied without this column, so each gets the default 0. Afterwards
			// one category can hold the same template name once per type, for example (5, 'A', 0)
			// and (5, 'A', 1).
			stringBuilder.AppendLine(" [TEMPLATE_TYPE] TINYINT NOT NULL DEFAULT 0, ");
			stringBuilder.AppendLine(" CONSTRAINT [sqlite_autoindex_ALI_PRODUCT_CATEGORYATTRIBUTE_TEMPLATE_1] PRIMARY KEY ([CATEGORYID], [TEMPLATENAME], [TEMPLATE_TYPE]));");
			// The copy cannot break the new key, since the old rows were already unique on
			// CATEGORYID and TEMPLATENAME and every one of them gets type 0.
			stringBuilder.AppendLine("   insert into  ALI_PRODUCT_CATEGORYATTRIBUTE_TEMPLATE_temp([CATEGORYID],[TEMPLATENAME],[CATEGORYATTRIBUTE],[UPDATETIME]) select[CATEGORYID],[TEMPLATENAME],[CATEGORYATTRIBUTE],[UPDATETIME]  from ALI_PRODUCT_CATEGORYATTRIBUTE_TEMPLATE; ");
			stringBuilder.AppendLine(" drop TAble ALI_PRODUCT_CATEGORYATTRIBUTE_TEMPLATE ;");
			stringBuilder.AppendLine(" ALTER TABLE ALI_PRODUCT_CATEGORYATTRIBUTE_TEMPLATE_temp RENAME TO ALI_PRODUCT_CATEGORYATTRIBUTE_TEMPLATE;");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Creates ALI_PRODUCT_CATEGORYSKU with CATEGORYID as INTEGER PRIMARY KEY, which in SQLite
		/// is the rowid. Each category therefore holds at most one required SKU string, and
		/// inserting a second row for the same category fails.
		/// </summary>
		private void Upgrade4(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("CREATE TABLE [ALI_PRODUCT_CATEGORYSKU](");
			stringBuilder.AppendLine("[CATEGORYID] INTEGER PRIMARY KEY,");
			stringBuilder.AppendLine("[SKU] VARCHAR(200) NOT NULL");
			stringBuilder.AppendLine(");");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Creates the category attribute template table keyed on category and template name
		/// together, so one category cannot hold two templates with the same name. Upgrade5 later
		/// rebuilds this table with a wider key.
		/// </summary>
		private void Upgrade3(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("CREATE TABLE [ALI_PRODUCT_CATEGORYATTRIBUTE_TEMPLATE](");
			stringBuilder.AppendLine("[CATEGORYID] INTEGER NOT NULL,");
			stringBuilder.AppendLine("[TEMPLATENAME] VARCHAR(200) NOT NULL,");
			stringBuilder.AppendLine("[CATEGORYATTRIBUTE] VARCHAR(5000),");
			stringBuilder.AppendLine("[UPDATETIME] DATE,");
			stringBuilder.AppendLine("constraint [PK_TEMPLATE] PRIMARY KEY ([CATEGORYID],[TEMPLATENAME])");
			stringBuilder.AppendLine(");");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Changes only the tracking-number pattern of logistics rows whose SERVICE_NAME is
		/// YANWEN_JYT. If no such row exists, the update touches nothing and does not fail.
		/// </summary>
		private void Upgrade2(SQLiteTransaction transaction)
		{
			// The new pattern accepts either 11 letters or digits followed by a two-character
			// suffix, or exactly 11 digits. For example, 12345678901 now matches through the
			// second alternative.
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand("update [ALI_LOGISTICS] set [TRACKINGNO_REGEX] = '(^[A-Za-z0-9]{11}[a-zA-z]{2}$)|(^[0-9]{11}$)' where [SERVICE_NAME] = 'YANWEN_JYT';", transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Replaces the logistics rows flagged IS_SERVER = 1 with a fixed list, and keeps rows with
		/// any other IS_SERVER value. Because the delete comes first, running this again leaves one
		/// copy of each row rather than duplicates.
		/// </summary>
		private void Upgrade1(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("delete from ALI_LOGISTICS where IS_SERVER = 1;");
			// Each row gives the company, display name, service name, minimum and maximum
			// processing days, a tracking-number pattern, a recommend order and IS_SERVER = 1.
			// Every row inserted here is therefore one the delete above would remove on the next
			// run.
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('EMS','DHL Global Mail','EMS_SH_ZX_US',5,12,'(^[a-zA-Z]{2}[0-9]{9}[a-zA-Z]{2}$)',105,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('EMS','EMS','EMS',5,10,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',90,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('SEP','Sweden Post','SEP',15,60,'(^[a-zA-Z0-9]{1,64}$)',155,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('FEDEX','Fedex IP','FEDEX',3,7,'(^[0-9]{12}$)|(^[0-9]{15}$)|(^[0-9]{22}$)',60,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('SPSR','SPSR','SPSR',15,30,'(^[0-9]{9}$)',176,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('UPS','UPS Expedited','UPSE',3,5,'(^[a-zA-Z0-9]{11}$)|(^[a-zA-Z0-9]{18}$)',20,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('YANWEN','Special Line-YW','YANWEN_AM',15,60,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',176,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ITELLA','ITELLA','ITELLA',8,25,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',110,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('EMS','ePacket','EMS_ZX_ZX_US',7,20,'(^[a-zA-Z]{2}[0-9]{9}[a-zA-Z]{2}$)',100,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('FEDEX','Fedex IE','FEDEX_IE',3,7,'(^[0-9]{12}$)|(^[0-9]{15}$)|(^[0-9]{22}$)',60,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('HKPAP','HongKong Post Air Parcel','HKPAP',15,40,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',140,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('EMS','e-EMS','E_EMS',5,7,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',100,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('SF','SF Express','SF',2,5,'^[0-9]{12}$',80,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CPAM','China Post Registered Air Mail','CPAM',15,40,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',110,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CPAM','Russian Air','CPAM_HRB',15,30,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',176,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ACOMMERCE','aCommerce','ACOMMERCE',3,5,'(^[a-zA-Z0-9]{1,66}$)',12,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('HKPAM','HongKong Post Air Mail','HKPAM',15,40,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',130,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CTR','CTR-LAND PICKUP','CTR_LAND_PICKUP',18,34,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',177,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('TOLL','TOLL','TOLL',3,7,'(^[0-9]{12}$)',122,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CHP','Swiss Post','CHP',15,60,'(^[a-zA-Z0-9]{1,64}$)',150,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ZTORU','ZTO Express to Russia','ZTORU',20,25,'(^[0-9]{9}$)|(^bb[0-9]{10}$)',165,1);");
			// The doubled quote in Seller''s is SQL escaping for a single apostrophe inside the
			// literal.
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('Other','Seller''s Shipping Method','Other',39,60,'(^[a-zA-Z0-9]{6,30}$)',5000,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ARAMEX','Aramex','ARAMEX',7,20,'(^[a-zA-Z0-9]{1,64}$)',160,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('CPAP','China Post Air Parcel','CPAP',15,40,'(^[a-zA-z]{2}[A-Za-z0-9]{9}[a-zA-z]{2}$)',120,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('TNT','TNT','TNT',2,5,'(^[a-zA-Z]{2}[0-9]{9}[a-zA-Z]{2}$)|(^[0-9]{9}$)',70,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('JNE','JNE','JNE',3,5,'(^[a-zA-Z0-9]{1,66}$)',11,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('ECONOMIC139','139 ECONOMIC Package','ECONOMIC139',20,30,'(^[0-9]{12}$)',175,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('YANWEN','China Post Ordinary Small Packet Plus','YANWEN_JYT',15,60,'(^[A-Za-z0-9]{11}[a-zA-z]{2}$)',110,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('SGP','Singapore Post','SGP',15,60,'(^[a-zA-Z0-9]{1,64}$)',145,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('DHL','DHL','DHL',2,5,'^[0-9]{10}$',50,1);");
			stringBuilder.AppendLine("INSERT INTO [ALI_LOGISTICS]([LOGISTICS_COMPANY],[DISPLAY_NAME],[SERVICE_NAME],[MIN_PROCESSDAY],[MAX_PROCESSDAY],[TRACKINGNO_REGEX],[RECOMMEND_ORDER],[IS_SERVER])VALUES('UPS','UPS Express Saver','UPS',1,3,'(^[a-zA-Z0-9]{11}$)|(^[a-zA-Z0-9]{18}$)',10,1);");
			// The delete and all the inserts go to SQLite as one command text and run in order
			// inside the caller's transaction.
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Decides only by whether the database file exists. Any existing file, even an empty one,
		/// goes to the base Upgrade, and only a missing file leads to Create.
		/// </summary>
		public void CreateOrUpgrade()
		{
			if (File.Exists(JSON.GTA.Entity.DatabaseInfo.AliCommandDB.FullFilePath))
			{
				base.Upgrade(JSON.GTA.Entity.DatabaseInfo.AliCommandDB);
				return;
			}
			base.Create(JSON.GTA.Entity.DatabaseInfo.AliCommandDB);
		}
	}
}
