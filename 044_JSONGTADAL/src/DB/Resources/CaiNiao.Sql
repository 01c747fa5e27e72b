CREATE TABLE [CaiNiaoAccount] (
  [CnAccount] VARCHAR(200) NOT NULL PRIMARY KEY,
  [GrantBy] VARCHAR(200),
  [ApiId] VARCHAR(200),
  [ExpireDate] DATETIME,
  [AccessToken] VARCHAR(2000));
