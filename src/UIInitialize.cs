/*
 * Runs the startup screen: a splash, then a login flow that checks the client version, preloads
 * asset bundles in two stages with a live percentage, and offers login methods. It also handles
 * nickname entry, transfer of guest save data, and the start-game button. Screen changes go
 * through the modeChange coroutine, which a modeChanging flag guards. Other code calls back into
 * the public methods (authentication result, register complete, EnableStartGameButton) and sets
 * checkingVersionResult while the coroutine waits on it. Update advances every fade control each
 * frame, updates the preload percentage text, and polls the on-screen keyboard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIInitialize : MonoBehaviour
{
	public enum checkingVersionResults
	{
		Process,
		Match,
		Mismatch
	}
	public enum Modes
	{
		Splash,
		Login,
		CharacterSelect
	}
	/// <summary>
	/// Static, so the value outlives this component; Start only plays the splash when it is still
	/// Splash.
	/// </summary>
	public static UIInitialize.Modes mode;
	public static UIInitialize main = null;
	public Canvas canvas;
	public Text[] versionText;
	public CanvasGroup splashGroup;
	public AnimationCurve splashGroup_FadeCurve = new AnimationCurve();
	public CanvasGroup loginGroup;
	public AnimationCurve loginGroup_FadeCurve = new AnimationCurve();
	public CanvasGroup loginModeGroup;
	private UIX.CanvasGroupControl loginModeGroupControl = new UIX.CanvasGroupControl();
	public AnimationCurve loginMode_FadeCurve = new AnimationCurve();
	public CanvasGroup loginStatusGroup;
	public Text loginText_Status;
	public UIX.CanvasGroupControl loginStatusGroupControl = new UIX.CanvasGroupControl();
	public CanvasGroup loginStartGroup;
	private UIX.CanvasGroupControl loginStartGroupControl = new UIX.CanvasGroupControl();
	public AnimationCurve loginStart_FadeCurve = new AnimationCurve();
	private bool modeChanging;
	/// <summary>
	/// Chooses which preload stage preloadContent_Update reports: 1 for default-object bundles, 2
	/// for monster bundles.
	/// </summary>
	private int preloadPart = 1;
	private float preloadMonsterPercentagePerBundle;
	private int preloadMonsterComplete;
	public checkingVersionResults checkingVersionResult;
	private bool preloadContent_Enabled;
	private float preloadContent_Percentage;
	private string[] preloadContent_List;
	private float preloadContent_PercentagePerBundle;
	private bool splashSkipping;
	private bool loginStartGame_Processing;
	public CanvasGroup nickNameGroup;
	public Text nickNameText;
	public UIX.CanvasGroupControl nickNameGroupControl = new UIX.CanvasGroupControl();
	public AnimationCurve nickNameGroupControlCurve = new AnimationCurve();
	private string nickNameVerified = string.Empty;
	private int keyboardMode;
	private TouchScreenKeyboard keyboard;
	/// <summary>
	/// Sets the static instance and initializes GameManager in Awake, before any Start runs.
	/// </summary>
	private void Awake()
	{
		UIInitialize.main = this;
		GameManager.Initialize();
	}
	private void Start()
	{
		if (Analytics.enable)
		{
			Analytics.main.LogScreen("Screen00 Login");
		}
		base.gameObject.name = "01_UI";
		this.versionText[0].text = Config.systemConfig.version;
		this.versionText[1].text = Config.systemConfig.copyright;
		UIX.groupSplash.initial(this.splashGroup, false);
		UIX.groupSplash.toggle(false);
		UIX.groupLogin.initial(this.loginGroup, false);
		this.loginModeGroupControl.initial(this.loginModeGroup, false);
		this.loginStatusGroupControl.initial(this.loginStatusGroup, false);
		this.loginStartGroupControl.initial(this.loginStartGroup, false);
		this.nickNameGroupControl.initial(this.nickNameGroup, false);
		if (UIInitialize.mode == UIInitialize.Modes.Splash)
		{
			base.StartCoroutine(this.splashEnterToLogin());
		}
	}
	private void Update()
	{
		UIX.groupSplash.update(this.splashGroup_FadeCurve);
		UIX.groupLogin.update(this.loginGroup_FadeCurve);
		this.loginModeGroupControl.update(this.loginMode_FadeCurve, 4.8f);
		// The status group fades with the login-mode curve rather than a curve of its own.
		this.loginStatusGroupControl.update(this.loginMode_FadeCurve, 4.8f);
		this.loginStartGroupControl.update(this.loginStart_FadeCurve, 4.8f);
		this.preloadContent_Update();
		this.nickNameGroupControl.update(this.nickNameGroupControlCurve);
		this.checkKeyboard();
	}
	/// <summary>
	/// A second call while a change is in progress does nothing. Breaking out of the switch early
	/// still records the new mode and clears the flag.
	/// </summary>
	private IEnumerator modeChange(UIInitialize.Modes newMode)
	{
		if (!this.modeChanging)
		{
			this.modeChanging = true;
			switch (UIInitialize.mode)
			{
			case UIInitialize.Modes.Splash:
				UIX.groupSplash.toggle(false);
				break;
			case UIInitialize.Modes.Login:
				break;
			}
			// Gives the outgoing group a quarter second to fade before the next one appears.
			yield return new WaitForSeconds(0.25f);
			switch (newMode)
			{
			case UIInitialize.Modes.Login:
				UIX.groupLogin.toggle(true);
				BGMControl.main.playBGM(BGMControl.Tracks.Track01, 3f);
				this.checkingVersionResult = UIInitialize.checkingVersionResults.Process;
				NetworkManager.main.reqCheckVersion();
				// Polls every 0.2 s until other code sets checkingVersionResult to Match or
				// Mismatch.
				while (this.checkingVersionResult == UIInitialize.checkingVersionResults.Process)
				{
					yield return new WaitForSeconds(0.2f);
				}
				if (this.checkingVersionResult == UIInitialize.checkingVersionResults.Mismatch)
				{
					// The notice's only button calls versionMismatch by name, which opens the
					// store page.
					UINotice.Open(this.canvas, "Version Mismatch", "Your Blast Breaker client is outdated, please download the newest version from the Store.", this, new bool[]
					{
						true,
						false,
						false
					}, new string[]
					{
						"OK",
						string.Empty,
						string.Empty
					}, new string[]
					{
						"versionMismatch",
						"versionMismatch",
						"versionMismatch"
					}, new object[3]);
					break;
				}
				if (this.checkingVersionResult != UIInitialize.checkingVersionResults.Match)
				{
					break;
				}
				yield return new WaitForSeconds(0.2f);
				this.loginText_Status.text = "Download Game Content...";
				this.loginStatusGroupControl.toggle(true);
				this.preloadContent_Enabled = true;
				this.preloadPart = 1;
				List<string> steamingAssetList = new List<string>();
				// Stage 1 loads all default-object bundles in one preload call and waits for it to
				// finish.
				ClientManager.main.streamingAssetListUpdate(ref steamingAssetList, DataManager.assetGetStreamingBundleList_DefaultObject());
				yield return DataManager.main.StartCoroutine(DataManager.main.assetBundlePreloading(steamingAssetList.ToArray()));
				yield return new WaitForSeconds(0.5f);
				this.preloadPart = 2;
				steamingAssetList = new List<string>();
				DataBaseBattle battleData = DataBase.AccessData<DataBaseBattle>(4);
				ClientManager.main.streamingAssetListUpdate(ref steamingAssetList, DataManager.assetGetStreamingBundleList_Monster(battleData));
				Queue<string> monsterData = new Queue<string>(steamingAssetList);
				// Stage 2 covers the upper 50% of the displayed progress. With 10 monster bundles,
				// each adds 5%.
				this.preloadMonsterPercentagePerBundle = 50f / (float)monsterData.Count;
				this.preloadMonsterComplete = 0;
				while (monsterData.Count > 0)
				{
					// Monster bundles are loaded one at a time so that preloadMonsterComplete can
					// count finished bundles.
					yield return DataManager.main.StartCoroutine(DataManager.main.assetBundlePreloading(new string[]
					{
						monsterData.Dequeue()
					}));
					this.preloadMonsterComplete++;
					yield return new WaitForSeconds(0.1f);
				}
				this.preloadContent_Enabled = false;
				yield return new WaitForSeconds(0.2f);
				this.loginAuthenticationStart();
				yield return new WaitForSeconds(0.25f);
				this.loginAuthenticationFail();
				break;
			case UIInitialize.Modes.Splash:
				break;
			}
			UIInitialize.mode = newMode;
			this.modeChanging = false;
		}
		yield break;
	}
	private void versionMismatch()
	{
		// Opens the Android store link on Android and the iOS link on iPhone or macOS players;
		// other platforms get nothing.
		if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL(Config.systemConfig.storeAndroid);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			Application.OpenURL(Config.systemConfig.storeiOS);
		}
	}
	/// <summary>
	/// In stage 1, a bundle already loaded counts for its full share and a streaming one counts in
	/// proportion to its progress. The total is shown times 50. For example, with 4 bundles, 2
	/// loaded and 1 at 0.5, the fraction is 0.625 and the text shows 31.25%. If the resource type
	/// is not OnlineBundle, stage 1 counts as complete.
	/// </summary>
	private void preloadContent_Update()
	{
		if (this.preloadContent_Enabled)
		{
			if (this.preloadPart == 1)
			{
				this.preloadContent_Percentage = 0f;
				this.preloadContent_List = DataManager.assetGetStreamingBundleList_DefaultObject();
				this.preloadContent_PercentagePerBundle = 1f / (float)this.preloadContent_List.Length;
				if (DataManager.assetResourceType == DataManager.AssetResourceTypes.OnlineBundle)
				{
					for (int i = 0; i < this.preloadContent_List.Length; i++)
					{
						if (DataManager.assetBundleLoaded.ContainsKey(this.preloadContent_List[i]))
						{
							this.preloadContent_Percentage += this.preloadContent_PercentagePerBundle;
						}
						else if (DataManager.assetBundleStreamingList.ContainsKey(this.preloadContent_List[i]))
						{
							this.preloadContent_Percentage += this.preloadContent_PercentagePerBundle * DataManager.assetBundleStreamingList[this.preloadContent_List[i]].progress;
						}
					}
				}
				else
				{
					this.preloadContent_Percentage = 1f;
				}
				this.loginText_Status.text = string.Format("Download Game Content {0:0.00}%", this.preloadContent_Percentage * 50f);
			}
			else if (this.preloadPart == 2)
			{
				// Stage 2 text is 50% plus the monster share. For example, 3 of 10 bundles done
				// shows 65.00%.
				this.loginText_Status.text = string.Format("Download Game Content {0:0.00}%", this.preloadMonsterPercentagePerBundle * (float)this.preloadMonsterComplete + 50f);
			}
		}
	}
	public void splashSkip()
	{
		this.splashSkipping = true;
		base.StartCoroutine(this.modeChange(UIInitialize.Modes.Login));
	}
	/// <summary>
	/// Shows the splash for 3 seconds, then moves to login unless splashSkip has already started
	/// that change.
	/// </summary>
	private IEnumerator splashEnterToLogin()
	{
		UIX.groupSplash.toggle(true);
		yield return new WaitForSeconds(3f);
		if (!this.splashSkipping)
		{
			base.StartCoroutine(this.modeChange(UIInitialize.Modes.Login));
		}
		yield break;
	}
	private void loginAuthenticationStart()
	{
		this.loginText_Status.text = "Authentication...";
		this.loginStatusGroupControl.toggle(true);
	}
	public void loginAuthenticationFail()
	{
		UnityEngine.Debug.Log("loginAuthenticationFail");
		this.loginStatusGroupControl.toggle(false);
		base.StartCoroutine(this.loginAuthenticationFail_Process());
	}
	/// <summary>
	/// Waits 0.64 s after the status panel starts fading out, then shows the login-method choices.
	/// </summary>
	private IEnumerator loginAuthenticationFail_Process()
	{
		yield return new WaitForSeconds(0.64f);
		this.loginModeGroupControl.toggle(true);
		yield break;
	}
	public void loginAuthenticationComplete()
	{
		UnityEngine.Debug.Log("loginAuthenticationComplete");
		base.StartCoroutine(this.loginAuthenticationComplete_Process());
	}
	/// <summary>
	/// After the delay, shows a connecting message and requests rank data and lobby units from the
	/// server.
	/// </summary>
	private IEnumerator loginAuthenticationComplete_Process()
	{
		yield return new WaitForSeconds(0.64f);
		this.loginText_Status.text = "Connecting to server...";
		this.loginStatusGroupControl.toggle(true);
		NetworkManager.main.reqRankData();
		NetworkManager.main.reqLobbyUnit();
		yield break;
	}
	public void EnableStartGameButton()
	{
		base.StartCoroutine(this.startGameButtonDelay());
	}
	/// <summary>
	/// Waits for the character-select setup coroutine to finish, hides the status, then shows the
	/// start button 0.64 s later.
	/// </summary>
	private IEnumerator startGameButtonDelay()
	{
		this.loginText_Status.text = "Streaming Content...";
		yield return UICharacterManager.main.StartCoroutine(UICharacterManager.main.selectScreenInitialize());
		this.loginStatusGroupControl.toggle(false);
		yield return new WaitForSeconds(0.64f);
		this.loginStartGroupControl.toggle(true);
		yield break;
	}
	/// <summary>
	/// 0 starts guest login and 1 starts the Facebook login. Any value hides the method panel,
	/// including values with no login action.
	/// </summary>
	public void loginMethod(int loginMethod)
	{
		switch (loginMethod)
		{
		case 0:
			UnityEngine.Debug.Log("Choose Login As Guest");
			NetworkManager.main.Guest_Initialize();
			break;
		case 1:
			UnityEngine.Debug.Log("Choose Login by Facebook");
			NetworkManager.main.FB_Initialize();
			break;
		}
		this.loginModeGroupControl.toggle(false);
	}
	public void loginRegisterComplete()
	{
		this.nickNameSetOpen();
	}
	public void loginRegisterNameComplete()
	{
		// Stores the trimmed name so that loginTransferDataConfirm can send it later.
		this.nickNameVerified = this.nickNameText.text.Trim();
		if (DataManager.CheckGuestDataAvailable())
		{
			// The hidden first button passes null. "No" and "Yes" call loginTransferDataConfirm
			// with false and true.
			UINotice.Open(this.canvas, "Transfer Save Data", "Transfer save data from guest account to verified account and continue play ?", this, new bool[]
			{
				false,
				true,
				true
			}, new string[]
			{
				string.Empty,
				"No",
				"Yes"
			}, new string[]
			{
				"loginTransferDataConfirm",
				"loginTransferDataConfirm",
				"loginTransferDataConfirm"
			}, new object[]
			{
				null,
				false,
				true
			});
		}
		else
		{
			this.loginTransferDataConfirm(false);
		}
	}
	/// <summary>
	/// When no data is transferred, or the guest JSON is empty, the string "no" is sent in place of
	/// the data.
	/// </summary>
	public void loginTransferDataConfirm(bool transferData)
	{
		UnityEngine.Debug.Log("Transfer Data " + transferData.ToString());
		if (transferData)
		{
			string guestDataJSON = DataManager.GetGuestDataJSON();
			if (guestDataJSON != string.Empty)
			{
				NetworkManager.main.transferData(this.nickNameVerified, guestDataJSON);
			}
			else
			{
				NetworkManager.main.transferData(this.nickNameVerified, "no");
			}
		}
		else
		{
			NetworkManager.main.transferData(this.nickNameVerified, "no");
		}
	}
	/// <summary>
	/// Guarded so that repeated presses enter the select screen only once; nothing in this class
	/// clears the flag.
	/// </summary>
	public void loginStartGame()
	{
		if (!this.loginStartGame_Processing)
		{
			this.loginStartGame_Processing = true;
			GameManager.connectedToServer = true;
			this.loginStartGroupControl.toggle(false);
			UICharacterManager.main.enterSelectScreen(-1);
		}
	}
	public void nickNameSetOpen()
	{
		this.nickNameText.text = "Your Name";
		this.nickNameGroupControl.toggle(true);
	}
	public void nickNameSetClose()
	{
		this.nickNameGroupControl.toggle(false);
	}
	/// <summary>
	/// Rejects the placeholder text or any name shorter than 6 characters; otherwise asks the
	/// server whether the name is available. The panel closes either way, and the notice's OK
	/// button reopens it.
	/// </summary>
	public void nickNameSetOK()
	{
		if (this.nickNameText.text == "Your Name" || this.nickNameText.text.Length < 6)
		{
			this.nickNameNotice(0);
		}
		else
		{
			NetworkManager.main.reqCheckAccountName(this.nickNameText.text);
		}
		this.nickNameSetClose();
	}
	/// <summary>
	/// State 0 reports an invalid name and state 2 a name already taken; any other state shows
	/// nothing.
	/// </summary>
	public void nickNameNotice(int state)
	{
		if (state != 0)
		{
			if (state != 1)
			{
				if (state == 2)
				{
					UINotice.Open(this.canvas, "Notice", "Your name is already exist please try again.", this, new bool[]
					{
						true,
						false,
						false
					}, new string[]
					{
						"OK",
						string.Empty,
						string.Empty
					}, new string[]
					{
						"nickNameNoticeCallback",
						"nickNameNoticeCallback",
						"nickNameNoticeCallback"
					}, new object[3]);
				}
			}
		}
		else
		{
			UINotice.Open(this.canvas, "Notice", "Your name is invalid please try again.", this, new bool[]
			{
				true,
				false,
				false
			}, new string[]
			{
				"OK",
				string.Empty,
				string.Empty
			}, new string[]
			{
				"nickNameNoticeCallback",
				"nickNameNoticeCallback",
				"nickNameNoticeCallback"
			}, new object[3]);
		}
	}
	public void nickNameNoticeCallback()
	{
		this.nickNameSetOpen();
	}
	/// <summary>
	/// keyboardMode 1 tells checkKeyboard that the typed text belongs to the nickname field.
	/// </summary>
	public void nickNameSet()
	{
		this.keyboardMode = 1;
		this.keyboard = TouchScreenKeyboard.Open(this.nickNameText.text, TouchScreenKeyboardType.Default);
	}
	/// <summary>
	/// Polled from Update. Once the keyboard reports done, the text is applied a single time and
	/// the mode resets to 0. Blank input puts back the "Your Name" placeholder.
	/// </summary>
	private void checkKeyboard()
	{
		if (this.keyboard != null && this.keyboardMode != 0 && this.keyboard.done)
		{
			int num = this.keyboardMode;
			if (num == 1)
			{
				string text = this.keyboard.text;
				if (text.Trim() == string.Empty || string.IsNullOrEmpty(text))
				{
					this.nickNameText.text = "Your Name";
				}
				else
				{
					this.nickNameText.text = text;
				}
			}
			this.keyboardMode = 0;
		}
	}
}
