CREATE TABLE [LOCAL_USER] (
  [USER_ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [USER_NAME] VARCHAR(50) NOT NULL,
  [USER_PASSWORD] VARCHAR(50),
  [LAST_SHOP_ID] INTEGER,
  [LAST_LOGIN_TIME] DATETIME);
CREATE TABLE [SHOP_SETTINGS] (
  [SHOP_ID] INTEGER NOT NULL PRIMARY KEY,
  [Value] TEXT);
CREATE TABLE [ADDRESSER] (
  [ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [ADDRESS] VARCHAR(500),
  [NAME] VARCHAR(100),
  [ZIP] VARCHAR(100),
  [TEL] VARCHAR(50),
  [MOBILE] VARCHAR(50),
  [IS_DEFAULT] BOOLEAN,
  [FAX] VARCHAR(20),
  [COUNTRY] VARCHAR(100),
  [PROVINCE] VARCHAR(100),
  [CITY] VARCHAR(100),
  [STREET] VARCHAR(1000),
  [EMAIL] VARCHAR(100),
  [TRADEMANAGEID] VARCHAR(200), [COMPANY] VARCHAR(100));
CREATE TABLE [Locations] (
  [LocationID] INTEGER NOT NULL PRIMARY KEY,
  [LocationName] VARCHAR(100) NOT NULL);
CREATE TABLE [SHOP_DBS] (
[SHOP_ID] INTEGER NOT NULL,
[DB_TYPE] INTEGER NOT NULL,
[DB_PATH] NVARCHAR(1000) NOT NULL,
[DB_PASSWORD] VARCHAR(100),
CONSTRAINT [PK_SHOP_DBS] PRIMARY KEY ([SHOP_ID], [DB_TYPE]));
CREATE TABLE [ONLINE_SHOP] (
[SHOP_ID] INTEGER NOT NULL PRIMARY KEY,
[SHOP_NAME] VARCHAR(100),
[SHOP_TYPE] TINYINT,
[SHOP_IDENTITY] varchar(100),
[SHOP_URL] VARCHAR(200),
[DefaultFromAddress] INTEGER, [IsDisplay] BOOLEAN, [Sort] INTEGER);
CREATE TABLE [USER_SHOP] (
[SHOP_ID] INTEGER NOT NULL,
[USER_ID] INTEGER NOT NULL,
[SHOP_RefreshToken] VARCHAR(2000),
[SHOP_AccessToken] VARCHAR(2000),
[Expired] bool,
CONSTRAINT [PK_USER_SHOP] PRIMARY KEY ([SHOP_ID], [USER_ID]));
CREATE TABLE [Countries] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
  [EnName] VARCHAR(100) NOT NULL,
  [CnName] VARCHAR(100) NOT NULL,
  [SmtCode] CHAR(5) NOT NULL,
  [EmsCode] CHAR(5) NOT NULL,
  [EmsNormalPartition] INTEGER,
  [EmsRegisteredPartition] INTEGER);
CREATE TABLE [MARK] (
  [ID] INTEGER NOT NULL PRIMARY KEY ON CONFLICT ROLLBACK AUTOINCREMENT, 
  [TITLE] VARCHAR(100) NOT NULL, 
  [SHORT_TITLE] VARCHAR(20) NOT NULL, 
  [ISSYSTEM] BOOLEAN NOT NULL, 
  [ISEXCEPTION] BOOLEAN NOT NULL, 
  [FORECOLOR] varchar(20), 
  [BACKGROUND] VARCHAR(20), 
  [SORT] INT, 
  [MARKTYPE] INT NOT NULL,
  UNIQUE (TITLE, MARKTYPE),
  UNIQUE (SHORT_TITLE, MARKTYPE));
CREATE TABLE [LocalConfiguration](
 [Key] varchar(50) not null primary key,
 [Value] varchar(1000) not null,
 [CreateTime] datetime not null
);
CREATE TABLE [LocalAccounts](
	[LocalId] integer not null primary key AUTOINCREMENT,
	[AccountName] varchar(50),
	[AccountPassword] varchar(50),
	[LastShopId] varchar(50),
	[LastLoginTime] datetime, [MemberId] integer, [AutomaticLogin] BOOLEAN);
CREATE TABLE [LocalShops](
	[LocalId] integer not null,
	[ShopId] integer not null,
	[ShopIdentity] varchar(100) not null,
	[ShopType] integer not null,
	[Nickname] varchar(100) not null,
	[RefreshToken] varchar(2000),
	[AccessToken] varhcar(2000),
	[IsDisplay] bit,
	[AddressId] integer,
	[Sort] integer,
	[ShopSetting] text, [IsFrequentlyShop] BOOLEAN default FALSE, [Authrized] BOOLEAN default FALSE, [StoreType] integer not null default 0, [WishLocalId] integer,
	constraint [PK_LocalShops] primary key ([LocalId], [ShopId]));
CREATE TABLE [LocalShopDBs] (
  [ShopId] integer not null, 
  [DBType] integer not null, 
  [DBPath] nvarchar(1000) not null, 
  [DBPassword] varchar(100), [DBVersion] integer not null default 0, 
  constraint [PK_SHOP_DBS] primary key ([ShopId], [DBType]));
CREATE TABLE [MarkRelate](
[LocalId] integer not null,
[MemberId] integer not null,
[OnlineId] integer not null
);
CREATE TABLE [Distributor]([LocalId] integer not null,[refresh_token] varchar(50) not null,[access_token] varchar(50) not null,[user_name] varchar(50));
CREATE TABLE [LookNoticeRecord](  [NoticeId] integer, [LookTime] datetime not null);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (1,'Afghanistan','阿富汗','AF','AF',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (2,'Aland Islands','奥兰群岛','ALA','ALA',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (3,'Albania','阿尔巴尼亚','AL','AL',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (4,'Alderney','奥尔德尼','GBA','GBA',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (5,'Algeria','阿尔及利亚','DZ','DZ',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (6,'American Samoa','东萨摩亚(美)','AS','AS',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (7,'Andorra','安道尔','AD','AD',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (8,'Angola','安哥拉','AO','AO',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (9,'Anguilla','安圭拉岛(英)','AI','AI',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (10,'Antigua and Barbuda','安提瓜和巴布达','AG','AG',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (11,'Argentina','阿根廷','AR','AR',5,7);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (12,'Armenia','亚美尼亚','AM','AM',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (13,'Aruba','阿鲁巴岛','AW','AW',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (14,'Ascension Island','阿森松岛(英)','ASC','ASC',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (15,'Australia','澳大利亚','AU','AU',25,25);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (16,'Austria','奥地利','AT','AT',2,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (17,'Azerbaijan','阿塞拜疆','AZ','AZ',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (18,'The Commonwealth of The Bahamas','巴哈马国','BS','BS',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (19,'Bahrain','巴林','BH','BH',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (20,'Bangladesh','孟加拉国','BD','BD',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (21,'Barbados','巴巴多斯','BB','BB',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (22,'Belarus','白俄罗斯','BY','BY',34,34);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (23,'Belgium','比利时','BE','BE',3,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (24,'Belize','伯利兹','BZ','BZ',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (25,'Benin','贝宁','BJ','BJ',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (26,'Bermuda','百慕大群岛(英)','BM','BM',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (27,'Bhutan','不丹','BT','BT',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (28,'Bolivia','玻利维亚','BO','BO',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (29,'Bosnia and Herzegovina','波斯尼亚和黑塞哥维那','BA','BA',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (30,'Botswana','博茨瓦纳','BW','BW',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (31,'Brazil','巴西','BR','BR',24,24);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (32,'Negara Brunei Darussalam','文莱','BN','BN',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (33,'Bulgaria','保加利亚','BG','BG',2,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (34,'Burkina Faso','布基纳法索','BF','BF',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (35,'Burundi','布隆迪','BI','BI',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (36,'Cambodia','柬埔寨','KH','KH',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (37,'Cameroon','喀麦隆','CM','CM',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (38,'Canada','加拿大','CA','CA',28,28);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (39,'Cape Verde','佛得角','CV','CV',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (40,'Cayman Islands','开曼群岛(英)','KY','KY',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (41,'Central African Republic','中非','CF','CF',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (42,'Chad','乍得','TD','TD',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (43,'Chile','智利','CL','CL',32,32);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (44,'Christmas Island','圣诞岛','CX','CX',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (45,'Cocos(Keeling) Islands','科科斯岛','CC','CC',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (46,'Colombia','哥伦比亚','CO','CO',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (47,'Comoros','科摩罗','KM','KM',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (48,'The Democratic Republic Of The Congo','刚果(金)','ZR','CD',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (49,'The Republic of Congo','刚果','CG','CG',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (50,'Cook Islands','库克群岛','CK','CK',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (51,'Costa Rica','哥斯达黎加','CR','CR',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (52,'Cote D''Ivoire','科特迪瓦','CI','CI',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (53,'Croatia','克罗地亚','HR','HR',8,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (54,'Cuba','古巴','CU','CU',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (55,'Cyprus','塞浦路斯','CY','CY',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (56,'Czech Republic','捷克','CZ','CZ',3,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (57,'Denmark','丹麦','DK','DK',3,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (58,'Djibouti','吉布提','DJ','DJ',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (59,'Dominica','多米尼加','DM','DO',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (60,'Dominican Republic','多米尼加共和国','DO','DO',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (61,'Timor-leste','东帝汶','TL','TL',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (62,'Ecuador','厄瓜多尔','EC','EC',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (63,'Egypt','埃及','EG','EG',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (64,'El Salvador','萨尔瓦多','SV','SV',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (65,'Equatorial Guinea','赤道几内亚','GQ','GQ',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (66,'Eritrea','厄立特里亚','ER','ER',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (67,'Estonia','爱沙尼亚','EE','EE',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (68,'Ethiopia','埃塞俄比亚','ET','ET',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (69,'Falkland Islands(Islas Malvinas)','福克兰群岛','FK','FK',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (70,'Faroe Islands','法罗群岛(丹)','FO','FO',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (71,'Fiji','斐','FJ','FJ',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (72,'Finland','芬兰','FI','FI',3,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (73,'France','法国','FR','FR',26,26);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (74,'French Guiana','法属圭亚那','GF','GF',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (75,'French Polynesia','法属波里尼西亚','PF','PF',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (76,'Gabon','加蓬','GA','GA',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (77,'Gambia','冈比亚','GM','GM',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (78,'Georgia','格鲁吉亚','GE','GE',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (79,'Germany','德国','DE','DE',31,31);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (80,'Ghana','加纳','GH','GH',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (81,'Gibraltar','直布罗陀(英)','GI','GI',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (82,'Greece','希腊','GR','GR',3,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (83,'Greenland','格陵兰岛','GL','GL',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (84,'Grenada','格林纳达','GD','GD',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (85,'Guadeloupe','瓜德罗普岛(法)','GP','GP',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (86,'Guam','关岛(美)','GU','GU',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (87,'Guatemala','危地马拉','GT','GT',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (88,'Guernsey','根西岛','GGY','GGY',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (89,'Guinea','几内亚','GN','GN',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (90,'Guinea-Bissau','几内亚比绍','GW','GW',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (91,'Guyana','圭亚那','GY','GY',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (92,'Haiti','海地','HT','HT',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (93,'Honduras','洪都拉斯','HN','HN',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (94,'Hong Kong,China','中国香港','HK','HK',0,0);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (95,'Hungary','匈牙利','HU','HU',8,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (96,'Iceland','冰岛','IS','MS',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (97,'India','印度','IN','IN',2,2);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (98,'Indonesia','印度尼西亚','ID','ID',2,2);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (99,'Islamic Republic of Iran','伊朗','IR','IR',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (100,'Iraq','伊拉克','IQ','IQ',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (101,'Ireland','爱尔兰','IE','IE',3,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (102,'Israel','以色列','IL','IL',29,29);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (103,'Italy','意大利','IT','IT',30,30);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (104,'Jamaica','牙买加','JM','JM',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (105,'Japan','日本','JP','JP',1,1);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (106,'Jersey','新泽西州','JEY','JEY',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (107,'Jordan','约旦','JO','JO',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (108,'Kazakhstan','哈萨克斯坦','KZ','KZ',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (109,'Kenya','肯尼亚','KE','KE',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (110,'Kiribati','基里巴斯','KI','KI',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (111,'Kuwait','科威特','KW','KW',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (112,'Kyrgyzstan','吉尔吉斯斯坦','KG','KG',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (113,'Lao People''s Democratic Republic','老挝','LA','LA',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (114,'Latvia','拉脱维亚','LV','LV',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (115,'Lebanon','黎巴嫩','LB','LB',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (116,'Lesotho','莱索托','LS','LS',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (117,'Liberia','利比里亚','LR','LR',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (118,'Libya','利比亚','LY','LY',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (119,'Liechtenstein','列支敦士登','LI','LI',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (120,'Lithuania','立陶宛','LT','LT',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (121,'Luxembourg','卢森堡','LU','LU',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (122,'Macau,China','中国澳门','MO','MO',0,0);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (123,'Macedonia','马其顿','MK','MK',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (124,'Madagascar','马达加斯加','MG','MG',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (125,'Malawi','马拉维','MW','MW',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (126,'Malaysia','马来西亚','MY','MY',2,2);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (127,'Maldives','马尔代夫','MV','MV',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (128,'Mali','马里','ML','ML',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (129,'Malta','马耳他','MT','MT',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (130,'The Republic of Marshall Islands','马绍尔群岛','MH','MH',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (131,'Martinique','马提尼克(法)','MQ','MQ',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (132,'Mauritania','毛里塔尼亚','MR','MR',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (133,'Mauritius','毛里求斯','MU','MU',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (134,'Mayotte','马约特岛','YT','YT',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (135,'Mexico','墨西哥','MX','MX',39,39);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (136,'Micronesia','密克罗尼西亚(美)','FM','FM',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (137,'Republic of Moldova','摩尔多瓦','MD','MD',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (138,'Monaco','摩纳哥','MC','MC',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (139,'Mongolia','蒙古','MN','MN',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (140,'Montenegro','黑山','MNE','ME',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (141,'Montserrat','蒙特塞拉特岛(英)','MS','MS',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (142,'Morocco','摩洛哥','MA','MA',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (143,'Mozambique','莫桑比克','MZ','MZ',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (144,'Myanmar','缅甸','MM','MM',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (145,'Namibia','纳米比亚','NA','NA',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (146,'Nauru','瑙鲁','NR','NR',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (147,'Nepal','尼泊尔','NP','NP',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (148,'Netherlands','荷兰','NL','NL',36,36);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (149,'Netherlands Antilles','荷属安的列斯群岛','AN','AN',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (150,'New Caledonia','新喀里多尼亚群岛(法)','NC','DF',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (151,'New Zealand','新西兰','NZ','NZ',4,4);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (152,'Nicaragua','尼加拉瓜','NI','NI',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (153,'Niger','尼日尔','NE','NE',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (154,'Nigeria','尼日利亚','NG','NG',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (155,'Niue','纽埃岛(新)','NU','NU',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (156,'Norfolk Island','诺福克岛(澳)','NF','NF',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (157,'North Korea','朝鲜','KP','KP',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (158,'Northern Mariana Islands','马里亚纳群岛','MP','MP',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (159,'Norway','挪威','NO','NO',35,35);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (160,'Oman','阿曼','OM','OM',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (161,'Other Country','其他国家','Other','Other',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (162,'Pakistan','巴基斯坦','PK','PK',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (163,'Palau','帕劳(美)','PW','PW',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (164,'Palestine','巴勒斯坦','PS','PS',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (165,'Panama','巴拿马','PA','PA',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (166,'Papua New Guinea','巴布亚新几内亚','PG','PG',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (167,'Paraguay','巴拉圭','PY','PY',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (168,'Peru','秘鲁','PE','PE',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (169,'Philippines','菲律宾','PH','PH',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (170,'Poland','波兰','PL','PL',40,40);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (171,'Portugal','葡萄牙','PT','PT',3,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (172,'Puerto Rico','波多黎各(美)','PR','PR',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (173,'Qatar','卡塔尔','QA','QA',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (174,'Reunion','留尼汪岛','RE','RE',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (175,'Romania','罗马尼亚','RO','RO',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (176,'Russian Federation','俄罗斯','RU','RU',21,21);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (177,'Rwanda','卢旺达','RW','RW',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (178,'Saint Barthelemy','圣巴泰勒米岛','BLM','BLM',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (179,'Saint Kitts and Nevis','圣克里斯托弗和尼维斯','KN','KN',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (180,'Saint Lucia','圣卢西亚','LC','LC',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (181,'Saint Martin','圣马丁','MAF','MAF',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (182,'Saint Vincent and the Grenadines','圣文森特岛(英)','VC','PM',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (183,'Samoa','西萨摩亚','WS','WS',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (184,'San Marino','圣马力诺','SM','SM',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (185,'Sao Tome and Principe','圣多美和普林西比','ST','ST',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (186,'Saudi Arabia','沙特阿拉伯','SA','SA',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (187,'Scotland','苏格兰','SCT','SCT',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (188,'Senegal','塞内加尔','SN','SN',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (189,'Serbia','塞尔维亚','SRB','RS',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (190,'Seychelles','塞舌尔','SC','SC',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (191,'Sierra Leone','塞拉利昂','SL','SL',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (192,'Singapore','新加坡','SG','SG',2,2);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (193,'Slovakia','斯洛伐克','SK','SK',2,3);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (194,'Slovenia','斯洛文尼亚','SI','SI',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (195,'Solomon Islands','所罗门群岛','SB','SB',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (196,'Somalia','索马里','SO','SO',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (197,'South Africa','南非','ZA','ZA',5,6);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (198,'South Georgia and The South Sandwich Islands','南乔治亚与南桑威奇群岛','SGS','SGS',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (199,'South Korea','韩国','KR','KR',2,2);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (200,'South Sudan','苏丹南部','SS','SS',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (201,'Spain','西班牙','ES','ES',27,27);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (202,'Sri Lanka','斯里兰卡','LK','LK',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (203,'Saint Pierre and Miquelon','圣皮埃尔岛及密克隆岛','PM','PM',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (204,'Sudan','苏丹','SD','SD',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (205,'Suriname','苏里南','SR','SR',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (206,'Swaziland','斯威士兰','SZ','SZ',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (207,'Sweden','瑞典','SE','SE',33,33);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (208,'Switzerland','瑞士','CH','CH',38,38);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (209,'Syrian Arab Republic','叙利亚','SY','SY',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (210,'Taiwan,China','中国台湾','TW','TW',0,0);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (211,'Tajikistan','塔吉克斯坦','TJ','TJ',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (212,'United Republic of Tanzania','坦桑尼亚','TZ','TZ',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (213,'Thailand','泰国','TH','TH',2,2);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (214,'Timor-Leste','东帝汶','TLS','TLS',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (215,'Togo','多哥','TG','TG',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (216,'Tonga','汤加','TO','TO',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (217,'Trinidad and Tobago','特立尼达和多巴哥','TT','TT',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (218,'Tunisia','突尼斯','TN','TN',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (219,'Turkey','土耳其','TR','TR',4,4);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (220,'Turkmenistan','土库曼斯坦','TM','TM',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (221,'Turks and Caicos Islands','特克斯和凯科斯群岛(英)','TC','TC',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (222,'Tuvalu','图瓦卢','TV','TV',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (223,'Uganda','乌干达','UG','UG',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (224,'Ukraine','乌克兰','UA','UA',37,37);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (225,'United Arab Emirates','阿拉伯联合酋长国','AE','AE',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (226,'United Kingdom','英国','UK','GB',23,23);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (227,'United States','美国','US','US',22,22);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (228,'Uruguay','乌拉圭','UY','UY',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (229,'Uzbekistan','乌兹别克斯坦','UZ','UZ',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (230,'Vanuatu','瓦努阿图','VU','VU',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (231,'The Vatican City State','梵蒂冈','VA','VA',5,9);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (232,'Venezuela','委内瑞拉','VE','VE',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (233,'Vietnam','越南','VN','VN',4,5);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (234,'British Virgin Islands','维尔京群岛(英)','VG','VG',6,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (235,'U.S.Virgin Islands','维尔京群岛(美)','VI','VI',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (236,'Wallis And Futuna','瓦里斯和富士那群岛(法)','WF','WF',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (237,'Yemen','也门','YE','YE',5,8);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (238,'Yugoslavia','南斯拉夫','YU','YU',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (239,'Zambia','赞比亚','ZM','ZM',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (240,'Zanzibar','桑给巴尔','EAZ','EAZ',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (241,'Zimbabwe','津巴布韦','ZW','ZW',5,10);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (242,'Antarctica','南极洲','AQ','AQ',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (243,'Bouvet Island','布韦岛','BV','BV',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (244,'China','中国','CN','CN',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (245,'Western Sahara','西撒哈拉','EH','EH',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (246,'France, Metropolitan','法属美特罗波利坦','FX','FX',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (247,'Territory of Heard Island and McDonald Islands','赫德岛和麦克唐纳群岛','HM','HM',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (248,'Isle of Man','马恩岛','IM','IM',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (249,'British Indian Ocean Territory','英属印度洋领地','IO','IO',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (250,'Kosovo','科索沃','KS','KS',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (251,'Pitcairn Islands','皮特凯恩群岛','PN','PN',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (252,'Saint Helena','圣赫勒拿','SH','SH',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (253,'Svalbard and Jan Mayen','斯瓦尔巴群岛(挪)','SJ','SJ',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (254,'French Southern Territories','法属南部和南极领地','TF','TF',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (255,'Tokelau','托克劳群岛(新)','TK','TK',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (256,'United States Minor Outlying Islands','美国本土外小岛屿','UM','UM',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (257,'Canary Islands','加那利群岛','IC','IC',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (258,'Curacao','库拉索','CW','CW',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (259,'Caribbean Netherlands','加勒比荷兰','BQ','BQ',NULL,NULL);
insert into [Countries] ([Id],[EnName],[CnName],[SmtCode],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition]) values (260,'Sint Maarten (Netherlands)','圣马丁(荷)','SX','SX',NULL,NULL);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (1,'地址异常','地',1,1,'#FFFFFF','#E1380F',110,1);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (2,'缺货待发','缺',1,1,'#FFFFFF','#E1380F',120,1);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (3,'买家留言不符','留',1,1,'#FFFFFF','#E1380F',130,1);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (4,'纠纷中','纠',1,1,'#FFFFFF','#E1380F',140,1);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (5,'买家申请退货','退',1,1,'#FFFFFF','#E1380F',150,1);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (6,'冻结中','冻',1,1,'#FFFFFF','#E1380F',160,1);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (97,'采购预报失败','采E',1,0,'#FFFFFF','#E1380F',170,0);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (98,'出库失败','出E',1,0,'#FFFFFF','#E1380F',160,0);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (99,'采购预报','采',1,0,'#FFFFFF','#388CC7',150,0);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (100,'出库（扣库存）','出',1,0,'#FFFFFF','#388CC7',140,0);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (101,'已核对','核',1,0,'#FFFFFF','#388CC7',110,1);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (102,'已打印地址标签','标',1,0,'#FFFFFF','#388CC7',120,1);
insert into [MARK] ([ID],[TITLE],[SHORT_TITLE],[ISSYSTEM],[ISEXCEPTION],[FORECOLOR],[BACKGROUND],[SORT],[MARKTYPE]) values (103,'已打印拣货单','拣',1,0,'#FFFFFF','#388CC7',130,1);
