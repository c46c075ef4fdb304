-- The obnoto schema. Loading it again keeps the rows: tables are created only when missing, and
-- routines are replaced.

CREATE TABLE IF NOT EXISTS tblcamera_opt (
  Imei VARCHAR(50) NOT NULL PRIMARY KEY,
  storage INT NOT NULL DEFAULT 1
);

DELIMITER //

DROP PROCEDURE IF EXISTS sp_get_all_tblcamera_opt //
CREATE PROCEDURE sp_get_all_tblcamera_opt()
BEGIN
  SELECT Imei, storage FROM tblcamera_opt;
END //

DELIMITER ;
