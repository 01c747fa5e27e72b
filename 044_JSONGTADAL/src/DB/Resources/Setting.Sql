CREATE TABLE [DeclareSetter] (
  [DecalreReadWay] INTEGER,
  [TradeName] VARCHAR(200),
  [TradeNameCN] VARCHAR(200),
  [DeclareValuePer] DECIMAL,
  [DeclareWeightPer] DECIMAL,
  [MaxProductNumber] INTEGER,
  [MaxDeclareValue] DECIMAL,
  [MaxDeclareWeight] DECIMAL, ShopInfos VARCHAR(1000), DecalreEUWay integer);
CREATE TABLE LogisticsAccount(
[SeqID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,
[LogisticsCompany] integer NOT NULL,
[AccountId] varchar(100) NOT NULL,
[AccountPassword] varchar(200) NOT NULL,
[IsDefault] bool,
[Extend1] varchar(100),
[Extend2] varchar(100),
[Extend3] varchar(100),
[Extend4] varchar(100),
[Extend5] varchar(100)
);
CREATE TABLE GtaSetting(
[SettingKey] integer NOT NULL PRIMARY KEY,
[Content] nvarchar(500) NOT NULL
);
CREATE TABLE OrderRules(
[OrderRulesID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,
[Name] varchar(100),
[State] integer,
[Priority] integer,
[ConditionsID]  varchar(100),
[Products] text,
[Tags] text,
[Notes] text,
[CreateTime] datetime
);
CREATE TABLE EstimateTemplate(
[SeqID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,
[Name] varchar(128),
[Content] nvarchar(512) NOT NULL
);
CREATE TABLE EUVTATax(
[EUVTATaxID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,
ShopID integer,
EUVTATaxType integer,
Tax varchar(1024)
);
