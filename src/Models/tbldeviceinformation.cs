/*
 * Carries one device's settings and driver details as text to process_tblinfo_. The write tests
 * show that call inserting a row whose InfoID is "0" and updating the stored row whose InfoID
 * matches any other value.
 */
namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A row of tbldeviceinformation, with every value as text. InfoID 0 marks a new row.
    /// </summary>
    public class tbldeviceinformation
    {
        /// <summary>
        /// Kept as text rather than a number, so "0" must be passed as that string to mark a new
        /// row. The update test supplies only InfoID and Version and leaves the other fields null.
        /// </summary>
        public string InfoID { get; set; }
        public string Imei { get; set; }
        public string Version { get; set; }
        public string APNName { get; set; }
        public string APNUser { get; set; }
        public string APNPass { get; set; }
        public string IPServer { get; set; }
        public string PortServer { get; set; }
        public string DevicePassword { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddr { get; set; }
        public string VIN { get; set; }
        public string VehicleNumber { get; set; }
        public string DriverName { get; set; }
        public string DriverLicense { get; set; }
        /// <summary>
        /// The license days are text here, while tbldriverExt holds the same facts as DateTime
        /// values.
        /// </summary>
        public string DayCreateLicense { get; set; }
        public string DayExpiredLicense { get; set; }
        public string PhoneDriver1 { get; set; }
        public string PhoneDriver2 { get; set; }
        public string PhoneDriver3 { get; set; }
        public string Speed { get; set; }
        public string SerialNumber { get; set; }
        public string NetworkName { get; set; }
        public string Buzz { get; set; }
        public string Coordinates { get; set; }
        public string TimerInfo { get; set; }
        public string SimNumber { get; set; }
        public string SignalStatus { get; set; }
        public string BuildDate { get; set; }
        public string TimeDevice { get; set; }
        public string DateDevice { get; set; }
        public string StatusDevice { get; set; }
        public string StatusFlashTB { get; set; }
        public string StatusFlashMicrochip { get; set; }
    }
}
