/*
 * Carries one tbldata row with typed values. The tests read such rows through
 * sp_get4000records_tbldata and pass them to insert_tbldata_list_resetID and its lostData variant,
 * which copy them under new DataIDs.
 */
using System;

namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A row of tbldata as the database stores it.
    /// </summary>
    public class GpsData
    {
        public long AddressID { get; set; }
        public string Version { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public int Speed { get; set; }
        /// <summary>
        /// These nullable fields let columns left NULL, as in the rows the tests insert, read back
        /// as null.
        /// </summary>
        public int? Oilvalue { get; set; }
        public int? StatusKey { get; set; }
        public int? StatusDoor { get; set; }
        public int In_Out { get; set; }
        public int? Sleep { get; set; }
        public string TheDriver { get; set; }
        public DateTime DateSave { get; set; }
        public string IP { get; set; }
        public int DeviceID { get; set; }
        public string Imei { get; set; }
        public int? Cooler { get; set; }
    }
}
