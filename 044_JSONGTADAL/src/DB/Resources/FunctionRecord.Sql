-- 功能使用次数：每个功能（枚举类型全名 + 值）一行
CREATE TABLE FunctionRecord (
    FunctionType TEXT NOT NULL,
    FunctionId INTEGER NOT NULL,
    Count INTEGER NOT NULL DEFAULT 0,
    LastTime DATETIME,
    PRIMARY KEY (FunctionType, FunctionId)
);
