namespace Project_Insert_Data.Models
{
    /// <summary>
    /// A row of tbltempdatesave.
    /// </summary>
    public class tbltempdatesave
    {
    }
}
