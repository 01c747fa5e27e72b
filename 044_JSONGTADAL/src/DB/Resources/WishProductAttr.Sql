CREATE TABLE ProductAttrTemplate(
[SeqID] integer not null primary key autoincrement,
[TemplateName] varchar(128),
[AttrContext] text
);
