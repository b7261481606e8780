/*
 * Defines five rights as fixed power-of-two flags, each marked with a localized display name, and
 * exposes one shared instance. Creating that instance runs the scanning Rights constructor, which
 * records the name of each marked property as a key and keeps its attribute for display names.
 */
namespace Telerik.Security.Permissions
{
    /// <summary>
    /// Defines CRUD rights.
    /// </summary>
    public class CrudRights : Rights
    {
        /// <summary>
        /// Created during type initialization; the protected constructor stops outside code from
        /// creating more, though derived classes still can.
        /// </summary>
        private static CrudRights instance = new CrudRights();


        /// <summary>
        /// Initializes a new instance of the <see cref="CrudRights"/> class.
        /// </summary>
        protected CrudRights() : base() { }

        /// <summary>
        /// Gets the value of the View right.
        /// </summary>
        [LocalRight("View")]
        public static int View
        {
            // The values are powers of two so that rights combine as a bit mask: View | Create is
            // 3, and View | Modify | Delete is 13.
            get { return 1; }
        }
        /// <summary>
        /// Gets the value of the Create right.
        /// </summary>
        [LocalRight("Create")]
        public static int Create
        {
            get { return 2; }
        }
        /// <summary>
        /// Gets the value of the Modify right.
        /// </summary>
        [LocalRight("Modify")]
        public static int Modify
        {
            get { return 4; }
        }
        /// <summary>
        /// Gets the value of the Delete right.
        /// </summary>
        [LocalRight("Delete")]
        public static int Delete
        {
            get { return 8; }
        }
        /// <summary>
        /// Gets the value of the ChangePermissions right.
        /// </summary>
        [LocalRight("ChangePermissions")]
        public static int ChangePermissions
        {
            // The five values use bits 0 to 4, so a mask holding every right is 31.
            get { return 16; }
        }

        /// <summary>
        /// Gets an instance of this class.
        /// </summary>
        public static CrudRights Instance
        {
            get { return CrudRights.instance; }
        }
    }
}
