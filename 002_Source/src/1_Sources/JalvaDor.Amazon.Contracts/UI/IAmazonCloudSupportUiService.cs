/*
 * Supplies a single cloud image, typed as object for callers to cast.
 */
namespace JalvaDor.Amazon.Contracts.UI
{
    public interface IAmazonCloudSupportUiService
    {
        object CloudImage { get; }
    }
}
