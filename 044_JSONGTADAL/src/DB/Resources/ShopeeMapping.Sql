CREATE TABLE [shopeeAttributeMapping] (
  [ProductCategoryId] INTEGER NOT NULL,
  [SourceAttrName] VARCHAR(1000) NOT NULL,
  [SourceAttrValue] VARCHAR(1000) NOT NULL,
  [TargetAttrId] INTEGER,
  [TargetAttrValue] TEXT,
  [CountrySite] VARCHAR(1000) NOT NULL, [UpdateTime] datetime,
  CONSTRAINT [PK_shopeeAttributeMapping] PRIMARY KEY (ProductCategoryId,SourceAttrName,SourceAttrValue,CountrySite));
