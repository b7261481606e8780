using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace Tests
{
    // The data rules of 002's jobs: EpxDB (getData/setData, querySql, getStorage, setMetadata/getMetaData)
    // and CalbelorDB's modes, on the Firebird database. Each test makes its own rows (unique ids) and removes them.
    public class DataTests
    {
        static readonly string Conn = ConfigurationManager.ConnectionStrings["EpxDB"].ConnectionString;
        readonly string id = Guid.NewGuid().ToString("N").Substring(0, 12);
        readonly EpxDB db = new EpxDB();

        public static void Exec(string sql, params object[] pairs)
        {
            Table(sql, pairs);
        }

        // Runs sql with the @name parameters of pairs (name, value, ...) on the test database, or on another database
        // through the connection given; its first cell as text.
        public static string Scalar(string sql, params object[] pairs)
        {
            return Scalar(new FbConnection(Conn), sql, pairs);
        }

        public static string Scalar(DbConnection c, string sql, params object[] pairs)
        {
            DataTable t = Table(c, sql, pairs);
            return t.Rows.Count > 0 ? Convert.ToString(t.Rows[0][0]) : "";
        }

        // As Scalar, all its rows.
        public static DataTable Table(string sql, params object[] pairs)
        {
            return Table(new FbConnection(Conn), sql, pairs);
        }

        public static DataTable Table(DbConnection c, string sql, params object[] pairs)
        {
            using (c)
            using (DbCommand cmd = c.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < pairs.Length; i += 2)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@" + pairs[i];
                    p.Value = pairs[i + 1];
                    cmd.Parameters.Add(p);
                }
                DbDataAdapter adapter = DbProviderFactories.GetFactory(c).CreateDataAdapter();
                adapter.SelectCommand = cmd;
                DataTable t = new DataTable();
                adapter.Fill(t);
                return t;
            }
        }

        [Fact]
        public void GetDataForms()
        {
            int n = new Random().Next(100000000, 999999999);
            try
            {
                Exec("INSERT INTO Users (userid, UserName, FullName, email) VALUES (@id, @id, 'Full', 'm@x.local')", "id", id);
                Exec("INSERT INTO TREE_DOC (TREE_DOX_ID, NAZIV, EXT) VALUES (@n, 'doc', '.txt')", "n", n.ToString());
                Exec("INSERT INTO GRPSUB (\"_id\", EP__CHILDOF, EP_DELETED) VALUES (@n, 7, 'FALSE')", "n", n.ToString());
                Exec("INSERT INTO dokumenti (id, tree, registar) VALUES (@id, 'folder1', 'reg1')", "id", id);

                // table, fields, condition [, order]: the table's rows in a DataTable named after it; a condition
                // that starts with "where" is taken as it is
                Assert.Equal("Full", db.getData("Users", "UserName,FullName,email", "(userid = '" + id + "')", "").retData.Tables["Users"].Rows[0]["FullName"]);
                Assert.Equal(id, db.getData("Users", "UserName,FullName", " where UserName='" + id + "'", " order by UserName").retMsg);
                // given SELECT in the 3rd or the 2nd (with the 3rd's "where") argument
                Assert.Equal("doc.txt", db.getData("getDecImnaMape", "txt|", "SELECT NAZIV||EXT, TREE_DOX_ID FROM TREE_DOC WHERE TREE_DOX_ID=" + n, "").retMsg);
                Assert.Equal("doc", db.getData("two_base", "select TREE_DOX_ID id, NAZIV polnaziv from TREE_DOC", " where TREE_DOX_ID=" + n, "isnull").retData.Tables[0].Rows[0]["polnaziv"]);
                // a cfg template filled with the other arguments
                Assert.Equal(1, db.getData(BelterelWebAPI.cfg.epx.common, "GRPsub", "\"_id\" = " + n + " AND EP__CHILDOF = 7", "").retData.Tables[0].Rows.Count);
                Assert.Equal("", db.getData(BelterelWebAPI.cfg.epx.ie_delete, "GRPsub", "\"_id\" = " + n).retMsg);
                Assert.Null(db.getData(BelterelWebAPI.cfg.epx.ru_grpsub, "\"_id\" = " + n).retData);
                // a procedure with the mode and an "@a=1, @b=2" list or an sp_ procedure with a CSV list
                Assert.Equal("m@x.local", db.getData("BelterelUsers", "getuser", "@userid=" + id, "").retData.Tables[0].Rows[0]["m_mail"]);
                Assert.Equal("folder1", db.getData("sp_trpung_auto", "get_klasyf", "0," + id + ",reg1,A", "").retData.Tables[0].Rows[0]["Folder"]);
                Assert.Null(db.getData("sp_trpung_auto", "get_klasyf", "0," + id + ",reg2,A", "").retData);
                // an error: no data and "ERR: getData"
                EpxDB.getData err = db.getData("ep_Users", "ID", "(username = N'" + id + "')", "ORDER BY fname");
                Assert.Equal("ERR: getData", err.retMsg);
                Assert.Null(err.retData);
            }
            finally
            {
                Exec("DELETE FROM Users WHERE userid = @id", "id", id);
                Exec("DELETE FROM TREE_DOC WHERE TREE_DOX_ID = @n", "n", n.ToString());
                Exec("DELETE FROM GRPSUB WHERE \"_id\" = @n", "n", n.ToString());
                Exec("DELETE FROM dokumenti WHERE id = @id", "id", id);
            }
        }

        [Fact]
        public void SetDataForms()
        {
            int n = new Random().Next(100000000, 999999999);
            try
            {
                // table, fields, "(cols) VALUES(...)": an INSERT
                Assert.Equal("", db.setData("ep_Users_Folders", "folder", "(userID,folder) VALUES(" + n + ",'f1')").retMsg);
                Assert.Equal("f1", db.getData("ep_Users_Folders", "folder", "(userID = " + n + ")", "").retMsg);
                // a user operation of BelterelUsers with its @-lists
                Assert.Equal("true", db.setData("insert", "@m_username=" + id + ", @m_mail=a@x.local", "", "@m_id=grp" + id).retMsg);
                Assert.Equal("true", db.setData("update", "@m_id=" + id + ", @m_username=" + id + ", @m_mail=b@x.local", "").retMsg);
                Assert.Equal("true", db.setData("rename", "@newname=New Name", "@userid=" + id, "").retMsg);
                DataRow user = db.getData("BelterelUsers", "getuser", "@userid=" + id, "").retData.Tables[0].Rows[0];
                Assert.Equal("b@x.local", user["m_mail"]);
                Assert.Equal("New Name", db.getData("Users", "FullName", "userid = '" + id + "'", "").retMsg);
                Assert.Equal("", db.setData("update", "@m_id=no" + id + ", @m_username=x, @m_mail=x", "").retMsg);
            }
            finally
            {
                Exec("DELETE FROM ep_Users_Folders WHERE userID = @n", "n", n.ToString());
                Exec("DELETE FROM Users WHERE userid = @id", "id", id);
            }
        }

        [Fact]
        public void QueryWithParameters()
        {
            try
            {
                // DML: "" on success
                Assert.Equal("", db.querySql(Conn, "insert into podatki (id, private, kdo, pformid) values (@id, 1, @kdo, @pformid)", "id", id, "kdo", "u" + id, "pformid", "f" + id).retMsg);
                // the first cell of the first row, and the rows in a table named after the FROM table
                Assert.Equal("1", db.querySql(Conn, "select private from podatki where id=@id", "id", id, "kdo", "ignored").retMsg);
                EpxDB.getData rows = db.querySql(Conn, "select pformid, kdo from podatki where id=@id and kdo=@kdo", "id", id, "kdo", "u" + id);
                Assert.Equal("f" + id, rows.retMsg);
                Assert.Equal("u" + id, rows.retData.Tables["podatki"].Rows[0]["kdo"]);
                // no row: "" and no data
                EpxDB.getData none = db.querySql(Conn, "select pformid from podatki where id=@id", "id", "no" + id);
                Assert.Equal("", none.retMsg);
                Assert.Null(none.retData);
                // the file of an invitation's or a user's row
                Assert.Equal("u" + id, db.lookupFieldsValue1(id, "f" + id, ""));
                Assert.Equal("", db.lookupFieldsValue1(id, "other", "other"));
                // an error: "ERR: " and the message
                Assert.StartsWith("ERR: ", db.querySql(Conn, "delete from podatki where podatki.pformid=@pformid and podatkitemp.kdo=@kdo", "pformid", "f" + id, "kdo", "u" + id).retMsg);
            }
            finally
            {
                Exec("DELETE FROM podatki WHERE id = @id", "id", id);
            }
        }

        // getStorage(user): MB stored (RETURNVOLUME) against the smaller of the user's DIRSIZE and MyDirSize (100):
        // that limit when it is reached, "0" for a DIRSIZE of 0, "" while there is room.
        [Theory]
        [InlineData(50, 60, "50")]
        [InlineData(500, 120, "100")]
        [InlineData(500, 10, "")]
        [InlineData(0, 10, "0")]
        public void GetStorageQuota(int dirSize, int storedMB, string expected)
        {
            try
            {
                Exec("INSERT INTO PKC (PK, LAST_NAME, DIRSIZE) VALUES (@id, @id, @size)", "id", id, "size", dirSize);
                Exec("INSERT INTO import_file (UP_USER, UP_LENGTH) VALUES (@id, @length)", "id", id, "length", storedMB * 1048576);
                Assert.Equal(expected, db.getStorage(id));
            }
            finally
            {
                Exec("DELETE FROM PKC WHERE PK = @id", "id", id);
                Exec("DELETE FROM import_file WHERE UP_USER = @id", "id", id);
            }
        }

        // Each getStorage call gives its connection back: the process's attachments stay as many.
        [Fact]
        public void GetStorageClosesItsConnection()
        {
            const string attachments = "SELECT COUNT(*) FROM MON$ATTACHMENTS WHERE MON$REMOTE_PID = @pid";
            int pid = System.Diagnostics.Process.GetCurrentProcess().Id;
            db.getStorage(id);
            string before = Scalar(attachments, "pid", pid);
            for (int i = 0; i < 3; i++) db.getStorage(id);
            Assert.Equal(before, Scalar(attachments, "pid", pid));
        }

        [Fact]
        public void ProfileAndKanonOfTheUser()
        {
            try
            {
                Exec("INSERT INTO PKC (PK, FIRST_NAME, LAST_NAME) VALUES (@id, 'Ana', 'Kos')", "id", id);
                EpxDB.myProfile p = db.getProfile(id);
                Assert.Equal(new[] { "Ana", "Kos" }, new[] { p.FIRST_NAME, p.LAST_NAME });
                Assert.Equal("o" + id, db.setCan("o" + id));
                Assert.Equal(id, db.setCan(id));
            }
            finally
            {
                Exec("DELETE FROM PKC WHERE PK = @id", "id", id);
                Exec("DELETE FROM KANON WHERE USER_NAME IN (@id, @o)", "id", id, "o", "o" + id);
            }
        }

        [Fact]
        public void MetadataSavedAndRead()
        {
            try
            {
                Exec("INSERT INTO TREE (PK, PARENT, DESCRIPTION) VALUES (@id, 'p', 'old')", "id", id);
                Assert.Equal(id, db.setMetadata(id, "p", "desc", "comm", "t1 t2"));
                EpxDB.metaData md = db.getMetaData(id);
                Assert.Equal(new[] { id, "desc", "comm", "t1 t2" }, new[] { md.PK, md.DESCRIPTION, md.COMMENT, md.TAGS });
                Assert.Null(db.getMetaData("no" + id).PK);
                // an empty pk makes a new item under its own new PK
                string pk = db.setMetadata("", id, "new", "c", "t");
                Assert.Equal("1", Scalar("SELECT COUNT(*) FROM TREE WHERE PK = @pk AND PARENT = @id", "pk", pk, "id", id));
                Assert.Equal("new", db.getMetaData(pk).DESCRIPTION);
            }
            finally
            {
                Exec("DELETE FROM TREE WHERE PK = @id OR PARENT = @id", "id", id);
            }
        }

        [Fact]
        public void CalbelorDBModes()
        {
            CalbelorDB cdb = new CalbelorDB();
            string name = "AND NAME1='c" + id + "'";
            try
            {
                // setTable: a new user with a new KEY1, "Y"
                Assert.Equal("Y", cdb.setTable("User", "'q','c" + id + "','pw1','c" + id + "@x.local'").retMsg);
                Assert.Matches("^[0-9a-f]{32}$", cdb.getTable("User", "GET_KEY", name, "").retData.Tables["User"].Rows[0]["KEY1"].ToString());
                // CNT_USER: the count in retMsg; VAL_USER: rows only for the right password
                Assert.Equal("1", cdb.getTable("User", "CNT_USER", " AND EMAIL1='c" + id + "@x.local'", "").retMsg);
                Assert.Equal("0", cdb.getTable("User", "CNT_USER", "AND NAME1='no" + id + "'", "").retMsg);
                Assert.NotNull(cdb.getTable("User", "VAL_USER", name, "AND PW1='pw1'").retData);
                Assert.Null(cdb.getTable("User", "VAL_USER", name, "AND PW1='pw2'").retData);
                // updTable: UPDATE table SET field WHERE key
                cdb.updTable("User", "PW1='pw2'", "NAME1='c" + id + "'", "");
                Assert.Equal("pw2", cdb.getTable("User", "GET_PW", name, "").retData.Tables["User"].Rows[0]["PW1"]);
                Assert.Contains(cdb.getTable("User", "GET_ALL", "", "").retData.Tables["User"].Select(), r => (string)r["NAME1"] == "c" + id);
                // a given statement: SELECT (retMsg its first cell; arg2 a connection string or ""), or INSERT through updTable
                Assert.Equal("1", cdb.getTable("CreateUserCom", "", "select count(*) ctr from \"User\" where NAME1='c" + id + "'", "").retMsg);
                cdb.updTable("CreateUserCom", "insert into users(userid, username, email) values('c" + id + "','c" + id + "','e')", "", "");
                Assert.Equal("c" + id, cdb.getTable("CalbelorDoc", Conn, "select userid from users where username='c" + id + "'", "").retData.Tables[0].Rows[0]["userid"]);
                Assert.StartsWith("ERR: ", cdb.updTable("CreateUserCom", "insert into users(userid, username, email, passwd, roleid) values(  'e','f',1)", "", "").retMsg);
            }
            finally
            {
                Exec("DELETE FROM \"User\" WHERE NAME1 = @n", "n", "c" + id);
                Exec("DELETE FROM users WHERE userid = @n", "n", "c" + id);
            }
        }
    }
}
