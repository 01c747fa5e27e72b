/*
 * Brings a Wish shop's product database up to schema version 10. Upgrade maps one version number
 * to its UpgradeN method, runs it on the caller's transaction, then passes the same arguments on
 * to ShopDBMaintain. Step 1 discards and recreates the WishProduct and WishProductVariants tables.
 * Later steps widen those tables with ALTER TABLE ... ADD COLUMN and add the
 * LogisticsDetailsTemplates and ProductCategorys tables. Each step executes all of its statements
 * as one command, so they share the transaction's outcome.
 */
namespace JSON.GTA.DAL.DB
{
  using System.Text;
  using System.Data.SQLite;
  using JSON.GTA.API.Contract;
  using JSON.GTA.Entity;

  /// <summary>
  /// Shop-scoped like WishOrder: built through ShopDBMaintain with ShopType.Wish and
  /// DatabaseType.Product.
  /// </summary>
  class WishProduct:ShopDBMaintain
  {
    #region 构造
    /// <summary>
    /// The 10 passed here equals the highest case in Upgrade's switch; a new step needs both a new
    /// case and this number raised.
    /// </summary>
    public WishProduct()
      : base(10, "WishProduct.Sql", ShopType.Wish, DatabaseType.Product)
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
        // Versions outside 1 to 10 run no SQL here but still reach the base call.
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
      }
      // Runs after the step's SQL on the same transaction. This matches WishOrder and differs from
      // the DBMaintain-based classes, which call their base first.
      base.Upgrade(transaction, version);
    }
    #endregion

    #region 升级10
    /// <summary>
    /// Adds category and attribute columns to WishProduct and creates ProductCategorys. CategoryId
    /// is that table's primary key, so a duplicate id is rejected. ParentId is a plain integer with
    /// no foreign key, so the schema does not enforce the parent link.
    /// </summary>
    private void Upgrade10(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();

      // Existing products get NULL in the three new columns until they are written.
      sb.AppendLine("alter table [WishProduct] add column [CategoryId] integer;");
      sb.AppendLine("alter table [WishProduct] add column [CategoryName] varchar(256);");
      sb.AppendLine("alter table [WishProduct] add column [Attributes] text;");

      sb.AppendLine("create table ProductCategorys");
      sb.AppendLine("(");
      sb.AppendLine("CategoryId integer not null primary key,");
      sb.AppendLine("ParentId integer,");
      sb.AppendLine("CategroyName varchar(256),");
      sb.AppendLine("IsLeaf bool");
      sb.AppendLine(");");

      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升级9
    /// <summary>
    /// Adds thirteen columns to WishProduct and five to WishProductVariants, and creates
    /// LogisticsDetailsTemplates, all in a single command. If one statement fails, the ones before
    /// it have already run inside the transaction, so whether they persist depends on what the
    /// caller does with that transaction.
    /// </summary>
    private void Upgrade9(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();

      //WishProduct添加字段。（2017/6/23/13:32）
      sb.AppendLine("alter table [WishProduct] add column [Category] varchar(100);");
      sb.AppendLine("alter table [WishProduct] add column [Unit] varchar(100);");
      sb.AppendLine("alter table [WishProduct] add column [IsEnabledUnit] bool;");
      sb.AppendLine("alter table [WishProduct] add column [ReferenceValue] integer;");
      sb.AppendLine("alter table [WishProduct] add column [IsPromoted] bool;");
      sb.AppendLine("alter table [WishProduct] add column [VideoUrl] text;");
      sb.AppendLine("alter table [WishProduct] add column [Condition] varchar(20);");
      // DefaultShippingPrices, FirstMileShippingRes and WarehouseToShippings are text; the schema
      // does not fix the format stored in them.
      sb.AppendLine("alter table [WishProduct] add column [DefaultShippingPrices] text;");
      sb.AppendLine("alter table [WishProduct] add column [Msrp] double;");
      sb.AppendLine("alter table [WishProduct] add column [FirstMileShippingRes] text;");
      sb.AppendLine("alter table [WishProduct] add column [WarehouseToShippings] text;");
      sb.AppendLine("alter table [WishProduct] add column [Currency]  varchar(20);");
      sb.AppendLine("alter table [WishProduct] add column [ProductIdentity]  varchar(100);");

      //WishProductVariants添加字段。（2017/6/23/13:32）
      sb.AppendLine("alter table [WishProductVariants] add column [QuantityValue] double;");
      sb.AppendLine("alter table [WishProductVariants] add column [Cost] double;");
      sb.AppendLine("alter table [WishProductVariants] add column [Inventories] text;");
      sb.AppendLine("alter table [WishProductVariants] add column [LogisticsDetails] text;");
      sb.AppendLine("alter table [WishProductVariants] add column [GTIN] varchar(50);");

      //添加LogisticsDetailsTemplates表。（2017/6/23/13:32）
      sb.AppendLine("create table LogisticsDetailsTemplates(");
      sb.AppendLine("[SeqID] integer not null primary key autoincrement, ");
      sb.AppendLine("[TemplateName] varchar(25), ");
      sb.AppendLine("CustomsDeclaredValue double,");
      sb.AppendLine("CustomsHsCode varchar(25),");
      sb.AppendLine("OriginCountry varchar(125),");
      sb.AppendLine("RestrictedFlags varchar(125),");
      sb.AppendLine("Pieces integer,");
      sb.AppendLine("[Height] double,");
      sb.AppendLine("[Length] double,");
      sb.AppendLine("[Weight] double,");
      sb.AppendLine("[Width] double");
      sb.AppendLine(");");

      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級8
    /// <summary>
    /// Adds IsShowShipping with default false for existing products.
    /// </summary>
    private void Upgrade8(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishProduct] add column [IsShowShipping] bool default false;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級7
    /// <summary>
    /// Adds MaxQuantity with no default; existing products read NULL.
    /// </summary>
    private void Upgrade7(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishProduct] add column [MaxQuantity] integer;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級6
    /// <summary>
    /// Pairs a localized amount with a currency code on both product and variant rows; the currency
    /// code column is an integer on both tables.
    /// </summary>
    private void Upgrade6(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      //当地运费和当地币种Code
      sb.AppendLine("alter table [WishProduct] add column [LocalizedShipping] double;");
      sb.AppendLine("alter table [WishProduct] add column [LocalizedCurrencyCode] integer;");

      //当地售价和当地币种Code
      sb.AppendLine("alter table [WishProductVariants] add column [LocalizedPrice] double;");
      sb.AppendLine("alter table [WishProductVariants] add column [LocalizedCurrencyCode] integer;");


      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級5
    /// <summary>
    /// Adds product-level ShippingCost, ShippingMaxTime and ShippingMinTime; step 1 already gives
    /// each variant columns of the same names.
    /// </summary>
    private void Upgrade5(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishProduct] add column [ShippingCost] double ;");
      sb.AppendLine("alter table [WishProduct] add column [ShippingMaxTime] integer;");
      sb.AppendLine("alter table [WishProduct] add column [ShippingMinTime] integer;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升级4
    /// <summary>
    /// Adds Shippings as text and a ShippingIsChange flag with no default.
    /// </summary>
    private void Upgrade4(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishProduct] add column [Shippings] text ;");
      sb.AppendLine("alter table [WishProduct] add column [ShippingIsChange] bool;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級3
    /// <summary>
    /// Adds to each variant the same six Declare* columns that WishOrder step 4 adds to orders.
    /// </summary>
    private void Upgrade3(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("alter table WishProductVariants add column [DeclarePrice] double;");
      sb.Append("alter table WishProductVariants add column [DeclareWeight] double;");
      sb.Append("alter table WishProductVariants add column [DeclareCost] double;");
      sb.Append("alter table WishProductVariants add column [DeclareTradeName] varchar(225) null;");
      sb.Append("alter table WishProductVariants add column [DeclareTradeNameCN] varchar(225) null;");
      sb.Append("alter table WishProductVariants add column [DeclareRemark] varchar(500) null;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級2
    /// <summary>
    /// Adds ReviewStatus, nullable, to the WishProduct table that step 1 recreated.
    /// </summary>
    private void Upgrade2(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishProduct] add column [ReviewStatus] varchar(20) null;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升級1
    /// <summary>
    /// Drops both product tables and recreates them, so every stored product and variant is lost.
    /// Both DROP statements fail if their table is absent. Variants carry ProductSeqID, but no
    /// foreign key is declared on it.
    /// </summary>
    private void Upgrade1(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("DROP TABLE WishProductVariants;");
      sb.AppendLine("DROP TABLE WishProduct;");

      // Later steps add columns to this definition, so the current shape is this list plus what
      // steps 2 through 10 add.
      sb.AppendLine("create table WishProduct(");
      sb.AppendLine("[SeqID] integer not null primary key autoincrement,");
      sb.AppendLine("[ProductID] varchar(50),");
      sb.AppendLine("[ShopSeqID] integer,");
      sb.AppendLine("[ShopName] varchar(100),");
      sb.AppendLine("[Name] varchar(400),");
      sb.AppendLine("[Description] varchar(4000),");
      sb.AppendLine("[ParentSku] varchar(300),");
      sb.AppendLine("[NumSold] integer,");
      sb.AppendLine("[NumSaves] integer,");
      sb.AppendLine("[Tags] varchar(2000),");
      sb.AppendLine("[Brand] varchar(200),");
      sb.AppendLine("[LandingPageUrl] varchar(500),");
      sb.AppendLine("[UPC] varchar(100),");
      sb.AppendLine("[IsUpdateMainImage] bool,");
      sb.AppendLine("[MainImage] varchar(300),");
      sb.AppendLine("[IsUpdateExtraImage] bool,");
      sb.AppendLine("[ExtraImage] varchar(5000),");
      sb.AppendLine("[ProductLocaStatus] varchar(20),");
      sb.AppendLine("[IsEnable] bool,");
      sb.AppendLine("[IsUpdateImage] bool,");
      sb.AppendLine("[LocaUpdateTime] datetime,");
      sb.AppendLine("[PrdocutErrorMessage] varchar(1000)");
      sb.AppendLine(");");

      // No foreign key or cascade is declared, so deleting a product row leaves its variant rows
      // in place.
      sb.AppendLine("create table WishProductVariants(");
      sb.AppendLine("[SeqID] integer not null primary key autoincrement,");
      sb.AppendLine("[ProductSeqID] integer,");
      sb.AppendLine("[VariantsID] varchar(100),");
      sb.AppendLine("[SKU] varchar(100),");
      sb.AppendLine("[Color] varchar(100),");
      sb.AppendLine("[Size] varchar(100),");
      sb.AppendLine("[Inventory] integer,");
      sb.AppendLine("[Price] double,");
      sb.AppendLine("[ShippingCost] double,");
      sb.AppendLine("[Msrp] double,");
      sb.AppendLine("[Enabled] bool,");
      sb.AppendLine("[ShippingMaxTime] integer,");
      sb.AppendLine("[ShippingMinTime] integer,");
      sb.AppendLine("[IsUpdateImage] bool,");
      sb.AppendLine("[IsUpdateVariants] bool,");
      sb.AppendLine("[MainImage] varchar(400),");
      sb.AppendLine("[VariantsErrorMessage] varchar(1000)");
      sb.AppendLine(");");

      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #endregion
  }
}
