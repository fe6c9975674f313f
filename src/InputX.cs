using UnityEngine;

/// <summary>
/// Keyboard commands for the playing character: the four direction commands, read as held keys,
/// and a tap count for left and right (two quick taps and a hold mean running at full speed).
/// </summary>
public static class InputX
{
	/// <summary>
	/// Action inputs. Jump, Dodge and Block have their own handling; from Attack1 on, each key is
	/// one slot of ChaDirector.actionKeyData, in order (slot = key - 4): three basic attacks, six
	/// skill slots and six item slots.
	/// </summary>
	public enum keys
	{
		None,
		Jump,
		Dodge,
		Block,
		Attack1,
		Attack2,
		Attack3,
		Skill1,
		Skill2,
		Skill3,
		Skill4,
		Skill5,
		Skill6,
		Item1,
		Item2,
		Item3,
		Item4,
		Item5,
		Item6
	}

	// Consecutive taps of the left and right commands; 2 or more while held means run.
	public static int keyLeft_HT;
	public static int keyRight_HT;

	// A tap counts toward the previous one when it comes within this many seconds.
	private const float tapInterval = 0.3f;

	private static KeyCode cmdUp;
	private static KeyCode cmdDown;
	private static KeyCode cmdLeft;
	private static KeyCode cmdRight;
	private static float keyLeft_LastTap;
	private static float keyRight_LastTap;

	/// <summary>
	/// Binds the commands to the arrow keys, clears the tap counts and starts counting taps every
	/// frame, across scene loads.
	/// </summary>
	public static void initialize()
	{
		InputX.cmdUp = KeyCode.UpArrow;
		InputX.cmdDown = KeyCode.DownArrow;
		InputX.cmdLeft = KeyCode.LeftArrow;
		InputX.cmdRight = KeyCode.RightArrow;
		InputX.keyLeft_HT = 0;
		InputX.keyRight_HT = 0;
		InputX.keyLeft_LastTap = float.NegativeInfinity;
		InputX.keyRight_LastTap = float.NegativeInfinity;

		GameObject tracker = new GameObject("InputX");
		tracker.AddComponent<InputX.TapTracker>();
		UnityEngine.Object.DontDestroyOnLoad(tracker);
	}

	public static bool GetCmdUp_KeyHold()
	{
		return Input.GetKey(InputX.cmdUp);
	}

	public static bool GetCmdDown_KeyHold()
	{
		return Input.GetKey(InputX.cmdDown);
	}

	public static bool GetCmdLeft_KeyHold()
	{
		return Input.GetKey(InputX.cmdLeft);
	}

	public static bool GetCmdRight_KeyHold()
	{
		return Input.GetKey(InputX.cmdRight);
	}

	/// <summary>
	/// A press within tapInterval of the previous one adds to the count, a later press starts it
	/// again at 1, and the count drops to 0 once the key is up and the interval has passed.
	/// </summary>
	private static int countTaps(KeyCode key, int count, ref float lastTap)
	{
		float now = Time.unscaledTime;
		if (Input.GetKeyDown(key))
		{
			count = (now - lastTap <= InputX.tapInterval) ? count + 1 : 1;
			lastTap = now;
		}
		else if (!Input.GetKey(key) && now - lastTap > InputX.tapInterval)
		{
			count = 0;
		}
		return count;
	}

	private class TapTracker : MonoBehaviour
	{
		private void Update()
		{
			InputX.keyLeft_HT = InputX.countTaps(InputX.cmdLeft, InputX.keyLeft_HT, ref InputX.keyLeft_LastTap);
			InputX.keyRight_HT = InputX.countTaps(InputX.cmdRight, InputX.keyRight_HT, ref InputX.keyRight_LastTap);
		}
	}
}
