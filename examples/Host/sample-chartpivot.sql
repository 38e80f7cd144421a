-- Data for sample-chartpivot.txt: sales by region and month, and a price series for the open/high/low/close charts (MariaDB, --sql-mode=MSSQL, database dbo).
DROP TABLE IF EXISTS [ChartPivotSales];
CREATE TABLE [ChartPivotSales] ([Region] VARCHAR(20), [Product] VARCHAR(20), [Month] INT, [Amount] DECIMAL(10,2));
INSERT INTO [ChartPivotSales] VALUES ('North','Chairs',1,1200),('North','Tables',1,800),('North','Chairs',2,1350),
('South','Chairs',1,950),('South','Tables',2,1100),('East','Lamps',1,420),('East','Tables',2,760),('West','Chairs',2,640);
DROP TABLE IF EXISTS [ChartPivotPrices];
CREATE TABLE [ChartPivotPrices] ([Day] VARCHAR(10), [Open] DECIMAL(10,2), [High] DECIMAL(10,2), [Low] DECIMAL(10,2), [Close] DECIMAL(10,2));
INSERT INTO [ChartPivotPrices] VALUES ('Mon',10,12,9,11),('Tue',11,13,10,12.5),('Wed',12.5,14,12,13);
