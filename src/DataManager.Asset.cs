using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Asset bundles: device builds download them from the bundle address of Config.systemConfig and
/// keep them for the whole run; the editor reads the same assets from the project instead.
/// </summary>
public partial class DataManager : MonoBehaviour
{
	public enum AssetResourceTypes
	{
		/// <summary>
		/// Assets are read from the project by their asset path (the editor).
		/// </summary>
		LocalResource,
		/// <summary>
		/// Assets come from bundles downloaded by assetBundlePreloading (device builds).
		/// </summary>
		OnlineBundle
	}

	public static DataManager.AssetResourceTypes assetResourceType = DataManager.AssetResourceTypes.LocalResource;
	/// <summary>
	/// Downloaded bundles by bundle name; they are never unloaded.
	/// </summary>
	public static Dictionary<string, AssetBundle> assetBundleLoaded = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Downloads in progress by bundle name; a bundle leaves this list when its download ends.
	/// </summary>
	public static Dictionary<string, WWW> assetBundleStreamingList = new Dictionary<string, WWW>();

	/// <summary>
	/// Downloads the named bundles side by side and ends when every one has finished, including
	/// those another call had already started. Loaded bundles and empty names are skipped. Only
	/// device builds download; otherwise it ends at once.
	/// </summary>
	public IEnumerator assetBundlePreloading(string[] bundleNames)
	{
		if (DataManager.assetResourceType != DataManager.AssetResourceTypes.OnlineBundle)
		{
			yield break;
		}
		List<string> waiting = new List<string>();
		for (int i = 0; i < bundleNames.Length; i++)
		{
			string bundleName = bundleNames[i];
			if (bundleName == string.Empty || DataManager.assetBundleLoaded.ContainsKey(bundleName) || waiting.Contains(bundleName))
			{
				continue;
			}
			if (!DataManager.assetBundleStreamingList.ContainsKey(bundleName))
			{
				DataManager.assetBundleStreamingList.Add(bundleName, new WWW(DataManager.assetBundleAddress() + bundleName));
			}
			waiting.Add(bundleName);
		}
		while (waiting.Count > 0)
		{
			for (int i = waiting.Count - 1; i >= 0; i--)
			{
				WWW download;
				if (!DataManager.assetBundleStreamingList.TryGetValue(waiting[i], out download))
				{
					// Another call finished this download.
					waiting.RemoveAt(i);
				}
				else if (download.isDone)
				{
					if (string.IsNullOrEmpty(download.error) && download.assetBundle != null)
					{
						DataManager.assetBundleLoaded[waiting[i]] = download.assetBundle;
					}
					else
					{
						Debug.LogWarning("Asset bundle " + waiting[i] + " failed: " + download.error);
					}
					DataManager.assetBundleStreamingList.Remove(waiting[i]);
					waiting.RemoveAt(i);
				}
			}
			if (waiting.Count > 0)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// The first bundle address of the platform: iOS on Apple platforms, Android otherwise.
	/// </summary>
	private static string assetBundleAddress()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			return Config.systemConfig.bundleiOS[0];
		}
		return Config.systemConfig.bundleAndroid[0];
	}

	/// <summary>
	/// An asset of a downloaded bundle (default when the bundle is not loaded or lacks it). In the
	/// editor the asset is read by its project path instead: "Assets/x/y.ext" is the resource
	/// "x/y".
	/// </summary>
	public static T assetLoad<T>(string bundleName, string assetName, string editorAssetPath)
	{
		if (DataManager.assetResourceType == DataManager.AssetResourceTypes.OnlineBundle)
		{
			AssetBundle bundle;
			if (DataManager.assetBundleLoaded.TryGetValue(bundleName, out bundle))
			{
				return (T)(object)bundle.LoadAsset(assetName, typeof(T));
			}
			return default(T);
		}
		string resourcePath = editorAssetPath;
		if (resourcePath.StartsWith("Assets/"))
		{
			resourcePath = resourcePath.Substring("Assets/".Length);
		}
		resourcePath = Path.ChangeExtension(resourcePath, null);
		return (T)(object)Resources.Load(resourcePath, typeof(T));
	}

	private static string getBundleName_Character(DataBaseCharacter.persons person)
	{
		return "asb_cha" + DataBaseCharacter.shortNames[(int)person].ToLower() + ".unity3d";
	}

