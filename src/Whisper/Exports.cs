using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System;
using ComLight;

namespace Whisper
{
	public static class Exports
	{
		/// <summary>
		/// EntryPoint uses nameof, so renaming the C# method also renames the export it binds to.
		/// </summary>
		[DllImport(dll, EntryPoint = nameof(createFactory))]
		private static extern int createFactory([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Whisper.WhisperFactoryMarshal")] out iWhisperFactory factory);

		/// <summary>
		/// Create a new whisper factory system.
		/// </summary>
		public static iWhisperFactory createFactory()
		{
			iWhisperFactory result;
			// ThrowExceptionForHR throws only for failing (negative) codes; success codes return
			// the factory.
			Marshal.ThrowExceptionForHR(createFactory(out result));
			return result;
		}

		/// <summary>
		/// Convert a BGR color to HSV form.
		/// </summary>
		[DllImport(dll, EntryPoint = nameof(hsvFromRgb))]
		internal static extern Vector3 hsvFromRgb(uint bgr);

		/// <summary>
		/// Linear HSV interpolate.
		/// </summary>
		[DllImport(dll, EntryPoint = nameof(hsvInterpolate))]
		internal static extern Vector3 hsvInterpolate(Vector3 a, Vector3 b, float amount);

		/// <summary>
		/// Convert an HSV color to BGR.
		/// </summary>
		[DllImport(dll, EntryPoint = nameof(rgbFromHsv))]
		internal static extern uint rgbFromHsv(Vector3 hsv);

		internal const eMarshalDirection impl = eMarshalDirection.eMethods;
		internal const eMarshalDirection callback = eMarshalDirection.eCallbacks;

		private const string dll = "Whisper.amd64.dll";
	}
}
