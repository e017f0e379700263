-- Seed database of GALMEZO (DataLibrary.Properties.Resources.db): the schema at version 16.
-- Migrations 17 and 18 (GALMEZO/Database/Migration1.cs and Migration2.cs) run on it at first start.
-- Make db.sqlite again (from DataLibrary/Properties/Resources):
--   rm -f db.sqlite && sqlite3 db.sqlite < db.sql

CREATE TABLE SchemaInfo (
    version integer NOT NULL
);
INSERT INTO SchemaInfo (version) VALUES (16);

CREATE TABLE Settings (
    SettingsId integer PRIMARY KEY,
    Language nvarchar,
    LicenceKey nvarchar,
    InfoWindowUpdatePeriod int NOT NULL,
    InfoWindowBackground nvarchar,
    InfoWindowLogo nvarchar,
    PrintLogo nvarchar,
    PrintFooterBanner nvarchar,
    IsGlowOnIdleEnabled bit NOT NULL,
    GlowOnIdleBrightness tinyint NOT NULL,
    GlowOnIdleColor int NOT NULL,
    GlowOnIdleFrequency tinyint NOT NULL,
    WaveOutProductGuid uniqueidentifier NOT NULL,
    WaveOutName nvarchar,
    WindowSettings_Top float NOT NULL,
    WindowSettings_Left float NOT NULL,
    WindowSettings_TopMax float NOT NULL,
    WindowSettings_LeftMax float NOT NULL,
    WindowSettings_Height float NOT NULL,
    WindowSettings_Width float NOT NULL,
    WindowSettings_State nvarchar,
    AvailableUpdateInfo_Major int NOT NULL,
    AvailableUpdateInfo_Minor int NOT NULL,
    AvailableUpdateInfo_Build int NOT NULL,
    AvailableUpdateInfo_Revision int NOT NULL,
    AvailableUpdateInfo_Date bigint NOT NULL,
    AvailableUpdateInfo_DescriptionRu nvarchar,
    AvailableUpdateInfo_DescriptionEn nvarchar,
    AvailableUpdateInfo_File nvarchar,
    AvailableUpdateInfo_MD5 nvarchar,
    AvailableUpdateInfo_Size bigint NOT NULL
);
INSERT INTO Settings VALUES (1, 'en', NULL, 10, NULL, NULL, NULL, NULL, 0, 100, 2730, 0,
    X'00000000000000000000000000000000', NULL, 0, 0, 0, 0, 0, 0, 'Normal', 0, 0, 0, 0, 0, NULL, NULL, NULL, NULL, 0);

CREATE TABLE ScreenSettings (
    ScreenSettingsId integer PRIMARY KEY,
    ScreenType int NOT NULL
);

CREATE TABLE Radiobases (
    SerialNumber nvarchar PRIMARY KEY NOT NULL,
    Chanel nvarchar,
    Power nvarchar,
    Name nvarchar,
    IsEnabled bit NOT NULL
);

