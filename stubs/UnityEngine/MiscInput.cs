// Stand-in for UnityEngine.Input, Screen and SystemInfo: device state that the caller (start program or test) sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Pointer and keys as set by SetPointer/SetKey. "Down"/"Up" compare with the state at the start of the
	// previous frame, so a change made between two frames shows as an edge for exactly one frame.
	public static class Input
	{
		static Vector3 pos, lastPos, wasPos;
		static bool[] now = new bool[3], last = new bool[3], was = new bool[3];
		static readonly HashSet<string> keysNow = new HashSet<string>(), keysLast = new HashSet<string>(), keysWas = new HashSet<string>();
		static bool reset;

		public static bool multiTouchEnabled { get; set; } = true;

		// Caller side: pointer at screen position (pixels) with the primary button (0) held or not.
		public static void SetPointer(Vector3 position, bool down) => SetPointer(position, down, 0);
		public static void SetPointer(Vector3 position, bool down, int button) { pos = position; now[button] = down; }
		public static void SetKey(string key, bool down) { if (down) keysNow.Add(key); else keysNow.Remove(key); }
		// Engine loop side: call at the start of every frame, before any Update.
		public static void NextFrame()
		{
			Array.Copy(last, was, 3); Array.Copy(now, last, 3);
			keysWas.Clear(); keysWas.UnionWith(keysLast); keysLast.Clear(); keysLast.UnionWith(keysNow);
			wasPos = lastPos; lastPos = pos;
			reset = false;
		}

		public static Vector3 mousePosition => pos;
		public static bool GetMouseButton(int b) => !reset && now[b];
		public static bool GetMouseButtonDown(int b) => !reset && now[b] && !was[b];
		public static bool GetMouseButtonUp(int b) => !reset && !now[b] && was[b];
		public static bool GetKeyDown(string key) => !reset && keysNow.Contains(key) && !keysWas.Contains(key);
		// "Mouse X"/"Mouse Y": pointer movement since the previous frame, scaled like the default sensitivity.
		public static float GetAxis(string axis)
		{
			if (reset) return 0f;
			if (axis == "Mouse X") return (pos.x - wasPos.x) * 0.1f;
			if (axis == "Mouse Y") return (pos.y - wasPos.y) * 0.1f;
			return 0f;
		}
		// Everything reads as released and still until the next frame.
		public static void ResetInputAxes() { reset = true; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Stand-in device";
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static int graphicsShaderLevel => 30;
	}
}
