/*
 * Forwards log, warning and error messages to Unity's Debug only when running in the editor, so
 * player builds print nothing.
 */
using UnityEngine;

public class DebugX  {
	public  DebugX() {

	}
	public static void Log(object s){
		if(Application.isEditor){
			Debug.Log(s);
		}
	}
	public static void LogWarning(object s){
		if(Application.isEditor){
			Debug.LogWarning(s);
		}
	}
	public static void LogError(object s){
		if(Application.isEditor){
			Debug.LogError(s);
		}
	}
}
