// Stands in for ep_Tutorial's hidden strings: ih(n) decodes nothing and holds none of their plain text;
// it hands back the number n as text, so that each call still gives its own key. ho does nothing.
namespace Mv0S3d81ZFfHkwFl38
{
    internal static class KJOHMrAxObcFr0jHlB
    {
        internal static string ih(int n)
        {
            return n.ToString();
        }
    }
}

namespace CyleLio.uc
{
    public partial class ep_Tutorial
    {
        private static void ho(object page)
        {
        }
    }
}
