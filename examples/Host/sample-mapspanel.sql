-- Data for sample-mapspanel.txt (MariaDB, --sql-mode=MSSQL, database dbo): places for the map, a document for the
-- PDF viewer, addresses for the web browser, and a multi-view action whose panels are a grid, a browser and a viewer.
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
