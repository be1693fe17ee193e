// Missing from the first commit: written from its implementer (018 KeyGestureService) and its callers.
namespace JalvaDor.Contracts.Shell.KeyGesture
{
    /// <summary>Compares key gestures given as key and modifier names.</summary>
    public interface IKeyGestureService
    {
        bool AreKeyGesturesEqual(KeyGestureInfo x, KeyGestureInfo y);
    }
}
