-- Stand-in for the Ixmemex hub's secrets database (MySQL "solnetec" on the hub server), for a MariaDB on this machine:
-- the secrets are kept in a table, and the procedures the program calls answer with what it holds. The hub user
-- logs in with the password derived from the office's hub API key (IxmemexHub.ApiKeyToPassword) and may only call them.
-- Parameters: @password (the derived password). The test fills solnetec.Secrets.
CREATE DATABASE IF NOT EXISTS solnetec;
CREATE TABLE IF NOT EXISTS solnetec.Secrets (Name VARCHAR(64) PRIMARY KEY, Value VARCHAR(255) NOT NULL);
DROP PROCEDURE IF EXISTS solnetec.sp_GetIxmemexSecret;
CREATE PROCEDURE solnetec.sp_GetIxmemexSecret() SELECT Value FROM solnetec.Secrets WHERE Name = 'Ixmemex';
DROP PROCEDURE IF EXISTS solnetec.sp_GetTwinfieldSecret;
CREATE PROCEDURE solnetec.sp_GetTwinfieldSecret() SELECT Value FROM solnetec.Secrets WHERE Name = 'Twinfield';
CREATE USER IF NOT EXISTS '<hub-database-user-id>'@'127.0.0.1' IDENTIFIED BY 'x';
ALTER USER '<hub-database-user-id>'@'127.0.0.1' IDENTIFIED BY @password;
GRANT EXECUTE ON solnetec.* TO '<hub-database-user-id>'@'127.0.0.1';
