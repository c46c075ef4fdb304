-- The obnoto schema. Loading it again keeps the rows: tables are created only when missing, and
-- routines are replaced.

CREATE TABLE IF NOT EXISTS tblcamera_opt (
  Imei VARCHAR(50) NOT NULL PRIMARY KEY,
  storage INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS tbluser (
  UserName VARCHAR(50) NOT NULL PRIMARY KEY,
  Password VARCHAR(100) CHARACTER SET utf8mb4 COLLATE utf8mb4_bin NOT NULL
);

CREATE TABLE IF NOT EXISTS tbladdress (
  AddressID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Latitude DECIMAL(10,6) NOT NULL,
  Longitude DECIMAL(10,6) NOT NULL
);

CREATE TABLE IF NOT EXISTS tbldevice (
  DeviceID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Imei VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS tbldata (
  DataID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  AddressID BIGINT NOT NULL DEFAULT 0,
  Version VARCHAR(50),
  Latitude DECIMAL(10,6) NOT NULL DEFAULT 0,
  Longitude DECIMAL(10,6) NOT NULL DEFAULT 0,
  Speed INT NOT NULL DEFAULT 0,
  Oilvalue INT,
  StatusKey INT,
  StatusDoor INT,
  In_Out INT NOT NULL DEFAULT 0,
  Sleep INT,
  TheDriver VARCHAR(50),
  DateSave DATETIME NOT NULL,
  IP VARCHAR(50),
  DeviceID INT NOT NULL DEFAULT 0,
  Imei VARCHAR(50),
  Cooler INT
);

CREATE TABLE IF NOT EXISTS tbltempdatesave (
  DateSave DATE NOT NULL PRIMARY KEY
);

DELIMITER //

DROP PROCEDURE IF EXISTS sp_get_all_tblcamera_opt //
CREATE PROCEDURE sp_get_all_tblcamera_opt()
BEGIN
  SELECT Imei, storage FROM tblcamera_opt;
END //

DROP PROCEDURE IF EXISTS sp_Login //
CREATE PROCEDURE sp_Login(_username VARCHAR(50), _pass VARCHAR(100))
BEGIN
  SELECT UserName FROM tbluser WHERE UserName = _username AND Password = _pass;
END //

DROP FUNCTION IF EXISTS fn_get_addressid //
CREATE FUNCTION fn_get_addressid(lat_ DECIMAL(10,6), long_ DECIMAL(10,6)) RETURNS BIGINT
READS SQL DATA
BEGIN
  RETURN IFNULL((SELECT MIN(AddressID) FROM tbladdress WHERE Latitude = lat_ AND Longitude = long_), 0);
END //

DROP PROCEDURE IF EXISTS sp_get_tbladdress_by_coord_ //
CREATE PROCEDURE sp_get_tbladdress_by_coord_(Latitude_ DECIMAL(10,6), Longitude_ DECIMAL(10,6))
BEGIN
  SELECT * FROM tbladdress WHERE Latitude = Latitude_ AND Longitude = Longitude_;
END //

DROP PROCEDURE IF EXISTS sp_get_last_addressid //
CREATE PROCEDURE sp_get_last_addressid()
BEGIN
  SELECT IFNULL(MAX(AddressID), 0) AS AddressID FROM tbladdress;
END //

DROP PROCEDURE IF EXISTS sp_get_all_tbldeviceT //
CREATE PROCEDURE sp_get_all_tbldeviceT()
BEGIN
  SELECT * FROM tbldevice;
END //

DROP PROCEDURE IF EXISTS sp_get_tbldata_by_deviceid //
CREATE PROCEDURE sp_get_tbldata_by_deviceid(deviceid_ INT)
BEGIN
  SELECT * FROM tbldata WHERE DeviceID = deviceid_ ORDER BY DataID DESC LIMIT 1;
END //

DROP PROCEDURE IF EXISTS sp_get_tbldata_by_addressid_1 //
CREATE PROCEDURE sp_get_tbldata_by_addressid_1(deviceid_ INT, dataid_ BIGINT)
BEGIN
  SELECT * FROM tbldata WHERE DeviceID = deviceid_ AND DataID > dataid_ ORDER BY DataID;
END //

DROP PROCEDURE IF EXISTS sp_get_tbltempdatesave_by_date //
CREATE PROCEDURE sp_get_tbltempdatesave_by_date(date_ DATETIME)
BEGIN
  SELECT * FROM tbltempdatesave WHERE DateSave = DATE(date_);
END //

DELIMITER ;
