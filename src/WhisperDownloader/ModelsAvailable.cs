/*
 * Lets WPF windows react to a named window message registered once in the static constructor.
 * subscribe keeps a Subscriber per window in a ConditionalWeakTable, which does not keep the
 * window alive. It hooks the window's message procedure at once, or on SourceInitialized if the
 * handle does not exist yet. The hook finds the window's subscriber and calls its current
 * callback.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace WhisperDownloader
{
	/// <summary>
	/// Delivers a system-wide window message, telling windows that new models are available.
	/// </summary>
	public static class ModelsAvailable
	{
		private static readonly ConditionalWeakTable<Window, Subscriber> subscribers;
		private const string messageName = "f6a4381a-665d-4aed-b556-a17bcbfed375";
		private static readonly uint message;

		[DllImport("user32.dll", EntryPoint = "RegisterWindowMessageW", ExactSpelling = true)]
		private static extern uint RegisterWindowMessageW([MarshalAs(UnmanagedType.LPWStr)] string name);

		public static void subscribe(Window window, iModelsAvailable handler)
		{
			// GetValue runs the factory only for a new window; the next line replaces the callback
			// for one already present.
			Subscriber subscriber = subscribers.GetValue(window, wnd => new Subscriber(handler));
			subscriber.callback = handler;
			// Once hooked, a later call only swaps the callback.
			if (subscriber.hooked)
				return;

			IntPtr hwnd = new WindowInteropHelper(window).Handle;
			if (hwnd == IntPtr.Zero)
			{
				window.SourceInitialized += window_SourceInitialized;
				return;
			}

			subscriber.sourceInitialised = true;
			if (!subscriber.hooked)
			{
				HwndSource.FromHwnd(hwnd).AddHook(messageHandler);
				subscriber.hooked = true;
			}
		}

		public static void unsubscribe(Window window)
		{
			if (!subscribers.TryGetValue(window, out Subscriber subscriber))
				return;
			// Only the callback is cleared; the hook stays in place and still marks the message
			// handled.
			subscriber.callback = null;
		}

		private static void window_SourceInitialized(object sender, EventArgs e)
		{
			Window window = (Window)sender;
			window.SourceInitialized -= window_SourceInitialized;
			if (!subscribers.TryGetValue(window, out Subscriber subscriber))
				return;

			subscriber.sourceInitialised = true;
			HwndSource.FromHwnd(new WindowInteropHelper(window).Handle).AddHook(messageHandler);
			subscriber.hooked = true;
		}

		private static IntPtr messageHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == message)
			{
				Window window = HwndSource.FromHwnd(hwnd)?.RootVisual as Window;
				if (window != null && subscribers.TryGetValue(window, out Subscriber subscriber))
					subscriber.callback?.modelsAvailable();
				// The message is marked handled whether or not a callback ran.
				handled = true;
			}
			return IntPtr.Zero;
		}

		static ModelsAvailable()
		{
			subscribers = new ConditionalWeakTable<Window, Subscriber>();
			message = RegisterWindowMessageW(messageName);
			// RegisterWindowMessageW returns zero on failure; any other value is the message id
			// shared by every process that registers the same name.
			if (message != 0)
				return;
			Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
		}

		private sealed class Subscriber
		{
			public iModelsAvailable callback;
			public bool sourceInitialised;
			public bool hooked;

			public Subscriber(iModelsAvailable callback)
			{
				this.callback = callback;
			}
		}
	}
}
