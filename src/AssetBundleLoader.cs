using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bundles stay cached for the whole run and are never unloaded.
/// </summary>
public class AssetBundleLoader {
	private static Dictionary<string, AssetBundle> assetBundleLoaded = new Dictionary<string, AssetBundle>();
	public static bool loadAssetFromBundles = false;

	/// <summary>
	/// In the editor, unless loadAssetFromBundles is set, returns null without loading.
	/// </summary>
	public static Object LoadBundle<T>(string url, string assetName, string assetPath){
		Object obj = null;
		if (Application.isEditor && !loadAssetFromBundles) 
		{
		} else {
			string path = Application.dataPath+"/"+url;
			// Caches by full path so each bundle file is opened once; a failed load is not
			// cached and returns null.
			if(!assetBundleLoaded.ContainsKey(path)){
				AssetBundle ab = AssetBundle.LoadFromFile(path);
				if(ab == null){
					return null;
				}
				assetBundleLoaded.Add(path, ab);
			}

			// An empty or null name takes the bundle's main asset.
			if(assetName == string.Empty || assetName == null){
				obj = assetBundleLoaded[path].mainAsset;
			}else{
				obj = assetBundleLoaded[path].LoadAsset(assetName, typeof(T));
			}
		}

		return obj;
	}
}
