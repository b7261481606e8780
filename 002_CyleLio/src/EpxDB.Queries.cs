using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using FirebirdSql.Data.FirebirdClient;

public partial class EpxDB
{
    // pairs: name, value, name, value ... for the @name parameters of sql.
    // retMsg: first cell of the first row ("" for no row or a statement without rows); retData: null for no row.
    public getData querySql(string conn, string sql, params string[] pairs)
    {
        getData ret = new getData();
        ret.retMsg = "";

        try
        {
            using (FbConnection connection = new FbConnection(conn))
            using (FbCommand command = new FbCommand(sql, connection))
            {
                for (int i = 0; i + 1 < pairs.Length; i += 2)
                {
                    command.Parameters.AddWithValue("@" + pairs[i], pairs[i + 1]);
                }

                if (!Regex.IsMatch(sql, @"^\s*select\b", RegexOptions.IgnoreCase))
                {
                    connection.Open();
                    command.ExecuteNonQuery();
                    return ret;
                }

                DataSet ds = new DataSet();
                Match from = Regex.Match(sql, @"\bfrom\s+""?(\w+)", RegexOptions.IgnoreCase);
                new FbDataAdapter(command).Fill(ds, from.Success ? from.Groups[1].Value : "Table");

                if (ds.Tables[0].Rows.Count > 0)
                {
                    ret.retData = ds;
                    ret.retMsg = ds.Tables[0].Rows[0][0].ToString();
                }
            }
        }
        catch (Exception e)
        {
            ret.retData = null;
            ret.retMsg = "ERR: " + e.Message;
        }

        return ret;
    }

    public string lookupFieldsValue1(string file, string invId, string user)
    {
        return querySql(ConfigMy.connectionStringConfig, "SELECT kdo FROM podatki WHERE id=@id AND (pformid=@pformid OR kdo=@kdo)",
            "id", file, "pformid", invId, "kdo", user).retMsg;
    }
}

public static class EpxDBData
{
    // getData(table, fields, condition[, order]): SELECT; a condition that starts with "where" is used as given.
    // getData(procedure "sp_..." or any, mode, "@a=1, @b=2" or "1,2"): SELECT * FROM procedure(mode, values...);
    // the values are written as in literal SQL ('' for a quote) and bound as the text they stand for.
    // getData(x, "select ..." or flag, "select ..."/" where ..."/flag): the given SQL.
    // getData(cfg template "...{0}...", b, c, d): the template filled with b, c, d.
    public static EpxDB.getData getData(this EpxDB db, string a, string b, string c = "", string d = "", CheckBoxList cbopt = null)
    {
        List<string> pairs = new List<string>();
        string sql;

        if (a.Contains("{"))
        {
            sql = string.Format(a, b, c, d);
        }
        else if (IsSql(b, "select") || IsSql(c, "select"))
        {
            sql = (IsSql(b, "select") ? b : "") + (IsSql(c, "select") || IsSql(c, "where") ? c : "");
        }
        else if (c.StartsWith("@") || a.StartsWith("sp_"))
        {
            List<string> values = new List<string>(Regex.Split(c, c.StartsWith("@") ? @",\s*(?=@)" : ","));
            values.Insert(0, b);

            for (int i = 0; i < values.Count; i++)
            {
                pairs.Add("p" + i);
                pairs.Add(Regex.Replace(values[i], @"^\s*@\w+=", "").Replace("''", "'"));
            }

            sql = "SELECT * FROM " + a + "(@p" + string.Join(", @p", Enumerable.Range(0, values.Count)) + ")";
        }
        else
        {
            sql = "SELECT " + (b == "" ? "*" : b) + " FROM " + a + (IsSql(c, "where") ? c : " WHERE " + c) + " " + d;
        }

        EpxDB.getData ret = db.querySql(ConfigMy.connectionStringConfig, sql, pairs.ToArray());
        if (ret.retMsg.StartsWith("ERR: "))
        {
            ret.retMsg = "ERR: getData";
        }

        return ret;
    }

    // setData(table, fields, "(cols) VALUES(...)"): INSERT INTO table (cols) VALUES(...); otherwise the user operation
    // setData(mode, "@a=1, ...", ...) of BelterelUsers with every @-list given.
    public static EpxDB.getData setData(this EpxDB db, string a, string b, string c, string d = "")
    {
        if (c.StartsWith("("))
        {
            return db.querySql(ConfigMy.connectionStringConfig, "INSERT INTO " + a + " " + c);
        }

        return db.getData("BelterelUsers", a, string.Join(", ", new List<string>(new string[] { b, c, d }).FindAll(s => s != "").ToArray()));
    }

    private static bool IsSql(string s, string keyword)
    {
        return Regex.IsMatch(s, @"^\s*" + keyword + @"\b", RegexOptions.IgnoreCase);
    }
}
