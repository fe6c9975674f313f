/*
 * Shows Unity Ads placements and reports the outcome to a caller by method name. unityAds_Show
 * stores a callback component and three method names in fields, initializes the ads SDK if needed,
 * then starts unityAds_Process, which polls each frame until the placement is ready or eight
 * seconds of real time pass. The SDK result arrives in unityAds_Result, which sends the matching
 * message to the stored component. These fields are shared across the steps, so a second show call
 * before the first ends redirects the first one's messages.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
	public static AdsManager main;

	public string unityAds_Android_GameID;

	public string unityAds_iOS_GameID;

	public bool unityAds_TestMode;

	/// <summary>
	/// Set by each unityAds_Show call and read later by the coroutine and the result handler; the
	/// three name fields below share this lifetime.
	/// </summary>
	private Component unityAds_CallbackTarget;

	private string unityAds_CompleteCallback;

	private string unityAds_SkipCallback;

	private string unityAds_FailCallback;

	private ShowOptions unityAds_Options;

	private void Start()
	{
		// Publishes this instance as the static access point; it stays null until this component's
		// Start has run.
		AdsManager.main = this;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Home))
		{
			// The Home key triggers a show with a null placement and empty callback names, with
			// this manager as the target.
			this.unityAds_Show(null, this, string.Empty, string.Empty, string.Empty);
		}
	}

	private void unityAds_Initialize()
	{
		string unityAds_Android_GameID = null;
		unityAds_Android_GameID = this.unityAds_Android_GameID;
		if (string.IsNullOrEmpty(unityAds_Android_GameID))
		{
			Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
		}
		else if (!Advertisement.isSupported)
		{
			Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
		}
		else if (Advertisement.isInitialized)
		{
			Debug.Log("Unity Ads is already initialized.");
		}
		else
		{
			// The Android game ID field is the one passed to the SDK, together with the inspector
			// test-mode flag.
			Advertisement.Initialize(unityAds_Android_GameID, this.unityAds_TestMode);
		}
	}

	public void unityAds_Show(string placementID, Component callbackComponent, string completeCallback, string skipCallback, string failCallback)
	{
		this.unityAds_CallbackTarget = callbackComponent;
		this.unityAds_CompleteCallback = completeCallback;
		this.unityAds_SkipCallback = skipCallback;
		this.unityAds_FailCallback = failCallback;
		this.unityAds_Options = new ShowOptions();
		this.unityAds_Options.resultCallback = new Action<ShowResult>(this.unityAds_Result);
		if (Advertisement.isSupported)
		{
			if (!Advertisement.isInitialized)
			{
				this.unityAds_Initialize();
			}
			base.StartCoroutine(this.unityAds_Process(placementID, 8f));
		}
		else
		{
			this.unityAds_CallbackTarget.SendMessage(this.unityAds_FailCallback, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	private IEnumerator unityAds_Process(string placementID, float timeOut)
	{
		float startTime = Time.realtimeSinceStartup;
		while (true)
		{
			yield return new WaitForEndOfFrame();
			// Time.realtimeSinceStartup ignores Time.timeScale, so a paused game still reaches the
			// eight-second fail path.
			if (Time.realtimeSinceStartup - startTime > timeOut)
			{
				if (this.unityAds_CallbackTarget != null)
				{
					this.unityAds_CallbackTarget.SendMessage(this.unityAds_FailCallback, null, SendMessageOptions.DontRequireReceiver);
				}
				break;
			}
			if (Advertisement.IsReady(placementID))
			{
				Advertisement.Show(placementID, this.unityAds_Options);
				break;
			}
		}
	}

	private void unityAds_Result(ShowResult result)
	{
		// Messages go through SendMessage with DontRequireReceiver, so a target without the named
		// method, or an empty name, produces no error; other ShowResult values send nothing.
		switch (result)
		{
		case ShowResult.Failed:
			if (this.unityAds_CallbackTarget != null)
			{
				this.unityAds_CallbackTarget.SendMessage(this.unityAds_FailCallback, null, SendMessageOptions.DontRequireReceiver);
			}
			break;
		case ShowResult.Skipped:
			if (this.unityAds_CallbackTarget != null)
			{
				this.unityAds_CallbackTarget.SendMessage(this.unityAds_SkipCallback, null, SendMessageOptions.DontRequireReceiver);
			}
			break;
		case ShowResult.Finished:
			if (this.unityAds_CallbackTarget != null)
			{
				this.unityAds_CallbackTarget.SendMessage(this.unityAds_CompleteCallback, null, SendMessageOptions.DontRequireReceiver);
			}
			break;
		}
	}
}
