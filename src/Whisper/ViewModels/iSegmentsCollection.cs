/*
 * Exposes segment view preferences, plus an event that passes the collection and its new
 * preferences.
 */
using System;

namespace Whisper.ViewModels
{
    public interface iSegmentsCollection
    {
        SegmentViewPrefs segmentViewPrefs { get; }
        event Action<iSegmentsCollection, SegmentViewPrefs> viewPrefsUpdated;
    }
}
