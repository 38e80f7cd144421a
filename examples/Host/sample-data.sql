-- Stand-in for the native host's site data: a little sales data for the sample panels (MariaDB, --sql-mode=MSSQL, database dbo).
DROP TABLE IF EXISTS [Sales];
CREATE TABLE [Sales] (
    [Region] VARCHAR(50) NOT NULL,
    [Product] VARCHAR(50) NOT NULL,
    [Month] INT NOT NULL,
    [Amount] DECIMAL(12,2) NOT NULL
);

INSERT INTO [Sales] ([Region], [Product], [Month], [Amount]) VALUES
('North', 'Chairs', 1, 1200.00), ('North', 'Tables', 1, 800.00), ('North', 'Chairs', 2, 1350.00),
('South', 'Chairs', 1, 950.00), ('South', 'Tables', 2, 1100.00), ('South', 'Lamps', 2, 300.00),
('East', 'Lamps', 1, 420.00), ('East', 'Tables', 2, 760.00), ('West', 'Chairs', 2, 640.00);
