// A stand-in for the Unity engine (not Unity itself): the screen, time, input, saved prefs and the
// application. The host sets Screen, Time and Input each frame; PlayerPrefs are kept in memory.
using System.Collections.Generic;
namespace UnityEngine {
	public static class Screen {
		public static int width, height;
	}

	public static class Time {
		public static float deltaTime, fixedDeltaTime;
	}

	public enum KeyCode { None, Space, R }

	public static class Input {
		public static Vector3 mousePosition;
		public static bool mouseButton;
		public static KeyCode keyDown;
		public static bool GetMouseButton(int button) { return mouseButton; }
		public static bool GetKeyDown(KeyCode key) { return key == keyDown; }
	}

	public static class Cursor {
		public static bool visible = true;
	}

	public static class PlayerPrefs {
		private static Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue) { return ints.TryGetValue(key, out int value) ? value : defaultValue; }
		public static void SetInt(string key, int value) { ints[key] = value; }
	}

	public static class Application {
		public static int targetFrameRate;
		public static bool isEditor = false;
		// No browser here: the URL is printed.
		public static void OpenURL(string url) { System.Console.WriteLine("open URL: " + url); }
	}
}
