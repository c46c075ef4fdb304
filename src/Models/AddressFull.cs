namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A row of tbladdress.
    /// </summary>
    public class AddressFull
    {
    }
}
