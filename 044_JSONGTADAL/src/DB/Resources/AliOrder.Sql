CREATE TABLE [ALI_ORDER_INFO] (
  [ORDER_ID] INTEGER NOT NULL PRIMARY KEY,
  [ORDER_DATE_BEGIN] DATETIME, [MsgCount] integer, [MsgReadCount] integer, [IssueStatus] tinyint, [IsException] boolean, [SellerOperatorId] varchar(253), [SellerOperator] varchar(253), [OrderGmtReceived] datetime, [OrderReceivedStatus] varchar(300), [GmtTradeEnd] datetime, [IssueCount] INTEGER, [IssueAmount] decimal(18,2), [PayCount] INTEGER, [TotalCount] INTEGER, [TotalAmount] decimal(18,2), [BuyerPayAmount] decimal(18,2), [EstimateFreight] decimal(9,2), [CurrencyCode] VARCHAR(50), [GmtModified] datetime, [Mome] nvarchar(2000), [IsCod] boolean, [DutyCpf] VARCHAR(100), [Symbol] varchar(10), [TaxAmount] decimal(9,2), [NoTaxAmount] decimal(9,2), [Oaid] varchar(500), [EuVat] decimal(9,2), [NewOrderOnlineStatus] INTEGER);
CREATE TABLE [ALI_BUYER_PERSONINFO] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [MsgCount] integer, [MsgReadCount] integer, [GroupId] integer, [AccountLevel] varchar(63), [BlackListCount] integer);
CREATE TABLE [ALI_ORDER_PACKET] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [WEIGHT]  DOUBLE, [FREIGHT]  DOUBLE, [PostAccountId] VARCHAR(50) NULL, [PostAccountName] VARCHAR(200) NULL, [PostAccountAddress] VARCHAR(500) NULL, [ReturnPostOffice] VARCHAR(200) NULL, [DeclareValue] DOUBLE, [GmtReceived] datetime, [DeliveryCount] INTEGER, [LogisticsCompany] INTEGER, [LogisticsChannel] varchar(178), [LogisticsClientAccountId] INTEGER, [DRPError] VARCHAR(500), [PreferredChannel] VARCHAR(255), [EstimateFreight] decimal(9,2), [DomesticTrackingNo] VARCHAR(50), [DomesticLogisticsCompanyId] INTEGER, [DomesticLogisticsCompany] VARCHAR(50), [IsRefund] INTEGER, [IsPickup] Boolean, [IsContainsBattery] Boolean, [IsAneroidMarkup] Boolean, [IsOnlyBattery] Boolean, [SenderAddress] INTEGER, [PickUpAddress] INTEGER, [RefundAddress] INTEGER, [IsBreakable] boolean, [LOGISTICS_ONLINEDELIVERYTIME] DATETIME, [LogisticsJson] VARCHAR(1000), [SendGoodsOperator] INTEGER, [FreightCurrency] VARCHAR(20), [OldTrackingNumber] VARCHAR(100), [IsReceipt] boolean, [IsInsure] bool, [InsuranceValue] DOUBLE, [LogisticsCarrier] varchar(256), [TrackingExpirationTime] datetime, [ContainsSpecialGoods] bool, [ActualCarrier] varchar(256));
CREATE TABLE [ALI_ORDER_PRODUCT] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [IsCustomOrderPro] BOOLEAN, [ChildId] INTEGER, [SellerOperator] varchar(63), [UnitWeight] decimal(9,2), [CategoryId] INTEGER, [PackageWidth] INTEGER, [PackageLength] INTEGER, [PackageHeight] INTEGER, [ENDeclareName] VARCHAR(50), [CHDeclareName] VARCHAR(50), [UnitCost] decimal(9,2), [DeclaredWeight] decimal(9,2), [DeclaredValue] decimal(9,2), [DeclareJson] text, [SendGoodsOperator] tinyint, [TAGS] VARCHAR(50), [AfflicateFeeRate] VARCHAR(150), [IsBattery] bool, [IsLiquid] bool, [IsPureBattery] bool, [IsBreakable] bool, [ContainsSpecialGoods] bool, [AlreadyTaxed] tinyint, [OrderSortId] integer, [OldProductId] integer);
CREATE TABLE [ALI_PACKET_PRODUCT] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [IsSubmitSuccess] boolean);
CREATE TABLE [AliBuyerGroup](
[GroupId] integer NOT NULL PRIMARY KEY AUTOINCREMENT,
[GroupName] varchar(64) not null,
[GroupDesc] varchar(500)
, [CountryCodes] VARCHAR(500), [IsAutoGroup] boolean);
CREATE TABLE [AliOnlineDelivery] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [PackerId] INTEGER NOT NULL,
  [Seller] VARCHAR(50),
  [SellerPhone] VARCHAR(100),
  [IntlTrackingNumber] VARCHAR(50),
  [IntlShippingWayId] VARCHAR(100),
  [IntlShippingWayName] VARCHAR(100),
  [IntlWarehouse] VARCHAR(200),
  [InlandTrackingNumber] VARCHAR(50),
  [InlandShippingWay] VARCHAR(100),
  [HasBattery] BIT NOT NULL,
  [CreateTime] DATETIME NOT NULL);
