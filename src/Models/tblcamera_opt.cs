namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A registered camera and the number of days its recordings are kept.
    /// </summary>
    public class tblcamera_opt
    {
        public string Imei { get; set; }
        public int storage { get; set; }
    }
}
