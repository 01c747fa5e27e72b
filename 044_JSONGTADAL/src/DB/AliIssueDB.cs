/*
 * Maintains the IssueDB SQLite database in the same pattern. CreateOrUpgrade creates the database
 * through the base class when its file is missing and upgrades it otherwise; the constructor names
 * a target version of 8 and the IssueDB.Sql script. The Upgrade override runs one private step for
 * each version from 1 to 8, each adding a table or columns through a command on the given
 * transaction. It then always passes the same version on to the base implementation. Steps 1 and 3
 * to 8 alter IssueInfo, which no step here creates, so that table must already exist.
 */
using JSON.GTA.Entity;
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Text;
namespace JSON.GTA.DAL.DB
{
	public class AliIssueDB : DBMaintain
	{
		/// <summary>
		/// The 8 passed here equals the highest version case handled in Upgrade below.
		/// </summary>
		public AliIssueDB() : base(8, "IssueDB.Sql")
		{
		}
		protected override void Upgrade(SQLiteTransaction transaction, int version)
		{
			// Versions outside 1 to 8 skip the switch but still reach the base call below.
			switch (version)
			{
				case 1:
					this.Upgrade1(transaction);
					break;
				case 2:
					this.Upgrade2(transaction);
					break;
				case 3:
					this.Upgrade3(transaction);
					break;
				case 4:
					this.Upgrade4(transaction);
					break;
				case 5:
					this.Upgrade5(transaction);
					break;
				case 6:
					this.Upgrade6(transaction);
					break;
				case 7:
					this.Upgrade7(transaction);
					break;
				case 8:
					this.Upgrade8(transaction);
					break;
			}
			// This runs after the version's own step on every call, so a step that throws also
			// prevents the base call for that version.
			base.Upgrade(transaction, version);
		}
		/// <summary>
		/// SQLite's ALTER TABLE ADD COLUMN fails if the column already exists, so each of these
		/// column steps can succeed only once per database.
		/// </summary>
		private void Upgrade8(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [LocalRemake] varchar(1024);");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		private void Upgrade7(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// SQLite gives decimal(9,2) numeric affinity and does not enforce its precision or
			// scale, so values with more digits are stored as given.
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [ActualRefundAmount] decimal(9,2);");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		private void Upgrade6(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [ReceiptCountry] varchar(200);");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Both ALTER statements run from one command text. If the second one fails, the first
		/// stays in the caller's transaction and is undone only if that transaction is rolled back.
		/// </summary>
		private void Upgrade5(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [SendGoodsTime] datetime;");
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [ExpiredDate] datetime;");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Adds seven IssueInfo columns in one command. Existing rows read NULL in all of them
		/// except AfterSaleWarranty, whose declared default SQLite applies to rows already in the
		/// table.
		/// </summary>
		private void Upgrade4(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [BuyerMobile] VARCHAR(128);");
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [BuyerPhone] VARCHAR(128);");
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [TrackNumber] VARCHAR(128);");
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [LogisticsType] VARCHAR(225);");
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [AfterSaleWarranty] bool default false;");
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [BuyerReturnLogisticsCompany] VARCHAR(128);");
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [BuyerReturnLogisticsLpNo] VARCHAR(128);");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		private void Upgrade3(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("alter table [IssueInfo] add column  [Mark] VARCHAR(500);");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Creates AliIssueProcessDTO with ProcessID as an integer primary key, which in SQLite is
		/// the rowid, so inserting a ProcessID already present fails. RefundMoney and
		/// RefundMoneyPost are stored as text, while LogisticsFeeAmount is an integer.
		/// </summary>
		private void Upgrade2(SQLiteTransaction transaction)
		{
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(" create table  [AliIssueProcessDTO]\r\n                            (\r\n                               [ProcessID]            integer not null PRIMARY KEY,\r\n                               [IssueID]              integer,\r\n                               [GmtCreate]            datetime,\r\n                               [GmtModified]          datetime,\r\n                               [Version]              integer,\r\n                               [BuyerAliid]           integer,\r\n                               [SellerAliid]          integer,\r\n                               [OrderId]              integer,\r\n                               [RefundMoney]          text,\r\n                               [RefundMoneyPost]      text,\r\n                               [IsDefault]            bool,\r\n                               [SolutionOwner]        varchar(250),\r\n                               [Content]              varchar(1000),\r\n                               [LogisticsFeeBearRole] varchar(100),  \r\n                               [SolutionType]         varchar(100),\r\n                               [ReachedTime]          datetime,\r\n                               [Status]               varchar(100),  \r\n                               [ReachedType]          varchar(100),  \r\n                               [BuyerAcceptTime]      datetime,\r\n                               [SellerAcceptTime]     datetime,\r\n                               [LogisticsFeeAmount]    integer,\r\n                               [LogisticsFeeAmountCurrency]     varchar(30)\r\n                            )", transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Adds LimitRefundAmountCurrencyCode to IssueInfo. Using Append rather than AppendLine
		/// makes no difference for a single statement.
		/// </summary>
		private void Upgrade1(SQLiteTransaction transaction)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("alter table [IssueInfo] add column [LimitRefundAmountCurrencyCode] varchar(125);");
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(stringBuilder.ToString(), transaction.Connection, transaction))
			{
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// As in AliCommon, only the presence of the IssueDB file decides between Upgrade and
		/// Create.
		/// </summary>
		public void CreateOrUpgrade()
		{
			if (File.Exists(JSON.GTA.Entity.DatabaseInfo.IssueDB.FullFilePath))
			{
				base.Upgrade(JSON.GTA.Entity.DatabaseInfo.IssueDB);
				return;
			}
			base.Create(JSON.GTA.Entity.DatabaseInfo.IssueDB);
		}
	}
}
