/*
 * Drives the write and copy calls of Services_obnoto against the shared obnoto database, then
 * counts rows with Database.Number to see what was stored. Row builds a full text tbldata record
 * whose dataid and flag_query the test chooses. The copy test feeds rows read back by
 * sp_get4000records_tbldata into the two renumbering calls.
 */
using Project_Insert_Data.Models;
using Project_Insert_Data.Services;
using System;
using System.Collections.Generic;
using Xunit;

namespace Project_Insert_Data.Tests
{
    /// <summary>
    /// The write and copy calls of Services_obnoto, as a caller makes them.
    /// </summary>
    public class ServicesWriteTests
    {
        /// <summary>
        /// Every field holds parseable text, so a test varies only dataid and the flag. A null
        /// dataid lets add_data_v2CoolerTDate store the row under a DataID above 103.
        /// </summary>
        static tbldata Row(string dataid, int flag)
        {
            return new tbldata
            {
                dataid = dataid, AddressID = "1", version = "v1", latitude4 = "10.5", longitude4 = "106.25",
                latitude5 = "10.5", longitude5 = "106.25", speed = "40", oldValue = "5", statusKey = "1",
                statusDoor = "0", in_out = "0", sleep = "0", theDriver = "D1", tm = "2026-01-01 10:00:00",
                ip = "10.0.0.1", deviceid = "3", imei = "351001", Cooler = "0", VehicleNumber = "51A",
                Vin = "VIN1", nameDevice = "car", flag_query = flag
            };
        }

        [Fact]
        public void CallerSql_RunsAsGiven()
        {
            Database.Run("DELETE FROM tbldevice");
            Database.Run("INSERT INTO tbldevice (DeviceID, Imei) VALUES (1, '351001')");

            // excuteStringCode runs the caller's statement text as given.
            new Services_obnoto(Database.ConnectionString).excuteStringCode("UPDATE tbldevice SET Imei = '351009' WHERE DeviceID = 1");

            Assert.Equal(1, Database.Number("SELECT COUNT(*) FROM tbldevice WHERE Imei = '351009'"));
        }

        [Fact]
        public void DeviceInformation_InsertsNewRowsAndUpdatesStoredOnes()
        {
            Database.Run("DELETE FROM tbldeviceinformation");
            Database.Run("INSERT INTO tbldeviceinformation (InfoID, Imei, Version) VALUES (5, '351001', 'old')");

            // InfoID "0" inserts a row for the new Imei 351002. InfoID "5" rewrites the stored row
            // with id 5, here only its Version.
            new Services_obnoto(Database.ConnectionString).process_tblinfo_(new List<tbldeviceinformation>
            {
                new tbldeviceinformation { InfoID = "0", Imei = "351002", Version = "new" },
                new tbldeviceinformation { InfoID = "5", Version = "updated" }
            });

            Assert.Equal(1, Database.Number("SELECT COUNT(*) FROM tbldeviceinformation WHERE Imei = '351002' AND Version = 'new'"));
            Assert.Equal(1, Database.Number("SELECT COUNT(*) FROM tbldeviceinformation WHERE InfoID = 5 AND Version = 'updated'"));
        }

        [Fact]
        public void Drivers_AreStoredEach_AndAnEmptyListIsFalse()
        {
            Database.Run("DELETE FROM tbldriver");
            Services_obnoto service = new Services_obnoto(Database.ConnectionString);
            DateTime day = new DateTime(2026, 1, 1);

            // Two drivers give true, and an empty list gives false rather than an exception.
            Assert.True(service.sp_add_driver(new List<tbldriverExt>
            {
                new tbldriverExt { Imei = "351001", NameDriver = "A", DayCreateLicense = day, DayExpiredLicense = day.AddYears(5) },
                new tbldriverExt { Imei = "351001", NameDriver = "B", DayCreateLicense = day, DayExpiredLicense = day.AddYears(5) }
            }));
            Assert.False(service.sp_add_driver(new List<tbldriverExt>()));
            // Each call closes the connection it replaces, so repeated calls hold no more.
            long connections = Database.Number("SELECT COUNT(*) FROM information_schema.PROCESSLIST");
            for (int i = 0; i < 10; i++)
            {
                service.sp_add_driver(new List<tbldriverExt>());
            }
            // The limit of connections + 1 allows for the service's one live connection.
            Assert.True(Database.Number("SELECT COUNT(*) FROM information_schema.PROCESSLIST") <= connections + 1);

            // Both rows carry an expiry five years after the creation day, stored as a date that
            // the query matches.
            Assert.Equal(2, Database.Number("SELECT COUNT(*) FROM tbldriver WHERE DayExpiredLicense = '2031-01-01'"));
        }

