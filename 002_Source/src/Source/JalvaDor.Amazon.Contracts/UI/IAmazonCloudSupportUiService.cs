/*
 * Exposes a cloud image, typed as object.
 */
namespace JalvaDor.Amazon.Contracts.Ui
{
    public interface IAmazonCloudSupportUiService
    {
        object CloudImage { get; }
    }
}
