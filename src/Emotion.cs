/*
 * Pairs an emote type with its icon and localized name. The constructor loads the icon named from
 * the type as three digits, so Clap (4) loads texIcon_Emo004; updateName refetches only the name.
 */
using UnityEngine;

public class Emotion {
	public enum Types {
		None = 0,
		Sit = 1,
		LiftWeapon = 2,
		SayHi = 3,
		Clap = 4,
		Laugh = 5,
		Agree = 6,
		Bow = 7,
		Happy = 8,
		Try = 9,
		No = 10,
		Angry = 11,
		Facepalm = 12
	}
	public enum Modes {
		Once = 0,
		Stance = 1
	}
	public Types type;
	public Texture2D icon;
	public string name = string.Empty;
	/// <summary>
	/// Thirteen chat commands, one per Types value from None to Facepalm, in the same order.
	/// </summary>
	public static readonly string[] commands = new string[]{
		"/na",
		"/sit",
		"/act",
		"/hi",
		"/clap",
		"/lol",
		"/yes",
		"/bow",
		"/happy",
		"/try",
		"/no",
		"/angry",
		"/facepalm"
	};
	public Emotion(Types newType) {
		type = newType;
		string iconBundle = "texIcon_Emo" + string.Format("{0:000}", (int)type);
		string iconBundlePath = "Assets/Bundles/GUI/Icons/Emotions/texIcon_Emo" + string.Format("{0:000}", (int)type) + ".png";
		icon = AssetBundleLoader.LoadBundle<Texture2D>("bb_ui_ico.unity3d", iconBundle, iconBundlePath) as Texture2D;
		name = Client.getEmotionLocalizeName(type);
	}
	public void updateName() {
		name = Client.getEmotionLocalizeName(type);
	}
}
