CREATE TABLE [LazadaAttributeMapping] (
  [CateId] INTEGER NOT NULL,
  [SourceAttrName] VARCHAR(500) NOT NULL,
  [SourceAttrValue] VARCHAR(500) NOT NULL,
  [TargetAttrId] INTEGER,
  [TargetAttrValue] VARCHAR(500), [UpdateTime] datetime,
  PRIMARY KEY ([CateId], [SourceAttrName], [SourceAttrValue]));
