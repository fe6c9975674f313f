using UnityEngine;

/// <summary>
/// Character templates, from Resources/Config/ConfigCharacter.json: a new character of class
/// 100, 200 or 300, and the empty slot left by a deleted character.
/// </summary>
[System.Serializable]
public class ConfigCharacter
{
	public DataStateCharacter default100 = new DataStateCharacter();
	public DataStateCharacter default200 = new DataStateCharacter();
	public DataStateCharacter default300 = new DataStateCharacter();
	public DataStateCharacter defaultEmpty = new DataStateCharacter();

	private static string dataText;

	/// <summary>
	/// Returns a new copy on every call: callers fill in the template they get and store it as
	/// the character itself.
	/// </summary>
	public static ConfigCharacter GetData()
	{
		if (ConfigCharacter.dataText == null)
		{
			TextAsset file = (TextAsset)Resources.Load("Config/ConfigCharacter", typeof(TextAsset));
			ConfigCharacter.dataText = file.text;
		}
		return JsonUtility.FromJson<ConfigCharacter>(ConfigCharacter.dataText);
	}
}
