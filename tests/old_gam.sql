-- A small gam schema at the old version: the six tables with the columns and old indexes that the
-- step's SQL names, timeout columns not yet integer, and a few rows.
CREATE SCHEMA gam;
CREATE TABLE gam.Repository (RepId integer NOT NULL PRIMARY KEY, RepName VARCHAR(254), RepUserSessionCacheTimeout smallint, RepUserTimeToUnblock smallint, RepUserRecPwdKeyTimeOut smallint, RepUserActTimeOut smallint);
CREATE TABLE gam.Session (SesToken CHAR(40) NOT NULL PRIMARY KEY, RepId integer, UserGUID CHAR(40), OpeSysId VARCHAR(40), SesExtToken VARCHAR(40), SesSts smallint, SesType CHAR(1), SesAppId bigint, SesRefreshToken VARCHAR(40), SesAutTypeName VARCHAR(60), SesDate timestamp without time zone);
CREATE INDEX ISESSION ON gam.Session (UserGUID);
CREATE INDEX ISESSION1 ON gam.Session (RepId, SesSts);
CREATE TABLE gam.SecurityPolicy (SecPolId integer NOT NULL PRIMARY KEY, SecPolFrecMinChangePwd smallint, SecPolSesTimeOut smallint);
CREATE TABLE gam.SessionHistory (SesHisToken CHAR(40) NOT NULL PRIMARY KEY, SesHisDate timestamp without time zone);
CREATE TABLE gam."User" (UserGUID CHAR(40) NOT NULL PRIMARY KEY, UserName VARCHAR(100));
CREATE TABLE gam.EventSuscription (EveSusId integer NOT NULL PRIMARY KEY, RepId integer, EveSusEntity VARCHAR(60), EveSusStatus CHAR(1), EveSusDsc VARCHAR(254));
CREATE UNIQUE INDEX UEVENTSUSCRIPTION ON gam.EventSuscription (RepId, EveSusEntity);
INSERT INTO gam.Repository VALUES (1, 'main', 60, 30, 15, 45), (2, 'other', 60, 30, 15, 45);
INSERT INTO gam.Session (SesToken, RepId, UserGUID, SesSts, SesDate) VALUES ('t1', 1, 'u1', 1, '2026-01-01'), ('t2', 1, 'u2', 2, '2026-01-02'), ('t3', 2, 'u1', 1, '2026-01-03');
INSERT INTO gam.SecurityPolicy VALUES (1, 7, 20);
INSERT INTO gam.SessionHistory VALUES ('h1', '2025-12-31'), ('h2', '2025-12-30'), ('h3', '2025-12-29'), ('h4', '2025-12-28');
INSERT INTO gam."User" VALUES ('u1', 'admin'), ('u2', 'guest');
INSERT INTO gam.EventSuscription VALUES (1, 1, 'User', 'A', 'on login');