        [Fact]
        public void GpsData_IsInsertedUpdatedAndAdded()
        {
            Database.Run("DELETE FROM tbldata");
            Database.Run("INSERT INTO tbldata (DataID, Sleep, DateSave) VALUES (50, 0, '2026-01-01')");
            Services_obnoto service = new Services_obnoto(Database.ConnectionString);

            // The first batch inserts 100 and updates 50, giving true. Updating 50 again also
            // gives true. Inserting 100 a second time gives false once that DataID exists.
            Assert.True(service.insert_tbldata(new List<tbldata> { Row("100", 1), Row("50", 2) }));
            Assert.True(service.insert_tbldata(new List<tbldata> { Row("50", 2) }));
            Assert.False(service.insert_tbldata(new List<tbldata> { Row("100", 1) }));
            // insert_tbldata_list stores the rows of every inner list, here three rows, 101 to
            // 103.
            service.insert_tbldata_list(new List<List<tbldata>> { new List<tbldata> { Row("101", 1), Row("102", 1) }, new List<tbldata> { Row("103", 1) } });
            // A null dataid with flag 1 adds one row under a new DataID and returns 1. That row is
            // the one the DataID > 103 check counts.
            Assert.Equal(1, service.add_data_v2CoolerTDate(Row(null, 1)));

            Assert.Equal(1, Database.Number("SELECT COUNT(*) FROM tbldata WHERE DataID = 100 AND Speed = 40"));
            Assert.Equal(2, Database.Number("SELECT Sleep FROM tbldata WHERE DataID = 50"));
            Assert.Equal(3, Database.Number("SELECT COUNT(*) FROM tbldata WHERE DataID BETWEEN 101 AND 103"));
            Assert.Equal(1, Database.Number("SELECT COUNT(*) FROM tbldata WHERE DataID > 103 AND Imei = '351001'"));
        }

        [Fact]
        public void TestData_StoresTheRowsOfEachList()
        {
            Database.Run("DELETE FROM tbltestdata");

            // Two inner lists, with two rows and one row, give three rows in tbltestdata.
            new Services_obnoto(Database.ConnectionString).insert_tbltestdata_list(new List<List<tbldata>>
            {
                new List<tbldata> { Row("1", 1), Row("2", 1) }, new List<tbldata> { Row("3", 1) }
            });

            Assert.Equal(3, Database.Number("SELECT COUNT(*) FROM tbltestdata WHERE imei = '351001'"));
        }

        [Fact]
        public void DataCopy_RenumbersFromTheLastDataID_OrFrom502()
        {
            Database.Run("DELETE FROM tbldata");
            Database.Run("INSERT INTO tbldata (DataID, DeviceID, TheDriver, DateSave) VALUES (1, 3, 'D1', '2026-01-01'), (2, 3, 'D1', '2026-01-02')");
            Services_obnoto service = new Services_obnoto(Database.ConnectionString);
            // Reading from id 0 returns the two stored rows, DataID 1 and 2.
            List<GpsData> rows = service.sp_get4000records_tbldata(0);
            // A row without a driver cannot be written, and is left out of each copy alone.
            rows.Add(new GpsData());

            // Worked numbers: the first copy continues after the last DataID, 2, giving 3 and 4.
            // The lostData copy starts from 502 here, giving 503 and 504, which then becomes the
            // last DataID.
            service.insert_tbldata_list_resetID(rows);
            service.insert_tbldata_list_resetID_lostData(rows);

            Assert.Equal(504, service.sp_get_dataid_last());
            Assert.Equal(2, Database.Number("SELECT COUNT(*) FROM tbldata WHERE DataID IN (3, 4) AND DeviceID = 3"));
            Assert.Equal(2, Database.Number("SELECT COUNT(*) FROM tbldata WHERE DataID IN (503, 504) AND DeviceID = 3"));
        }
    }
}
