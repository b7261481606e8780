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
            public const string ru_grpsub = "SELECT * FROM GRPSUB WHERE {0}";
            public const string sp_grp_save = "SELECT * FROM GRPSUB WHERE {0}";
            public const string sp_grp_perm = "SELECT * FROM EP_PERMISSION WHERE {0}";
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
