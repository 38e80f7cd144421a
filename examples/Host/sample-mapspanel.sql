-- Data for sample-mapspanel.txt (MariaDB, --sql-mode=MSSQL, database dbo): places for the map, a document for the
-- PDF viewer, addresses for the web browser, a multi-view action whose panels are a grid, a browser and a viewer, and
-- a multi-view whose panels are actions of their own (a map, a web page, a PDF and a gauge).
DROP TABLE IF EXISTS [MapspanelStores];
CREATE TABLE [MapspanelStores] (
    [Name] VARCHAR(50) NOT NULL,
    [SearchValue] VARCHAR(100) NULL,
    [LinkValue] VARCHAR(50) NULL,
    [Latitude] VARCHAR(20) NULL,
    [Longitude] VARCHAR(20) NULL
);
INSERT INTO [MapspanelStores] VALUES
('Store Munich', 'Marienplatz', 'M1', NULL, NULL),
('Store Berlin', 'Brandenburger Tor', 'B1', NULL, NULL),
('Depot Hamburg', NULL, 'H1', '53.5511', '9.9937'),
('Store Atlantis', 'Atlantis', NULL, NULL, NULL);

DROP TABLE IF EXISTS [MapspanelDocs];
CREATE TABLE [MapspanelDocs] ([Filename] VARCHAR(255) NOT NULL);
INSERT INTO [MapspanelDocs] VALUES ('examples/Host/sample-mapspanel.pdf');

DROP TABLE IF EXISTS [MapspanelUrls];
CREATE TABLE [MapspanelUrls] ([No] INT NOT NULL, [Url] VARCHAR(255) NOT NULL, [Chosen] INT NOT NULL);
INSERT INTO [MapspanelUrls] VALUES (1, 'http://example.org/one', 1), (2, 'http://http://example.org/two', 0);

DELETE FROM [IC_Actions] WHERE [Name] LIKE 'Mapspanel%';
DELETE FROM [IC_SubActions] WHERE [ActionName] LIKE 'Mapspanel%';
INSERT INTO [IC_Actions] ([Name], [ActionType], [ButtonText], [Title]) VALUES ('MapspanelMulti', 'PANEL:', 'Multi-view', 'Addresses and document');
INSERT INTO [IC_SubActions] ([Name], [ActionName], [Prio], [SubActionType], [Title], [Properties]) VALUES
('MapspanelList', 'MapspanelMulti', 1, 'GRID:', 'Addresses', CONCAT('SQL=SELECT [No], [Url] FROM [MapspanelUrls] ORDER BY [No]', CHAR(10), 'LINKACTION1=MapspanelPage')),
('MapspanelPage', 'MapspanelMulti', 2, 'WEB:', 'Page', CONCAT('SQL=SELECT [Url] FROM [MapspanelUrls] WHERE [Chosen] = 1', CHAR(10), 'ORIENTATION=Horizontal')),
('MapspanelDoc', 'MapspanelMulti', 3, 'PDF:', 'Document', 'SQL=SELECT [Filename] FROM [MapspanelDocs]');
INSERT INTO [IC_Actions] ([Name], [ActionType], [ButtonText], [Title]) VALUES ('MapspanelViews', 'PANEL:', 'Views', 'Four views'),
('MapspanelViewMap', 'MAPS:', 'Map', 'Stores'), ('MapspanelViewWeb', 'WEB:', 'Web', 'Start page'),
('MapspanelViewPdf', 'PDF:', 'PDF', 'Document'), ('MapspanelViewGauge', 'GAUGE:', 'Gauge', 'Stores listed');
INSERT INTO [IC_SubActions] ([Name], [ActionName], [Prio], [SubActionType], [Title], [Properties]) VALUES
('MapspanelViewMap', 'MapspanelViews', 1, 'MAPS:', NULL, 'ORIENTATION=Horizontal'),
('MapspanelViewWeb', 'MapspanelViews', 2, 'WEB:', NULL, 'ORIENTATION=Vertical'),
('MapspanelViewPdf', 'MapspanelViews', 3, 'PDF:', NULL, ''),
('MapspanelViewGauge', 'MapspanelViews', 4, 'GAUGE:', NULL, ''),
('Stores', 'MapspanelViewMap', 1, 'LAYER', NULL, CONCAT('SQL=SELECT [Name], [SearchValue], [Latitude], [Longitude] FROM [MapspanelStores]', CHAR(10), 'COLOR=#0000FF')),
('Start', 'MapspanelViewWeb', 1, 'URL', NULL, 'URL=http://example.org/start'),
('Document', 'MapspanelViewPdf', 1, 'FILE', NULL, CONCAT('FILE=examples/Host/sample-mapspanel.pdf', CHAR(10), 'NAVIGATOR=1')),
('Meter', 'MapspanelViewGauge', 1, 'GAUGE', NULL, 'SQL=SELECT 0 AS [MinValue], 10 AS [MaxValue]'),
('Needle', 'MapspanelViewGauge', 2, 'NEEDLE', NULL, 'SQL=SELECT COUNT(*) AS [Value] FROM [MapspanelStores]');
