-- InfoCenter configuration tables on MariaDB (run with --sql-mode=MSSQL, loaded into database dbo).

CREATE TABLE [IC_Templates] (
    [Name] VARCHAR(255) NOT NULL,
    [IsStandard] TINYINT(1) NOT NULL DEFAULT 0,
    [IsDisabled] TINYINT(1) NOT NULL DEFAULT 0,
    [ForceLoad] TINYINT(1) NOT NULL DEFAULT 0,
    [Text] VARCHAR(255) NULL,
    [Description] TEXT NULL,
    [Theme] VARCHAR(255) NULL,
    [Template] LONGTEXT NULL,
    [Station] VARCHAR(255) NULL,
    [UserOrGroup] VARCHAR(255) NULL,
    [DeviceType] VARCHAR(255) NULL,
    [Version] VARCHAR(50) NULL,
    [CreateUser] VARCHAR(255) NULL,
    [ModifyUser] VARCHAR(255) NULL,
    [CreateTimeStamp] DATETIME NULL,
    [ModifyTimeStamp] DATETIME NULL
);

CREATE TABLE [IC_Actions] (
    [Name] VARCHAR(255) NOT NULL,
    [IsStandard] TINYINT(1) NOT NULL DEFAULT 0,
    [IsDisabled] TINYINT(1) NOT NULL DEFAULT 0,
    [GroupName] VARCHAR(255) NULL,
    [ButtonText] VARCHAR(255) NULL,
    [Title] VARCHAR(255) NULL,
    [Prio] INT NOT NULL DEFAULT 0,
    [ActionType] VARCHAR(255) NULL,
    [Description] TEXT NULL,
    [Properties] LONGTEXT NULL,
    [DragAndDropFields] TEXT NULL,
    [DragAndDropInitialValues] TEXT NULL,
    [HelpActionName] VARCHAR(255) NULL,
    [Station] VARCHAR(255) NULL,
    [UserOrGroup] VARCHAR(255) NULL,
    [DeviceType] VARCHAR(255) NULL,
    [Version] VARCHAR(50) NULL
);

CREATE TABLE [IC_SubActions] (
    [Name] VARCHAR(255) NOT NULL,
    [IsStandard] TINYINT(1) NOT NULL DEFAULT 0,
    [IsDisabled] TINYINT(1) NOT NULL DEFAULT 0,
    [Prio] INT NOT NULL DEFAULT 0,
    [SubActionType] VARCHAR(255) NULL,
    [Title] VARCHAR(255) NULL,
    [Description] TEXT NULL,
    [Properties] LONGTEXT NULL,
    [ActionName] VARCHAR(255) NOT NULL,
    [Station] VARCHAR(255) NULL,
    [UserOrGroup] VARCHAR(255) NULL,
    [DeviceType] VARCHAR(255) NULL,
    [Version] VARCHAR(50) NULL
);

-- SQL Server's QUOTENAME, used by DatabaseBase to quote table and column names.
CREATE FUNCTION QUOTENAME(s VARCHAR(255)) RETURNS VARCHAR(260) DETERMINISTIC RETURN CONCAT('[', s, ']');
