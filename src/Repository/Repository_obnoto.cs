/*
 * Wraps an Entity Framework database around an already opened MySQL connection and runs raw SQL
 * and stored procedure calls against it. The procedure helpers turn a dictionary of values into a
 * positional "call name(@p0,@p1,...)" statement. The query helpers return the rows, or null when
 * creating the query throws, while the command helpers report whether any row was affected. Every
 * helper goes through Db, which the constructor sets, and Dispose closes the connection they all
 * share.
 */
using MySql.Data.MySqlClient;
using Project_Insert_Data.Conenction;
using Project_Insert_Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Project_Insert_Data.Repository
{
    public class Repository_obnoto : IRepository
    {
        public khndb4Context TNCctx { get; set; }
        public System.Data.Entity.Database Db { get; set; }

        public Repository_obnoto(string connectionString)
        {
            // The connection is opened here, before the context is built around it, so the context
            // receives a connection that is already open.
            MySqlConnection connection = new MySqlConnection(connectionString);
            connection.Open();
            try
            {
                TNCctx = new khndb4Context(connection, false);
                //Show log query
                TNCctx.Database.Log = message => Console.WriteLine(message);

                Db = TNCctx.Database;
                // Entity Framework measures CommandTimeout in seconds, so each command may run for
                // up to 600 seconds, which is ten minutes.
                Db.CommandTimeout = 600;
            }
            catch (MySqlException e)
            {

            }
        }

        public ConnectionState getConnectState()
        {
            // Reads the state of the connection behind Db, for example Closed right after Dispose.
            return Db.Connection.State;
        }
        //gom ca function va store procedure
        public IEnumerable<T> ExecuteSqlQuery<T>(string query)
        {
            try
            {
                // Entity Framework runs a SqlQuery result only when it is enumerated, so the query
                // executes when the caller applies FirstOrDefault or ToList to it.
                var result = Db.SqlQuery<T>(query);
                return result;
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Used by the dictionary-based ExecuteStoreProceduce to send its MySqlParameter array
        /// together with the text.
        /// </summary>
        private IEnumerable<T> ExecuteSqlQuery<T>(string query, object[] sqlParams)
        {
            try
            {
                var result = Db.SqlQuery<T>(query, sqlParams);
                return result;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        public IEnumerable<T> ExecuteStoreProceduce<T>(string storeProceduce, Dictionary<string, string> parameters)
        {
            // Adds one placeholder per dictionary entry and binds the values by position, in
            // enumeration order; the keys never reach the database. For {a: "x", b: null} the text
            // is "call proc(@p0,@p1)" with "x" and "" bound. A null dictionary gives "call
            // proc()".
            string query = "call " + storeProceduce + "(";
            List<object> sqlParams = new List<object>();
            if (parameters != null)
            {
                foreach (var item in parameters)
                {
                    string paramName = "@p" + sqlParams.Count;
                    sqlParams.Add(new MySqlParameter(paramName, item.Value ?? ""));
                    // Dictionary keys are unique, so only the final entry is written without a
                    // trailing comma.
                    if (parameters.LastOrDefault().Key == item.Key)
                        query += paramName;
                    else
                        query += paramName + ",";
                }
            }
            query += ")";
            var result = this.ExecuteSqlQuery<T>(query, sqlParams.ToArray());
            return result;
        }

        public IEnumerable<T> ExecuteStoreProceduce<T>(string storeProceduce)
        {
            // Nothing is appended after the name, so a procedure that takes no arguments is called
            // as "call name".
            string query = "call " + storeProceduce;
            var result = this.ExecuteSqlQuery<T>(query);
            return result;
        }

        public bool ExecuteSqlCommand(string storeProceduce, Dictionary<string, string> parameters)
        {
            // Builds the same positional call as ExecuteStoreProceduce, with a space before the
            // parenthesis, but runs it as a command with no catch, so a MySqlException reaches the
            // caller. True means at least one row was affected.
            string query = "call " + storeProceduce + " (";
            List<object> sqlParams = new List<object>();
            if (parameters != null)
            {
                foreach (var item in parameters)
                {
                    string paramName = "@p" + sqlParams.Count;
                    sqlParams.Add(new MySqlParameter(paramName, item.Value ?? ""));
                    if (parameters.LastOrDefault().Key == item.Key)
                        query += paramName;
                    else
                        query += paramName + ",";
                }
            }
            query += ")";
            var result = Db.ExecuteSqlCommand(query, sqlParams.ToArray());
            return (result >= 1);
        }

        public bool ExecuteSqlQuery_Basic(string query)
        {
            try
            {
                // Returns false both when no row was affected and when the command throws for any
                // reason.
                var result = Db.ExecuteSqlCommand(query);
                return (result >= 1);
            }
            catch
            {
                return false;
            }
        }

        public void Dispose()
        {
            try
            {
                // Closes the connection that every helper shares.
                Db.Connection.Close();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