CREATE TABLE [AliOnlineDelivery2] (
  [PackerId] INTEGER NOT NULL PRIMARY KEY,
  [WarehouseOrderId] INTEGER,
  [Seller] VARCHAR(50),
  [SellerPhone] VARCHAR(100),
  [IntlTrackingNumber] VARCHAR(50),
  [IntlShippingWayId] VARCHAR(100),
  [IntlShippingWayName] VARCHAR(100),
  [IntlWarehouse] VARCHAR(200),
  [InlandTrackingNumber] VARCHAR(50),
  [InlandShippingWay] VARCHAR(100),
  [HasBattery] BIT NOT NULL,
  [CreateTime] DATETIME NOT NULL, [DeclareDetails] TEXT, [ChannelCode] varchar(63), [LPNumber] varchar(63), [LogisticsFee] double, [TradeOrderId] bigint, [PrintPresorting] BOOLEAN, [PresortingCode] VARCHAR(100), [ZoningCode] varchar(20), [HasAneroidMarkup] BIT, [IsPickup] BOOLEAN, [IsRefund] tinyint, [SendAddressId] INTEGER, [PickAddressId] INTEGER, [RefundAddressId] INTEGER, [FreightCurrency] VARCHAR(20), [PickupType] integer);
CREATE TABLE [ALI_ORDER_Archive](
[MERGEFLAG] boolean,[OWNID] INTEGER, 
[OrderId] integer NOT NULL PRIMARY KEY,
[CountryCode] varchar(50),
[BuyerPersonName] varchar(200),[CreateTime] datetime not null, [PayAmount] DOUBLE, [CurrencyCode] varchar(50), [OrderBeginDate] DATETIME, [OrderPayTime] DATETIME, [TrackingNumber] VARCHAR(100));
CREATE TABLE AliOrderDeleteRecord(
[OrderId] integet not null primary key
);
CREATE TABLE AliPackageTrackRecord(
[PackageId] INTEGER not null PRIMARY KEY,
[PackageCode] varchar(100),
[TrackingNumber] varchar(100),
[LogisticsService] varchar(100),
[SendType] vatchar(20),
[UpdateTime] datetime
);
CREATE TABLE AliSubmitRecord(
[ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
[PackageID] INTEGER,
[OrderID] INTEGER,
[WarehouseOrderId] INTEGER,
[TrackingNumber] varchar(50),
[CreateDatetime] datetime,
[DataJson] text
);
CREATE TABLE AliOperatingRecord (
[ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
[OrderID]  integer,
[OperatingDatetime] datetime,
[OperatingFunction] integer,
[OperationDetails] text
);
