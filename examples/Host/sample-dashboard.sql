-- Data for sample-dashboard.txt (MariaDB, --sql-mode=MSSQL, database dbo): a sales table and the dashboard's actions and panels, all named "Dash...".
DROP TABLE IF EXISTS [DashSales];
CREATE TABLE [DashSales] ([Region] VARCHAR(20), [Product] VARCHAR(20), [Month] INT, [Amount] DECIMAL(10,2));
INSERT INTO [DashSales] VALUES ('North','Chairs',1,1200),('North','Tables',1,800),('South','Chairs',1,950),('South','Lamps',2,300),('West','Chairs',2,640);

DELETE FROM [IC_Actions] WHERE [Name] IN ('DashSampleGrid', 'DashSampleMulti', 'DashSampleDetail');
DELETE FROM [IC_SubActions] WHERE [ActionName] IN ('DashSampleGrid', 'DashSampleMulti', 'DashSampleDetail');
INSERT INTO [IC_Actions] ([Name], [GroupName], [ButtonText], [Title], [ActionType], [Properties], [HelpActionName]) VALUES
('DashSampleGrid', '', 'Sales by region', 'Sales by region', 'GRID:', CONCAT('SQL=SELECT [Region], SUM([Amount]) AS [Amount] FROM [DashSales] GROUP BY [Region]', CHAR(10), 'LINKACTION=DashSampleDetail'), 'DashSampleHelp'),
('DashSampleDetail', '', 'Products', 'Products', 'GRID:', 'SQL=SELECT [Region], [Product], [Amount] FROM [DashSales]', NULL),
('DashSampleMulti', 'Dash', 'Overview', 'Overview', 'PANEL:', NULL, NULL);
INSERT INTO [IC_SubActions] ([Name], [ActionName], [SubActionType], [Title], [Prio], [Properties]) VALUES
('DashSampleMultiGrid', 'DashSampleMulti', 'GRID:', 'All sales', 1, 'SQL=SELECT * FROM [DashSales]'),
('DashSampleMultiChart', 'DashSampleMulti', 'CHART:', 'Amounts', 2, NULL);
