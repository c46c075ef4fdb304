namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A tbldata row returned by sp_get_tbldata_by_addressid_1.
    /// </summary>
    public class DeviceStatus
    {
    }
}
