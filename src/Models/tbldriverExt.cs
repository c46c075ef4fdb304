using System;

namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A driver of a device, as sp_add_driver stores it.
    /// </summary>
    public class tbldriverExt
    {
        public string Imei { get; set; }
        public string NameDriver { get; set; }
        public string DriverLicense { get; set; }
        public string PhoneDriver { get; set; }
        public DateTime DayCreateLicense { get; set; }
        public DateTime DayExpiredLicense { get; set; }
    }
}
