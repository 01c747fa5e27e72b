/*
 * Brings a Wish shop's order database up to schema version 18. Upgrade receives one version number
 * at a time, runs the matching UpgradeN method, then hands the same transaction and version to
 * ShopDBMaintain. Each step builds SQL text, mostly ALTER TABLE ... ADD COLUMN on WishOrderInfo or
 * WishInvoice. It executes that text as one command on the transaction's connection, so its
 * changes commit or roll back together with that transaction. Every step adds to the schema, apart
 * from step 6, which drops a table.
 */
namespace JSON.GTA.DAL.DB
{
  using System.Text;
  using System.Data.SQLite;
  using JSON.GTA.API.Contract;
  using JSON.GTA.Entity;

  /// <summary>
  /// Derives from ShopDBMaintain rather than DBMaintain and has no CreateOrUpgrade; the base
  /// receives the shop and database types instead.
  /// </summary>
  class WishOrder: ShopDBMaintain
  {
    #region 构造
    /// <summary>
    /// The 18 passed here equals the highest case in Upgrade's switch; keep the two in step when
    /// adding a new step.
    /// </summary>
    public WishOrder()
      : base(18, "WishOrder.Sql", ShopType.Wish, DatabaseType.Order)
    {
    }
    #endregion

    #region 升级

    #region 升级
    protected override void Upgrade(SQLiteTransaction transaction, int version)
    {
      // 当升级数据库的时候，从小到大，每次数据库升一級
      switch ( version )
      {
        // A version with no case runs no SQL of its own and still reaches the base call below.
        case 1:
          Upgrade1(transaction);
          break;
        case 2:
          Upgrade2(transaction);
          break;
        case 3:
          Upgrade3(transaction);
          break;
        case 4:
          Upgrade4(transaction);
          break;
        case 5:
          Upgrade5(transaction);
          break;
        case 6:
          Upgrade6(transaction);
          break;
        case 7:
          Upgrade7(transaction);
          break;
        case 8:
          Upgrade8(transaction);
          break;
        case 9:
          Upgrade9(transaction);
          break;
        case 10:
          Upgrade10(transaction);
          break;
        case 11:
          Upgrade11(transaction);
          break;
        case 12:
          Upgrade12(transaction);
          break;
        case 13:
          Upgrade13(transaction);
          break;
        case 14:
          Upgrade14(transaction);
          break;
        case 15:
          Upgrade15(transaction);
          break;
        case 16:
          Upgrade16(transaction);
          break;
        case 17:
          Upgrade17(transaction);
          break;
        case 18:
          Upgrade18(transaction);
          break;
      }
      // Runs after the step's SQL on the same transaction, so anything the base does for this
      // version comes after the new columns exist.
      base.Upgrade(transaction,version);
    }
    #endregion

