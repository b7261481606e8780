/*
 * Holds the EpxDB connection string from configuration, the session key names and a document
 * limit, a string-to-bool test, and an id that the database generates, read through
 * EpxDB.querySql.
 */
using System;
using System.Configuration;

public static class ConfigMy
{
    public static string connectionStringConfig
    {
        get { return ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString; }
    }
}

public static class acDef
{
    public const string SESSIONDBConn = "DBConn";
    public const string SESSIONkeyPrivat1 = "keyPrivat1";
    public const string SESSIONkeyPrivat2 = "keyPrivat2";
    public const string SESSIONepxError = "ERROR";
    public const int DocLimit = 100;
}

public static class acMisc
{
    public static bool GetBool(string value)
    {
        // Only "1" and "true" in any case give true; null, "", "yes" and "0" all give false.
        return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
    }

    public static class konst
    {
        public static class provider
        {
            // a new id made by the database
            public static object GetGuid(string connString)
            {
                return new EpxDB().querySql(connString, "SELECT UUID_TO_CHAR(GEN_UUID()) FROM RDB$DATABASE").retMsg;
            }
        }
    }
}
