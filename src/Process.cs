/*
 * Scene-level MonoBehaviour that runs global per-frame services and exposes itself through the
 * static main. Outside the editor, Awake quits unless a particular command-line argument is
 * present, then records the screen size. Start prepares screenshot paths, a global noise texture
 * and the MathX sine curves, and starts updateLatency, which expires entries that recNoticeIcon
 * adds to bonusCheckList. Update measures FPS when enabled, advances any curve-driven time scale
 * started by timeScaleStart, and triggers F12 screenshots. FixedUpdate advances the three sound
 * fades and pushes wind, light and player position to shader globals.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/System/CoreProcess")]
public class Process : MonoBehaviour
{
	#region [ hr Bonus System ]
	/// <summary>
	/// One pending notice per type. timeCheck is the Time.time after which updateLatency may remove
	/// the entry, or -1 when the timer is negative.
	/// </summary>
	public class HrBonusCheck
	{
		public int type;
		public int timer;
		public int param1;
		public int param2;
		public float timeCheck;
	}
	#endregion

	/// <summary>
	/// FPS is averaged over windows of just over one second of real time.
	/// </summary>
	private static readonly float fpsUpdateInterval = 1f;

	public static Process main;

	private int fpsFrames = 0;
	private float fpsLastInterval;

	private static int captureFileId = 0;
	private static string captureFilePath = string.Empty;
	private static string capturePath = string.Empty;
	private static bool captureFlag = false;
	public static bool captureFlagTime = false;

	private static IntervalX captureInterval = new IntervalX(0.2f);

	private static Camera[] imxAllCameras;

	/// <summary>
	/// FixedUpdate steps each fade with MathX.Fade01. Once x has reached the bound that y equals, 0
	/// or 1, the matching custom speed goes back to 1.2.
	/// </summary>
	public static Vector2 globalSoundBGMFade = Vector2.one;
	public static Vector2 globalSoundSFXFade = Vector2.one;
	public static Vector2 globalSoundEnvironmentFade = Vector2.one;
	public static float globalSoundBGMFade_CustomSpeed = 1.2f;
	public static float globalSoundSFXFade_CustomSpeed = 1.2f;
	public static float globalSoundEnvironmentFade_CustomSpeed = 1.2f;

	public bool timeScaleOnProgress = false;
	public float timeScaleStartTime;
	private float timeScaleEndTime;
	private AnimationCurve timeScaleCurve;


	public bool returnToLoginFlag = false;

	#region [ Warning Popup ]
	public static int noticeCase = -1;
	public static GUIContent noticeButtonContent_Yes = GUIContent.none;
	public static GUIContent noticeButtonContent_No = GUIContent.none;

	private static bool noticeQuitDelayExecute = false;
	#endregion

	public List<HrBonusCheck> bonusCheckList = new List<HrBonusCheck>();

	void Awake()
	{
		if (!Application.isEditor)
		{
			string[] args = Environment.GetCommandLineArgs();
			bool launchArgFound = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "-sgl2ariar-")
				{
					launchArgFound = true;
					break;
				}
			}
			if (!launchArgFound)
				Application.Quit();
		}
		Application.runInBackground = true;
		main = this;
		
		Client.ScreenSize.x = Screen.width;
		Client.ScreenSize.y = Screen.height;
	}

	void Start()
	{
		fpsLastInterval = Time.realtimeSinceStartup;
		fpsFrames = 0;

		// The path ends in a file-name prefix, so Path.GetDirectoryName in captureScreenshot
		// yields the Screenshots folder.
		capturePath = Application.isEditor ? "Assets/Screenshots/BB_Screenshot_" : "Screenshots/BB_Screenshot_";
		captureFilePath = capturePath;

		Shader.SetGlobalTexture("gloNoiseA", Resources.Load("Efx/Shared/Textures/texEfxShared_NoiseA") as Texture2D);
		MathX.sinCurve = new AnimationCurve();
		// Keys sit at -π/2, π/2 and 3π/2 with values -1, 1 and -1 and flat tangents. Loop wrapping
		// repeats that 2π span, approximating sine for any input.
		Keyframe key = new Keyframe(-1.570795f, -1.0f, 0.0f, 0.0f);
		MathX.sinCurve.AddKey(key);
		key = new Keyframe(1.570795f, 1.0f, 0.0f, 0.0f);
		MathX.sinCurve.AddKey(key);
		key = new Keyframe(4.712385f, -1.0f, 0.0f, 0.0f);
		MathX.sinCurve.AddKey(key);
		MathX.sinCurve.preWrapMode = WrapMode.Loop;
		MathX.sinCurve.postWrapMode = WrapMode.Loop;

		// Same keys and wrapping as sinCurve, but ranging from 0 to 1.
		MathX.sin01Curve = new AnimationCurve();
		key = new Keyframe(-1.570795f, 0.0f, 0.0f, 0.0f);
		MathX.sin01Curve.AddKey(key);
		key = new Keyframe(1.570795f, 1.0f, 0.0f, 0.0f);
		MathX.sin01Curve.AddKey(key);
		key = new Keyframe(4.712385f, 0.0f, 0.0f, 0.0f);
		MathX.sin01Curve.AddKey(key);
		MathX.sin01Curve.preWrapMode = WrapMode.Loop;
		MathX.sin01Curve.postWrapMode = WrapMode.Loop;

		StartCoroutine(updateLatency());
	}

	void OnLevelWasLoaded() { }

	void Update()
	{
		if (Client.FPSEnabled)
		{
			fpsFrames++;
			float timeNow = Time.realtimeSinceStartup;
			if (timeNow > fpsLastInterval + fpsUpdateInterval)
			{
				// Uses real time, so timeScale changes don't skew the result: 62 frames over 1.03
				// s gives about 60.2.
				Client.FPS = fpsFrames / (timeNow - fpsLastInterval);
				fpsFrames = 0;
				fpsLastInterval = timeNow;
			}
		}
		
		if (timeScaleOnProgress)
		{
			timeScaleChk();
		}

		// captureFlag stays set until captureScreenshot finishes, so a second F12 cannot start an
		// overlapping capture.
		if (Input.GetKeyDown(KeyCode.F12) && captureInterval.Check(Time.time) && !captureFlag)
		{
			StartCoroutine(captureScreenshot());
		}
	}

	void FixedUpdate()
	{
		Client.ScreenSize.x = Screen.width;
		Client.ScreenSize.y = Screen.height;

		globalSoundBGMFade = MathX.Fade01(globalSoundBGMFade, globalSoundBGMFade_CustomSpeed);
		if ((globalSoundBGMFade.x >= 1.0f && globalSoundBGMFade.y == 1.0f) || (globalSoundBGMFade.x <= 0.0f && globalSoundBGMFade.y == 0.0f))
			globalSoundBGMFade_CustomSpeed = 1.2f;
		globalSoundSFXFade = MathX.Fade01(globalSoundSFXFade, globalSoundSFXFade_CustomSpeed);
		if ((globalSoundSFXFade.x >= 1.0f && globalSoundSFXFade.y == 1.0f) || (globalSoundSFXFade.x <= 0.0f && globalSoundSFXFade.y == 0.0f))
			globalSoundSFXFade_CustomSpeed = 1.2f;
		globalSoundEnvironmentFade = MathX.Fade01(globalSoundEnvironmentFade, globalSoundEnvironmentFade_CustomSpeed);
		if ((globalSoundEnvironmentFade.x >= 1.0f && globalSoundEnvironmentFade.y == 1.0f) || (globalSoundEnvironmentFade.x <= 0.0f && globalSoundEnvironmentFade.y == 0.0f))
			globalSoundEnvironmentFade_CustomSpeed = 1.2f;

		Shader.SetGlobalFloat("gloWind", Client.weatherWindSpeed);
		if (LightDirectControl.main)
        {
			Shader.SetGlobalFloat("gloLightIntensity", LightDirectControl.main.myLight.intensity);
			Shader.SetGlobalColor("gloLightColor", LightDirectControl.main.myLight.color);
			Shader.SetGlobalColor("gloLightAmbient", RenderSettings.ambientLight);
		}
		if (ChaDirector.main)
        {
            Shader.SetGlobalVector("gloPlayerPos", ChaDirector.main.transform.position);
        }
	}

	IEnumerator updateLatency()
	{
		while (true)
		{
			yield return new WaitForSeconds(3.0f);
			// Each three-second pass removes at most one expired entry. Entries with a negative
			// timer fail the first test and never expire here.
			for (int i = 0; i < bonusCheckList.Count; i++)
			{
				if (bonusCheckList[i].timer > -1 && Time.time > bonusCheckList[i].timeCheck)
				{
					bonusCheckList.RemoveAt(i);
					break;
				}
			}
		}
	}

	IEnumerator captureScreenshot()
	{
		captureFlag = true;
		captureFlagTime = true;
		// Waiting for the end of the frame lets rendering finish before the file is written.
		yield return new WaitForEndOfFrame();
		if (!Directory.Exists(Path.GetDirectoryName(capturePath)))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(capturePath));
		}
		captureFileId = 0;
		// Takes the first unused number from 000 to 999; for example, 002 when 000 and 001 exist.
		// If all are taken, captureFileId stays 0 and 000 is overwritten.
		for (int i = 0; i < 1000; i++)
		{
			if (!File.Exists(captureFilePath + string.Format("{0:000}", i) + ".png"))
			{
				captureFileId = i;
				break;
			}
		}
		Application.CaptureScreenshot(capturePath + string.Format("{0:000}", captureFileId) + ".png");
		captureFlagTime = false;
		captureFlag = false;
	}

	#region [ IMX ]
	IEnumerator imxUpdate()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.2f);
		}
	}
	#endregion

	#region [ Time Scale ]
	public void timeScaleStart(AnimationCurve newTimeScaleCurve)
    {
        timeScaleStartTime = Time.realtimeSinceStartup;
        // The run ends at the time of the curve's last key. An empty curve ends on the next check.
        timeScaleEndTime = timeScaleStartTime + (newTimeScaleCurve.length > 0 ? newTimeScaleCurve[newTimeScaleCurve.length - 1].time : 0f);
        timeScaleCurve = newTimeScaleCurve;
        Time.timeScale = timeScaleCurve.Evaluate(0);
        timeScaleOnProgress = true;
	}

	void timeScaleChk()
    {
        // Real time is used because Time.time would itself be slowed by the scale being set.
        if(Time.realtimeSinceStartup > timeScaleEndTime)
        {
            timeScaleOnProgress = false;
            Time.timeScale = 1;
        }
        else
            Time.timeScale = timeScaleCurve.Evaluate(Time.realtimeSinceStartup - timeScaleStartTime);
	}
	#endregion

	public void recNoticeIcon(int type, int timer, int param1, int param2)
	{
		// Replacing any entry of the same type keeps one entry per type. With timer 60 at
		// Time.time 100, timeCheck is 175, a 15-second margin past the timer.
		bonusCheckList.RemoveAll(m => m.type == type);
		HrBonusCheck hrBonus = new HrBonusCheck();
		hrBonus.type = type;
		hrBonus.timer = timer;
		hrBonus.param1 = param1;
		hrBonus.param2 = param2;
		if (timer < 0)
			hrBonus.timeCheck = -1;
		else
			hrBonus.timeCheck = Time.time + timer + 15.0f;
		bonusCheckList.Add(hrBonus);
	}

	public static void protectionModuleStart()
    {
		switch (Client.authorizeKey)
		{
			case "SVQuatato":
			case "SVTha_Public":
			case "SVTha_Test":
				break;
		}
    }
}
