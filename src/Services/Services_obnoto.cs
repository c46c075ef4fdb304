/*
 * Moves device information, driver and position rows between in-memory lists and the obnoto MySQL
 * tables. Write methods turn each list into one batch of SQL text and send it with
 * ExecuteSqlQuery_Params. Values are bound as @p0, @p1 and so on through AddParam, in the same
 * order the placeholders are written. Read methods call stored procedures by name and return the
 * first row, a list, or a default. Rep and connectionString_ are the shared state:
 * process_tblinfo_, sp_add_driver and insert_tbldata close and recreate Rep before sending, while
 * the other methods use it as it stands. Many failures are written to the console and turned into
 * a return value rather than thrown.
 */
using MySql.Data.MySqlClient;
using NReco.VideoConverter;
using Project_Insert_Data.Models;
using Project_Insert_Data.Repository;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Project_Insert_Data.Services
{
    /// <summary>
    /// Data access for the obnoto schema, built on a single Repository_obnoto that several
    /// methods replace with a fresh one before they write.
    /// </summary>
    public class Services_obnoto
    {
        /// <summary>
        /// process_tblinfo_, sp_add_driver and insert_tbldata close this repository and assign a
        /// new one built from connectionString_. All other methods use whichever instance is
        /// current, including one whose connection closeConnect or insert_tbltestdata_list has
        /// closed.
        /// </summary>
        Repository_obnoto Rep;
        /// <summary>
        /// Kept from the constructor so the batch writers can open a new Repository_obnoto with the
        /// same settings.
        /// </summary>
        public string connectionString_;
        /// <summary>
        /// Opens the first database connection right away, through the Repository_obnoto
        /// constructor.
        /// </summary>
        public Services_obnoto(string connectionString)
        {
            connectionString_ = connectionString;
            Rep = new Repository_obnoto(connectionString_);
        }

        public void closeConnect()
        {
            // Leaves Rep pointing at the repository it closed. The batch writers follow this call
            // with a new Repository_obnoto before they send anything.
            Rep.Dispose();
        }

        private static string AddParam(List<MySqlParameter> sqlParams, object value)
        {
            string paramName = "@p" + sqlParams.Count;
            sqlParams.Add(new MySqlParameter(paramName, Convert.ToString(value)));
            return paramName;
        }

        /// <summary>
        /// Reports true when at least one row was affected. A failed statement throws its
        /// MySqlException to the caller, which reports the failure.
        /// </summary>
        private bool ExecuteSqlQuery_Params(string query, List<MySqlParameter> sqlParams)
        {
            // Runs on the Rep that is current at the time of the call, so any replacement of Rep
            // has to happen before this. All statements in the text, separated by semicolons, are
            // sent as one command with one parameter array.
            var result = Rep.Db.ExecuteSqlCommand(query, sqlParams.ToArray());
            return (result >= 1);
        }

        public UserRole ValidateUser(string userName, string passWord)
        {
       

            // A user name or password that contains an apostrophe returns null without contacting
            // the database. A null argument throws NullReferenceException here.
            if (userName.Contains("'") || passWord.Contains("'"))
            {
                return null;
            }

            Dictionary<string, string> s1 = new Dictionary<string, string>();
            s1["_username"] = userName;
            s1["_pass"] = passWord;
            // The two values are bound by position as @p0 and @p1 in "call sp_Login(@p0,@p1)"; the
            // dictionary keys are not sent. The result is the first row, or null when no row comes
            // back or the repository returned null.
            var result = Rep.ExecuteStoreProceduce<UserRole>("sp_Login", s1)?.FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Runs the given SQL text unchanged through ExecuteSqlQuery_Basic, whose own catch already
        /// turns a failed statement into false. That result is discarded, and true is returned
        /// whether or not a row changed.
        /// </summary>
        public bool Update_tblwaypoint(string query)
        {
            try
            {
                Rep.ExecuteSqlQuery_Basic(query);
            }
            catch (MySqlException e)
            {
                Console.WriteLine("Device ID null");
            }
            catch (NullReferenceException e)
            {
                Console.WriteLine("System.NullReferenceException");
            }
            return true;
        }

        /// <summary>
        /// Same behaviour as Update_tblwaypoint: the SQL text is run unchanged and true is returned
        /// whatever the outcome.
        /// </summary>
        public bool process_tbl_ioelement(string query)
        {
            try
            {
                Rep.ExecuteSqlQuery_Basic(query);
            }
            catch (MySqlException e)
            {
                Console.WriteLine("Device ID null");
            }
            catch (NullReferenceException e)
            {
                Console.WriteLine("System.NullReferenceException");
            }
            return true;
        }

        /// <summary>
        /// Same behaviour as Update_tblwaypoint: the SQL text is run unchanged and true is returned
        /// whatever the outcome.
        /// </summary>
        public bool sp_update_tbldate_speed_0(string query)
        {
            try
            {
                Rep.ExecuteSqlQuery_Basic(query);
            }
            catch (MySqlException e)
            {
                Console.WriteLine("Device ID null");
            }
            catch (NullReferenceException e)
            {
                Console.WriteLine("System.NullReferenceException");
            }
            return true;
        }

        /// <summary>
        /// Rows with a positive InfoID are updated in place and all other rows are inserted. Each
        /// group is collected into its own batch with its own parameter list, and the inserts run
        /// before the updates. A failed batch throws its MySqlException to the caller.
        /// </summary>
        public void process_tblinfo_(List<tbldeviceinformation> listinfo)
        {
            try
            {
                string queryUpDate = "";
                string queryInsert = "";
                List<MySqlParameter> updateParams = new List<MySqlParameter>();
                List<MySqlParameter> insertParams = new List<MySqlParameter>();
                for (int i = 0; i < listinfo.Count; i++)
                {
                    //2018-03-21: chuyen sang dung InfoID cua record thay vi lay imei ao
                    if (long.Parse(listinfo[i].InfoID) > 0)
                    {
                        // Each UPDATE binds 16 values, the 15 SET columns and then InfoID. The
                        // first update row therefore uses @p0 to @p15 and the second starts at
                        // @p16. updateParams is separate from insertParams, so both batches number
                        // from @p0.
                        string queryTemp = " UPDATE tbldeviceinformation SET ";
                        queryTemp += "`VERSION`=" + AddParam(updateParams, listinfo[i].Version) + ", ";
                        queryTemp += "IPServer=" + AddParam(updateParams, listinfo[i].IPServer) + ", ";
                        queryTemp += "`PortServer`=" + AddParam(updateParams, listinfo[i].PortServer) + ", ";
                        // DateSave is the current local time, written into the text as a quoted
                        // literal with a two-digit year, so it takes no parameter name.
                        queryTemp += "DateSave='" + DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + "', ";
                        queryTemp += "SerialNumber=" + AddParam(updateParams, listinfo[i].SerialNumber) + ", ";
                        queryTemp += "NetworkName=" + AddParam(updateParams, listinfo[i].NetworkName) + ", ";
                        queryTemp += "Buzz=" + AddParam(updateParams, listinfo[i].Buzz) + ", ";
                        queryTemp += "Coordinates=" + AddParam(updateParams, listinfo[i].Coordinates) + ", ";
                        queryTemp += "TimerInfo=" + AddParam(updateParams, listinfo[i].TimerInfo) + ",";
                        queryTemp += "SimNumber=" + AddParam(updateParams, listinfo[i].SimNumber) + ", ";
                        queryTemp += "SignalStatus=" + AddParam(updateParams, listinfo[i].SignalStatus) + ", ";
                        queryTemp += "BuildDate=" + AddParam(updateParams, listinfo[i].BuildDate) + ", ";
                        queryTemp += "TimeDevice=" + AddParam(updateParams, listinfo[i].TimeDevice) + ", ";
                        queryTemp += "DateDevice=" + AddParam(updateParams, listinfo[i].DateDevice) + ", ";
                        queryTemp += "StatusFlashTB=" + AddParam(updateParams, listinfo[i].StatusFlashTB) + ", ";
                        queryTemp += "StatusFlashMicrochip=" + AddParam(updateParams, listinfo[i].StatusFlashMicrochip);

                        queryTemp += " WHERE InfoID=" + AddParam(updateParams, listinfo[i].InfoID) + ";";


                        // Each statement ends in a semicolon, so the updates join into one
                        // multi-statement text.
                        queryUpDate += queryTemp;
                    }
                    else
                    {
                        string queryTemp="";
                        // Each INSERT lists 34 columns and binds 33 values, because DateSave is
                        // inlined. The first insert row uses @p0 to @p32 and the next starts at
                        // @p33; one INSERT statement is added per row.
                        queryTemp = "INSERT INTO `obnoto`.`tbldeviceinformation` (`Imei`,`Version`,`APNName`,`APNUser`,`APNPass`,`IPServer`,`PortServer`,`DevicePassword`,`CompanyName`," +
                        "`CompanyAddr`,`VIN`,`VehicleNumber`,`DriverName`,`DriverLicense`,`DayCreateLicense`,`DayExpiredLicense`,`PhoneDriver1`,`PhoneDriver2`,`PhoneDriver3`,`Speed`," +
                            "`DateSave`,`SerialNumber`,`NetworkName`,`Buzz`,`Coordinates`,`TimerInfo`,`SimNumber`,`SignalStatus`,`BuildDate`,`TimeDevice`,`DateDevice`,`StatusDevice`,`StatusFlashTB`,`StatusFlashMicrochip`) VALUES";
                        queryTemp += "(";
                        queryTemp += AddParam(insertParams, listinfo[i].Imei) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].Version) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].APNName) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].APNUser) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].APNPass) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].IPServer) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].PortServer) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].DevicePassword) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].CompanyName) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].CompanyAddr) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].VIN) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].VehicleNumber) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].DriverName) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].DriverLicense) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].DayCreateLicense) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].DayExpiredLicense) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].PhoneDriver1) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].PhoneDriver2) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].PhoneDriver3) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].Speed) + ",";
                        queryTemp += "'" + DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + "',";
                        queryTemp += AddParam(insertParams, listinfo[i].SerialNumber) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].NetworkName) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].Buzz) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].Coordinates) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].TimerInfo) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].SimNumber) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].SignalStatus) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].BuildDate) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].TimeDevice) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].DateDevice) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].StatusDevice) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].StatusFlashTB) + ",";
                        queryTemp += AddParam(insertParams, listinfo[i].StatusFlashMicrochip);

                        queryTemp += ");";

                        queryInsert += queryTemp;
                    }

                }

                // A new repository opens a new connection, after the previous one is closed.
                closeConnect();
                Rep = new Repository_obnoto(connectionString_);
                // Empty batches are skipped, but the connection has already been closed and
                // reopened even when the list is empty.
                if (queryInsert.Length> 0)
                {
                    ExecuteSqlQuery_Params(queryInsert, insertParams);
                }
                if (queryUpDate.Length>0)
                {
                    ExecuteSqlQuery_Params(queryUpDate, updateParams);
                }
            }
            catch (NullReferenceException e)
            {
                // A NullReferenceException is only written to the console, and the method returns
                // normally.
                Console.WriteLine("System.NullReferenceException");
            }            
        }

       

        public bool sp_add_driver(List<tbldriverExt> listDriver)
        {
            string query = "";
            bool errFlag = false;
            List<MySqlParameter> sqlParams = new List<MySqlParameter>();
            foreach (var item in listDriver)
            {
                string queryTemp = "call sp_add_driver(";
                queryTemp += AddParam(sqlParams, item.Imei) + ",";
                queryTemp += AddParam(sqlParams, item.NameDriver) + ",";
                queryTemp += AddParam(sqlParams, item.DriverLicense) + ",";
                // Both license dates are formatted as text with a two-digit year before binding,
                // so the procedure receives strings in that format.
                queryTemp += AddParam(sqlParams, item.DayCreateLicense.ToString("yy-MM-dd HH:mm:ss")) + ",";
                queryTemp += AddParam(sqlParams, item.DayExpiredLicense.ToString("yy-MM-dd HH:mm:ss")) + ",";
                queryTemp += AddParam(sqlParams, item.PhoneDriver);
                queryTemp += ");";
                query += queryTemp;
            }
            // The connection is replaced before sending, even when the list is empty.
            closeConnect();
            Rep = new Repository_obnoto(connectionString_);
            if (query.Length > 0)
            {
                try
                {
                    errFlag = ExecuteSqlQuery_Params(query, sqlParams);
                }
                catch (MySqlException)
                {
                    Console.WriteLine("Device ID null");
                }
            }
            
            return errFlag;

        }

        /// <summary>
        /// A flag_query of 1 adds the row to the multi-row INSERT, a flag of 2 adds an UPDATE keyed
        /// by DataID, and any other flag is ignored. It returns false when a batch fails, and the
        /// updates are then not sent.
        /// </summary>
        public bool insert_tbldata(List<tbldata> listdata)
        {
            try
            {
                string queryUpdateTheDriver = "";
                List<MySqlParameter> updateParams = new List<MySqlParameter>();
                List<MySqlParameter> insertParams = new List<MySqlParameter>();

                // The INSERT header is written once, and every flag-1 row appends " (...)," to it.
                // Each row binds 17 values for 17 columns, so the first inserted row uses @p0 to
                // @p16 and the second @p17 to @p33.
                string query = "INSERT INTO `obnoto`.`tbldata`";
                query += " (`DataID`,`AddressID`,`Version`,`Latitude`,`Longitude`,`Speed`,`Oilvalue`,`StatusKey`,`StatusDoor`,`In_Out`,`Sleep`,`TheDriver`,`DateSave`,`IP`,`DeviceID`,`Imei`,`Cooler`) ";
                query += "VALUES";
                for (int i = 0; i < listdata.Count; i++)
                {
                    if (listdata[i].flag_query == 2)
                    {
                        // Each flag-2 UPDATE writes Sleep as the literal 2 and binds nine values,
                        // the last being DataID for the WHERE clause. The first update uses @p0 to
                        // @p8 in updateParams and the next starts at @p9.
                        string strLine = " UPDATE tblData SET ";
                        strLine += "Sleep = 2, ";
                        strLine += "DateSave=" + AddParam(updateParams, listdata[i].tm) + ", ";
                        strLine += "`VERSION`=" + AddParam(updateParams, listdata[i].version) + ", ";
                        strLine += "Latitude=" + AddParam(updateParams, listdata[i].latitude4) + ", ";
                        strLine += "Longitude=" + AddParam(updateParams, listdata[i].longitude4) + ", ";
                        strLine += "In_Out=" + AddParam(updateParams, listdata[i].in_out) + ", ";
                        strLine += "TheDriver=" + AddParam(updateParams, listdata[i].theDriver) + ", ";
                        strLine += "Cooler=" + AddParam(updateParams, listdata[i].Cooler) + ", ";
                        strLine += "Oilvalue=" + AddParam(updateParams, listdata[i].oldValue);
                        strLine += " WHERE DataID=" + AddParam(updateParams, listdata[i].dataid) + ";";

                        queryUpdateTheDriver += strLine;
                    }
                    // A row matches at most one of the two flag checks, since flag_query holds a
                    // single value.
                    if (listdata[i].flag_query == 1)
                    {
                        query += " (";
                        query += AddParam(insertParams, listdata[i].dataid) + ",";
                        query += AddParam(insertParams, listdata[i].AddressID) + ",";
                        query += AddParam(insertParams, listdata[i].version) + ",";
                        query += AddParam(insertParams, listdata[i].latitude4) + ",";
                        query += AddParam(insertParams, listdata[i].longitude4) + ",";
                        query += AddParam(insertParams, listdata[i].speed) + ",";
                        query += AddParam(insertParams, listdata[i].oldValue) + ",";
                        query += AddParam(insertParams, listdata[i].statusKey) + ",";
                        query += AddParam(insertParams, listdata[i].statusDoor) + ",";
                        query += AddParam(insertParams, listdata[i].in_out) + ",";
                        query += AddParam(insertParams, listdata[i].sleep) + ",";
                        query += AddParam(insertParams, listdata[i].theDriver) + ",";
                        query += AddParam(insertParams, listdata[i].tm) + ",";
                        query += AddParam(insertParams, listdata[i].ip) + ",";
                        query += AddParam(insertParams, listdata[i].deviceid) + ",";
                        query += AddParam(insertParams, listdata[i].imei) + ",";
                        query += AddParam(insertParams, listdata[i].Cooler);
                        query += "),";
                    }
                }
               
                // The connection is replaced before anything is sent, including when no row had
                // flag 1 or 2.
                closeConnect();
                Rep = new Repository_obnoto(connectionString_);
                // The INSERT is sent only when there are flag-1 rows, since an empty VALUES list
                // would fail and stop the updates.
                if (insertParams.Count > 0)
                {
                    // Every tuple was followed by a comma. After trimming, the final comma is
                    // removed and a semicolon appended, so "VALUES (@p0,...), (@p17,...)," becomes
                    // "VALUES (@p0,...), (@p17,...);".
                    query = query.Trim();
                    char[] carray;
                    carray = query.ToCharArray();
                    if (carray[carray.Length - 1].Equals(','))
                    {
                        query = query.Remove(query.Length - 1, 1);
                    }
                    ExecuteSqlQuery_Params(query + ";", insertParams);
                    // Blocks the calling thread for 200 milliseconds between the INSERT and the
                    // updates.
                    Thread.Sleep(200);
                }
                if ((queryUpdateTheDriver).Length > 0)
                {     
                    ExecuteSqlQuery_Params(queryUpdateTheDriver, updateParams);

                }
                // Reached only when both batches ran without throwing; the affected-row results of
                // ExecuteSqlQuery_Params are not checked.
                return true;
            }
            catch (MySqlException e)
            {
                Console.WriteLine("Device ID null");
                return false;
            }
            catch (System.NullReferenceException e)
            {
                Console.WriteLine("System.NullReferenceException");
                return false;
            }
         }
 
        public int add_data_v2CoolerTDate(tbldata item)
        {
            // Sends all 19 values as @p0 to @p18 of "call add_data_v2CoolerTDate (...)", by
            // position in the dictionary's enumeration order; the keys themselves are never sent.
            // Returns 1 when at least one row was affected, 0 when none was, and -1 after a
            // MySqlException or NullReferenceException. It uses the current Rep without reopening
            // it.
            try
            {
                Dictionary<string, string> mapParam = new Dictionary<string, string>();
                mapParam["_Version"] = item.version;
                mapParam["_Imei"] = item.imei;
                mapParam["_Latitude"] = item.latitude4;
                mapParam["_Longitude"] = item.longitude4;
                mapParam["_Speed"] = item.speed;
                mapParam["_OilValue"] = item.oldValue;
                mapParam["_StatusKey"] = item.statusKey;
                mapParam["_StatusDoor"] = item.statusDoor;
                mapParam["_In_Out"] = item.in_out;
                mapParam["_Sleep"] = item.sleep;
                mapParam["_TheDriver"] = item.theDriver;
                mapParam["_IP"] = item.ip;
                mapParam["lat2"] = item.latitude5;
                mapParam["lng2"] = item.longitude5;
                mapParam["_VehicleNumber"] = item.VehicleNumber;
                mapParam["_Vin"] = item.Vin;
                mapParam["_Cooler"] = item.Cooler;
                mapParam["_DateSave"] = item.tm;
                mapParam["nameDevice_"] = item.nameDevice;

                var result = Rep.ExecuteSqlCommand("add_data_v2CoolerTDate", mapParam);
                return (result == true) ? 1 : 0;
            }
            catch (MySqlException e)
            {
                Console.WriteLine("Device ID null");
                return -1;
            }
            catch (NullReferenceException e)
            {
                Console.WriteLine("System.NullReferenceException");
                return -1;
            }
        }

        //Test obnoto
        public bool insert_tbltestdata(List<tbldata> listdata)
        {
            // Builds a single multi-row INSERT into tbltestdata with five bound values per row, so
            // two rows become "VALUES (@p0,...,@p4), (@p5,...,@p9)". It runs on the current Rep
            // without reopening, and returns true after any run that does not throw, even if no
            // row was affected.
            try
            {
                string query = "INSERT INTO `obnoto`.`tbltestdata`";
                query += " (`imei`,`speed`,`lat`,`long`,`datesave`) ";
                query += "VALUES";
                List<MySqlParameter> sqlParams = new List<MySqlParameter>();
                for (int i = 0; i < listdata.Count; i++)
                {
                    query += " (";
                    query += AddParam(sqlParams, listdata[i].imei) + ",";
                    query += AddParam(sqlParams, listdata[i].speed) + ",";
                    query += AddParam(sqlParams, listdata[i].latitude4) + ",";
                    query += AddParam(sqlParams, listdata[i].longitude4) + ",";
                    query += AddParam(sqlParams, listdata[i].tm);
                    query += ")";
                    // A comma goes only between tuples. An empty list leaves "VALUES" with nothing
                    // after it, so the insert fails and false is returned.
                    if (i < listdata.Count - 1)
                    {
                        query += ",";
                    }
                }
                ExecuteSqlQuery_Params(query, sqlParams);
                return true;
            }
            catch (MySqlException e)
            {
                Console.WriteLine("Device ID null");
                return false;
            }
            catch (NullReferenceException e)
            {
                Console.WriteLine("System.NullReferenceException");
                return false;
            }
        }

        /// <summary>
        /// Inserts one statement per inner list, and a failing list does not stop the lists after
        /// it, but makes the result false. The shared connection is closed at the end, so Rep cannot
        /// run further commands until it is replaced.
        /// </summary>
        public bool insert_tbltestdata_list(List<List<tbldata>> listdata_final)
        {
            bool stored = true;
            foreach (var item in listdata_final)
            {
                try
                {
                    string query = "INSERT INTO `obnoto`.`tbltestdata`";
                    query += " (`imei`,`speed`,`lat`,`long`,`datesave`) ";
                    query += "VALUES";
                    // A new parameter list for each inner list restarts the numbering at @p0 for
                    // every statement.
                    List<MySqlParameter> sqlParams = new List<MySqlParameter>();
                    for (int i = 0; i < item.Count; i++)
                    {
                        query += " (";
                        query += AddParam(sqlParams, item[i].imei) + ",";
                        query += AddParam(sqlParams, item[i].speed) + ",";
                        query += AddParam(sqlParams, item[i].latitude4) + ",";
                        query += AddParam(sqlParams, item[i].longitude4) + ",";
                        query += AddParam(sqlParams, item[i].tm);
                        query += ")";
                        if (i < item.Count - 1)
                        {
                            query += ",";
                        }
                    }
                    ExecuteSqlQuery_Params(query, sqlParams);

                }
                catch (MySqlException e)
                {
                    Console.WriteLine("Device ID null");
                    stored = false;
                }
                catch (NullReferenceException e)
                {
                    // A NullReferenceException is only logged and leaves stored unchanged, so it
                    // does not make the result false.
                    Console.WriteLine("System.NullReferenceException");
                }
            }
            closeConnect();
            return stored;
        }


        public bool insert_tbldata_list(List<List<tbldata>> listdata_final)
        {
            // Uses the same per-list batching as insert_tbltestdata_list, but into tbldata. Each
            // row binds 16 values, so the first row uses @p0 to @p15 and the second starts at
            // @p16. An empty inner list leaves "VALUES" with nothing after it, so that statement
            // fails and stored becomes false. Unlike insert_tbltestdata_list, this method leaves
            // the connection open at the end.
            bool stored = true;
            foreach (var item in listdata_final)
            {
                try
                {
                    string query = "INSERT INTO `obnoto`.`tbldata`";
                    query += " (`DataID`,`AddressID`,`Version`,`Latitude`,`Longitude`,`Speed`,`Oilvalue`,`StatusKey`,`StatusDoor`,`In_Out`,`Sleep`,`TheDriver`,`DateSave`,`IP`,`DeviceID`,`Imei`,`Cooler`) ";
                    query += "VALUES";
                    List<MySqlParameter> sqlParams = new List<MySqlParameter>();
                    for (int i = 0; i < item.Count; i++)
                    {
                        query += " (";
                        query += AddParam(sqlParams, item[i].dataid) + ",";
                        // AddressID is the literal 1 for every row, so it takes no parameter and
                        // the row's own AddressID is not used.
                        query += "1,";
                        query += AddParam(sqlParams, item[i].version) + ",";
                        query += AddParam(sqlParams, item[i].latitude4) + ",";
                        query += AddParam(sqlParams, item[i].longitude4) + ",";
                        query += AddParam(sqlParams, item[i].speed) + ",";
                        query += AddParam(sqlParams, item[i].oldValue) + ",";
                        query += AddParam(sqlParams, item[i].statusKey) + ",";
                        query += AddParam(sqlParams, item[i].statusDoor) + ",";
                        query += AddParam(sqlParams, item[i].in_out) + ",";
                        query += AddParam(sqlParams, item[i].sleep) + ",";
                        query += AddParam(sqlParams, item[i].theDriver) + ",";
                        query += AddParam(sqlParams, item[i].tm) + ",";
                        query += AddParam(sqlParams, item[i].ip) + ",";
                        query += AddParam(sqlParams, item[i].deviceid) + ",";
                        query += AddParam(sqlParams, item[i].imei) + ",";
                        query += AddParam(sqlParams, item[i].Cooler);
                        query += ")";
                        if (i < item.Count - 1)
                        {
                            query += ",";
                        }
                    }
                  
                    ExecuteSqlQuery_Params(query, sqlParams);
                
                }
                catch (MySqlException e)
                {
                    Console.WriteLine("Device ID null");
                    stored = false;
                }
                catch (NullReferenceException e)
                {
                    // As in insert_tbltestdata_list, a NullReferenceException is logged without
                    // making the result false.
                    Console.WriteLine("System.NullReferenceException");
                }
            }
            return stored;
        }

        public ConnectionState checkConnect()
        {
            // Reports the state of the current Rep's connection, such as Closed right after
            // closeConnect.
            return Rep.getConnectState();
        }

        public long sp_get_dataid_last()
        {
            // Calls the procedure with no parentheses and returns its first value, or 0 when it
            // returns no rows. insert_tbldata_list_resetID treats that 0 as meaning there is no
            // stored id.
            var result = Rep.ExecuteStoreProceduce<long>("sp_get_dataid_last").FirstOrDefault();
            return result;
        }

        public long fn_get_addressid(string lat, string long_)
        {
            // Reads the function's value with lat bound as @p0 and long_ as @p1. The call goes
            // straight through Rep.Db, so the repository helpers' catches do not apply. Returns 0
            // when no row comes back.
            var result = Rep.Db.SqlQuery<long>("select obnoto.fn_get_addressid(@p0,@p1);", new MySqlParameter("@p0", lat), new MySqlParameter("@p1", long_)).FirstOrDefault();
            return result;
        }

        public List<tbldevice> sp_get_all_tbldeviceT()
        {
            // ToList runs the procedure at once and copies the rows. A null from the repository
            // makes ToList throw ArgumentNullException.
            var result = Rep.ExecuteStoreProceduce<tbldevice>("sp_get_all_tbldeviceT").ToList();
            return result;
        }
        public tbltempdatesave sp_get_tbltempdatesave_by_date(DateTime date_)
        {
            Dictionary<string, string> s1 = new Dictionary<string, string>();
            // Only the calendar day is sent: the time part is written as zeros, so two times on
            // the same day look up the same row.
            s1["date_"] = date_.ToString("yy-MM-dd 00:00:00");
            var result = Rep.ExecuteStoreProceduce<tbltempdatesave>("sp_get_tbltempdatesave_by_date", s1).FirstOrDefault();
            return result;
        }

        public List<DeviceStatus> sp_get_tbldata_by_addressid_1(int deviceid, long dataid)
        {
            Dictionary<string, string> s1 = new Dictionary<string, string>();
            // Both numbers are sent as text, deviceid as @p0 and dataid as @p1.
            s1["deviceid_"] = deviceid.ToString();
            s1["dataid_"] = dataid.ToString();
            var result = Rep.ExecuteStoreProceduce<DeviceStatus>("sp_get_tbldata_by_addressid_1", s1).ToList();
            return result;
        }

        public AddressFull sp_get_tbladdress_by_coord_(decimal lat_, decimal long_)
        {
            Dictionary<string, string> s1 = new Dictionary<string, string>();
            // decimal.ToString follows the current culture, so a comma decimal separator is
            // replaced by a dot: a value that formats as 10,5 is sent as 10.5.
            s1["Latitude_"] = lat_.ToString().Replace(",", ".");
            s1["Longitude_"] = long_.ToString().Replace(",", ".");
            var result1 = Rep.ExecuteStoreProceduce<AddressFull>("sp_get_tbladdress_by_coord_", s1);
            AddressFull result = null;
            // Returns null both when the repository returned null and when the procedure returned
            // no rows.
            if (result1 != null)
            {
                result = result1.FirstOrDefault();

                return result;
            }
            else
                return result;

        }
        public long sp_get_last_addressid()
        {
            // Returns the first value, or 0 when there is none.
            var result = Rep.ExecuteStoreProceduce<long>("sp_get_last_addressid").FirstOrDefault();
            return result;
        }

        public void excuteStringCode(string code_)
        {
            // Runs the given SQL text through ExecuteSqlQuery_Basic and discards its true or false
            // result, so the caller gets no report of failure.
            Rep.ExecuteSqlQuery_Basic(code_);
        }
        public GpsData sp_get_tbldata_by_deviceid(int deviceid_)
        {
            // Returns null when the procedure returns no rows or when anything in the call throws.
            try
            {
                Dictionary<string, string> s1 = new Dictionary<string, string>();
                s1["deviceid_"] = deviceid_.ToString();
                var result = Rep.ExecuteStoreProceduce<GpsData>("sp_get_tbldata_by_deviceid", s1).FirstOrDefault();
                return result;
            }
            catch
            {
                return null;
            }
        }
        public List<GpsData> sp_get4000records_tbldata(long _dataid)
        {
            Dictionary<string, string> s1 = new Dictionary<string, string>();
            s1["_dataid"] = _dataid.ToString();
            // The id is sent as @p0, and ToList runs the procedure at once.
            var result = Rep.ExecuteStoreProceduce<GpsData>("sp_get4000records_tbldata", s1).ToList();
            return result;
        }
        /// <summary>
        /// Renumbers DataID upward from the last stored id, or from 10000 when that lookup returns
        /// 0. For example, with a last id of 500 and three rows, the new ids are 501, 502 and 503.
        /// It returns false when the insert fails.
        /// </summary>
        public bool insert_tbldata_list_resetID(List<GpsData> listdata)
        {
            try
            {
                // The last id is read once, on the current Rep, before the batch is built; every
                // later id is computed locally from it.
                long DataID;
                DataID = sp_get_dataid_last();
                if (DataID == 0)
                {
                    DataID = 10000;
                }
                List<MySqlParameter> sqlParams = new List<MySqlParameter>();
                string query = "INSERT INTO `obnoto`.`tbldata`";
                query += " (`DataID`,`AddressID`,`Version`,`Latitude`,`Longitude`,`Speed`,`Oilvalue`,`StatusKey`,`StatusDoor`,`In_Out`,`Sleep`,`TheDriver`,`DateSave`,`IP`,`DeviceID`,`Imei`,`Cooler`) ";
                query += "VALUES";
                foreach (var item in listdata)
                {
                    // rowStart and paramStart record where this row's text and parameters begin,
                    // so the catch can cut back to them.
                    int rowStart = query.Length;
                    int paramStart = sqlParams.Count;
                    try
                    {
                        // DataID is increased before anything can fail, so a dropped row still
                        // uses up its id: with a last id of 500 and a failing second row, the
                        // stored ids are 501 and 503.
                        DataID = DataID + 1;
                        query += " (";
                        // DataID and the nullable columns below go in as literal text, not
                        // parameters, so each row binds only ten values: the first row uses @p0 to
                        // @p9 and the second @p10 to @p19.
                        query += DataID + ",";
                        query += AddParam(sqlParams, item.AddressID) + ",";


                        query += AddParam(sqlParams, item.Version) + ",";
                        query += AddParam(sqlParams, item.Latitude) + ",";
                        query += AddParam(sqlParams, item.Longitude) + ",";
                        query += AddParam(sqlParams, item.Speed) + ",";
                        // A nullable value that has no value is written as 0.
                        query += ((item.Oilvalue.HasValue) ? (item.Oilvalue.Value.ToString()) : ("0")) + ",";
                        query += ((item.StatusKey.HasValue) ? (item.StatusKey.Value.ToString()) : ("0")) + ",";
                        query += ((item.StatusDoor.HasValue) ? (item.StatusDoor.Value.ToString()) : ("0")) + ",";
                        query += AddParam(sqlParams, item.In_Out.ToString()) + ",";
                        query += ((item.Sleep.HasValue) ? (item.Sleep.Value.ToString()) : ("0")) + ",";
                        query += AddParam(sqlParams, item.TheDriver.ToString()) + ",";
                        // DateSave is inlined as a quoted literal with a two-digit year.
                        query += "'" + item.DateSave.ToString("yy-MM-dd HH:mm:ss") + "',";
                        query += AddParam(sqlParams, item.IP) + ",";
                        query += AddParam(sqlParams, item.DeviceID) + ",";
                        query += AddParam(sqlParams, item.Imei) + ",";
                        query += (item.Cooler.HasValue) ? (item.Cooler.Value.ToString()) : ("0");
                        query += "),";

                    }
                    catch
                    {
                        // A row that throws partway through is taken out again with its
                        // parameters, so the other rows of the batch are still inserted.
                        query = query.Remove(rowStart);
                        sqlParams.RemoveRange(paramStart, sqlParams.Count - paramStart);
                    }
                }
                query = query.Trim();
                char[] carray;
                carray = query.ToCharArray();
                // An empty list leaves the text ending in "VALUES", so no comma is trimmed and the
                // insert fails, which makes the result false.
                if (carray[carray.Length - 1].Equals(','))
                {
                    query = query.Remove(query.Length - 1, 1);
                }

                // Sent on the current Rep; unlike insert_tbldata, this method does not reopen the
                // connection.
                ExecuteSqlQuery_Params(query + ";", sqlParams);
            }
            catch (MySqlException e)
            {
                Console.WriteLine("Device ID null");
                return false;
            }
            catch (NullReferenceException e)
            {
                // A NullReferenceException is logged, and the method falls through to return true.
                Console.WriteLine("System.NullReferenceException");
            }
            return true;
        }
        public bool insert_tbldata_list_resetID_lostData(List<GpsData> listdata)
        {
            try
            {
                // Builds the same batch as insert_tbldata_list_resetID, except numbering starts
                // from the fixed value 502 with no lookup, so three rows get 503, 504 and 505. An
                // empty list makes the insert fail, and false is returned.
                long DataID = 502;              
                List<MySqlParameter> sqlParams = new List<MySqlParameter>();
                string query = "INSERT INTO `obnoto`.`tbldata`";
                query += " (`DataID`,`AddressID`,`Version`,`Latitude`,`Longitude`,`Speed`,`Oilvalue`,`StatusKey`,`StatusDoor`,`In_Out`,`Sleep`,`TheDriver`,`DateSave`,`IP`,`DeviceID`,`Imei`,`Cooler`) ";
                query += "VALUES";
                foreach (var item in listdata)
                {
                    int rowStart = query.Length;
                    int paramStart = sqlParams.Count;
                    try
                    {
                        DataID = DataID + 1;
                        query += " (";
                        query += DataID + ",";
                        query += AddParam(sqlParams, item.AddressID) + ",";


                        query += AddParam(sqlParams, item.Version) + ",";
                        query += AddParam(sqlParams, item.Latitude) + ",";
                        query += AddParam(sqlParams, item.Longitude) + ",";
                        query += AddParam(sqlParams, item.Speed) + ",";
                        query += ((item.Oilvalue.HasValue) ? (item.Oilvalue.Value.ToString()) : ("0")) + ",";
                        query += ((item.StatusKey.HasValue) ? (item.StatusKey.Value.ToString()) : ("0")) + ",";
                        query += ((item.StatusDoor.HasValue) ? (item.StatusDoor.Value.ToString()) : ("0")) + ",";
                        query += AddParam(sqlParams, item.In_Out.ToString()) + ",";
                        query += ((item.Sleep.HasValue) ? (item.Sleep.Value.ToString()) : ("0")) + ",";
                        query += AddParam(sqlParams, item.TheDriver.ToString()) + ",";
                        query += "'" + item.DateSave.ToString("yy-MM-dd HH:mm:ss") + "',";
                        query += AddParam(sqlParams, item.IP) + ",";
                        query += AddParam(sqlParams, item.DeviceID) + ",";
                        query += AddParam(sqlParams, item.Imei) + ",";
                        query += (item.Cooler.HasValue) ? (item.Cooler.Value.ToString()) : ("0");
                        query += "),";

                    }
                    catch
                    {
                        // Removes the failed row's text and parameters again; its DataID stays
                        // used up, which leaves a gap in the ids.
                        query = query.Remove(rowStart);
                        sqlParams.RemoveRange(paramStart, sqlParams.Count - paramStart);
                    }
                }
                query = query.Trim();
                char[] carray;
                carray = query.ToCharArray();
                if (carray[carray.Length - 1].Equals(','))
                {
                    query = query.Remove(query.Length - 1, 1);
                }

                ExecuteSqlQuery_Params(query + ";", sqlParams);
            }
            catch (MySqlException e)
            {
                Console.WriteLine("Device ID null");
                return false;
            }
            catch (NullReferenceException e)
            {
                // As in insert_tbldata_list_resetID, a NullReferenceException is only logged and
                // true is returned.
                Console.WriteLine("System.NullReferenceException");
            }
            return true;
        }
        //=====================lay ve camera==================
        public List<tblcamera_opt> sp_get_all_tblcamera_opt()
        {
            // Starts as an empty list, so the caller gets an empty list rather than null when the
            // repository returns null or when anything throws, including running the procedure
            // inside ToList.
            List<tblcamera_opt> result = new List<tblcamera_opt>();
            try
            {
                var result1 = Rep.ExecuteStoreProceduce<tblcamera_opt>("sp_get_all_tblcamera_opt");
                if (result1 != null)
                {
                    result = result1.ToList();
                }
                return result;
            }
            catch
            {
                return result;
            }
        }
    }
}
