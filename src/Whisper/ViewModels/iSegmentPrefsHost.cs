/*
 * Contract for a host that accepts updated segment view preferences and can clear its segments.
 */
namespace Whisper.ViewModels
{
    internal interface iSegmentPrefsHost
    {
        void onViewPrefsUpdated(SegmentViewPrefs viewPrefs);
        void clearSegments();
    }
}
