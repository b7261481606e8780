/*
 * Declares an empty public class with no members or behavior.
 */
namespace Telerik.Security.WebControls {
    public class RestrictedZone {
    }
}
