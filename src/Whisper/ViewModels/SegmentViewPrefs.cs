/*
 * An empty sealed view-model class; it declares no fields or methods.
 */
namespace Whisper.ViewModels
{
	public sealed class SegmentViewPrefs
	{
	}
}
