CREATE TABLE [VideoInfo] (
  [VideoID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [ShopId] INTEGER,
  [VideoUrl] VARCHAR(1000),
  [ThumbnailUrl] VARCHAR(1000),
  [VideoUploadId] VARCHAR(200),
  [VideoSize] DOUBLE);
