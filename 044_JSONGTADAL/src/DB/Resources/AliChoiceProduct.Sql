CREATE TABLE [Product] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [Diagnosis] text);
CREATE TABLE [ProductSku] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [PackagWeight] DOUBLE, [PackageLength] DOUBLE, [PackageWidth] DOUBLE, [PackageHeight] DOUBLE);
