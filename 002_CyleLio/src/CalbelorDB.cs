using System;

// The data class of the membership provider, CreateUserCom and ep_Doc, on the Firebird database of EpxDB.
public class CalbelorDB : EpxDB
{
    // getTable("User", mode, "AND ...", "AND ..."): rows of table "User" (CNT_USER: their count in retMsg).
    // getTable(name, connection string or "", "select ...", ""): the given SQL; retMsg is its first cell.
    public new getData getTable(string tablename, string mode, string cond1, string cond2)
    {
        if (cond1.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase))
        {
            return querySql(mode != "" ? mode : ConfigMy.connectionStringConfig, cond1);
        }

        return querySql(ConfigMy.connectionStringConfig, "SELECT " + (mode == "CNT_USER" ? "COUNT(*)" : "NAME1, PW1, EMAIL1, KEY1, QUESTION1") + " FROM \"" + tablename + "\" WHERE 1=1 " + cond1 + " " + cond2);
    }

    // updTable(table, "col=...", "col=...", ""): UPDATE; updTable(name, "insert ...", ...): the given statement.
    public new getData updTable(string tablename, string field, string keyfield, string filter)
    {
        return querySql(ConfigMy.connectionStringConfig, field.TrimStart().StartsWith("insert", StringComparison.OrdinalIgnoreCase) ? field : "UPDATE \"" + tablename + "\" SET " + field + " WHERE " + keyfield + " " + filter);
    }

    // setTable("User", "'question or answer','name','password','email'"): a new user with a new KEY1; retMsg "Y" when inserted.
    public new getData setTable(string tablename, string field)
    {
        getData ret = querySql(ConfigMy.connectionStringConfig, "INSERT INTO \"" + tablename + "\" (QUESTION1, NAME1, PW1, EMAIL1, KEY1) VALUES (" + field + ", @key)", "key", Guid.NewGuid().ToString("N"));
        ret.retMsg = ret.retMsg == "" ? "Y" : ret.retMsg;
        return ret;
    }
}
