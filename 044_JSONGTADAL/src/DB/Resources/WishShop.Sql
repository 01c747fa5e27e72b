CREATE TABLE [WishShop] (
  [ShopSeqID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [ShopName] VARCHAR(200),
  [ShopToken] VARCHAR(2000),
  [UpdateTime] DATETIME,
  [OrderLastTime] DATETIME,
  [IsEnable] VARCHAR(500), [LoginMemberId] INTEGER, [Currency] varchar(20));
