// Stand-in for the Unity engine: the immediate-mode GUI (inert; draws nothing, no control has focus).
namespace UnityEngine
{
	public class GUIContent
	{
		public static GUIContent none = new GUIContent("");
		public string text { get; set; }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		public string name { get; set; }
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		/// <summary>
		/// Never calls func, so a window's contents never run. Unity calls it while drawing the
		/// window.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static void DragWindow(Rect position) { }
		public static void SetNextControlName(string name) { }
		public static string TextField(Rect position, string text) { return text; }
		public static string GetNameOfFocusedControl() { return ""; }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
	}
}
