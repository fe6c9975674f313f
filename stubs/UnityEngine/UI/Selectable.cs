// Stand-in for the Unity engine: UnityEngine.UI selectable widgets holding their values (their Inspector-wired
// callbacks are not part of the game's code).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
	}

	public class Button : Selectable
	{
	}

	public class Toggle : Selectable
	{
		public bool isOn { get; set; }
	}

	public class Slider : Selectable
	{
		public float value { get; set; }
	}

	public class Scrollbar : Selectable
	{
		public float size { get; set; } = 0.2f;
		public float value { get; set; }
	}
}
