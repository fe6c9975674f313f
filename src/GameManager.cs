/*
 * Global game state and one-time startup. Initialize creates the persistent process manager
 * object, loads config, caches shaders and shader property IDs in static fields, builds looping
 * sine curves for MathX, and sets up sound, asset source and localization. Other code reads these
 * statics, so Initialize must run first. UserConfig holds the player's sound settings, stored as
 * JSON encrypted with the client's local key under the app's persistent data path.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class GameManager
{
	public static bool Initialized;

	public static GameManager.Languages language;

	public static bool connectedToServer = false;

	public static Shader shaChaBody_AlphaTest;

	public static Shader shaChaBody_AlphaTest_Unlit;

	public static Shader shaChaHair_AlphaTest;

	public static Shader shaChaHair_AlphaTest_Unlit;

	public static Shader shaChaHeadgear_AlphaTest;

	public static Shader shaChaHeadgear_AlphaTest_Unlit;

	public static Shader shaChaWeapon_AlphaTest;

	public static Shader shaChaWeapon_AlphaTest_Unlit;

	public static Shader shaMonster_AlphaTest;

	public static Shader shaMonster_Soliqua_AlphaTest;

	public static Shader shaMonsterCore_Opaque;

	public static Shader shaNPC_AlphaTest;

	public static int shaPropId_Color;

	public static int shaPropId_Alpha;

	public static int shaPropId_TintColor;

	public static int shaPropId_Noise;

	public static int shaPropId_MaskTex;

	public static int shaPropId_HairTex;

	public static int shaPropId_SubTex;

	public static int shaPropId_Blend;

	public static int[] shaPropId_NumFactorDamage;

	public static int shaPropId_MskTog;

	public static int shaPropId_Fade;

	public static int shaPropId_Sec;

	public static int shaPropId_ColorBuffer;

	public static int shaPropId_ColorA;

	public static int shaPropId_ColorB;

	public static int shaPropId_ColorC;

	public static int shaPropId_ColorD;

	public static int shaPropId_SkillAlpha;

	public static void Initialize()
	{
		// Guarded by Initialized, which is set only at the end, so calls after one full run do
		// nothing; an exception partway leaves it false, and a later call starts over and
		// instantiates another process manager.
		if (!GameManager.Initialized)
		{
			// The prefab is loaded from Resources and kept across scene loads, so the components
			// later taken from it, such as the analytics tracker, persist.
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("System/objProcessManager"));
			gameObject.name = "00_ProcessManager";
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			if (Analytics.enable)
			{
				// The analytics component must be on the same prefab; a session starts only when
				// analytics is enabled.
				Analytics.main = gameObject.GetComponent<GoogleAnalyticsV4>();
				Analytics.main.StartSession();
			}
			Config.Load();
			// Shaders are taken from materials loaded from Resources; a missing material makes the
			// as-cast null, and this line then throws.
			GameManager.shaChaBody_AlphaTest = (Resources.Load("Units/_Materials/matChaBody_AlphaTest") as Material).shader;
			// Only the body and hair shaders get maximumLOD 1201; the headgear, weapon, monster
			// and NPC shaders are left untouched.
			GameManager.shaChaBody_AlphaTest.maximumLOD = 1201;
			GameManager.shaChaBody_AlphaTest_Unlit = (Resources.Load("Units/_Materials/matChaBody_AlphaTest_Unlit") as Material).shader;
			GameManager.shaChaBody_AlphaTest_Unlit.maximumLOD = 1201;
			GameManager.shaChaHair_AlphaTest = (Resources.Load("Units/_Materials/matChaHair_AlphaTest") as Material).shader;
			GameManager.shaChaHair_AlphaTest.maximumLOD = 1201;
			GameManager.shaChaHair_AlphaTest_Unlit = (Resources.Load("Units/_Materials/matChaHair_AlphaTest_Unlit") as Material).shader;
			GameManager.shaChaHair_AlphaTest_Unlit.maximumLOD = 1201;
			GameManager.shaChaHeadgear_AlphaTest = (Resources.Load("Units/_Materials/matChaHeadgear_AlphaTest") as Material).shader;
			GameManager.shaChaHeadgear_AlphaTest_Unlit = (Resources.Load("Units/_Materials/matChaHeadgear_AlphaTest_Unlit") as Material).shader;
			GameManager.shaChaWeapon_AlphaTest = (Resources.Load("Units/_Materials/matChaWeapon_AlphaTest") as Material).shader;
			GameManager.shaChaWeapon_AlphaTest_Unlit = (Resources.Load("Units/_Materials/matChaWeapon_AlphaTest_Unlit") as Material).shader;
			GameManager.shaMonster_AlphaTest = (Resources.Load("Units/_Materials/matMonster_AlphaTest") as Material).shader;
			GameManager.shaMonster_Soliqua_AlphaTest = (Resources.Load("Units/_Materials/matMonster_Soliqua_AlphaTest") as Material).shader;
			GameManager.shaMonsterCore_Opaque = (Resources.Load("Units/_Materials/matMonsterCore_AlphaTest") as Material).shader;
			GameManager.shaNPC_AlphaTest = (Resources.Load("Units/_Materials/matNPC_AlphaTest") as Material).shader;
			// Property IDs are cached once so material updates can pass ints instead of hashing
			// names on each call.
			GameManager.shaPropId_Color = Shader.PropertyToID("_Color");
			GameManager.shaPropId_Alpha = Shader.PropertyToID("_Alpha");
			GameManager.shaPropId_TintColor = Shader.PropertyToID("_TintColor");
			GameManager.shaPropId_Noise = Shader.PropertyToID("_Noise");
			GameManager.shaPropId_MaskTex = Shader.PropertyToID("_MaskTex");
			GameManager.shaPropId_HairTex = Shader.PropertyToID("_HairTex");
			GameManager.shaPropId_SubTex = Shader.PropertyToID("_SubTex");
			GameManager.shaPropId_Blend = Shader.PropertyToID("_Blend");
			// Stored in reverse order: index 0 holds _NumFactor6 and index 5 holds _NumFactor1.
			GameManager.shaPropId_NumFactorDamage = new int[]
			{
				Shader.PropertyToID("_NumFactor6"),
				Shader.PropertyToID("_NumFactor5"),
				Shader.PropertyToID("_NumFactor4"),
				Shader.PropertyToID("_NumFactor3"),
				Shader.PropertyToID("_NumFactor2"),
				Shader.PropertyToID("_NumFactor1")
			};
			GameManager.shaPropId_MskTog = Shader.PropertyToID("_MskTog");
			GameManager.shaPropId_Fade = Shader.PropertyToID("_Fade");
			GameManager.shaPropId_Sec = Shader.PropertyToID("_Sec");
			GameManager.shaPropId_ColorBuffer = Shader.PropertyToID("_ColorBuffer");
			GameManager.shaPropId_ColorA = Shader.PropertyToID("_ColorA");
			GameManager.shaPropId_ColorB = Shader.PropertyToID("_ColorB");
			GameManager.shaPropId_ColorC = Shader.PropertyToID("_ColorC");
			GameManager.shaPropId_ColorD = Shader.PropertyToID("_ColorD");
			GameManager.shaPropId_SkillAlpha = Shader.PropertyToID("_SkillAlpha");
			Shader.SetGlobalFloat("gloOutlineSize", 0.0096f);
			// Keys at -1.570795, 1.570795 and 4.712385 (about -π/2, π/2 and 3π/2) with looping
			// wrap give a curve that peaks at 1 and dips to -1 over one 2π period, approximating a
			// sine.
			MathX.sinCurve = new AnimationCurve();
			Keyframe keyframe = new Keyframe(-1.570795f, -1f);
			MathX.sinCurve.AddKey(keyframe);
			keyframe = new Keyframe(1.570795f, 1f);
			MathX.sinCurve.AddKey(keyframe);
			keyframe = new Keyframe(4.712385f, -1f);
			MathX.sinCurve.AddKey(keyframe);
			MathX.sinCurve.preWrapMode = WrapMode.Loop;
			MathX.sinCurve.postWrapMode = WrapMode.Loop;
			// Same key times as sinCurve but with minimums at 0, giving a looping wave between 0
			// and 1.
			MathX.sin01Curve = new AnimationCurve();
			keyframe = new Keyframe(-1.570795f, 0f);
			MathX.sin01Curve.AddKey(keyframe);
			keyframe = new Keyframe(1.570795f, 1f);
			MathX.sin01Curve.AddKey(keyframe);
			keyframe = new Keyframe(4.712385f, 0f);
			MathX.sin01Curve.AddKey(keyframe);
			MathX.sin01Curve.preWrapMode = WrapMode.Loop;
			MathX.sin01Curve.postWrapMode = WrapMode.Loop;
			UISound.Initialize(gameObject);
			// In the editor the download cache is cleared on each start; builds instead switch
			// asset loading to online bundles.
			if (Application.isEditor)
			{
				Caching.CleanCache();
			}
			else
			{
				DataManager.assetResourceType = DataManager.AssetResourceTypes.OnlineBundle;
			}
			UILobby.localizeInitialization();
			GameManager.Initialized = true;
		}
	}

	public enum DifficultyLevels
	{
		Normal,
		Hard
	}

	public enum Languages
	{
		English,
		Thai
	}

	[Serializable]
	public class UserConfig
	{
		/// <summary>
		/// Shared slot for the loaded config; this class never assigns it.
		/// </summary>
		public static GameManager.UserConfig currentConfig;

		public float soundMasterVolume_ = 0.5f;

		/// <summary>
		/// The setter also pushes the value to AudioListener.volume; JsonUtility serializes the
		/// backing field soundMasterVolume_, so loading a config fills the field without touching
		/// the listener.
		/// </summary>
		public float soundMasterVolume
		{
			get
			{
				return this.soundMasterVolume_;
			}
			set
			{
				AudioListener.volume = value;
				this.soundMasterVolume_ = value;
			}
		}

		public bool soundBGMEnabled = true;

		public float soundBGMVolume = 0.5f;

		public bool soundEnvironmentEnabled = true;

		public float soundEnvironmentVolume = 1f;

		public bool soundSFXEnabled = true;

		public float soundSFXVolume = 1f;

		/// <summary>
		/// Resolved once, when the class is first used, from Application.persistentDataPath.
		/// </summary>
		private static readonly string configdataPath = Application.persistentDataPath + "/Config.bbm";

		public string toJson()
		{
			return JsonUtility.ToJson(this, true);
		}

		public void saveData()
		{
			// Overwrites the whole file (append false) with encrypted JSON; ClientManager.main
			// must already exist to supply localkey.
			using (StreamWriter streamWriter = new StreamWriter(GameManager.UserConfig.configdataPath, false, Encoding.UTF8))
			{
				streamWriter.Write(Encryption.Encrypt(this.toJson(), ClientManager.main.localkey));
				streamWriter.Close();
			}
		}

		public static GameManager.UserConfig createData(string json)
		{
			// Parses with JsonUtility, which fills public serializable fields such as
			// soundMasterVolume_ and does not call property setters.
			return JsonUtility.FromJson<GameManager.UserConfig>(json);
		}

		public static GameManager.UserConfig createData()
		{
			if (File.Exists(GameManager.UserConfig.configdataPath))
			{
				string text;
				using (StreamReader streamReader = new StreamReader(GameManager.UserConfig.configdataPath, Encoding.UTF8))
				{
					text = streamReader.ReadToEnd();
					text = Encryption.Decrypt(text, ClientManager.main.localkey);
					// Removes each // comment that starts a line or follows whitespace, through
					// the next line break, so comment lines in the decrypted text never reach the
					// JSON parser.
					text = Regex.Replace(text, "(\\s|^)//(.*)(\\r|\\n)", string.Empty);
					streamReader.Close();
				}
				return GameManager.UserConfig.createData(text);
			}
			// With no file yet, defaults are written to disk right away, so the next start takes
			// the read path.
			GameManager.UserConfig userConfig = new GameManager.UserConfig();
			userConfig.saveData();
			return userConfig;
		}
	}
}
