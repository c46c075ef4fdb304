/*
 * Carries one GPS record as a device sends it, with every value still text, to the write calls of
 * Services_obnoto. flag_query decides for each row whether it is inserted as new or updates the
 * stored row with the same dataid. The write tests use flag 1 for an insert and flag 2 for an
 * update.
 */
namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A GPS record as a device sends it, with every value as text. flag_query 1 inserts it and 2 updates it.
    /// </summary>
    public class tbldata
    {
        public string dataid { get; set; }
        public string AddressID { get; set; }
        public string version { get; set; }
        /// <summary>
        /// Two coordinate pairs are carried, and the tests fill both pairs with the same values.
        /// </summary>
        public string latitude4 { get; set; }
        public string longitude4 { get; set; }
        public string latitude5 { get; set; }
        public string longitude5 { get; set; }
        public string speed { get; set; }
        public string oldValue { get; set; }
        public string statusKey { get; set; }
        public string statusDoor { get; set; }
        public string in_out { get; set; }
        public string sleep { get; set; }
        public string theDriver { get; set; }
        public string tm { get; set; }
        public string ip { get; set; }
        public string deviceid { get; set; }
        public string imei { get; set; }
        public string Cooler { get; set; }
        public string VehicleNumber { get; set; }
        public string Vin { get; set; }
        public string nameDevice { get; set; }
        public int flag_query { get; set; }
    }
}