	private static string getBundleName_Hair(DataBaseCharacter.persons person)
	{
		return "asb_cha" + DataBaseCharacter.shortNames[(int)person].ToLower() + "_hair.unity3d";
	}

	private static string getBundleName_Weapon(int weaponId)
	{
		return string.Format("asb_wpn{0:000000}.unity3d", weaponId);
	}

	private static string getBundleName_Equipment(int equipmentId)
	{
		return string.Format("asb_eqm{0:000000}.unity3d", equipmentId);
	}

	/// <summary>
	/// What the login and select screens show before any character is known: the icons, the three
	/// classes' bodies and hair, and their default and avatar weapons and armor (the create
	/// preview).
	/// </summary>
	public static string[] assetGetStreamingBundleList_DefaultObject()
	{
		List<string> list = new List<string>();
		list.Add("asb_icon.unity3d");
		for (int i = 0; i < 3; i++)
		{
			DataBaseCharacter.persons person = DataBaseCharacter.getPersonByType((DataBaseCharacter.types)((i + 1) * 100));
			list.Add(DataManager.getBundleName_Character(person));
			list.Add(DataManager.getBundleName_Hair(person));
			list.Add(DataManager.getBundleName_Weapon(DataBaseCharacter.defaultWeapon[i]));
			list.Add(DataManager.getBundleName_Weapon(DataBaseCharacter.defaultWeaponAvatar[i]));
			list.Add(DataManager.getBundleName_Equipment(DataBaseCharacter.defaultEquipment[i]));
			list.Add(DataManager.getBundleName_Equipment(DataBaseCharacter.defaultEquipmentAvatar[i]));
		}
		return list.ToArray();
	}

	/// <summary>
	/// A character's body and hair, its weapon (the class default when none is equipped), armor
	/// and headgear. An empty slot needs nothing.
	/// </summary>
	public static string[] assetGetStreamingBundleList_Character(DataStateCharacter cha)
	{
		List<string> list = new List<string>();
		if (cha == null || cha.State != DataStateCharacter.States.Active)
		{
			return list.ToArray();
		}
		DataBaseCharacter.persons person = DataBaseCharacter.getPersonByType(cha.classType);
		list.Add(DataManager.getBundleName_Character(person));
		list.Add(DataManager.getBundleName_Hair(person));
		if (cha.equipmentSetBase[0] > -1)
		{
			list.Add(DataManager.getBundleName_Weapon(cha.equipmentSetBase[0]));
		}
		else
		{
			list.Add(DataManager.getBundleName_Weapon(DataBaseCharacter.defaultWeapon[((int)cha.classType / 100) - 1]));
		}
		for (int i = 1; i < 3; i++)
		{
			if (cha.equipmentSetBase[i] > -1)
			{
				list.Add(DataManager.getBundleName_Equipment(cha.equipmentSetBase[i]));
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Every monster and boss a battle can spawn, once each.
	/// </summary>
	public static string[] assetGetStreamingBundleList_Monster(DataBaseBattle battle)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < battle.groups.Count; i++)
		{
			DataBaseBattle.WaveGroup group = battle.groups[i];
			for (int j = 0; j < group.spawnMonsters.Count; j++)
			{
				DataManager.addMonsterBundleName(list, group.spawnMonsters[j].monsterID);
			}
			if (group.spawnBossEnabled)
			{
				DataManager.addMonsterBundleName(list, group.spawnBoss.monsterID);
			}
		}
		return list.ToArray();
	}

	private static void addMonsterBundleName(List<string> list, int monsterID)
	{
		if (monsterID > -1)
		{
			string bundleName = string.Format("asb_mon{0:000000}.unity3d", monsterID);
			if (!list.Contains(bundleName))
			{
				list.Add(bundleName);
			}
		}
	}

	/// <summary>
	/// The bundle of a music track; the login and reward tracks are resources and need none.
	/// </summary>
	public static string[] assetGetStreamingBundleList_BGM(BGMControl.Tracks track)
	{
		if (track == BGMControl.Tracks.None || track == BGMControl.Tracks.Track01 || track == BGMControl.Tracks.Track40)
		{
			return new string[0];
		}
		return new string[] { string.Format("asb_bgm{0:00}.unity3d", (int)track) };
	}
}
