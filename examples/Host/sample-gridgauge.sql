-- Data for sample-gridgauge.txt: grid rows, a gauge's values, Gantt tasks and special dates.
DROP TABLE IF EXISTS [GridGaugeOrders];
CREATE TABLE [GridGaugeOrders] ([OrderNo] INT, [Customer] VARCHAR(20), [Amount] DECIMAL(10,2));
INSERT INTO [GridGaugeOrders] VALUES (1001,'Alpha',120.50),(1002,'Beta',75.00),(1003,'Gamma',310.25),(1004,'Delta',42.00);
DROP TABLE IF EXISTS [GridGaugeMeter];
CREATE TABLE [GridGaugeMeter] ([Customer] VARCHAR(20), [Value] DECIMAL(10,2), [MinValue] INT, [MaxValue] INT);
INSERT INTO [GridGaugeMeter] VALUES ('Alpha',64,0,200),('Beta',30,0,200),('Gamma',150,0,400);
DROP TABLE IF EXISTS [GridGaugeTasks];
CREATE TABLE [GridGaugeTasks] ([ID] INT, [ParentID] INT, [Title] VARCHAR(40), [Start] DATETIME, [End] DATETIME, [Progress] DECIMAL(5,2), [ToolTip] VARCHAR(200));
INSERT INTO [GridGaugeTasks] VALUES
 (1,NULL,'Project','2026-03-02','2026-03-20',40,NULL),
 (2,1,'Design','2026-03-02','2026-03-06',100,'<html><b>Design</b><br><a href="x!ima:GanttOpen:2">open</a></html>'),
 (3,1,'Build','2026-03-09','2026-03-20',20,NULL);
DROP TABLE IF EXISTS [GridGaugeHolidays];
CREATE TABLE [GridGaugeHolidays] ([Day] DATE);
INSERT INTO [GridGaugeHolidays] VALUES ('2026-03-11');
