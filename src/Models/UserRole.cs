namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A row returned by sp_Login.
    /// </summary>
    public class UserRole
    {
    }
}
