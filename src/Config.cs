using UnityEngine;

[System.Serializable]
public class Config
{
	#region [ System Config ]
	[System.Serializable]
	public class SystemConfig
	{
		public string version = "Development ";
		public int compareVersion = 6;
		public string copyright = "© 2016 Quatato Co., Ltd.\nAll Rights Reserved.";
		public string server = "http://serverdevelopment.example";
		public string[] bundleAndroid = new string[]{"https://cdn.example/bundle-dev-android/"};
		public string[] bundleiOS = new string[]{"https://cdn.example/bundle-dev-ios/"};
		public string storeAndroid = "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
		public string storeiOS = string.Empty;
	}
	#endregion

	#region [ User Config ]
	[System.Serializable]
	public class UserConfig
	{
		public bool soundEnabled = true;
		public float soundVolume = 1f;
		public bool bgmEnabled = true;
		public float bgmVolume = 1f;
		public bool sfxEnabled = true;
		public float sfxVolume = 1f;
	}
	#endregion

	public static SystemConfig systemConfig = new SystemConfig();
	public static UserConfig userConfig = new UserConfig();

	public static void Load()
	{
		if (!Application.isEditor)
		{
			TextAsset file = (TextAsset)Resources.Load("Config/SystemConfig", typeof(TextAsset));
			systemConfig = JsonUtility.FromJson<SystemConfig>(file.text);
		}
		// Runs in the editor and in builds alike, after systemConfig holds its final value.
		DataManager.configLoad();
	}
}
