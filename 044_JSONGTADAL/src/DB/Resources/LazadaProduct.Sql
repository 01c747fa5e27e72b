CREATE TABLE [LazadaProductInfo] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [Mark] VARCHAR(500), [ImageURLs] double, [MaxPrice] double, [MinPrice] double, ThumbnailUrl varchar(500), PubLishTime DateTime, [ErrorImages] text, [PromotionLongImage] varchar(512), [PromotionSquareImage] varchar(512), [CascadeDatas] text, [Variations] text);
