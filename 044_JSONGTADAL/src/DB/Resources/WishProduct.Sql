CREATE TABLE WishProduct(
[SeqID] integer not null primary key autoincrement,
[ProductID] varchar(50),
[ShopSeqID] integer,
[ShopName] varchar(100),
[Name] varchar(400),
[Description] varchar(4000),
[ParentSku] varchar(300),
[NumSold] integer,
[NumSaves] integer,
[Tags] varchar(2000),
[Brand] varchar(200),
[LandingPageUrl] varchar(500),
[UPC] varchar(100),
[IsUpdateMainImage] bool,
[MainImage] varchar(300),
[IsUpdateExtraImage] bool,
[ExtraImage] varchar(5000),
[ProductLocaStatus] varchar(20),
[IsEnable] bool,
[IsUpdateImage] bool,
[LocaUpdateTime] datetime,
[PrdocutErrorMessage] varchar(1000)
, [ReviewStatus] varchar(20) null, [Shippings] text, [ShippingIsChange] bool, [ShippingCost] double, [ShippingMaxTime] integer, [ShippingMinTime] integer, [LocalizedShipping] double, [LocalizedCurrencyCode] integer, [MaxQuantity] integer, [IsShowShipping] bool default false, [Category] varchar(100), [Unit] varchar(100), [IsEnabledUnit] bool, [ReferenceValue] integer, [IsPromoted] bool, [VideoUrl] text, [Condition] varchar(20), [DefaultShippingPrices] text, [Msrp] double, [FirstMileShippingRes] text, [WarehouseToShippings] text, [Currency]  varchar(20), [ProductIdentity]  varchar(100), [CategoryId] integer, [CategoryName] varchar(256), [Attributes] text);
CREATE TABLE WishProductVariants(
[SeqID] integer not null primary key autoincrement,
[ProductSeqID] integer,
[VariantsID] varchar(100),
[SKU] varchar(100),
[Color] varchar(100),
[Size] varchar(100),
[Inventory] integer,
[Price] double,
[ShippingCost] double,
[Msrp] double,
[Enabled] bool,
[ShippingMaxTime] integer,
[ShippingMinTime] integer,
[IsUpdateImage] bool,
[IsUpdateVariants] bool,
[MainImage] varchar(400),
[VariantsErrorMessage] varchar(1000)
, [DeclarePrice] double, [DeclareWeight] double, [DeclareCost] double, [DeclareTradeName] varchar(225) null, [DeclareTradeNameCN] varchar(225) null, [DeclareRemark] varchar(500) null, [LocalizedPrice] double, [LocalizedCurrencyCode] integer, [QuantityValue] double, [Cost] double, [Inventories] text, [LogisticsDetails] text, [GTIN] varchar(50));
CREATE TABLE LogisticsDetailsTemplates(
[SeqID] integer not null primary key autoincrement, 
[TemplateName] varchar(25), 
CustomsDeclaredValue double,
CustomsHsCode varchar(25),
OriginCountry varchar(125),
RestrictedFlags varchar(125),
Pieces integer,
[Height] double,
[Length] double,
[Weight] double,
[Width] double
);
CREATE TABLE ProductCategorys
(
CategoryId integer not null primary key,
ParentId integer,
CategroyName varchar(256),
IsLeaf bool
);
