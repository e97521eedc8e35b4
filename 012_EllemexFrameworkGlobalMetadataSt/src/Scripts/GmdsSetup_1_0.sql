-- Global metadata store, database version 1.0
CREATE TABLE IF NOT EXISTS Configuration (
    Key TEXT PRIMARY KEY NOT NULL,
    Value TEXT
);

CREATE TABLE IF NOT EXISTS MediaObjects (
    ObjectRowId INTEGER PRIMARY KEY AUTOINCREMENT,
    MediaObjectId TEXT NOT NULL UNIQUE,
    FileModificationTime INTEGER NOT NULL DEFAULT 0,
    Size INTEGER NOT NULL DEFAULT 0,
    IsDeleted INTEGER NOT NULL DEFAULT 0,
    IsMarkedAsDeleted INTEGER NOT NULL DEFAULT 0,
    ChangeIndex INTEGER NOT NULL DEFAULT 0,
    TriedKeys TEXT NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS Properties (
    ObjectRowId INTEGER NOT NULL REFERENCES MediaObjects(ObjectRowId) ON DELETE CASCADE,
    StreamIndex INTEGER NOT NULL,
    Name TEXT NOT NULL,
    Source INTEGER NOT NULL,
    ValueType TEXT NOT NULL,
    Value TEXT,
    PRIMARY KEY (ObjectRowId, StreamIndex, Name)
);

CREATE TABLE IF NOT EXISTS Changes (
    ChangeIndex INTEGER PRIMARY KEY AUTOINCREMENT,
    MediaObjectId TEXT NOT NULL
);

CREATE INDEX IF NOT EXISTS ChangesByObject ON Changes (MediaObjectId);

CREATE TABLE IF NOT EXISTS ExtractorVersionHistory (
    ExtractorName TEXT PRIMARY KEY NOT NULL,
    Version TEXT NOT NULL,
    FirstChangeIndex INTEGER NOT NULL DEFAULT 0
);
