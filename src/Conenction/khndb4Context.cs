using System.Data.Common;
using System.Data.Entity;

namespace Project_Insert_Data.Conenction
{
    /// <summary>
    /// The context over the obnoto database. It maps no entity sets; the repository runs raw SQL
    /// through Database. The schema comes from obnoto.sql, so no initializer runs.
    /// </summary>
    public class khndb4Context : DbContext
    {
        static khndb4Context()
        {
            Database.SetInitializer<khndb4Context>(null);
        }

        public khndb4Context(DbConnection existingConnection, bool contextOwnsConnection)
            : base(existingConnection, contextOwnsConnection)
        {
        }
    }
}