CREATE TABLE Gamesets (
    GamesetId tinyint PRIMARY KEY NOT NULL,
    Volume tinyint NOT NULL,
    Power tinyint NOT NULL,
    Brightness tinyint NOT NULL,
    IsHandSensorEnabled bit NOT NULL,
    DefaultName nvarchar,
    Name nvarchar
);
INSERT INTO Gamesets VALUES
(0, 100, 100, 100, 1, NULL, NULL),
(1, 100, 100, 100, 1, NULL, NULL),
(2, 100, 100, 100, 1, NULL, NULL),
(3, 100, 100, 100, 1, NULL, NULL),
(4, 100, 100, 100, 1, NULL, NULL),
(5, 100, 100, 100, 1, NULL, NULL),
(6, 100, 100, 100, 1, NULL, NULL),
(7, 100, 100, 100, 1, NULL, NULL),
(8, 100, 100, 100, 1, NULL, NULL),
(9, 100, 100, 100, 1, NULL, NULL),
(10, 100, 100, 100, 1, NULL, NULL),
(11, 100, 100, 100, 1, NULL, NULL),
(12, 100, 100, 100, 1, NULL, NULL),
(13, 100, 100, 100, 1, NULL, NULL),
(14, 100, 100, 100, 1, NULL, NULL),
(15, 100, 100, 100, 1, NULL, NULL),
(16, 100, 100, 100, 1, NULL, NULL),
(17, 100, 100, 100, 1, NULL, NULL),
(18, 100, 100, 100, 1, NULL, NULL),
(19, 100, 100, 100, 1, NULL, NULL),
(20, 100, 100, 100, 1, NULL, NULL),
(21, 100, 100, 100, 1, NULL, NULL),
(22, 100, 100, 100, 1, NULL, NULL),
(23, 100, 100, 100, 1, NULL, NULL),
(24, 100, 100, 100, 1, NULL, NULL),
(25, 100, 100, 100, 1, NULL, NULL),
(26, 100, 100, 100, 1, NULL, NULL),
(27, 100, 100, 100, 1, NULL, NULL),
(28, 100, 100, 100, 1, NULL, NULL),
(29, 100, 100, 100, 1, NULL, NULL),
(30, 100, 100, 100, 1, NULL, NULL),
(31, 100, 100, 100, 1, NULL, NULL),
(32, 100, 100, 100, 1, NULL, NULL),
(33, 100, 100, 100, 1, NULL, NULL),
(34, 100, 100, 100, 1, NULL, NULL),
(35, 100, 100, 100, 1, NULL, NULL),
(36, 100, 100, 100, 1, NULL, NULL),
(37, 100, 100, 100, 1, NULL, NULL),
(38, 100, 100, 100, 1, NULL, NULL),
(39, 100, 100, 100, 1, NULL, NULL),
(40, 100, 100, 100, 1, NULL, NULL),
(41, 100, 100, 100, 1, NULL, NULL),
(42, 100, 100, 100, 1, NULL, NULL),
(43, 100, 100, 100, 1, NULL, NULL),
(44, 100, 100, 100, 1, NULL, NULL),
(45, 100, 100, 100, 1, NULL, NULL),
(46, 100, 100, 100, 1, NULL, NULL),
(47, 100, 100, 100, 1, NULL, NULL),
(48, 100, 100, 100, 1, NULL, NULL),
(49, 100, 100, 100, 1, NULL, NULL),
(50, 100, 100, 100, 1, NULL, NULL),
(51, 100, 100, 100, 1, NULL, NULL),
(52, 100, 100, 100, 1, NULL, NULL),
(53, 100, 100, 100, 1, NULL, NULL),
(54, 100, 100, 100, 1, NULL, NULL);

CREATE TABLE Users (
    UserId integer PRIMARY KEY,
    Name nvarchar NOT NULL,
    PasswordHash nvarchar,
    Photo blob,
    IsDeleted bit NOT NULL
);
INSERT INTO Users VALUES (0, 'Administrator', NULL, NULL, 0);

CREATE TABLE Permissions (
    PermissionId integer PRIMARY KEY,
    PermissionGuid nvarchar NOT NULL,
    UserId int NOT NULL REFERENCES Users (UserId),
    IsEnabled bit NOT NULL
);
CREATE UNIQUE INDEX IX_PermissionGuid_UserId ON Permissions (PermissionGuid, UserId);

CREATE TABLE Events (
    EventId integer PRIMARY KEY,
    Time bigint NOT NULL,
    UserId int REFERENCES Users (UserId),
    Discriminator nvarchar(128) NOT NULL
);

CREATE TABLE Games (
    GameId integer PRIMARY KEY,
    Name nvarchar NOT NULL,
    Cost float NOT NULL,
    Duration int NOT NULL,
    GameStartedEventId int NOT NULL REFERENCES Events (EventId),
    GameFinishedEventId int REFERENCES Events (EventId)
);

CREATE TABLE Teams (
    TeamId integer PRIMARY KEY,
    GameId int NOT NULL REFERENCES Games (GameId),
    Number tinyint NOT NULL,
    Name nvarchar
);

CREATE TABLE Players (
    PlayerId integer PRIMARY KEY,
    SerialNumber nvarchar,
    GamesetId tinyint NOT NULL,
    GameId int NOT NULL REFERENCES Games (GameId),
    ReplacedEventId int REFERENCES Events (EventId),
    RemovedEventId int REFERENCES Events (EventId),
    PreviousPlayerId int REFERENCES Players (PlayerId),
    TeamId int REFERENCES Teams (TeamId),
    Name nvarchar,
    Shoots int NOT NULL,
    Hits int NOT NULL,
    Accuracy tinyint NOT NULL,
    DeathsCount int NOT NULL,
    Frags int NOT NULL,
    Captures int NOT NULL,
    Rating int NOT NULL
);

CREATE TABLE DhcpSettings (
    NetworkCardId nvarchar PRIMARY KEY NOT NULL,
    StaticIP bigint NOT NULL,
    SubnetMask bigint NOT NULL,
    StartAddress bigint NOT NULL,
    EndAddress bigint NOT NULL,
    IsEnabled bit NOT NULL
);
