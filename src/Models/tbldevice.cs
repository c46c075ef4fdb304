namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A row of tbldevice.
    /// </summary>
    public class tbldevice
    {
    }
}
