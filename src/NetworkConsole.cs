/*
 * Draws a draggable console window with a scrolling log and a one-line command field. Pressing
 * Return in the field sends the text through reqSendCommand, which logs it via recLog, then clears
 * the field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NetworkConsole : MonoBehaviour
{	
	List<String> winLogs = new List<String>();
	Rect winRect = new Rect(400,100,800,600);
	Vector2 winScroll = Vector2.zero;
	String winCommand = string.Empty;

	void OnGUI()
	{
		winRect = GUI.Window( 100000, winRect, winConsole, "Network Console" );
	}

	void winConsole( int id )
	{
		GUI.DragWindow(new Rect(0,0,800,30));
		
		GUILayout.BeginArea(new Rect(5,30,790,540));
		winScroll = GUILayout.BeginScrollView(winScroll);
		for (int i = 0; i < winLogs.Count; i++)
		{
			GUILayout.Label( winLogs[i] );
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		

		GUI.SetNextControlName("cmd");
		winCommand = GUI.TextField (new Rect(5,572,790,26), winCommand );
		// The field must have focus, the event must be a Return key-up, and the text must be
		// non-empty before anything is sent.
		if (GUI.GetNameOfFocusedControl() == "cmd" && Event.current.keyCode == KeyCode.Return && 
			Event.current.type == EventType.KeyUp && winCommand.Length != 0) {
			reqSendCommand(winCommand);
			winCommand = string.Empty;
		}
	}

	void reqSendCommand( String command )
	{
		recLog(command);
	}
	
	void recLog ( String log )
	{
		winLogs.Add(log);
		// A y offset larger than the content makes the scroll view clamp to the bottom, so the
		// newest line is shown.
		winScroll.y = 10000;
	}
	
	

}
