// Stand-in for the Unity engine: screen, input, time, application settings, the GUI box and the
// log. The host sets input and time each frame; the GUI box and the log write to standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width;
		public static int height;
		public static bool fullScreen;
		public static Resolution[] resolutions = new Resolution[0];

		public static void SetResolution(int newWidth, int newHeight, bool full)
		{
			width = newWidth;
			height = newHeight;
			fullScreen = full;
		}
	}

	// Buttons and keys alike: pressed in this frame is down, held is held, released in this frame is up.
	public static class Input
	{
		static HashSet<string> held = new HashSet<string>();
		static HashSet<string> down = new HashSet<string>();
		static HashSet<string> up = new HashSet<string>();

		public static void Press(string name)
		{
			held.Add(name);
			down.Add(name);
		}

		public static void Release(string name)
		{
			held.Remove(name);
			up.Add(name);
		}

		// Called by the host at the end of each frame.
		public static void ClearEdges()
		{
			down.Clear();
			up.Clear();
		}

		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static bool GetButtonUp(string name) { return up.Contains(name); }
		public static bool GetKeyDown(string name) { return down.Contains(name); }
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
	}

	public static class GUI
	{
		public static void Box(Rect position, string text)
		{
			Console.WriteLine(text);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}
}
