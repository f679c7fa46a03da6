/*
 * Disposable sink that receives segments in batches as read-only lists.
 */
using System;
using System.Collections.Generic;

namespace Whisper.ViewModels
{
    public interface iTextDestination: IDisposable
    {
        void addSegments(IReadOnlyList<Segment> segments);
    }
}
