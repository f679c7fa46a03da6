/*
 * Keeps a WPF window inside the virtual desktop and off taskbars. The window is first clamped to
 * the combined screen bounds. Then each taskbar rectangle, estimated per screen from the gap
 * between its bounds and working area, pushes the window away by the overlap, for a bounded number
 * of steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace Whisper
{
	public static class WindowScreenHelper
	{
		public static void moveIntoScreen(this Window window)
		{
			// Make sure vertical position is in screen
			if (window.Top < SystemParameters.VirtualScreenTop)
			{
				window.Top = SystemParameters.VirtualScreenTop;
			}

			// Make sure horizontal position is in screen
			if (window.Left < SystemParameters.VirtualScreenLeft)
			{
				window.Left = SystemParameters.VirtualScreenLeft;
			}

			// Make sure right position is in screen
			if (window.Left + window.Width > (SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth))
			{
				window.Left = (SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft) - window.Width;
			}

			// Make sure bottom position is in screen
			if (window.Top + window.Height > (SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight))
			{
				window.Top = (SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop) - window.Height;
			}

			foreach (Rectangle taskBar in GetTaskBarLocationPerScreen())
			{
				Rectangle windowRec = new Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);
				Rectangle screenBounds = Screen.FromRectangle(taskBar).Bounds;
				// i reaches zero on the 25th pass, so each taskbar causes at most 24 moves.
				int i = 25;
				while (windowRec.IntersectsWith(taskBar))
				{
					i--;
					if (i == 0)
						break;
					Rectangle intersectRec = Rectangle.Intersect(taskBar, windowRec);
					// A horizontal move happens when the overlap is narrower than the window or
					// the window lies fully on the bar. For example, a 40-pixel overlap with a
					// left-edge bar moves the window 40 right.
					if (intersectRec.Width < window.Width || taskBar.Contains(windowRec))
					{
						// A bar at its screen's left edge pushes the window right; any other bar
						// pushes it left.
						if (taskBar.Left == screenBounds.Left)
						{
							window.Left += intersectRec.Width;
						}
						else
						{
							window.Left -= intersectRec.Width;
						}
					}
					// The same rule applies vertically: a bar at the screen top pushes the window
					// down, and any other bar pushes it up.
					if (intersectRec.Height < window.Height || taskBar.Contains(windowRec))
					{
						if (taskBar.Top == screenBounds.Top)
						{
							window.Top += intersectRec.Height;
						}
						else
						{
							window.Top -= intersectRec.Height;
						}
					}
					// The rectangle is rebuilt after each move so the loop tests the new position.
					windowRec = new Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);
				}
			}
		}


		private static List<Rectangle> GetTaskBarLocationPerScreen()
		{
			List<Rectangle> list = new List<Rectangle>();

			foreach (Screen screen in Screen.AllScreens)
			{
				// A screen whose working area equals its bounds has no reserved strip and adds
				// nothing.
				if (!screen.Bounds.Equals(screen.WorkingArea))
				{
					Rectangle rectangle = default(Rectangle);
					// Each strip is the gap between bounds and working area on one side; bounds
					// width 1920, left strip 0 and working width 1860 give a 60-pixel right strip.
					int leftStrip = Math.Abs(Math.Abs(screen.Bounds.Left) - Math.Abs(screen.WorkingArea.Left));
					int topStrip = Math.Abs(Math.Abs(screen.Bounds.Top) - Math.Abs(screen.WorkingArea.Top));
					int rightStrip = screen.Bounds.Width - leftStrip - screen.WorkingArea.Width;
					int bottomStrip = screen.Bounds.Height - topStrip - screen.WorkingArea.Height;
					// Only the first non-empty side is recorded per screen, checked in the order
					// left, right, top, bottom.
					if (leftStrip > 0)
					{
						rectangle.X = screen.Bounds.Left;
						rectangle.Y = screen.Bounds.Top;
						rectangle.Width = leftStrip;
						rectangle.Height = screen.Bounds.Height;
					}
					else if (rightStrip > 0)
					{
						rectangle.X = screen.WorkingArea.Right;
						rectangle.Y = screen.Bounds.Top;
						rectangle.Width = rightStrip;
						rectangle.Height = screen.Bounds.Height;
					}
					else if (topStrip > 0)
					{
						rectangle.X = screen.WorkingArea.Left;
						rectangle.Y = screen.Bounds.Top;
						rectangle.Width = screen.WorkingArea.Width;
						rectangle.Height = topStrip;
					}
					else if (bottomStrip > 0)
					{
						rectangle.X = screen.WorkingArea.Left;
						rectangle.Y = screen.WorkingArea.Bottom;
						rectangle.Width = screen.WorkingArea.Width;
						rectangle.Height = bottomStrip;
					}
					list.Add(rectangle);
				}
			}

			return list;
		}


	}
}
