// Missing from the first commit: the other half of EnumerationExtension.EnumerationComparer (EnumerationExtension.cs):
// the rule its Compare tries first. An absent value (null) comes first; the rest keep the default order.
namespace JalvaDor.Ftp.UI.Windows
{
    public partial class EnumerationExtension
    {
        private sealed partial class EnumerationComparer
        {
            private static int? jt(object x, object y)
            {
                if (x == null || y == null)
                {
                    return (x == null ? 0 : 1) - (y == null ? 0 : 1);
                }

                return null;
            }
        }
    }
}
