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

CREATE TABLE IF NOT EXISTS tbldeviceinformation (
  InfoID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Imei VARCHAR(100),
  Version VARCHAR(100),
  APNName VARCHAR(100),
  APNUser VARCHAR(100),
  APNPass VARCHAR(100),
  IPServer VARCHAR(100),
  PortServer VARCHAR(100),
  DevicePassword VARCHAR(100),
  CompanyName VARCHAR(100),
  CompanyAddr VARCHAR(100),
  VIN VARCHAR(100),
  VehicleNumber VARCHAR(100),
  DriverName VARCHAR(100),
  DriverLicense VARCHAR(100),
  DayCreateLicense VARCHAR(100),
  DayExpiredLicense VARCHAR(100),
  PhoneDriver1 VARCHAR(100),
  PhoneDriver2 VARCHAR(100),
  PhoneDriver3 VARCHAR(100),
  Speed VARCHAR(100),
  DateSave DATETIME,
  SerialNumber VARCHAR(100),
  NetworkName VARCHAR(100),
  Buzz VARCHAR(100),
  Coordinates VARCHAR(100),
  TimerInfo VARCHAR(100),
  SimNumber VARCHAR(100),
  SignalStatus VARCHAR(100),
  BuildDate VARCHAR(100),
  TimeDevice VARCHAR(100),
  DateDevice VARCHAR(100),
  StatusDevice VARCHAR(100),
  StatusFlashTB VARCHAR(100),
  StatusFlashMicrochip VARCHAR(100)
);

CREATE TABLE IF NOT EXISTS tbldriver (
  DriverID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Imei VARCHAR(50) NOT NULL,
  NameDriver VARCHAR(100),
  DriverLicense VARCHAR(50),
  DayCreateLicense DATETIME,
  DayExpiredLicense DATETIME,
  PhoneDriver VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS tbltestdata (
  imei VARCHAR(50),
  speed INT,
  lat DECIMAL(10,6),
  `long` DECIMAL(10,6),
  datesave DATETIME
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

DROP PROCEDURE IF EXISTS sp_add_driver //
CREATE PROCEDURE sp_add_driver(_Imei VARCHAR(50), _NameDriver VARCHAR(100), _DriverLicense VARCHAR(50),
  _DayCreateLicense DATETIME, _DayExpiredLicense DATETIME, _PhoneDriver VARCHAR(50))
BEGIN
  INSERT INTO tbldriver (Imei, NameDriver, DriverLicense, DayCreateLicense, DayExpiredLicense, PhoneDriver)
  VALUES (_Imei, _NameDriver, _DriverLicense, _DayCreateLicense, _DayExpiredLicense, _PhoneDriver);
END //

-- Stores one tbldata row. The device comes from tbldevice by Imei, the address from the
-- coordinates lat2, lng2; the vehicle number, VIN and device name are not stored.
DROP PROCEDURE IF EXISTS add_data_v2CoolerTDate //
CREATE PROCEDURE add_data_v2CoolerTDate(_Version VARCHAR(50), _Imei VARCHAR(50), _Latitude DECIMAL(10,6),
  _Longitude DECIMAL(10,6), _Speed INT, _OilValue INT, _StatusKey INT, _StatusDoor INT, _In_Out INT,
  _Sleep INT, _TheDriver VARCHAR(50), _IP VARCHAR(50), lat2 DECIMAL(10,6), lng2 DECIMAL(10,6),
  _VehicleNumber VARCHAR(100), _Vin VARCHAR(100), _Cooler INT, _DateSave DATETIME, nameDevice_ VARCHAR(100))
BEGIN
  INSERT INTO tbldata (AddressID, Version, Latitude, Longitude, Speed, Oilvalue, StatusKey, StatusDoor, In_Out,
    Sleep, TheDriver, DateSave, IP, DeviceID, Imei, Cooler)
  VALUES (fn_get_addressid(lat2, lng2), _Version, _Latitude, _Longitude, _Speed, _OilValue, _StatusKey,
    _StatusDoor, _In_Out, _Sleep, _TheDriver, _DateSave, _IP,
    IFNULL((SELECT MIN(DeviceID) FROM tbldevice WHERE Imei = _Imei), 0), _Imei, _Cooler);
END //

DROP PROCEDURE IF EXISTS sp_get_dataid_last //
CREATE PROCEDURE sp_get_dataid_last()
BEGIN
  SELECT IFNULL(MAX(DataID), 0) AS DataID FROM tbldata;
END //

DROP PROCEDURE IF EXISTS sp_get4000records_tbldata //
CREATE PROCEDURE sp_get4000records_tbldata(_dataid BIGINT)
BEGIN
  SELECT * FROM tbldata WHERE DataID > _dataid ORDER BY DataID LIMIT 4000;
END //

DELIMITER ;
