-- The texts of every language key the code looks up, one row per key and language (Code en, fr, es).
INSERT OR REPLACE INTO Languages ("Key", Value, Code) VALUES ('Welcome', 'Welcome', 'en');
INSERT OR REPLACE INTO Languages ("Key", Value, Code) VALUES ('Welcome', 'Bienvenue', 'fr');
INSERT OR REPLACE INTO Languages ("Key", Value, Code) VALUES ('Welcome', 'Bienvenido', 'es');

PRAGMA user_version = 2;
