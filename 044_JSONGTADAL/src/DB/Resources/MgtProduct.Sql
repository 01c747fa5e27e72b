CREATE TABLE [MgtProduct] (
  [SeqId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [ProductId] INTEGER,
  [Sku] VARCHAR(200),
  [Name] VARCHAR(500),
  [Image] VARCHAR(1000),
  [ProductType] INTEGER,
  [LocalStatus] INTEGER,
  [ErrorMessage] VARCHAR(2000),
  [Description] TEXT,
  [ShortDescription] TEXT,
  [Weight] DECIMAL,
  [Status] INTEGER,
  [UriKey] VARCHAR(500),
  [Visibility] INTEGER,
  [Price] DECIMAL,
  [SpecialPrice] DECIMAL,
  [SpecialFromDate] DATETIME,
  [SpecialToDate] DATETIME,
  [TaxClassId] INTEGER,
  [MetaTitle] VARCHAR(500),
  [MetaKeyword] VARCHAR(1000),
  [MetaDescription] VARCHAR(2000),
  [Quantity] INTEGER,
  [Stock] INTEGER,
  [WebsiteIds] VARCHAR(500),
  [CategoryIds] VARCHAR(1000),
  [Relateds] VARCHAR(1000),
  [UpSells] VARCHAR(1000),
  [CrossSells] VARCHAR(1000));
CREATE TABLE [MgtProductSource] (
  [SeqId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [ProductSeqId] INTEGER,
  [Title] VARCHAR(500),
  [Uri] VARCHAR(1000),
  [Remark] VARCHAR(2000));
CREATE TABLE [MgtProductTierPrice] (
  [SeqId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [ProductSeqId] INTEGER,
  [Quantity] DECIMAL,
  [Price] DECIMAL,
  [CustomerGroup] INTEGER);
CREATE TABLE [MgtProductGroupPrice] (
  [SeqId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [ProductSeqId] INTEGER,
  [Price] DECIMAL,
  [CustomerGroup] INTEGER);
CREATE TABLE [MgtProductAttributeMedia] (
  [SeqId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [ProductSeqId] INTEGER,
  [File] VARCHAR(1000),
  [Uri] VARCHAR(1000),
  [Title] VARCHAR(500),
  [IsExclude] BOOLEAN,
  [IsRemove] BOOLEAN,
  [Types] VARCHAR(200));
CREATE TABLE [MgtProductOption] (
  [SeqId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [ProductSeqId] INTEGER,
  [OptionId] INTEGER,
  [Title] VARCHAR(500),
  [Type] INTEGER,
  [IsRequire] BOOLEAN);
CREATE TABLE [MgtProductOptionField] (
  [SeqId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [OptionSeqId] INTEGER,
  [Title] VARCHAR(500),
  [Price] DECIMAL,
  [PriceType] INTEGER,
  [Sku] VARCHAR(200),
  [MaxCharacters] INTEGER,
  [SortOrder] INTEGER,
  [FileExtension] VARCHAR(200),
  [ImageSizeX] INTEGER,
  [ImageSizeY] INTEGER,
  [ValueId] INTEGER);
CREATE TABLE [MgtCategory] (
  [CategoryId] INTEGER NOT NULL PRIMARY KEY,
  [ParentId] INTEGER,
  [IsActive] BOOLEAN,
  [Name] VARCHAR(200),
  [Postion] INTEGER,
  [Level] INTEGER);
CREATE TABLE [MgtWebsite] (
  [WebsiteId] INTEGER NOT NULL PRIMARY KEY,
  [Name] VARCHAR(200));
CREATE TABLE [MgtStore] (
  [StoreId] INTEGER NOT NULL PRIMARY KEY,
  [WebsiteId] INTEGER,
  [Code] VARCHAR(200),
  [GroupId] INTEGER,
  [Name] VARCHAR(200),
  [SortOrder] INTEGER,
  [IsActive] BOOLEAN);
