using System;

namespace BelterelWebAPI
{
    // The objects that ep_Users' AJAX methods hand to EpxDB.getData: each object is the SQL that getData runs,
    // filled with getData's further arguments ({0}, {1}, {2}); the ru_add_grpsub/ru_grp_save form ids are compared only.
    public static class cfg
    {
        public const string contact = "SELECT * FROM EP_CONTACT WHERE {1} {2}";

        public static class epx
        {
            public const string ru_add_grpsub = "ru_add_grpsub";
            public const string ru_grp_save = "ru_grp_save";
            public const string ru_epxmaster = "SELECT * FROM EP_MASTER WHERE {1} {2}";
            // createSubGroup: a new group under the user's live group that {0} picks
            public const string ru_grpsub = "INSERT INTO GRPSUB (\"_id\", EP__CHILDOF, EP_DELETED) SELECT (SELECT MAX(\"_id\") + 1 FROM GRPSUB), \"_id\", 'FALSE' FROM GRPSUB WHERE {0}";
            // createGroup: a new live group under the user {0} names
            public const string sp_grp_save = "INSERT INTO GRPSUB (\"_id\", EP__CHILDOF, EP_DELETED) SELECT (SELECT COALESCE(MAX(\"_id\"), 0) + 1 FROM GRPSUB), EP__CHILDOF, EP_DELETED FROM (SELECT \"_id\" AS EP__CHILDOF, 'FALSE' AS EP_DELETED FROM EP_MASTER) WHERE {0}";
            // setPermission: the permission {0} names (a group's folder, a user), once
            public const string sp_grp_perm = "MERGE INTO EP_PERMISSION p USING (SELECT * FROM (SELECT CAST(g.\"_id\" AS VARCHAR(255)) AS EP_FOLDER, m.EP_USERNAME AS EP_USER FROM GRPSUB g, EP_MASTER m) WHERE {0}) s ON p.EP_FOLDER = s.EP_FOLDER AND p.EP_USER = s.EP_USER WHEN NOT MATCHED THEN INSERT VALUES (s.EP_FOLDER, s.EP_USER)";
            public const string common = "SELECT * FROM {0} WHERE {1} {2}";
            public const string ie_delete = "DELETE FROM {0} WHERE {1}";
        }

        public static class globals
        {
            public const string epxmaster = "admin";
        }
    }

    public static class ep
    {
        // true when text holds part (any case)
        public static bool exp(string text, string part)
        {
            return text != null && part != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
