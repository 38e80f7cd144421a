-- Data for sample-oma.txt: orders for the OMA data grid (ISN = the row's key) and the pivot grid (MariaDB, --sql-mode=MSSQL, database dbo).
DROP TABLE IF EXISTS [OmaOrders];
CREATE TABLE [OmaOrders] (
    [ISN] INT NOT NULL,
    [Customer] VARCHAR(50) NOT NULL,
    [City] VARCHAR(50) NOT NULL,
    [Amount] DECIMAL(12,2) NOT NULL
);

INSERT INTO [OmaOrders] ([ISN], [Customer], [City], [Amount]) VALUES
(101, 'Meyer', 'Berlin', 120.00), (102, 'Adams', 'Hamburg', 80.50), (103, 'Zorn', 'Berlin', 300.00),
(104, 'Beck', 'Munich', 45.00), (105, 'Kraus', 'Hamburg', 999.90);
