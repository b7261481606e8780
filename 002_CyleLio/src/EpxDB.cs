/*
 * Wraps a Firebird database for a web application: each method builds one or more SQL statements,
 * opens its own FbConnection from the "EpxDB" connection string, runs them and returns rows, a
 * single value or a status text. Every database call is gated on the "EpxDB" app setting being an
 * empty string; with any other value the methods skip the database and return empty or null
 * results. Results travel in getData, whose retMsg holds either a status such as "OK", "No data"
 * or "ERR: ..." or a value the caller needs, while retData holds a DataSet. setTableId, copyTable
 * and setMetadata first call getTable on a fresh EpxDB to fetch a value they then write back, so
 * that lookup runs on its own connection. convertDRDSF turns an open reader into a DataSet for
 * sqlTable and findDocument.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class EpxDB
{
    /// <summary>
    /// Result envelope returned by most methods; Serializable lets it be stored or passed across a
    /// serialization boundary, such as session state.
    /// </summary>
    [Serializable]
    public class getData
    {
        /// <summary>
        /// Null whenever a method fails, finds no rows or skips the database; getTable sets it only
        /// when at least one row came back.
        /// </summary>
        public DataSet retData;
        /// <summary>
        /// Status text, or for setTableId and copyTable the PROGRAM code fetched before writing;
        /// stays null on paths that neither succeed nor catch an exception.
        /// </summary>
        public string retMsg;
    }

    /// <summary>
    /// Name pair filled by getProfile; both fields stay null when no row matches or the database is
    /// skipped.
    /// </summary>
    public class myProfile
    {
        public string FIRST_NAME;
        public string LAST_NAME;
    }

    /// <summary>
    /// One TREE row as text, filled by getMetaData; each field is the column value's ToString, so a
    /// database NULL (DBNull) becomes an empty string.
    /// </summary>
    public class metaData
    {
        public string PK;
        public string DESCRIPTION;
        public string COMMENT;
        public string TAGS;
        public string CREATED_BY;
        public string CREATED_DATE;
    }

    /// <summary>
    /// Copies every result set of a Firebird reader into its own DataTable, in the order the reader
    /// returns them, so callers pick tables by index. The reader is read to the end but not closed
    /// here; the caller's connection close ends it.
    /// </summary>
    public static DataSet convertDRDSF(FbDataReader reader )
    {
        DataSet retDS = new DataSet();
        DataTable dtTemp = null, dtType = null;
        int iCount = 0;

        // A do/while with NextResult is used so the first result set is handled without a prior
        // NextResult call and each later set gets its own table.
        do
        {
            // A null schema means the current result has no columns, which is the case for a
            // statement that returns no rows; the else branch records its affected-row count
            // instead.
            DataTable dtSchema = reader.GetSchemaTable();
            dtType = new DataTable();

            if (dtSchema != null)
            {
                foreach (DataRow drow in dtSchema.Rows)
                {
                    // Columns are created with the schema's name and CLR type so values keep their
                    // types; two result columns with the same name would make Columns.Add throw a
                    // DuplicateNameException.
                    string columnName = (string)drow["ColumnName"];
                    DataColumn dataColumn = new DataColumn(columnName,
                    (Type)drow["DataType"]);

                    dtType.Columns.Add(dataColumn);
                }

                // The table is added before it is filled, so even a result with zero rows still
                // appears as an empty table with its columns.
                retDS.Tables.Add(dtType);
                dtTemp = dtType;

                while (reader.Read())
                {
                    iCount = 0;
                    DataRow drow = dtTemp.NewRow();
                    // Values are copied by position, which lines up because the columns were added
                    // in schema order; database NULLs arrive as DBNull.Value and are stored as
                    // such.
                    for (iCount = 0; iCount < reader.FieldCount; iCount++)
                    {
                        drow[iCount] = reader.GetValue(iCount);
                    }

                    dtTemp.Rows.Add(drow);
                }
            }
            else
            {
                // The single column has no type given, so it is a string column and the integer
                // count is stored as its text, e.g. 3 becomes "3".
                DataColumn dataColumn = new DataColumn("RecordsAffected");
                dtType.Columns.Add(dataColumn);
                retDS.Tables.Add(dtType);

                DataRow drow = dtType.NewRow();
                drow[0] = reader.RecordsAffected;
                dtType.Rows.Add(drow);
            }

        } while (reader.NextResult());

        // An empty DataSet is impossible here, since the first pass always adds one table.
        return retDS;
    }

    /// <summary>
    /// Same conversion as convertDRDSF, for a SQL Server reader; the logic is identical step by
    /// step, so a change to one normally belongs in both.
    /// </summary>
    public static DataSet convertDRDS(SqlDataReader reader)
    {
        DataSet retDS = new DataSet();
        DataTable dtTemp = null, dtType = null;
        int iCount = 0;

        do
        {
            DataTable dtSchema = reader.GetSchemaTable();
            dtType = new DataTable();

            if (dtSchema != null)
            {
                foreach (DataRow drow in dtSchema.Rows)
                {
                    string columnName = (string)drow["ColumnName"];
                    DataColumn dataColumn = new DataColumn(columnName, (Type)drow["DataType"]);
                    dtType.Columns.Add(dataColumn);
                }

                retDS.Tables.Add(dtType);
                dtTemp = dtType;

                while (reader.Read())
                {
                    iCount = 0;
                    DataRow drow = dtTemp.NewRow();
                    for (iCount = 0; iCount < reader.FieldCount; iCount++)
                    {
                        drow[iCount] = reader.GetValue(iCount);
                    }

                    dtTemp.Rows.Add(drow);
                }
            }
            else
            {
                DataColumn dataColumn = new DataColumn("RecordsAffected");
                dtType.Columns.Add(dataColumn);
                retDS.Tables.Add(dtType);

                DataRow drow = dtType.NewRow();
                drow[0] = reader.RecordsAffected;
                dtType.Rows.Add(drow);
            }
        } while (reader.NextResult());

        return retDS;
    }

    /// <summary>
    /// Builds SELECT field FROM tablename with an optional WHERE made by joining keyfield and
    /// filter with a space, and fills a DataSet whose table is named after tablename. Returns "OK"
    /// with data only when at least one row comes back; otherwise "No data", "Table not selected"
    /// or "ERR: getData ".
    /// </summary>
    public getData getTable(string tablename, string field, string keyfield, string filter)
    {
        getData ret = new getData();
        FbConnection connection = null;
        FbCommand command = null;
        FbDataAdapter adt = null;
        DataSet ds = null;
        string sKey = keyfield;

        // keyfield is normalised only for this check; the SQL below still uses the original text.
        // A null keyfield throws here, outside the try, and reaches the caller.
        sKey = sKey.Replace(" ", "");
        sKey = sKey.ToUpper();

        // Any keyfield containing this marker, in any case and with any spacing, short-circuits to
        // "Table not selected" without touching the database.
        if (sKey.IndexOf("DESCOTEXISTS") < 0)
        {
            try
            {
                string sSql = "";

                // Example: keyfield "PK =" and filter "'7'" give "SELECT * FROM TREE WHERE PK =
                // '7'" when field is "*" and tablename is "TREE"; keyfield alone is used as the
                // whole condition when filter is empty.
                if (keyfield != "")
                {
                    if (filter != "")
                    {
                        sSql = string.Concat(new string[] { "SELECT ", field, " FROM ", tablename, " WHERE ", keyfield, " ", filter });
                    }
                    else
                    {
                        sSql = string.Concat(new string[] { "SELECT ", field, " FROM ", tablename, " WHERE ", keyfield });
                    }
                }
                else
                {
                    if (filter != "")
                    {
                        sSql = string.Concat(new string[] { "SELECT ", field, " FROM ", tablename, " WHERE ", filter });
                    }
                    else
                    {
                        // With both parts empty the statement has no WHERE, as in
                        // getTable("PROGRAM", "USE_NFILE_CODE_ROW", "", "") giving "SELECT
                        // USE_NFILE_CODE_ROW FROM PROGRAM".
                        sSql = string.Concat("SELECT ", field, " FROM ", tablename);
                    }
                }

                // A missing "EpxDB" key makes the indexer return null and ToString throw; inside
                // this try that surfaces as "ERR: getData ".
                if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
                {
                    connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                    command = new FbCommand(sSql, connection);

                    ds = new DataSet();
                    adt = new FbDataAdapter(command);
                    // Fill opens the connection itself when it is closed and closes it afterwards,
                    // which is why there is no Open call.
                    adt.Fill(ds, tablename);

                    // Zero rows falls through to the "No data" result below, so callers never
                    // receive an empty DataSet.
                    if (Convert.ToInt32(ds.Tables[tablename].Rows.Count) > 0)
                    {
                        ret.retData = ds;
                        ret.retMsg = "OK";

                        // DataSet.Dispose does not clear its tables, so the DataSet handed back in
                        // ret.retData still holds the rows.
                        ds.Dispose();
                        adt.Dispose();
                        command.Dispose();
                        connection.Close();
                        connection.Dispose();

                        return ret;
                    }
                }
            }
            catch (Exception e)
            {
                ret.retData = null;
                ret.retMsg = "ERR: getData ";
                return ret;
            }

            // Reached for zero rows and also when the "EpxDB" setting is non-empty, so "No data"
            // covers both.
            ret.retData = null;
            ret.retMsg = "No data";
        }
        else
        {
            ret.retData = null;
            ret.retMsg = "Table not selected"; //table not selected
        }

        return ret;

    }

    /// <summary>
    /// Runs "UPDATE tablename SET field" after replacing every "[ID]" in it with the first value of
    /// PROGRAM.USE_NFILE_CODE_ROW, and returns that value in retMsg. Example: field "CODE='[ID]'
    /// WHERE PK=5" with a stored value 42 becomes "UPDATE X SET CODE='42' WHERE PK=5".
    /// </summary>
    public getData setTableId(string tablename, string field, string keyname)
    {
        DataSet ds;
        string sSql = "";
        FbConnection connection = null;
        FbCommand command = null;
        getData ret = new getData();

        try
        {
            EpxDB db = new EpxDB();
            // getTable yields data only when PROGRAM has at least one row, so Rows[0] below exists
            // whenever ds is not null.
            ds = db.getTable("PROGRAM", "USE_NFILE_CODE_ROW", "", "").retData;

            if (ds != null)
            {
                ret.retMsg = ds.Tables["PROGRAM"].Rows[0][0].ToString();
            }

            sSql = "";
            sSql = "UPDATE " + tablename + " SET " + field;
            // If the lookup returned no data, retMsg is null and String.Replace with a null
            // replacement removes each "[ID]" instead of inserting a value.
            sSql = sSql.Replace("[ID]", ret.retMsg);

            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                command = new FbCommand(sSql, connection);
                connection.Open();
                command.ExecuteNonQuery();
                command.Dispose();
                connection.Close();
                connection.Dispose();
            }
        }
        catch (Exception e)
        {
            ret.retData = null;
            // Any failure, in the lookup or the update, replaces the fetched value with "ERR: ".
            ret.retMsg = "ERR: ";
        }

        return ret;
    }

    /// <summary>
    /// Executes "UPDATE tablename SET field", where field carries the assignments and any WHERE
    /// clause. "Updated" is reported once the statement runs, however many rows it touched.
    /// </summary>
    public getData setTable(string tablename, string field)
    {
        FbConnection connection = null;
        string sSql = "";
        FbCommand command = null;
        getData ret = new getData();

        try
        {
            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                sSql = "UPDATE " + tablename + " SET " + field;
                command = new FbCommand(sSql, connection);
                connection.Open();
                command.ExecuteNonQuery();
                command.Dispose();
                connection.Close();
                connection.Dispose();
                ret.retMsg = "Updated";
            }
        }
        catch (Exception e)
        {
            ret.retData = null;
            ret.retMsg = "ERR: setTable"; 
        }

        return ret;
    }

    /// <summary>
    /// Executes "DELETE FROM tablename WHERE  filter"; the filter is the whole condition, so an
    /// empty filter leaves "WHERE" with nothing after it, the statement fails and "ERR: delTable"
    /// is returned.
    /// </summary>
    public getData delTable(string tablename, string field, string filter)
    {
        FbConnection connection = null;
        string sSql = "";
        FbCommand command = null;
        getData ret = new getData();

        try
        {
            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                sSql = "DELETE FROM " + tablename + " WHERE  " + filter;
                command = new FbCommand(sSql, connection);
                connection.Open();
                command.ExecuteNonQuery();
                command.Dispose();
                connection.Close();
                connection.Dispose();
                ret.retMsg = "Deleted";
            }
        }
        catch (Exception e)
        {
            ret.retData = null;
            ret.retMsg = "ERR: delTable";
        }

        return ret;
    }

    /// <summary>
    /// Executes "UPDATE tablename SET field WHERE keyfield filter", joining keyfield and filter
    /// with a space as getTable does; e.g. field "TAGS='x'", keyfield "PK =" and filter "'7'"
    /// update row 7.
    /// </summary>
    public getData updTable(string tablename, string field, string keyfield, string filter)
    {
        FbConnection connection = null;
        string sSql = "";
        FbCommand command = null;
        int iRet = 0;
        getData ret = new getData();

        try
        {
            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                string[] lupdstr = new string[] { "UPDATE ", tablename,
                    " SET ", field, " WHERE  ", keyfield, " ", filter };

                sSql = string.Concat(lupdstr);
                command = new FbCommand(sSql, connection);
                connection.Open();
                iRet = command.ExecuteNonQuery();

                // Unlike setTable, "Updated" is reported only when at least one row changed; zero
                // affected rows leaves retMsg null with no error text.
                if (iRet > 0)
                {
                    ret.retMsg = "Updated";
                }

                command.Dispose();
                connection.Close();
                connection.Dispose();
            }
        }
        catch (Exception e)
        {
            ret.retData = null;
            ret.retMsg = "ERR: updTable";
        }

        return ret;
    }

    /// <summary>
    /// Runs caller-supplied SQL as is and returns every result set as DataSet tables through
    /// convertDRDSF, with "OK" on success and "ERR: sqlTable" on any exception.
    /// </summary>
    public getData sqlTable(string sqlstr)
    {
        FbConnection connection = null;
        string sSql = "";
        FbCommand command = null;
        getData ret = new getData();

        try
        {
            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                sSql = sqlstr;
                command = new FbCommand(sSql, connection);
                connection.Open();
                // The DataSet is built before the command and connection are disposed, so all rows
                // are read while the reader is still open.
                ret.retData = convertDRDSF(command.ExecuteReader());
                command.Dispose();
                connection.Close();
                connection.Dispose();
                ret.retMsg = "OK";
            }
        }
        catch (System.Exception e)
        {
            ret.retData = null;
            ret.retMsg = "ERR: sqlTable";
        }

        return ret;
    }

    /// <summary>
    /// Looks up one PKC row by PK through a parameter and returns its first and last name; column 0
    /// (PK) is selected but skipped when copying.
    /// </summary>
    public myProfile getProfile(string id)
    {
        string sSql;
        myProfile ret;
        FbConnection connection = null;
        FbCommand command;
        FbDataAdapter adt;
        DataSet ds;

        sSql = "SELECT PK, FIRST_NAME, LAST_NAME FROM PKC WHERE PK = @id";
        ret = new myProfile();

        try
        {
            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                command = new FbCommand(sSql, connection);
                command.Parameters.AddWithValue("@id", id);

                adt = new FbDataAdapter(command);
                ds = new DataSet();
                adt.Fill(ds, "PKC");

                // With no matching row both names stay null, which differs from the empty strings
                // set when an exception is caught.
                if (Convert.ToInt32(ds.Tables["PKC"].Rows.Count) > 0)
                {
                    ret.FIRST_NAME = ds.Tables[0].Rows[0][1].ToString();
                    ret.LAST_NAME = ds.Tables[0].Rows[0][2].ToString();

                    ds.Dispose();
                    adt.Dispose();
                    command.Dispose();
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        catch (Exception e)
        {
            ret.FIRST_NAME = "";
            ret.LAST_NAME = "";
        }

        return ret;
    }

    /// <summary>
    /// Reads one TREE row by PK into metaData, then runs a second parameterised query on ENOTA with
    /// the same id on the same connection; Fill opens and closes that connection for each query.
    /// </summary>
    public metaData getMetaData(string id)
    {
        string sSql;
        metaData ret;
        FbConnection connection = null;
        FbCommand command;
        FbDataAdapter adt;
        DataSet dsTree, dsTree1;

        sSql = "SELECT PK, DESCRIPTION, COMMENT, TAGS, CREATED_BY, CREATED_DATE  FROM TREE WHERE PK = @id";
        ret = new metaData();

        try
        {
            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                command = new FbCommand(sSql, connection);
                command.Parameters.AddWithValue("@id", id);

                adt = new FbDataAdapter(command);
                dsTree = new DataSet();
                adt.Fill(dsTree, "TREE");

                if (Convert.ToInt32(dsTree.Tables["TREE"].Rows.Count) > 0)
                {
                    // Columns are read by position in the SELECT order, so a change to the column
                    // list above must be matched here.
                    ret.PK = dsTree.Tables[0].Rows[0][0].ToString();
                    ret.DESCRIPTION = dsTree.Tables[0].Rows[0][1].ToString();
                    ret.COMMENT = dsTree.Tables[0].Rows[0][2].ToString();
                    ret.TAGS = dsTree.Tables[0].Rows[0][3].ToString();
                    ret.CREATED_BY = dsTree.Tables[0].Rows[0][4].ToString();
                    ret.CREATED_DATE = dsTree.Tables[0].Rows[0][5].ToString();

                    dsTree.Dispose();
                    adt.Dispose();
                    command.Dispose();
                }

                sSql = "SELECT SPOSOBNOST_IZDELKA, ID_DOC_TIP FROM ENOTA WHERE ENOTA = @id";
                command = new FbCommand(sSql, connection);
                command.Parameters.AddWithValue("@id", id);

                adt = new FbDataAdapter(command);
                dsTree1 = new DataSet();
                adt.Fill(dsTree1, "ENOTA");

                if (Convert.ToInt32(dsTree1.Tables["ENOTA"].Rows.Count) > 0)
                {
                    dsTree1.Dispose();
                    adt.Dispose();
                    command.Dispose();
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        catch (Exception e)
        {
            // Only four fields are reset on failure; CREATED_BY and CREATED_DATE keep whatever the
            // first query already set, or stay null.
            ret.PK = "";
            ret.DESCRIPTION = "";
            ret.COMMENT = "";
            ret.TAGS = "";
        }

        return ret;
    }

    /// <summary>
    /// Runs procedure copyenote with kateri, fetches the PROGRAM code through getTable, then runs
    /// the procedure whose name is "copyenote." followed by kam, passing user and that code. On
    /// success retMsg holds the code; on any failure it is "ERR: copyTable".
    /// </summary>
    public getData copyTable(string kam, string kateri, string user)
    {
        FbConnection connection = null;
        string sSql = "";
        FbCommand command = null;
        getData ret = new getData();

        try
        {
            EpxDB db = new EpxDB();
            DataSet ds;

            sSql = "EXECUTE PROCEDURE copyenote(@kateri)";

            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                command = new FbCommand(sSql, connection);
                command.Parameters.AddWithValue("@kateri", kateri);
                // The connection is opened explicitly because ExecuteNonQuery, unlike Fill, does
                // not open it; it stays open for the second procedure call.
                connection.Open();
                command.ExecuteNonQuery();

                // This lookup goes through a new EpxDB and so its own connection, while the
                // connection opened above stays open; no transaction is set on either command
                // here.
                ds = db.getTable("PROGRAM", "USE_NFILE_CODE_ROW", "", "").retData;

                if (ds != null)
                {
                    ret.retMsg = ds.Tables["PROGRAM"].Rows[0][0].ToString();
                }

                // kam is spliced into the procedure name, so it selects which procedure runs; user
                // and the code are passed as parameters.
                sSql = "EXECUTE PROCEDURE copyenote." + kam + "(@user, @code)";
                command = new FbCommand(sSql, connection);
                command.Parameters.AddWithValue("@user", user);
                command.Parameters.AddWithValue("@code", ret.retMsg);
                command.ExecuteNonQuery();
                command.Dispose();
                connection.Close();
                connection.Dispose();
            }
        }
        catch (Exception e)
        {
            ret.retData = null;
            ret.retMsg = "ERR: copyTable";
        }

        return ret;
    }

    /// <summary>
    /// Compares a user's used storage with the smaller of two limits and returns "0", that limit as
    /// text, or "". Example: RETURNVOLUME gives 524288000, so storageSize is 500; with MyDirSize
    /// 1000 and DIRSIZE 400 the limit is 400 and "400" is returned; with DIRSIZE 2000 the limit is
    /// 1000 and "" is returned.
    /// </summary>
    public string getStorage(string user)
    {
        string sSql;
        FbConnection connection;
        FbCommand command, command1;
        string retMsg;
        int storageSize, dirSize, myDirSize, freeDirSize;

        sSql = "";
        storageSize = 0;
        // These starting values matter only if an exception skips their assignments; each is
        // reassigned before it is compared.
        freeDirSize = 9999999;
        myDirSize = 9999999;
        dirSize = 9999999;

        // Unlike the other methods, a non-empty setting returns "" straight away; a missing key or
        // a failing Open throws to the caller, since both happen outside the try.
        if (ConfigurationManager.AppSettings["EpxDB"].ToString() != "")
        {
            return "";
        }

        connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
        sSql = "select RETURNVOLUME(@user) from RDB$DATABASE";
        command = new FbCommand(sSql, connection);
        command.Parameters.AddWithValue("@user", user);
        connection.Open();

        try
        {
            try
            {
                // Integer division by 1048576 (2^20) drops any remainder, e.g. 1572864 gives 1. A
                // result above Int32.MaxValue makes Convert.ToInt32 throw, and the empty catch
                // leaves storageSize at 0.
                storageSize = Convert.ToInt32(command.ExecuteScalar());
                storageSize = storageSize / 1048576;
            }
            catch
            {
            }

            // A missing MyDirSize setting converts to 0, which then becomes the limit; a
            // non-numeric value throws and ends in the outer catch with "".
            myDirSize = Convert.ToInt32(ConfigurationManager.AppSettings["MyDirSize"]);

            sSql = "SELECT DIRSIZE FROM PKC WHERE LAST_NAME= @user AND (PERMIS<>'-' OR PERMIS IS NULL)";
            command1 = new FbCommand(sSql, connection);
            command1.Parameters.AddWithValue("@user", user);
            // No matching row gives null, which Convert.ToInt32 turns into 0 and so the "0" result
            // below; a NULL DIRSIZE arrives as DBNull, which cannot be converted and ends in the
            // outer catch.
            freeDirSize = Convert.ToInt32(command1.ExecuteScalar());
            command1.Dispose();

            if (freeDirSize < myDirSize)
            {
                dirSize = freeDirSize;
            }
            else
            {
                dirSize = myDirSize;
            }

            // Checked after the minimum is taken, so a zero DIRSIZE returns "0" whatever storage
            // is in use, even when storageSize is 0.
            if (freeDirSize == 0)
            {
                return "0";
            }

            // Equality counts as reaching the limit: 400 used against a limit of 400 returns
            // "400".
            if (storageSize >= dirSize)
            {
                return dirSize.ToString();
            }

            retMsg = "";
        }
        catch
        {
            retMsg = "";
        }
        finally
        {
            // The finally block runs on the early returns above as well, so the command and
            // connection are released on every path that gets past Open.
            command.Dispose();
            connection.Close();
            connection.Dispose();
        }

        return retMsg;
    }

    /// <summary>
    /// Returns, as text, how many PKC rows have a PERMIS that is neither NULL nor '-', e.g. "12";
    /// "" on a query failure or when the database is skipped. Opening the connection is outside the
    /// try, so a connection failure reaches the caller.
    /// </summary>
    public string getUserCount(string user)
    {
        string sSql, sRet;
        FbConnection connection;
        FbCommand command;

        sSql = "";
        sRet = "";

        if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
        {
            connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
            sSql = "SELECT COUNT(PERMIS) FROM PKC WHERE PERMIS IS NOT NULL AND PERMIS<>'-'";
            command = new FbCommand(sSql, connection);
            connection.Open();

            try
            {
                sRet = Convert.ToString(command.ExecuteScalar());
            }
            catch
            {
                sRet = "";
            }

            command.Dispose();
            connection.Close();
            connection.Dispose();
        }

        return sRet;
    }

    /// <summary>
    /// Searches TREE rows created by kdo whose chosen text columns contain kaj, ignoring case, and
    /// returns them through convertDRDSF. The columns come from the first four items of cbopt;
    /// fewer than four items throws and returns "ERR : EpxDB.findDocument".
    /// </summary>
    public getData findDocument(string kaj, string kdo, CheckBoxList cbopt)
    {
        string sSql, where, sFirst, sValue;
        int curselect;
        FbConnection connection = null;
        FbCommand command = null;
        getData getRet = new getData();
        
        try
        {
            where = "";
            sFirst = "0";
            sValue = "";

            // Example: items 0 and 2 selected with Values DESCRIPTION and TAGS give "(
            // UPPER(DESCRIPTION) LIKE @kaj OR UPPER(TAGS) LIKE @kaj)".
            for (curselect = 0; curselect < 4; curselect++)
            {
                sValue = cbopt.Items[curselect].Value;

                if (!cbopt.Items[curselect].Selected)
                {
                    continue;
                }

                // The "1" branch is tested before the "0" branch so the selected item that
                // switches the flag is not also appended with a leading OR.
                if (sFirst == "1")
                {
                    if (sValue == "DESCRIPTION")
                    {
                        where += " OR UPPER(DESCRIPTION) LIKE @kaj";
                    }
                    if (sValue == "COMMENT")
                    {
                        where += " OR UPPER(COMMENT) LIKE @kaj";
                    }
                    if (sValue == "TAGS")
                    {
                        where += " OR UPPER(TAGS) LIKE @kaj";
                    }
                    if (sValue == "CREATED_BY")
                    {
                        where += " OR UPPER(CREATED_BY) LIKE @kaj";
                    }
                    if (sValue == "MODIFIED_BY")
                    {
                        where += " OR UPPER(MODIFIED_BY) LIKE @kaj";
                    }
                }

                if (sFirst == "0")
                {
                    if (sValue == "DESCRIPTION")
                    {
                        where += " UPPER(DESCRIPTION) LIKE @kaj";
                    }
                    if (sValue == "COMMENT")
                    {
                        where += " UPPER(COMMENT) LIKE @kaj";
                    }
                    if (sValue == "TAGS")
                    {
                        where += " UPPER(TAGS) LIKE @kaj";
                    }
                    if (sValue == "CREATED_BY")
                    {
                        where += " UPPER(CREATED_BY) LIKE @kaj";
                    }
                    if (sValue == "MODIFIED_BY")
                    {
                        where += " UPPER(MODIFIED_BY) LIKE @kaj";
                    }

                    // The flag flips after the first selected item even if its Value matched none
                    // of the five names. Every selected Value must therefore be one of them;
                    // otherwise the condition begins with OR, or stays empty when nothing is
                    // selected, and the query fails with the ERR message.
                    sFirst = "1";
                }
            }

            sSql = "SELECT PK, DESCRIPTION, COMMENT, TAGS, CREATED_BY, CREATED_DATE FROM TREE WHERE (" + where + ") AND CREATED_BY = @kdo";

            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                command = new FbCommand(sSql, connection);
                // kaj is upper-cased and wrapped in %, e.g. "abc" becomes "%ABC%", so it matches
                // anywhere in the upper-cased column; a null kaj throws and is caught below.
                command.Parameters.AddWithValue("@kaj", "%" + kaj.ToUpper() + "%");
                command.Parameters.AddWithValue("@kdo", kdo);
                connection.Open();
                getRet.retData = convertDRDSF(command.ExecuteReader());
                command.Dispose();
                connection.Close();
                connection.Dispose();
                getRet.retMsg = "OK";
            }
        }
        catch
        {
            getRet.retData = null;
            getRet.retMsg = "ERR : EpxDB.findDocument";
        }

        return getRet;
    }

    /// <summary>
    /// Returns the PERMIS value of the PKC row whose LAST_NAME equals user; Convert.ToString turns
    /// a missing row (null) or a NULL value (DBNull) into "", so callers cannot tell those apart
    /// from a query failure.
    /// </summary>
    public string getCan(string user)
    {
        string sSql, sRet;
        FbConnection connection;
        FbCommand command;

        sSql = "";
        sRet = "";

        if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
        {
            connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
            sSql = "SELECT PERMIS FROM PKC WHERE LAST_NAME= @user";
            command = new FbCommand(sSql, connection);
            command.Parameters.AddWithValue("@user", user);
            connection.Open();

            try
            {
                sRet = Convert.ToString(command.ExecuteScalar());
            }
            catch
            {
                sRet = "";
            }

            command.Dispose();
            connection.Close();
            connection.Dispose();
        }

        return sRet;
    }

    /// <summary>
    /// Finds a LAST_NAME in the same POOBLASTI as user, with PERMIS other than '-'. The first query
    /// limits POOBLASTI to EO or CV and requires docnon to be among the values listed from
    /// RDB$SEC_STRINGS. ExecuteScalar yields only the first column of the first row, so at most one
    /// name is returned.
    /// </summary>
    public string getMainInvUser(string user, string docnon, string src)
    {
        string sSql, sRet;
        FbConnection connection;
        FbCommand command;

        sSql = "";
        sRet = "";

        if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
        {
            connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
            sSql = "SELECT LAST_NAME FROM PKC WHERE POOBLASTI=(SELECT POOBLASTI FROM PKC WHERE LAST_NAME= @user ) AND PERMIS<>'-' AND POOBLASTI IN('EO','CV') AND CAST(@docnon AS VARCHAR(64)) IN(SELECT LEFT(STRING_2,AR(STRING_2,':')-1)as P FROM(SELECT RDB$SEC_STRING AS STRING_2 FROM RDB$SEC_STRINGS WHERE RDB$SEC_STRING LIKE '%<ASPRADAV>%' AND RDB$SEC_STRING LIKE '%<docnon>'))";
            command = new FbCommand(sSql, connection);
            command.Parameters.AddWithValue("@user", user);
            command.Parameters.AddWithValue("@docnon", docnon);
            connection.Open();

            try
            {
                sRet = Convert.ToString(command.ExecuteScalar());
            }
            catch
            {
                sRet = "";
            }

            // The wider query runs only when the first found nothing and src is empty: it also
            // admits VR and VM, or any POOBLASTI when docnon is in the list. It is outside the
            // try, so its failures reach the caller.
            if (sRet == "" && src == "")
            {
                sSql = "SELECT LAST_NAME FROM PKC WHERE POOBLASTI=(SELECT POOBLASTI FROM PKC WHERE LAST_NAME= @user ) AND PERMIS<>'-' AND (POOBLASTI IN('VR','VM','EO','CV') OR CAST(@docnon AS VARCHAR(64)) IN(SELECT LEFT(STRING_2,AR(STRING_2,':')-1)as P FROM(SELECT RDB$SEC_STRING AS STRING_2 FROM RDB$SEC_STRINGS WHERE RDB$SEC_STRING LIKE '%<ASPRADAV>%' AND RDB$SEC_STRING LIKE '%<docnon>')))";
                command = new FbCommand(sSql, connection);
                command.Parameters.AddWithValue("@user", user);
                command.Parameters.AddWithValue("@docnon", docnon);
                sRet = Convert.ToString(command.ExecuteScalar());
            }

            command.Dispose();
            connection.Close();
            connection.Dispose();
        }

        return sRet;
    }

    /// <summary>
    /// Follows ENOTA to its owner in PKC and from there, through PARLANG, to a second PKC row,
    /// returning that row's PERMIS. ExecuteScalar returns only the first column, so the second
    /// select column is not part of the result.
    /// </summary>
    public string getMainUser(string docnon)
    {
        string sSql, sRet;
        FbConnection connection;
        FbCommand command;

        sSql = "";
        sRet = "";

        if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
        {
            connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
            sSql = "SELECT DIARY.PERMIS, (SELECT FIRST 1 PERMIS FROM PKC WHERE POOBLASTI IN('CV')) FROM ENOTA INNER JOIN PKC ON PKC.LAST_NAME=ENOTA.LAST_NAME INNER JOIN PKC DIARY ON DIARY.LAST_NAME=PKC.PARLANG WHERE ENOTA= @docnon";
            command = new FbCommand(sSql, connection);
            command.Parameters.AddWithValue("@docnon", docnon);
            connection.Open();

            try
            {
                sRet = Convert.ToString(command.ExecuteScalar());
            }
            catch
            {
                sRet = "";
            }

            command.Dispose();
            connection.Close();
            connection.Dispose();
        }

        return sRet;
    }

    /// <summary>
    /// Returns the LAST_NAME of the PKC row with the given EMAIL, provided docnon is among the
    /// values listed from RDB$SEC_STRINGS; "" when there is no match or the query fails.
    /// </summary>
    public string getUserName(string email, string docnon)
    {
        string sSql, sRet;
        FbConnection connection;
        FbCommand command;

        sSql = "";
        sRet = "";

        if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
        {
            connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
            sSql = "SELECT LAST_NAME FROM PKC WHERE EMAIL= @email AND CAST(@docnon AS VARCHAR(64)) IN(SELECT LEFT(STRING_2,AR(STRING_2,':')-1)as P FROM (SELECT RDB$SEC_STRING AS STRING_2 FROM RDB$SEC_STRINGS WHERE RDB$SEC_STRING LIKE '%<ASPRPADV>%' AND RDB$SEC_STRING LIKE '%<docnon>'))";
            command = new FbCommand(sSql, connection);
            command.Parameters.AddWithValue("@email", email);
            command.Parameters.AddWithValue("@docnon", docnon);
            connection.Open();

            try
            {
                sRet = Convert.ToString(command.ExecuteScalar());
            }
            catch
            {
                sRet = "";
            }

            command.Dispose();
            connection.Close();
            connection.Dispose();
        }

        return sRet;
    }

    /// <summary>
    /// Same lookup as getUserName, further limited to rows with ISFIXED='PRIVATE' whose LEVELR
    /// equals session.
    /// </summary>
    public string getUserNamePrivate(string session, string email, string docnon)
    {
        string sSql, sRet;
        FbConnection connection;
        FbCommand command;

        sSql = "";
        sRet = "";

        if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
        {
            connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
            sSql = "SELECT LAST_NAME FROM PKC WHERE EMAIL= @email AND ISFIXED='PRIVATE' AND LEVELR= @session AND CAST(@docnon AS VARCHAR(64)) IN(SELECT LEFT(STRING_2,AR(STRING_2,':')-1)as P FROM (SELECT RDB$SEC_STRING AS STRING_2 FROM RDB$SEC_STRINGS WHERE RDB$SEC_STRING LIKE '%<ASPRPADV>%' AND RDB$SEC_STRING LIKE '%<docnon>'))";
            command = new FbCommand(sSql, connection);
            command.Parameters.AddWithValue("@email", email);
            command.Parameters.AddWithValue("@session", session);
            command.Parameters.AddWithValue("@docnon", docnon);
            connection.Open();

            try
            {
                sRet = Convert.ToString(command.ExecuteScalar());
            }
            catch
            {
                sRet = "";
            }

            command.Dispose();
            connection.Close();
            connection.Dispose();
        }

        return sRet;
    }

    /// <summary>
    /// Creates or updates the KANON row for user, matched on USER_NAME, with fixed MDIR and LEVELR
    /// values and KANON set to the user name, then reads KANON back through querySql. Returns that
    /// value, null when the database is skipped or no data comes back, and "ERR: setCan" on
    /// failure.
    /// </summary>
    public string setCan(string user)
    {
        string sSql;
        FbConnection connection = null;
        FbCommand command = null;
        getData ret = new getData();

        try
        {
            EpxDB db = new EpxDB();
            DataSet dsKanon;

            // UPDATE OR INSERT ... MATCHING updates the row whose USER_NAME matches and inserts
            // one otherwise, so repeated calls for the same user leave a single row.
            sSql = "UPDATE OR INSERT INTO KANON (USER_NAME, MDIR, LEVELR, KANON ) VALUES (@user, 'DIST_MODEL', 'DP_PERMISSION_USER', @user) MATCHING (USER_NAME)";

            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                connection.Open();
                command = new FbCommand(sSql, connection);
                command.Parameters.AddWithValue("@user", user);
                command.ExecuteNonQuery();
                command.Dispose();
                connection.Close();
                connection.Dispose();

                // The read-back runs only after the write connection is closed, so it sees the row
                // just written; the DataSet must contain a table named "KANON" with at least one
                // row.
                dsKanon = db.querySql(ConfigMy.connectionStringConfig, "SELECT KANON FROM KANON WHERE USER_NAME = @user", "user", user).retData;

                if (dsKanon != null)
                {
                    ret.retMsg = dsKanon.Tables["KANON"].Rows[0][0].ToString();
                }
            }
        }
        catch
        {
            ret.retData = null;
            ret.retMsg = "ERR: setCan";
        }

        return ret.retMsg;
    }

    /// <summary>
    /// Updates DESCRIPTION, COMMENT and TAGS of TREE row pk, or, when pk is empty, inserts a new
    /// row under parent fk with a generated key. Returns the key used (pk or the new one) or "ERR:
    /// setMetadata ".
    /// </summary>
    public string setMetadata(string pk, string fk, string description, string comment, string tags)
    {
        string sSql = "";
        FbConnection connection = null;
        FbCommand command = null;
        getData ret = new getData();

        // The key comes from GEN_UUID formatted by UUID_TO_CHAR, read through getTable as a
        // one-row select on RDB$DATABASE; this call is outside the try, and when it yields no data
        // retMsg stays null and is passed as @id.
        if (pk == "")
        {
            EpxDB db = new EpxDB();
            DataSet ds;

            ds = db.getTable("RDB$DATABASE", "UUID_TO_CHAR(GEN_UUID())", "", "").retData;

            if (ds != null)
            {
                ret.retMsg = ds.Tables["RDB$DATABASE"].Rows[0][0].ToString();
            }
        }

        try
        {
            sSql = "";

            if (pk != "")
            {
                sSql = "UPDATE TREE SET DESCRIPTION=@description, COMMENT=@comment, TAGS=@tags WHERE PK=@pk";
            }
            else
            {
                sSql = "INSERT INTO TREE (PK, PARENT, DESCRIPTION, COMMENT, TAGS) VALUES (@id, @fk, @description, @comment, @tags)";
            }

            if (ConfigurationManager.AppSettings["EpxDB"].ToString() == "")
            {
                connection = new FbConnection(ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString);
                command = new FbCommand(sSql, connection);
                command.Parameters.AddWithValue("@description", description);
                command.Parameters.AddWithValue("@comment", comment);
                command.Parameters.AddWithValue("@tags", tags);

                // Only the parameters named in the chosen statement are added, since the UPDATE
                // uses @pk and the INSERT uses @id and @fk.
                if (pk != "")
                {
                    command.Parameters.AddWithValue("@pk", pk);
                    ret.retMsg = pk;
                }
                else
                {
                    command.Parameters.AddWithValue("@id", ret.retMsg);
                    command.Parameters.AddWithValue("@fk", fk);
                }

                connection.Open();
                command.ExecuteNonQuery();
                command.Dispose();
                connection.Close();
                connection.Dispose();
            }
        }
        catch
        {
            ret.retData = null;
            ret.retMsg = "ERR: setMetadata ";
        }

        return ret.retMsg;
    }
}
