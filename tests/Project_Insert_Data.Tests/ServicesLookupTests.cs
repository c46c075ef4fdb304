/*
 * Calls the read side of Services_obnoto directly against the shared obnoto database. Each test
 * empties the tables it reads, inserts known rows with Database.Run and builds a new service on
 * the test connection string. It then checks the answers, including what comes back when nothing
 * matches.
 */
using Project_Insert_Data.Services;
using System;
using System.Data;
using Xunit;

namespace Project_Insert_Data.Tests
{
    /// <summary>
    /// The connection, login and lookup calls of Services_obnoto, as a caller makes them.
    /// </summary>
    public class ServicesLookupTests
    {
        [Fact]
        public void Connection_IsOpenUntilClosed()
        {
            Services_obnoto service = new Services_obnoto(Database.ConnectionString);
            // A newly constructed service already reports an open connection, and closeConnect
            // moves it to Closed.
            Assert.Equal(ConnectionState.Open, service.checkConnect());

            service.closeConnect();

            Assert.Equal(ConnectionState.Closed, service.checkConnect());
        }

        [Fact]
        public void ValidateUser_GivesTheRowOnlyForTheRightPassword()
        {
            Database.Run("DELETE FROM tbluser");
            Database.Run("INSERT INTO tbluser (UserName, Password) VALUES (@p0, @p1)", "admin", "Secret");
            Services_obnoto service = new Services_obnoto(Database.ConnectionString);

            Assert.NotNull(service.ValidateUser("admin", "Secret"));
            // The password comparison is case-sensitive. A name carrying quotes and an OR clause
            // still finds no row, so the name is matched as a plain value.
            Assert.Null(service.ValidateUser("admin", "secret"));
            Assert.Null(service.ValidateUser("admin' OR '1'='1", "Secret"));
        }

        [Fact]
        public void AddressLookups_FindTheCoordinates_AndAnswerZeroWhenNone()
        {
            Database.Run("DELETE FROM tbladdress");
            Services_obnoto service = new Services_obnoto(Database.ConnectionString);
            // An empty tbladdress gives 0 from sp_get_last_addressid, not null or an exception.
            Assert.Equal(0, service.sp_get_last_addressid());

            Database.Run("INSERT INTO tbladdress (AddressID, Latitude, Longitude) VALUES (7, 10.5, 106.25), (9, 11, 107)");

            // fn_get_addressid takes the coordinates as text and answers 0 on a miss.
            // sp_get_tbladdress_by_coord_ takes decimals and answers null on a miss.
            Assert.Equal(7, service.fn_get_addressid("10.5", "106.25"));
            Assert.Equal(0, service.fn_get_addressid("1", "2"));
            Assert.NotNull(service.sp_get_tbladdress_by_coord_(11m, 107m));
            Assert.Null(service.sp_get_tbladdress_by_coord_(1m, 2m));
            Assert.Equal(9, service.sp_get_last_addressid());
        }

        [Fact]
        public void DeviceAndDataLookups_AnswerFromTheStoredRows()
        {
            Database.Run("DELETE FROM tbldevice");
            Database.Run("DELETE FROM tbldata");
            Database.Run("DELETE FROM tbltempdatesave");
            Database.Run("INSERT INTO tbldevice (DeviceID, Imei) VALUES (3, '351001'), (4, '351002')");
            Database.Run("INSERT INTO tbldata (DataID, DeviceID, Imei, Speed, Sleep, DateSave) VALUES " +
                "(1, 3, '351001', 10, NULL, '2026-01-01 08:00:00'), (2, 3, '351001', 20, 1, '2026-01-01 09:00:00'), " +
                "(3, 4, '351002', 30, NULL, '2026-01-01 09:00:00')");
            Database.Run("INSERT INTO tbltempdatesave (DateSave) VALUES ('2026-01-01')");
            Services_obnoto service = new Services_obnoto(Database.ConnectionString);

            Assert.Equal(2, service.sp_get_all_tbldeviceT().Count);
            // Device 3 has two rows, and the one saved later, with speed 20 and sleep 1, is
            // returned. An unknown device gives null.
            var latest = service.sp_get_tbldata_by_deviceid(3);
            Assert.Equal(20, latest.Speed);
            Assert.Equal(1, latest.Sleep);
            Assert.Equal(new DateTime(2026, 1, 1, 9, 0, 0), latest.DateSave);
            Assert.Null(service.sp_get_tbldata_by_deviceid(5));
            Assert.Single(service.sp_get_tbldata_by_addressid_1(3, 1));
            // tbltempdatesave is matched on the day alone: an afternoon time on the stored day
            // finds the row, and the next day finds none.
            Assert.NotNull(service.sp_get_tbltempdatesave_by_date(new DateTime(2026, 1, 1, 15, 30, 0)));
            Assert.Null(service.sp_get_tbltempdatesave_by_date(new DateTime(2026, 1, 2)));
        }
    }
}
