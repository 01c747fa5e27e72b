CREATE TABLE [CommonSkuProperty] (
  [PropertyId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [PropertyName] VARCHAR(200),
  [PropertyCnName] VARCHAR(200),
  [OtherName] VARCHAR(500),
  [IsSystem] VARCHAR(500));
CREATE TABLE [CommonSkuPropertyValue] (
  [PropertyId] INTEGER NOT NULL,
  [PropertyValue] VARCHAR(500),
  [PropertyCnValue] VARCHAR(500),
  [OtherValue] VARCHAR(500),
  [IsSelect] VARCHAR(500));
