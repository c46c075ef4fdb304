namespace Project_Insert_Data.Interfaces
{
    /// <summary>
    /// Implemented by the repositories. Nothing calls through it.
    /// </summary>
    public interface IRepository
    {
    }
}
