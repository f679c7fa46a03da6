/*
 * Callback contract that receives a segments collection together with its updated view
 * preferences.
 */
namespace Whisper.Views
{
    public interface iSegmentViewPrefsUpdated
    {
        void viewPrefsUpdated(Whisper.ViewModels.iSegmentsCollection sink, Whisper.ViewModels.SegmentViewPrefs prefs);
    }
}
