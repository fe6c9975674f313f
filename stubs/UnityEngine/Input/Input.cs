// Stand-in for the Unity engine: input (inert; no key is ever down) and the on-screen keyboard.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Return = 13, Space = 32, Comma = 44, Period = 46, Slash = 47,
		C = 99, G = 103, M = 109, N = 110, O = 111, U = 117, X = 120, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, F12 = 293
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Input
	{
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1 }

	// Opened with its text; it is done only when the host says so.
	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool done { get; set; }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return new TouchScreenKeyboard { text = text };
		}
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

	public sealed class Event
	{
		/// <summary>
		/// Never null here and starts as a Layout event. Unity gives null outside GUI event
		/// handling.
		/// </summary>
		public static Event current { get; set; } = new Event();
		public KeyCode keyCode { get; set; }
		public EventType type { get; set; } = EventType.Layout;
	}
}
