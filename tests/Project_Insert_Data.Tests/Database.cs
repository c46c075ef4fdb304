using MySql.Data.MySqlClient;
using System;
using System.Configuration;
using Xunit;

// The tests share the tables of the one obnoto database, so none of them run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Project_Insert_Data.Tests
{
    /// <summary>
    /// Puts rows into the obnoto database of the README's commands, through the program's own
    /// connection string.
    /// </summary>
    static class Database
    {
        public static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["obnoto_t"].ConnectionString;

        /// <summary>
        /// Runs sql with values bound as @p0, @p1, ...
        /// </summary>
        public static void Run(string sql, params object[] values)
        {
            Number(sql, values);
        }

        /// <summary>
        /// Runs sql with values bound as @p0, @p1, ... and gives the first column of its first row
        /// as a number (0 when there is none).
        /// </summary>
        public static long Number(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                MySqlCommand command = new MySqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }
    }
}