    #region 升級18
    /// <summary>
    /// Adds four nullable columns to WishOrderInfo. FulfillmentRecords is plain text, so whatever
    /// structure it holds is up to the code that reads and writes it.
    /// </summary>
    private void Upgrade18(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      // Statements are joined with Append and no line break; the terminating semicolons alone
      // separate them in the command text.
      sb.Append("alter table [WishOrderInfo] add column [OrderType] integer;");
      sb.Append("alter table [WishOrderInfo] add column [FulfillmentRecords] text;");
      sb.Append("alter table [WishOrderInfo] add column [ExpectedShipTime] datetime;");
      sb.Append("alter table [WishOrderInfo] add column [ExpectedDeliveryTime] datetime;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級17
    /// <summary>
    /// Adds IsFbs; existing orders get the column default false rather than NULL.
    /// </summary>
    private void Upgrade17(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishOrderInfo] add column [IsFbs] boolean default false;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級16
    /// <summary>
    /// Adds AdvancedLogistics with default false for existing rows. As with every ADD COLUMN step,
    /// running it against a table that already has the column makes SQLite reject the statement
    /// with a duplicate-column error.
    /// </summary>
    private void Upgrade16(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishOrderInfo] add column [AdvancedLogistics] boolean default false;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級15
    /// <summary>
    /// Adds two flag/date pairs for tracking confirmation and carrier-confirmed delivery; the flags
    /// default to false and the dates start as NULL.
    /// </summary>
    private void Upgrade15(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishOrderInfo] add column [TrackingConfirmed] boolean default false;");
      sb.Append("alter table [WishOrderInfo] add column [TrackingConfirmedDate] datetime;");
      sb.Append("alter table [WishOrderInfo] add column [ConfirmedDelivery] boolean default false;");
      sb.Append("alter table [WishOrderInfo] add column [DateShippingCarrierConfirmedDelivery] datetime;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級14
    /// <summary>
    /// Adds PremiumcarrierUpgraded to WishOrderInfo with default false.
    /// </summary>
    private void Upgrade14(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishOrderInfo] add column [PremiumcarrierUpgraded] boolean default false;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級13
    /// <summary>
    /// Adds CurrencyCode as text to WishOrderInfo; existing orders hold NULL until written.
    /// </summary>
    private void Upgrade13(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishOrderInfo] add column [CurrencyCode] VARCHAR(200);");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級12
    /// <summary>
    /// One of two steps, with step 7, that change only WishInvoice; adds TemporaryCountry there.
    /// </summary>
    private void Upgrade12(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishInvoice] add column [TemporaryCountry] VARCHAR(200);");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級11
    /// <summary>
    /// Adds IsFbw to WishOrderInfo, false for existing rows.
    /// </summary>
    private void Upgrade11(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishOrderInfo] add column [IsFbw] boolean default false;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級10
    /// <summary>
    /// Adds IsCombinedOrder, false for existing rows.
    /// </summary>
    private void Upgrade10(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishOrderInfo] add column [IsCombinedOrder] boolean default false;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級9
    /// <summary>
    /// Unlike the later flag columns, IsWishExpress gets no default, so rows that existed before
    /// this step read NULL rather than false.
    /// </summary>
    private void Upgrade9(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
 
      sb.Append("alter table [WishOrderInfo] add column [IsWishExpress] boolean;"); 

      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級8
    /// <summary>
    /// Adds DeclareJson as text; the schema places no constraint on the JSON it holds.
    /// </summary>
    private void Upgrade8(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishOrderInfo] add column [DeclareJson] text;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級7
    /// <summary>
    /// Adds DeliveryCount to WishInvoice with no default, so existing invoices hold NULL, not 0.
    /// </summary>
    private void Upgrade7(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table [WishInvoice] add column [DeliveryCount] INTEGER;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級6
    /// <summary>
    /// Removes the wishshop table from this database along with all its rows. Without IF EXISTS,
    /// the statement fails, and the step with it, when no such table is present.
    /// </summary>
    private void Upgrade6(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("drop table wishshop;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級5
    /// <summary>
    /// Adds CountryNameCn to both WishOrderInfo and WishInvoice in one command.
    /// </summary>
    private void Upgrade5(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("alter table [WishOrderInfo] add column [CountryNameCn] varchar(225);");
      sb.Append("alter table [WishInvoice] add column [CountryNameCn] varchar(225);");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升级4
    /// <summary>
    /// Adds the six Declare* columns to each order row; WishProduct step 3 adds the same set to
    /// variants.
    /// </summary>
    private void Upgrade4(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("alter table [WishOrderInfo] add column [DeclarePrice] double;");
      sb.Append("alter table [WishOrderInfo] add column [DeclareWeight] double;");
      sb.Append("alter table [WishOrderInfo] add column [DeclareCost] double;");
      sb.Append("alter table [WishOrderInfo] add column [DeclareTradeName] varchar(225) null;");
      sb.Append("alter table [WishOrderInfo] add column [DeclareTradeNameCN] varchar(225) null;");
      sb.Append("alter table [WishOrderInfo] add column [DeclareRemark] varchar(500) null;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升级3
    /// <summary>
    /// Adds buyer and refund columns. These use AppendLine, so statements are separated by line
    /// breaks as well as semicolons.
    /// </summary>
    private void Upgrade3(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishOrderInfo] add column [BuyerID] varchar(100);");
      sb.AppendLine("alter table [WishOrderInfo] add column [RefundedBy] varchar(225);");
      sb.AppendLine("alter table [WishOrderInfo] add column [RefundedReason] varchar(225);");
      sb.AppendLine("alter table [WishOrderInfo] add column [RefundedTime] datetime;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升级2
    /// <summary>
    /// Adds ReferencenNo, an integer defaulting to 0 for existing orders.
    /// </summary>
    private void Upgrade2(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishOrderInfo] add column [ReferencenNo] integer default 0;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升级1
    /// <summary>
    /// First step: adds CountryName to WishInvoice and WishOrderInfo, nullable with no default.
    /// </summary>
    private void Upgrade1(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishInvoice] add column [CountryName] varchar(200) null;");
      sb.AppendLine("alter table [WishOrderInfo] add column [CountryName] varchar(200) null;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #endregion
  }
}
