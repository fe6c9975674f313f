/*
 * Connects the game's screens to its HTTP server through BestHTTP form posts, and runs the
 * Facebook SDK login. Most features come as a req/rec pair. For a guest account, the req method
 * applies the change locally and calls DataManager.SaveGuestData. For other accounts, it posts a
 * mode field plus arguments, and the rec method applies the server's reply to the shared
 * DataManager account state and refreshes whichever UI singleton is present. The static Request
 * helper does the posting for most calls and brackets each request with connectStart and
 * connectEnd on the lobby or play screen; several setters build their own requests instead. Login
 * goes from FB_Initialize to a cookie check that picks either a cookie-based re-login or a fresh
 * Facebook login, and both success paths end in Verified_ReceiveData.
 */
using System;
using UnityEngine;
using BestHTTP;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System.Text.RegularExpressions;
using BestHTTP.Cookies;
using UnityEngine.Purchasing;

/// <summary>
/// A MonoBehaviour so it can sit on a scene object and be reached through main. It holds no request
/// state of its own: results are written to DataManager statics, PremiumShop, StoreManager or the
/// UI singletons.
/// </summary>
public class NetworkManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake; a later Awake on another instance replaces it.
	/// </summary>
	public static NetworkManager main;

	/// <summary>
	/// Stores the instance, caps BestHTTP connection attempts at 5 seconds and whole requests at 10
	/// seconds, and prepares the cookie folder that CookieJar.Load and CookieJar.Persist in the
	/// login flow work with.
	/// </summary>
	private void Awake () {
		main = this;

		HTTPManager.ConnectTimeout = System.TimeSpan.FromSeconds(5);
		HTTPManager.RequestTimeout = System.TimeSpan.FromSeconds(10f);

		CookieJar.SetupFolder ();
	}

	//-------------------------------------------------------------------
	public void transferData(string accountName, string data){
		// Posts accountName and data to /Authentication with mode transfer and the device id. The
		// reply decides between loginAuthenticationComplete and loginAuthenticationFail.
		Debug.Log ("transferData:" + data.Length);
		HTTPRequest requestTransfer = new HTTPRequest (new Uri(Config.systemConfig.server + "/" + "Authentication"), HTTPMethods.Post, (req, res)=>{
			Debug.Log(res);
			// Success needs both a finished request and a success status. A timeout, an error
			// state or a non-success status falls to the else branch, where res may be null, hence
			// the guard when logging.
			if(req.State == HTTPRequestStates.Finished && res.IsSuccess){
				if(res.DataAsText != null){
					Debug.Log("Respond:" + res.DataAsText);
				}
				Hashtable jsonDecode = (Hashtable)JSONStream.Decode(res.DataAsText);
				// Only the presence of both keys is checked, not the value of status. The data
				// string goes to DataManager.recAccountData before the UI is told login is
				// complete, so the account is loaded by the time that call runs.
				if(jsonDecode.ContainsKey("status") && jsonDecode.ContainsKey("data"))
				{
					DataManager.recAccountData(jsonDecode["data"] as string);
					UIInitialize.main.loginAuthenticationComplete();
				}
				else
				{
					UIInitialize.main.loginAuthenticationFail();
				}
				Debug.Log("transferData succeed");
			}else{
				Debug.Log("transferData failed" + (res != null ? res.DataAsText : ""));
				UIInitialize.main.loginAuthenticationFail();
			}
		});

		requestTransfer.AddField ("device", DataManager.main.getDeviceID ());
		requestTransfer.AddField("mode","transfer");
		requestTransfer.AddField("name",accountName);
		requestTransfer.AddField("data",data);
		requestTransfer.Send ();

	}
	//-------------------------------------------------------------------
	public void reqCheckVersion(){
		// Asks /Check for the server's version through Request with connection id 40. No error
		// action is passed, so on failure checkingVersionResult keeps whatever value it had.
		Request ("Check Client Version", "/Check", 40,
			recCheckVersion, null, true,
			"mode","version"
		);
	}

	public void recCheckVersion(string data){
		// Match needs exact equality with Config.systemConfig.compareVersion. A server value of 12
		// against a local 11 gives Mismatch, and so does 11 against 12, so an older and a newer
		// client are treated the same.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		int ver = System.Convert.ToInt32(jsonDecode["ver"]);
		if(ver == Config.systemConfig.compareVersion){
			UIInitialize.main.checkingVersionResult = UIInitialize.checkingVersionResults.Match;
		}else{
			UIInitialize.main.checkingVersionResult = UIInitialize.checkingVersionResults.Mismatch;
		}
	}

	//-------------------------------------------------------------------

	public void FB_Initialize(){
		// Both paths end in FB_ReLoginCheck: directly when the SDK is already set up, otherwise
		// from FB_InitializeComplete once FB.Init finishes.
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init (FB_InitializeComplete, FB_InitializeFail);
		} else {
			FB_ReLoginCheck();
		}
	}

	/// <summary>
	/// Callback from FB.Init; it logs the SDK state and moves on to the login choice.
	/// </summary>
	private void FB_InitializeComplete(){
		Debug.LogFormat("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'", FB.IsLoggedIn, FB.IsInitialized);

		FB_ReLoginCheck();
	}

	/// <summary>
	/// Passed to FB.Init as its second argument, which the SDK uses as the hide-Unity callback with
	/// a flag for whether the game is shown. This handler only logs, so no login step follows from
	/// it.
	/// </summary>
	private void FB_InitializeFail(bool isGameShown){
		Debug.LogFormat("Is game shown: " + isGameShown,new object[] { });
	}

	/// <summary>
	/// Looks for a stored cookie named bboDevice. If one is found, the server is asked to re-login
	/// without a Facebook token. If not, the Facebook login dialog opens with public_profile, email
	/// and user_friends, and its result goes to FB_Login_HandleResult.
	/// </summary>
	private void FB_ReLoginCheck(){
		Debug.Log ("beginFacebookLogin");
		// Load reads the jar that FB_Login_Start persisted, so a cookie saved in an earlier
		// session can be found here.
		CookieJar.Load ();
		List<Cookie> cookies = CookieJar.GetAll ();
		Cookie c = cookies.Find (delegate(Cookie cookie) {
			return cookie.Name == "bboDevice";
		});
		if (c != null) {
			FB_ReLogin_Start ();
		} else {
			var perms = new List<string>(){"public_profile", "email","user_friends"};
			FB.LogInWithReadPermissions(perms, FB_Login_HandleResult);
		}
	}

	/// <summary>
	/// Posts only the device id and mode FBReLogin; no token is sent. An error state logs the
	/// exception's stack trace and fails login. A success passes the body to Verified_ReceiveData,
	/// and any other outcome fails login.
	/// </summary>
	private void FB_ReLogin_Start(){
		List<Cookie> cookies = CookieJar.GetAll ();

		HTTPRequest requestReLogin = new HTTPRequest (new Uri (Config.systemConfig.server + "/Authentication"), HTTPMethods.Post, (HTTPRequest req, HTTPResponse res) => {
			Debug.Log (res);
			if (req.State == HTTPRequestStates.Error) {
				Debug.LogWarning (req.Exception.StackTrace);
				UIInitialize.main.loginAuthenticationFail();
			} else if (res != null && res.IsSuccess) {
				if (res.Cookies != null) {
					foreach (Cookie cookie in res.Cookies) {
						Debug.Log ("Cookie: " + cookie.Name);
					}
				}
				Verified_ReceiveData(res.DataAsText);
			} else {
				UIInitialize.main.loginAuthenticationFail();
			}
		});
		requestReLogin.AddField ("device", DataManager.main.getDeviceID ());
		requestReLogin.AddField("mode","FBReLogin");
		requestReLogin.Send ();
		// Runs right after Send, so it reports the request's cookie settings, not anything from
		// the reply, which arrives later in the callback.
		Debug.Log("Cookie enabled: " + requestReLogin.IsCookiesEnabled + " , " + requestReLogin.Cookies);
	}

	/// <summary>
	/// Checks error text first, then cancellation, then a non-empty raw result; the first that
	/// applies wins. On success, access_token and user_id are read from ResultDictionary, and
	/// FB_Login_Start posts the token.
	/// </summary>
	protected void FB_Login_HandleResult(IResult result){
		// Some platforms return the empty string instead of null.
		if (result == null) {
			Debug.LogWarning ("Null Response");
		} else if (!String.IsNullOrEmpty (result.Error)) {
			Debug.LogWarning ("Error Response:\n" + result.Error);
			UIInitialize.main.loginAuthenticationFail();
		} else if (result.Cancelled) {
			Debug.LogWarning ("Cancelled Response:\n" + result.RawResult);
			UIInitialize.main.loginAuthenticationFail();
		} else if (!String.IsNullOrEmpty (result.RawResult)) {
			Debug.Log ("Success Response");
			string accessToken = result.ResultDictionary ["access_token"] as string;
			string userId = result.ResultDictionary ["user_id"] as string;
			FB_Login_Start (accessToken, userId);
		} else {
			Debug.LogWarning ("Empty Response");
			UIInitialize.main.loginAuthenticationFail();
		}
	}

	/// <summary>
	/// Posts the Facebook access token with the device id and mode FBLogin. When the reply carries
	/// cookies, CookieJar.Persist writes the jar to disk; that saved jar is what FB_ReLoginCheck
	/// loads on a later start to find bboDevice and go the re-login way.
	/// </summary>
	private void FB_Login_Start(string accessToken, string userId){
		HTTPRequest requestLogin = new HTTPRequest (new Uri (Config.systemConfig.server + "/Authentication"), HTTPMethods.Post, (HTTPRequest req, HTTPResponse res) => {
			Debug.Log (res);
			if (req.State == HTTPRequestStates.Error) {
				Debug.LogWarning (req.Exception.StackTrace);
				UIInitialize.main.loginAuthenticationFail();
			} else if (res == null) {
				UIInitialize.main.loginAuthenticationFail();
			} else if (res.IsSuccess) {
				if (res.Cookies != null) {
					foreach (Cookie cookie in res.Cookies) {
						Debug.Log ("Cookie: " + cookie.Name);
					}
					CookieJar.Persist ();
				}
				Verified_ReceiveData(res.DataAsText);
			} else {
				UIInitialize.main.loginAuthenticationFail();
			}
		});
		requestLogin.AddField ("token", accessToken);
		requestLogin.AddField ("device", DataManager.main.getDeviceID ());
		requestLogin.AddField("mode","FBLogin");
		requestLogin.Send ();
	}


	private void Verified_ReceiveData(string data){
		// Shared end of both Facebook login paths. status 0 leads to registration. status 1 with a
		// data string loads the account into DataManager before the completion call, while status
		// 1 without data fails login.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		Debug.Log (data);
		if(jsonDecode.ContainsKey("status"))
		{
			int state = System.Convert.ToInt32(jsonDecode["status"]);
			if(state == 0)
			{
				// Create account
				UIInitialize.main.loginRegisterComplete();
			}
			else if(state == 1)
			{
				if(jsonDecode.ContainsKey("status") && jsonDecode.ContainsKey("data"))
				{
					string dataAccount = jsonDecode["data"] as string;
					Debug.Log(dataAccount);
					DataManager.recAccountData(dataAccount);
					UIInitialize.main.loginAuthenticationComplete();
				}
				else
				{
					UIInitialize.main.loginAuthenticationFail();
				}
			}
		}
	}


	//-------------------------------------------------------------------
	public void Guest_Initialize(){
		// Guests need no server: the account comes from DataManager's local guest store, which the
		// guest branches below write back with SaveGuestData after each change.
		DataManager.LoadGuestData ();
	}


	//-------------------------------------------------------------------
	public void reqCheckAccountName(string accountName){
		// Sends the requested name with mode checkName to /Authentication. Note that
		// recCheckAccountName reads the reply's state key, not status.
		Request ("Check Account Name", "/Authentication", 55,
			recCheckAccountName, null, true,
			"mode","checkName",
			"name",accountName
		);
	}

	public void recCheckAccountName(string data){
		// A reply without state, or with a value other than 0, 1 or 2, calls no UI method.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if(jsonDecode.ContainsKey("state"))
		{
			int status = System.Convert.ToInt32(jsonDecode["state"]);
			if(status == 0){
				// Not found
				UIInitialize.main.nickNameNotice (0);
			}else if(status == 1){
				// Found and SUCCESS with data
				UIInitialize.main.loginRegisterNameComplete();
			}else if(status == 2){
				// Found but already has nickname
				UIInitialize.main.nickNameNotice (2);
			}
		}
	}



	//-------------------------------------------------------------------
	public void recAdsComplete(string data){
		// Overwrites the account's token count with the server's figure instead of adding to it,
		// so a repeated reply leaves the same value.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		int token = System.Convert.ToInt32(jsonDecode["token"]);
		DataManager.dataAccount.token = token;
	}

	//-------------------------------------------------------------------
	public static void Request(string requestTitle, string path, int connectionId, Action<string> responseAction, System.Action errorAction, bool sendDeviceId, params string[] parameter){
		// Shared POST helper. Before sending, it calls connectStart with connectionId on the lobby
		// screen, or on the play screen when no lobby exists. After the reply, the callback calls
		// connectEnd with the same id once the response or error action has run, choosing the
		// screen again at that moment. At most one of responseAction or errorAction runs per
		// request, and responseAction receives the body as text.
		if (UILobby.main != null) {
			UILobby.main.connectStart (connectionId);
		} else if (UIPlay.main != null) {
			UIPlay.main.connectStart (connectionId);
		}
		// The URL is the configured server address plus path, so path has to begin with a slash,
		// as every call in this class does.
		HTTPRequest request = new HTTPRequest (new Uri (Config.systemConfig.server + path), HTTPMethods.Post, (HTTPRequest req, HTTPResponse res) => {
			if (req.State == HTTPRequestStates.Error) {
				Debug.LogWarning("Request [" + requestTitle + "] Error");
				if (errorAction != null) { 
					errorAction.Invoke (); 
				}
			} else if (res == null) {
				Debug.LogWarning("Response Object Null for [" + requestTitle + "]");
				if (errorAction != null) {
					errorAction.Invoke ();
				}
			} else if (res.IsSuccess) {
				Debug.Log("Request [" + requestTitle + "] Success");
				if (responseAction != null) { 
					responseAction.Invoke (res.DataAsText); 
				}
			} else {
				Debug.LogWarning("Request [" + requestTitle + "] Fail");
				if (errorAction != null) {
					errorAction.Invoke (); 
				}
			}
			if (UILobby.main != null) {
				UILobby.main.connectEnd (connectionId);
			} else if (UIPlay.main != null) {
				UIPlay.main.connectEnd (connectionId);
			}
		});
		// The device id is added first, ahead of the caller's pairs.
		if (sendDeviceId) {
			request.AddField ("device", DataManager.main.getDeviceID ());
		}
		// parameter holds name/value pairs laid out flat, so its length has to be even. For
		// example, ("mode", "checkName", "name", "hero_01") adds mode=checkName at i = 0 and
		// name=hero_01 at i = 2.
		for (int i = 0; i < parameter.Length; i += 2) {
			request.AddField (parameter [i], parameter [i + 1]);
		}
		request.Send ();
	}


	//-------------------------------------------------------------------
	public void reqCreateCharacter(int slot, int charClass, string charName){
		// Guests get the check and the creation done locally by recCreateCharacterGuest, followed
		// by a save. Other accounts send slot, class and name; the reply goes to
		// recCreateCharacterComplete, or to recCreateCharacterFail when the request fails.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recCreateCharacterGuest (slot, charClass, charName);
			DataManager.SaveGuestData ();
		} else {
			Request ("Create New Character", "/AccountManager", 60,
				recCreateCharacterComplete, recCreateCharacterFail, true,
				"mode", "createCharacter",
				"slot", slot.ToString (),
				"charClass", charClass.ToString (),
				"charName", charName
			);
		}
	}

	/// <summary>
	/// Same split for deletion: guests go through recDeleteCharacterGuest and a save, other
	/// accounts send the slot with connection id 61.
	/// </summary>
	public void reqDeleteCharacter(int slot){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recDeleteCharacterGuest (slot);
			DataManager.SaveGuestData ();
		} else {
			Request ("Delete Character", "/AccountManager", 61,
				recDeleteCharacterComplete, recDeleteCharacterFail, true,
				"mode", "deleteCharacter",
				"slot", slot.ToString ()
			);
		}
	}


	public void recCreateCharacterGuest(int slot, int charClass, string charName){
		// Trimming first means surrounding spaces neither fail the pattern nor count toward its
		// length.
		charName = charName.Trim ();
		// The anchored pattern accepts 6 to 32 letters, digits or underscores, so a match count of
		// 1 means the whole trimmed name fits. "hero_01" passes, "hero" is too short and "hero 01"
		// fails on the space.
		Regex isAlphaNumeric = new Regex("^[a-zA-Z0-9_]{6,32}$", RegexOptions.IgnoreCase);
		MatchCollection match = isAlphaNumeric.Matches(charName);
		if (match.Count == 1) {
			//OK
		} else {
			if (UICharacterManager.main != null) {
				UICharacterManager.main.createCharacterFail_NameInvalid ();
			}
			return;
		}

		DataStateAccount account = DataManager.dataAccount;
		DataStateCharacter generatedCharacter;

		// Check name duplicate
		for (int i=0; i<account.dataCharacters.Count; i++) {
			// Compares against every slot, empty ones included, using case-sensitive string
			// equality, so "Hero_01" and "hero_01" count as different names.
			if (charName == account.dataCharacters [i].Name) {
				if (UICharacterManager.main != null) {
					UICharacterManager.main.createCharacterFail_NameExist ();
				}
				return;
			}
		}
		// The name is good

		// Create character
		if (slot < account.chaSlotTotal) {
			// The slot has to lie below chaSlotTotal and hold a character in the Empty state. An
			// occupied slot, or one at or past the total, ends in recCreateCharacterFail.
			DataStateCharacter cha = account.dataCharacters [slot];
			if (cha != null && cha.State == DataStateCharacter.States.Empty) {
				DataStateCharacter generateTemplate = null;
				// The class code picks the starting template: 100, 200 and 300 map to default100,
				// default200 and default300 in ConfigCharacter.
				if (charClass == 100) {
					generateTemplate = ConfigCharacter.GetData ().default100;
				} else if (charClass == 200) {
					generateTemplate = ConfigCharacter.GetData ().default200;
				} else if (charClass == 300) {
					generateTemplate = ConfigCharacter.GetData ().default300;
				}

				// The chosen template gets the trimmed name, stv from GetStaminaMax(1) on player
				// table entry 0, and stt set to the current Unix timestamp.
				generatedCharacter = generateTemplate;
				generatedCharacter.Name = charName;
				generatedCharacter.stv = DataBase.AccessData<DataBasePlayer> (0).GetStaminaMax (1);
				generatedCharacter.stt = TimeX.GetUnixTimestamp ();



				// Weapon
				List<int> uList = new List<int> ();
				// Collects every equipment uid on the account so the two new items get ids that
				// are not already in use.
				for (int u = 0; u < account.dataItemEquipment.Count; u++) {
					uList.Add (account.dataItemEquipment [u].uid);
				}
				int weaponUid = MathX.GetUniqueId (uList);
				// Adding the weapon id to the list before the second GetUniqueId call keeps the
				// armor from receiving the same id.
				uList.Add (weaponUid);
				int armorUid = MathX.GetUniqueId (uList);
				// Item base ids come from the template's equipmentSetBase positions 0 and 1, and
				// equipmentSet below records the matching unique ids, so position 0 pairs with the
				// weapon and position 1 with the armor.
				DataStateItemEquipment genWeapon = new DataStateItemEquipment (){
					id = generatedCharacter.equipmentSetBase [0]
				};
				genWeapon.uid = weaponUid;

				// Armor
				DataStateItemEquipment genArmor = new DataStateItemEquipment (){
					id = generatedCharacter.equipmentSetBase [1]
				};
				genArmor.uid = armorUid;

				// Set equiped
				generatedCharacter.equipmentSet[0] = weaponUid;
				generatedCharacter.equipmentSet[1] = armorUid;

				// The character is stored and both items are appended before the UI refresh, so
				// the refresh sees the finished slot.
				account.dataCharacters [slot] = generatedCharacter;

				account.dataItemEquipment.Add (genWeapon);
				account.dataItemEquipment.Add (genArmor);

				if (UICharacterManager.main != null) {
					UICharacterManager.main.createCharacterComplete_UpdateUI (slot);
				}
			} else {
				recCreateCharacterFail ();
			}
		} else {
			recCreateCharacterFail ();
		}
	}

	public void recCreateCharacterComplete(string data){
		// Server reply for creation. With success, the slot, character, weapon and armor are read;
		// the character goes into that slot and both items are appended, the same result the guest
		// path builds locally. With result, nameInvalid and nameExist reach the same UI calls the
		// guest checks use.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data); 
		if (jsonDecode.ContainsKey ("success")) {
			int slot = System.Convert.ToInt32(jsonDecode["slot"]);
			DataManager.dataAccount.dataCharacters[slot] = JsonUtility.FromJson<DataStateCharacter>(jsonDecode["character"].ToString());
			DataManager.dataAccount.dataItemEquipment.Add(JsonUtility.FromJson<DataStateItemEquipment>(jsonDecode["weapon"].ToString()));
			DataManager.dataAccount.dataItemEquipment.Add(JsonUtility.FromJson<DataStateItemEquipment>(jsonDecode["armor"].ToString()));

			if (UICharacterManager.main != null) {
				UICharacterManager.main.createCharacterComplete_UpdateUI (slot);
			}
		} else if (jsonDecode.ContainsKey ("result")) {
			string result = jsonDecode["result"].ToString ();
			if (result == "nameInvalid") {
				if (UICharacterManager.main != null) {
					UICharacterManager.main.createCharacterFail_NameInvalid ();
				}
			} else if (result == "nameExist") {
				if (UICharacterManager.main != null) {
					UICharacterManager.main.createCharacterFail_NameExist ();
				}
			}
		}
	}

	/// <summary>
	/// Shared failure path for the server error action and the guest slot checks; it only notifies
	/// the character screen if that screen exists.
	/// </summary>
	public void recCreateCharacterFail(){
		if (UICharacterManager.main != null) {
			UICharacterManager.main.createCharacterFail_UpdateUI ();
		}
	}

	//-------------------------------------------------------------------
	public void recDeleteCharacterGuest(int slot){
		// Only a slot below chaSlotTotal that holds an Active character can be deleted. The slot
		// is then filled with ConfigCharacter's defaultEmpty template, the state that
		// recCreateCharacterGuest checks for as Empty.
		if(slot < DataManager.dataAccount.chaSlotTotal)
		{
			DataStateCharacter cha = DataManager.dataAccount.dataCharacters [slot];
			if(cha != null && cha.State == DataStateCharacter.States.Active)
			{
				DataManager.dataAccount.dataCharacters[slot] = ConfigCharacter.GetData().defaultEmpty;
				if(UICharacterManager.main != null)
				{
					UICharacterManager.main.deleteCharacterComplete_UpdateUI (slot);
				}
			}
			else
			{
				recDeleteCharacterFail();
			}
		}
		else
		{
			recDeleteCharacterFail();
		}
	}

	public void recDeleteCharacterComplete(string data){
		// The server sends the slot and that slot's new state under data, which replaces the local
		// entry. A reply without success changes nothing.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data); 
		if (jsonDecode.ContainsKey ("success")) {
			int slot = System.Convert.ToInt32(jsonDecode["slot"]);
			DataManager.dataAccount.dataCharacters[slot] = JsonUtility.FromJson<DataStateCharacter>(jsonDecode["data"].ToString());
			if(UICharacterManager.main != null)
			{
				UICharacterManager.main.deleteCharacterComplete_UpdateUI (slot);
			}
		}
	}

	public void recDeleteCharacterFail(){
		if (UICharacterManager.main != null) {
			UICharacterManager.main.deleteCharacterFail_UpdateUI ();
		}
	}


	//-------------------------------------------------------------------
	public void reqLobbyUnit(){
		// Finds the highest lv among all characters and sends it as level. With levels 3, 12 and 7
		// it sends 12; with no characters it sends 0.
		int maxLevel = 0;
		for (int i = 0; i < DataManager.dataAccount.dataCharacters.Count; i++) {
			if (DataManager.dataAccount.dataCharacters [i].lv > maxLevel) {
				maxLevel = DataManager.dataAccount.dataCharacters [i].lv;
			}
		}

		Request ("Lobby Unit Data", "/Lobby", 80,
			recLobbyUnitComplete, recLobbyUnitFail, true,
			"level", maxLevel.ToString()
		);
	}

	public void recLobbyUnitComplete(string data){
		// The body is parsed as a DataSet wrapper, and its data list becomes DataManager.unitData.
		// unitDataSent is set before the start button is enabled.
		DataManager.DataSet<DataStateUnit> cloudData = JsonUtility.FromJson<DataManager.DataSet<DataStateUnit>> (data);
		Debug.Log ("Lobby Unit Count = " + cloudData.data.Count);
		DataManager.unitData = cloudData.data;
		DataManager.unitDataSent = true;
		UIInitialize.main.EnableStartGameButton ();
	}

	/// <summary>
	/// A failed unit fetch shows up as a login failure on the initialize screen.
	/// </summary>
	public void recLobbyUnitFail(){
		UIInitialize.main.loginAuthenticationFail ();
	}

	//-------------------------------------------------------------------
	public void reqUnitData(string unitId, int groupId){
		// recUnitData picks the list to update from the groupId in the reply, not from this call.
		// No error action is given.
		Request ("Unit Data", "/AccountManager", 100,
			recUnitData, null, true,
			"mode", "getUnit",
			"unitId", unitId.ToString (),
			"groupId", groupId.ToString()
		);
	}

	//-------------------------------------------------------------------
	public void reqUpdateStamina(int charSlot, int eventId, int paramId){
		// Guests apply the change locally and save. Other accounts send charSlot, eventId and
		// paramId, and take stv and stt back from the server in recUpdateStaminaComplete.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recUpdateStaminaGuest (charSlot, eventId, paramId);
			DataManager.SaveGuestData ();
		} else {
			Request ("Update Stamina", "/AccountManager", 101,
				recUpdateStaminaComplete, recUpdateStaminaFail, true,
				"mode", "updateStamina",
				"charSlot", charSlot.ToString (),
				"eventId", eventId.ToString (),
				"paramId", paramId.ToString ()
			);
		}
	}




	//-------------------------------------------------------------------
	public void reqSetEquipment (int charSlot, int index, int uid, int baseid){
		// Builds its own request with connection id 31 on UILobby.main, so it expects the lobby
		// screen to exist. recSetEquipment applies the change only after a successful reply, using
		// the values that were sent rather than anything in the body. On error or failure, only
		// the connection indicator is closed.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recSetEquipment (charSlot, index, uid, baseid);
			DataManager.SaveGuestData ();
		}
		else{
			UILobby.main.connectStart (31);
			HTTPRequest requestSetEquipment = new HTTPRequest (new Uri (Config.systemConfig.server + "/AccountManager"), HTTPMethods.Post, (req, res) => {
				if (req.State == HTTPRequestStates.Error) {
					Debug.Log ("set equipment error");
					UILobby.main.connectEnd (31);
				} else {
					if (res != null && res.IsSuccess) {
						recSetEquipment (charSlot, index, uid, baseid);
						UILobby.main.connectEnd (31);
						Debug.Log ("set equipment complete");
					} else {
						UILobby.main.connectEnd (31);
						Debug.Log ("set equipment failed");
					}
				}
			});

			requestSetEquipment.AddField ("device", DataManager.main.getDeviceID ());
			requestSetEquipment.AddField ("mode", "setEquip");
			// Concatenating with an empty string turns each int into form text, the same text
			// ToString gives.
			requestSetEquipment.AddField ("slot", charSlot + "");
			requestSetEquipment.AddField ("index", index + "");
			requestSetEquipment.AddField ("uid", uid + "");
			requestSetEquipment.AddField ("base", baseid + "");
			requestSetEquipment.Send ();
		}
	}

	/// <summary>
	/// Same pattern as reqSetEquipment with connection id 34: recSetItem stores the item choice
	/// only when the server reports success.
	/// </summary>
	public void reqSetItem (int charSlot, int itemId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recSetItem (charSlot, itemId);
			DataManager.SaveGuestData ();
		}
		else{
			UILobby.main.connectStart (34);
			HTTPRequest request = new HTTPRequest (new Uri (Config.systemConfig.server + "/AccountManager"), HTTPMethods.Post, (req, res) => {
				if (req.State == HTTPRequestStates.Error) {
					Debug.Log ("set item error");
					UILobby.main.connectEnd (34);
				} else {
					if (res != null && res.IsSuccess) {
						recSetItem (charSlot, itemId);
						UILobby.main.connectEnd (34);
						Debug.Log ("set item complete");
					} else {
						UILobby.main.connectEnd (34);
						Debug.Log ("set item failed");
					}
				}
			});

			request.AddField ("device", DataManager.main.getDeviceID ());
			request.AddField ("mode", "setItem");
			request.AddField ("charSlot", charSlot.ToString ());
			request.AddField ("itemId", itemId.ToString ());
			request.Send ();
		}
	}

	/// <summary>
	/// Same pattern with connection id 32 and mode setActSkill. index picks the position in
	/// skillActiveSet that recSetActiveSkill writes after a successful reply.
	/// </summary>
	public void reqSetActiveSkill(int charSlot, int index, int skillId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recSetActiveSkill (charSlot, index, skillId);
			DataManager.SaveGuestData ();
		}
		else{
			UILobby.main.connectStart (32);
			HTTPRequest requestEquipmentSetActiveSkill = new HTTPRequest (new Uri (Config.systemConfig.server + "/AccountManager"), HTTPMethods.Post, (req, res) => {
				if (req.State == HTTPRequestStates.Error) {
					Debug.Log ("set active skill error");
					UILobby.main.connectEnd (32);
				} else {
					if (res != null && res.IsSuccess) {
						recSetActiveSkill (charSlot, index, skillId);
						UILobby.main.connectEnd (32);
						Debug.Log ("set active skill complete");
					} else {
						UILobby.main.connectEnd (32);
						Debug.Log ("set active skill failed");
					}
				}
			});

			requestEquipmentSetActiveSkill.AddField ("device", DataManager.main.getDeviceID ());
			requestEquipmentSetActiveSkill.AddField ("mode", "setActSkill");
			requestEquipmentSetActiveSkill.AddField ("slot", charSlot + "");
			requestEquipmentSetActiveSkill.AddField ("index", index + "");
			requestEquipmentSetActiveSkill.AddField ("skill", skillId + "");
			requestEquipmentSetActiveSkill.Send ();
		}
	}

	/// <summary>
	/// Passive counterpart of reqSetActiveSkill, with connection id 33 and mode setPasSkill,
	/// writing skillPassiveSet.
	/// </summary>
	public void reqSetPassiveSkill(int charSlot, int index, int skillId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recSetPassiveSkill (charSlot, index, skillId);
			DataManager.SaveGuestData ();
		}
		else{
			UILobby.main.connectStart (33);
			HTTPRequest requestEquipmentSetPassiveSkill = new HTTPRequest (new Uri (Config.systemConfig.server + "/AccountManager"), HTTPMethods.Post, (req, res) => {
				if (req.State == HTTPRequestStates.Error) {
					Debug.Log ("set passive skill error");
					UILobby.main.connectEnd (33);
				} else {
					if (res != null && res.IsSuccess) {
						recSetPassiveSkill (charSlot, index, skillId);
						UILobby.main.connectEnd (33);
						Debug.Log ("set passive skill complete");
					} else {
						UILobby.main.connectEnd (33);
						Debug.Log ("set passive skill failed");
					}
				}
			});

			requestEquipmentSetPassiveSkill.AddField ("device", DataManager.main.getDeviceID ());
			requestEquipmentSetPassiveSkill.AddField ("mode", "setPasSkill");
			requestEquipmentSetPassiveSkill.AddField ("slot", charSlot + "");
			requestEquipmentSetPassiveSkill.AddField ("index", index + "");
			requestEquipmentSetPassiveSkill.AddField ("skill", skillId + "");
			requestEquipmentSetPassiveSkill.Send ();
		}
	}

	/// <summary>
	/// Mercenary variant with connection id 41 and no index: recSetMercenaryActiveSkill stores a
	/// single skill id in mercSkillActiveSet.
	/// </summary>
	public void reqSetMercenaryActiveSkill(int charSlot, int skillId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recSetMercenaryActiveSkill (charSlot, skillId);
			DataManager.SaveGuestData ();
		}
		else{
			UILobby.main.connectStart (41);
			HTTPRequest requestEquipmentSetActiveSkill = new HTTPRequest (new Uri (Config.systemConfig.server + "/AccountManager"), HTTPMethods.Post, (req, res) => {
				if (req.State == HTTPRequestStates.Error) {
					Debug.Log ("set mercenary active skill error");
					UILobby.main.connectEnd (41);
				} else {
					if (res != null && res.IsSuccess) {
						recSetMercenaryActiveSkill (charSlot, skillId);
						UILobby.main.connectEnd (41);
						Debug.Log ("set mercenary active skill complete");
					} else {
						UILobby.main.connectEnd (41);
						Debug.Log ("set mercenary active skill failed");
					}
				}
			});

			requestEquipmentSetActiveSkill.AddField ("device", DataManager.main.getDeviceID ());
			requestEquipmentSetActiveSkill.AddField ("mode", "setActSkillMerc");
			requestEquipmentSetActiveSkill.AddField ("slot", charSlot + "");
			requestEquipmentSetActiveSkill.AddField ("skill", skillId + "");
			requestEquipmentSetActiveSkill.Send ();
		}
	}

	/// <summary>
	/// Mercenary passive variant with connection id 42, writing mercSkillPassiveSet.
	/// </summary>
	public void reqSetMercenaryPassiveSkill(int charSlot, int skillId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recSetMercenaryPassiveSkill (charSlot, skillId);
			DataManager.SaveGuestData ();
		}
		else{
			UILobby.main.connectStart (42);
			HTTPRequest requestEquipmentSetPassiveSkill = new HTTPRequest (new Uri (Config.systemConfig.server + "/AccountManager"), HTTPMethods.Post, (req, res) => {
				if (req.State == HTTPRequestStates.Error) {
					Debug.Log ("set mercenary passive skill error");
					UILobby.main.connectEnd (42);
				} else {
					if (res != null && res.IsSuccess) {
						recSetMercenaryPassiveSkill (charSlot, skillId);
						UILobby.main.connectEnd (42);
						Debug.Log ("set mercenary passive skill complete");
					} else {
						UILobby.main.connectEnd (42);
						Debug.Log ("set mercenary passive skill failed");
					}
				}
			});

			requestEquipmentSetPassiveSkill.AddField ("device", DataManager.main.getDeviceID ());
			requestEquipmentSetPassiveSkill.AddField ("mode", "setPasSkillMerc");
			requestEquipmentSetPassiveSkill.AddField ("slot", charSlot + "");
			requestEquipmentSetPassiveSkill.AddField ("skill", skillId + "");
			requestEquipmentSetPassiveSkill.Send ();
		}
	}

	public void reqUpgradeSkill(int charSlot, int skillId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			// The guest path uses the current character, not charSlot. A skill above level 9
			// cannot be raised, so levels 0 to 9 index the cost and chance tables.
			DataStateCharacter cha = DataManager.dataAccount.getCurrentCharacter ();
			int lv = cha.GetSkillLevel (skillId);
			if (lv > 9) {
				return;
			}
			int beruCost = 0;
			// Ids above 900000000 take their cost from upgradeCostMercenary and all others from
			// upgradeCost, both indexed by the current level.
			if (skillId > 900000000) {
				beruCost = DataBaseSkill.upgradeCostMercenary [lv];
			} else {
				beruCost = DataBaseSkill.upgradeCost [lv];
			}
			// Without enough beru, the method returns before anything is spent or saved. The cost
			// is deducted before the roll, so a failed attempt still costs beru.
			if(DataManager.dataAccount.beru < beruCost){
				return;
			}
			DataManager.dataAccount.beru -= beruCost;
			// Integer Random.Range excludes its upper bound, giving 0 to 99. If upgradeChance[lv]
			// were 40, rolls 0 to 39 would succeed, a 40 in 100 chance. Success passes lv + 1 and
			// failure passes -1, which recUpgradeSkill treats as the fail signal.
			int chance = UnityEngine.Random.Range (0, 100);
			if(chance < DataBaseSkill.upgradeChance [lv]){
				// Success
				recUpgradeSkill (skillId, lv+1);
			}else{
				recUpgradeSkill (skillId, -1);
			}
			DataManager.SaveGuestData ();
		} else {
			// The server path takes beru, the skill id and the resulting level from the reply, so
			// the outcome comes from the server rather than a local roll.
			UILobby.main.connectStart (81);
			HTTPRequest request = new HTTPRequest (new Uri (Config.systemConfig.server + "/AccountManager"), HTTPMethods.Post, (req, res) => {
				if (req.State == HTTPRequestStates.Error) {
					Debug.Log ("upgrade skill error");
					UILobby.main.connectEnd (81);
				} else {
					if (res != null && res.IsSuccess) {
						Hashtable jsonDecode = (Hashtable)JSONStream.Decode(res.DataAsText);
						DataManager.dataAccount.beru = System.Convert.ToInt32(jsonDecode["beru"]);
						recUpgradeSkill (System.Convert.ToInt32(jsonDecode["id"]), System.Convert.ToInt32(jsonDecode["lv"]));
						UILobby.main.connectEnd (81);
						Debug.Log ("upgrade skill complete");
					} else {
						UILobby.main.connectEnd (81);
						Debug.Log ("upgrade skill failed");
					}
				}
			});

			request.AddField ("device", DataManager.main.getDeviceID ());
			request.AddField ("mode", "upSkill");
			request.AddField ("skillId", skillId.ToString ());
			request.AddField ("charSlot", charSlot.ToString ());
			request.Send ();
		}
	}

	// action(0=reset,1=set)
	public void reqADSBoost(int charSlot, int action){
		// Guests change boostState and boostIndex locally through recADSBoostGuest; other accounts
		// get state and index back from the server in recADSBoost.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recADSBoostGuest (action);
			DataManager.SaveGuestData ();
		} else {
			Request ("ADS Boost", "/AccountManager", 109,
				recADSBoost, null, true,
				"mode", "boostADS",
				"charSlot", charSlot.ToString(),
				"action", action.ToString()
			);
		}
	}


	//-------------------------------------------------------------------
	public void recUnitData(string data){
		// groupId 400 updates unitData_Friend and 410 updates unitData_Guild; any other group
		// changes nothing.
		Debug.Log (data);
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		int groupId = System.Convert.ToInt32 (jsonDecode ["groupId"]);

		if (groupId == 400) {
			DataStateUnit tempUnit = JsonUtility.FromJson<DataStateUnit>(jsonDecode["unit"].ToString());
			bool found = false;
			// Updates or inserts by uniqueID: a unit already in the list is replaced in place and
			// keeps its position, and a new one is appended, so fetching the same unit again does
			// not add a second copy.
			for(int i=0; i<DataManager.unitData_Friend.Count; i++){
				if(DataManager.unitData_Friend[i].uniqueID == tempUnit.uniqueID){
					DataManager.unitData_Friend [i] = tempUnit;
					found = true;
					break;
				}
			}
			if (!found) {
				DataManager.unitData_Friend.Add (tempUnit);
			}
			// The list view refreshes only when the customize screen exists; the data is stored
			// either way.
			if(UICustomize.main != null)
			{
				UICustomize.main.groupListSelectProcess ();
			}
		} else if (groupId == 410) {
			DataStateUnit tempUnit = JsonUtility.FromJson<DataStateUnit>(jsonDecode["unit"].ToString());
			bool found = false;
			for(int i=0; i<DataManager.unitData_Guild.Count; i++){
				if(DataManager.unitData_Guild[i].uniqueID == tempUnit.uniqueID){
					DataManager.unitData_Guild [i] = tempUnit;
					found = true;
					break;
				}
			}
			if (!found) {
				DataManager.unitData_Guild.Add (tempUnit);
			}
			if(UICustomize.main != null)
			{
				UICustomize.main.groupListSelectProcess ();
			}
		}
	}

	//-------------------------------------------------------------------
	public void recSetEquipment(int charSlot, int index, int uid, int baseid){
		// Writes both the unique id and the base id at index so the two parallel arrays stay in
		// step. A null slot is skipped, but UICustomize.main is still called, so this expects the
		// customize screen to exist.
		if (DataManager.dataAccount.dataCharacters [charSlot] != null) {
			DataManager.dataAccount.dataCharacters [charSlot].equipmentSet [index] = uid;
			DataManager.dataAccount.dataCharacters [charSlot].equipmentSetBase [index] = baseid;
		}
		UICustomize.main.recSetEquipment_UIUpdate (baseid);
	}

	/// <summary>
	/// Stores a single itemId in itemSet for the character at charSlot, then refreshes the
	/// customize screen with that id.
	/// </summary>
	public void recSetItem(int charSlot, int itemId){
		if (DataManager.dataAccount.dataCharacters [charSlot] != null) {
			DataManager.dataAccount.dataCharacters [charSlot].itemSet = itemId;
		}
		UICustomize.main.recSetItem_UIUpdate (itemId);
	}

	//-------------------------------------------------------------------
	public void recSetActiveSkill(int charSlot, int index, int skillId){
		// index selects the active skill position, and the UI update receives both the index and
		// the id.
		if (DataManager.dataAccount.dataCharacters [charSlot] != null) {
			DataManager.dataAccount.dataCharacters [charSlot].skillActiveSet [index] = skillId;
		}
		UICustomize.main.recSetActiveSkill_UIUpdate (index, skillId);
	}

	public void recSetPassiveSkill(int charSlot, int index, int skillId){
		if(DataManager.dataAccount.dataCharacters[charSlot] != null)
		{
			DataManager.dataAccount.dataCharacters [charSlot].skillPassiveSet [index] = skillId;
		}
		UICustomize.main.recSetPassiveSkill_UIUpdate (index, skillId);
	}

	public void recSetMercenaryActiveSkill(int charSlot, int skillId){
		if (DataManager.dataAccount.dataCharacters [charSlot] != null) {
			DataManager.dataAccount.dataCharacters [charSlot].mercSkillActiveSet = skillId;
		}
		UICustomize.main.recSetMercenaryActiveSkill_UIUpdate (skillId);
	}

	public void recSetMercenaryPassiveSkill(int charSlot, int skillId){
		if (DataManager.dataAccount.dataCharacters [charSlot] != null) {
			DataManager.dataAccount.dataCharacters [charSlot].mercSkillPassiveSet = skillId;
		}
		UICustomize.main.recSetMercenaryPassiveSkill_UIUpdate (skillId);
	}

	/// <summary>
	/// lv -1 marks a failed attempt: the skill is left alone and the fail refresh runs. Any other
	/// value is written to the current character's skill with that id; if no skill has that id,
	/// only the UI refresh happens.
	/// </summary>
	public void recUpgradeSkill(int skillId, int lv){
		if (lv != -1) {
			DataStateCharacter cha = DataManager.dataAccount.getCurrentCharacter ();
			DataStateSkill search = cha.dataSkill.Find (delegate(DataStateSkill s) {
				return s.id == skillId;
			});
			if (search != null) {
				search.lv = lv;
			}
			UICustomize.main.recUpgradeSkill_UIUpdate (skillId);
		} else {
			UICustomize.main.recUpgradeSkillFail_UIUpdate (skillId);
		}
	}


	//-------------------------------------------------------------------
	public void recUpdateStaminaGuest(int charSlot, int eventId, int paramId){
		// Brings the current character's stamina up to date before the event is applied; charSlot
		// is not used here. eventId 0 changes nothing more, 1 consumes an item, and 10 charges the
		// stage cost.
		DataStateCharacter cha = DataManager.dataAccount.getCurrentCharacter ();
		DataManager.UpdateCharacterStamina (cha, false);
		if(eventId == 0){
		}else if(eventId == 1){
			// Inventory consumeable item
			bool valid = false;
			// paramId is an index into dataItemUsable, not an item id. Because of the break, only
			// the first StaminaRecovery effect counts; an item without one is neither used nor
			// removed.
			DataStateItemUsable item = DataManager.dataAccount.dataItemUsable [paramId];
			DataBaseItemUsable itemReference = DataBase.AccessData<DataBaseItemUsable> (item.id);
			int staminaRecovery = 0;
			for(int i=0; i<itemReference.effects.Count; i++){
				if(itemReference.effects[i].effectType == DataBaseItemUsable.Effect.Types.StaminaRecovery){
					staminaRecovery += (int)itemReference.effects[i].value;
					valid = true;
					break;
				}
			}
			if (valid) {
				cha.stv += staminaRecovery;
				// A stack of 1 is removed from the list, and a larger stack loses one, so 3
				// becomes 2.
				if (item.quan <= 1) {
					DataManager.dataAccount.dataItemUsable.RemoveAt (paramId);
				} else {
					DataManager.dataAccount.dataItemUsable [paramId].quan--;
				}
				if (UICustomize.main != null) {
					UICustomize.main.recDeleteItemUsable_UIUpdate_Inven ();
				}
				UINotice.Open (UICustomize.main.canvas, "Notice", "Increase stamina to " + cha.stv, this);
			}
		}else if(eventId == 10){
			// Start stage
			cha.stv -= ConfigBattle.GetData().costStamina;
		}

		// stv is clamped at zero, so a cost above the current value leaves 0 rather than a
		// negative number: 4 minus 6 gives 0.
		if(cha.stv < 0){
			cha.stv = 0;
		}
	}

	public void recUpdateStaminaComplete(string data){
		// Copies stv and stt from the server. When the reply carries item, the whole usable list
		// is replaced from it, and the inventory view and a stamina notice are refreshed.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data); 
		DataStateCharacter cha = DataManager.dataAccount.getCurrentCharacter ();
		cha.stv = System.Convert.ToInt32 (jsonDecode ["stv"]);
		cha.stt = System.Convert.ToInt32 (jsonDecode ["stt"]);
		if (jsonDecode.ContainsKey ("item")) {
			DataManager.dataAccount.dataItemUsable = JsonUtility.FromJson<DataManager.DataSet<DataStateItemUsable>> (jsonDecode ["item"].ToString ()).data;
			if (UICustomize.main != null) {
				UICustomize.main.recDeleteItemUsable_UIUpdate_Inven ();
			}
			UINotice.Open (UICustomize.main.canvas, "Notice", "Increase stamina to " + cha.stv, this);
		}
	}

	public void recUpdateStaminaFail(){
	}

	//-------------------------------------------------------------------
	public void recADSBoostGuest(int action){
		// action 1 sets boostState to 1. action 0 clears it and moves boostIndex through 0, 1, 2
		// and back to 0, so from 2 it wraps to 0. Any other action changes nothing but still
		// refreshes the lobby with false.
		DataStateCharacter cha = DataManager.dataAccount.getCurrentCharacter ();
		if (action == 1) {
			cha.boostState = 1;
		} else if (action == 0) {
			cha.boostState = 0;
			cha.boostIndex++;
			if (cha.boostIndex > 2) {
				cha.boostIndex = 0;
			}
		}
		if(UILobby.main != null){
			UILobby.main.battleUpdateBoostStatusUI (action == 1);
		}
	}

	public void recADSBoost(string data){
		// The reply's action, state and index replace the character's values outright; nothing
		// happens when no current character is set.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data); 
		DataStateCharacter cha = DataManager.dataAccount.getCurrentCharacter ();
		if(cha != null){
			Debug.Log (data);
			int action = System.Convert.ToInt32 (jsonDecode ["action"]);
			cha.boostState = System.Convert.ToInt32 (jsonDecode ["state"]);
			cha.boostIndex = System.Convert.ToInt32 (jsonDecode ["index"]);

			if(UILobby.main != null){
				UILobby.main.battleUpdateBoostStatusUI (action == 1);
			}
		}
	}

	//-------------------------------------------------------------------
	public void reqDeleteItemUsable(int baseId, int quantity){
		// Guests remove the entry locally. The server path expects a reply of the form
		// baseId,quantity, which the string overload of recDeleteItemUsable handles.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recDeleteItemUsable (baseId, quantity);
			DataManager.SaveGuestData ();
		} else {
			Request ("Delete Item Usable", "/AccountManager", 200,
				recDeleteItemUsable, null, true,
				"mode", "delItemUse",
				"baseId", baseId.ToString(),
				"quantity", quantity.ToString()
			);
		}
	}

	/// <summary>
	/// Takes a count that can span several stacks. Guests walk the stacks locally, while the server
	/// replies with an account whose usable list replaces the local one.
	/// </summary>
	public void reqDeleteItemUsableByQuantity(int baseId, int quantity){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recDeleteItemUsableByQuantityGuest (baseId, quantity);
			DataManager.SaveGuestData ();
		} else {
			Request ("Delete Item Usable by Quantity", "/AccountManager", 201,
				recDeleteItemUsableByQuantity, null, true,
				"mode", "delItemUseQuan",
				"baseId", baseId.ToString(),
				"quantity", quantity.ToString()
			);
		}
	}

	/// <summary>
	/// Guest removal is local; the server path expects the uid back as plain text in the reply.
	/// </summary>
	public void reqDeleteItemEquipment(int uniqueId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recDeleteItemEquipment (uniqueId);
			DataManager.SaveGuestData ();
		} else {
			Request ("Delete Item Equipment", "/AccountManager", 203,
				recDeleteItemEquipment, null, true,
				"mode", "delItemEquip",
				"uniqueId", uniqueId.ToString()
			);
		}
	}

	//-------------------------------------------------------------------
	public void recDeleteItemUsable(string data){
		// Splits a reply such as "1005,3" into 1005 and 3 and passes them to the int overload.
		string[] split = data.Split (',');
		recDeleteItemUsable (System.Convert.ToInt32(split[0]), System.Convert.ToInt32(split[1]));
	}

	public void recDeleteItemUsable(int baseId, int quantity){
		// Targets the first usable entry whose id and quantity both match exactly, so a request
		// for 3 matches only a stack holding 3. The status view refreshes when the lobby is in
		// Status mode, otherwise the inventory view.
		DataManager.dataAccount.dataItemUsable.RemoveAt (DataManager.dataAccount.dataItemUsable.FindIndex (delegate(DataStateItemUsable u) {
			return u.id == baseId && u.quan == quantity;
		}));
		if (UILobby.mode == UILobby.Modes.Status) {
			UICustomize.main.recDeleteItemUsable_UIUpdate_Status ();
		} else {
			UICustomize.main.recDeleteItemUsable_UIUpdate_Inven ();
		}
	}

	public void recDeleteItemUsableByQuantity(string data){
		// The reply is parsed as a full DataStateAccount, but only its dataItemUsable is copied
		// across; the rest of the local account stays as it was.
		DataStateAccount newAccount = JsonUtility.FromJson<DataStateAccount> (data);
		DataManager.dataAccount.dataItemUsable = newAccount.dataItemUsable;
		if(UICustomize.main != null){
			if (UILobby.mode == UILobby.Modes.Status) {
				UICustomize.main.recDeleteItemUsable_UIUpdate_Status ();
			} else {
				UICustomize.main.recDeleteItemUsable_UIUpdate_Inven ();
			}
		}
	}


	public void recDeleteItemUsableByQuantityGuest(int baseId, int quantity){
		int targetQuantity = quantity;
		// Takes quantity from stacks with the given id until the count is met. With stacks of 3
		// and 4 and a request for 5, the first stack is removed, leaving 2 to take, and the second
		// drops from 4 to 2. Find returns the first matching stack, so removing a used-up stack
		// lets the next pass reach the following one.
		while (targetQuantity > 0) {
			DataStateItemUsable item = DataManager.dataAccount.dataItemUsable.Find (delegate(DataStateItemUsable u) {
				return u.id == baseId;
			});
			// No matching stack is left, so the method stops here.
			if (item == null) {
				if(targetQuantity > 0){
					targetQuantity = 0;
					return;
				}
			} else {
				if (targetQuantity >= item.quan) {
					targetQuantity -= item.quan;
					DataManager.dataAccount.dataItemUsable.Remove (item);
				} else {
					item.quan -= targetQuantity;
					targetQuantity = 0;
				}
			}
		}
		if(UICustomize.main != null){
			if (UILobby.mode == UILobby.Modes.Status) {
				UICustomize.main.recDeleteItemUsable_UIUpdate_Status ();
			} else {
				UICustomize.main.recDeleteItemUsable_UIUpdate_Inven ();
			}
		}
	}

	public void recDeleteItemEquipment(string data){
		// The reply body is the bare unique id as text.
		recDeleteItemEquipment (System.Convert.ToInt32 (data));
	}

	public void recDeleteItemEquipment(int uniqueId){
		// Removes the equipment entry with that uid, then refreshes the status or inventory view
		// depending on the lobby mode.
		DataManager.dataAccount.dataItemEquipment.RemoveAt (DataManager.dataAccount.dataItemEquipment.FindIndex (delegate(DataStateItemEquipment e) {
			return e.uid == uniqueId;
		}));
		if (UILobby.mode == UILobby.Modes.Status) {
			UICustomize.main.recDeleteItemEquipment_UIUpdate_Status ();
		} else {
			UICustomize.main.recDeleteItemEquipment_UIUpdate_Inven ();
		}
	}
	//-------------------------------------------------------------------
	public void reqEquipmentUpgrade(int chaSlot, int uniqueId){
		// Guests roll the upgrade locally. Other accounts post chaSlot and uid and get updated
		// equipment and beru back in recEquipmentUpgrade.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recEquipmentUpgrade_Guest (uniqueId);
			DataManager.SaveGuestData ();
		}else{
			Request ("Upgrade Equipment", "/AccountManager", 300,
				recEquipmentUpgrade, null, true,
				"mode", "upEquip",
				"chaSlot", chaSlot.ToString(),
				"uid", uniqueId.ToString()
			);
		}
	}

	public void recEquipmentUpgrade_Guest(int uniqueId){
		DataStateItemEquipment equip = DataManager.dataAccount.getItemEquipment (uniqueId);
		DataBaseItemEquipment refData = DataBase.AccessData<DataBaseItemEquipment> (equip.id);
		ConfigUpgrade cfg = ConfigUpgrade.GetData ();

		// The cost depends on the item type and its current uc. With too little beru, the method
		// returns without calling the result UI.
		int beruCost = ConfigUpgrade.getUpgradeBeruCost (refData.type, equip.uc);
		if (DataManager.dataAccount.beru < beruCost) {
			return;
		}

		bool chanceSuccess = false;
		int sourceUpgradeCount = equip.uc;
		// The roll happens only below cfg.maxUpgrade; at the cap, chanceSuccess stays false. The
		// odds come from cfg.chance at the current uc, against a roll of 0 to 99.
		if (equip.uc < cfg.maxUpgrade) {
			int chance = UnityEngine.Random.Range (0, 100);
			chanceSuccess = chance < cfg.chance [equip.uc];
		}
		if (chanceSuccess) {
			equip.uc++;
		}
		// beru is charged whether or not the roll succeeds, including at the cap.
		DataManager.dataAccount.beru -= beruCost;

		// The bonus tables hold four numbers per uc level, read with the level from before any
		// increment. At uc 2 the index is 8, so entries 8 and 9 bound one value and entries 10 and
		// 11 the other. The + 1 makes each upper bound inclusive, since integer Random.Range
		// excludes its maximum.
		int index = sourceUpgradeCount * 4;
		// Checked in order: type codes below 50 write up[1] and up[3] from prmvWeapon, codes below
		// 70 write up[0] and up[2] from prmvArmor, then Headgear uses prmvHeadgear for those same
		// positions, and codes above 79 write up[1] and up[3] from prmvAccessory. Any other code
		// leaves up unchanged.
		if ((int)refData.type < 50) {
			equip.up[1] = UnityEngine.Random.Range (cfg.prmvWeapon[index], cfg.prmvWeapon[index+1]+1);
			equip.up[3] = UnityEngine.Random.Range (cfg.prmvWeapon[index+2], cfg.prmvWeapon[index+3]+1);
		}else if((int)refData.type < 70){
			equip.up[0] = UnityEngine.Random.Range (cfg.prmvArmor[index], cfg.prmvArmor[index+1]+1);
			equip.up[2] = UnityEngine.Random.Range (cfg.prmvArmor[index+2], cfg.prmvArmor[index+3]+1);
		}else if(refData.type == DataBaseItemEquipment.Types.Headgear){
			equip.up[0] = UnityEngine.Random.Range (cfg.prmvHeadgear[index], cfg.prmvHeadgear[index+1]+1);
			equip.up[2] = UnityEngine.Random.Range (cfg.prmvHeadgear[index+2], cfg.prmvHeadgear[index+3]+1);
		}else if((int)refData.type > 79){
			equip.up[1] = UnityEngine.Random.Range (cfg.prmvAccessory[index], cfg.prmvAccessory[index+1]+1);
			equip.up[3] = UnityEngine.Random.Range (cfg.prmvAccessory[index+2], cfg.prmvAccessory[index+3]+1);
		}
		UICustomize.main.recUpgradeUP_Result (chanceSuccess);
	}

	public void recEquipmentUpgrade(string data){
		// Merges the server's account snapshot: each returned equipment entry replaces the local
		// one with the same uid, entries that were not returned stay, and beru is copied. The same
		// body is decoded again as a Hashtable for the optional quest list, the quest notices and
		// the success flag, where "1" means the upgrade took.
		if (data != null) {
			DataStateAccount account = JsonUtility.FromJson<DataStateAccount> (data);
			if (account.dataItemEquipment.Count > 0) {
				for(int i=0; i<account.dataItemEquipment.Count; i++){
					for(int j=0; j<DataManager.dataAccount.dataItemEquipment.Count; j++){
						if(DataManager.dataAccount.dataItemEquipment[j].uid == account.dataItemEquipment[i].uid){
							DataManager.dataAccount.dataItemEquipment [j] = account.dataItemEquipment [i];
						}
					}
				}
			}
			if(DataManager.dataAccount.beru != account.beru){
				DataManager.dataAccount.beru = account.beru;
			}
			Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
			if(jsonDecode.ContainsKey("quest")){
				DataManager.dataAccount.getCurrentCharacter().dataQuests = JsonUtility.FromJson<DataManager.DataSet<DataStateQuest>>(jsonDecode["quest"].ToString()).data;
			}
			if(jsonDecode.ContainsKey("questInfo")){
				DataManager.questCompleteNotices.AddRange(JsonUtility.FromJson<DataManager.DataSet<DataManager.QuestCompleteNotice>>(jsonDecode["questInfo"].ToString()).data);
			}
			if (jsonDecode.ContainsKey ("success")) {
				string success = jsonDecode ["success"].ToString ();
				UICustomize.main.recUpgradeUP_Result (success == "1");
			}
		}
	}

	//--------------------------------------------
	public void reqFriendList(){
		// Friend features are server only; for a guest account these calls do nothing.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			
		} else {
			Request ("Friend List", "/FriendManager", 400,
				recFriendList, null, true,
				"mode", "getAll"
			);
		}
	}

	public void reqFriendRequest(string targetId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Friend Request", "/FriendManager", 401,
				recFriendRequest, null, true,
				"mode", "request",
				"targetId", targetId
			);
		}
	}

	/// <summary>
	/// The reply's mailId, when present, is what recFriendAccept uses to drop the invitation mail.
	/// </summary>
	public void reqFriendAccept(string targetId, int mailId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Friend Accept", "/FriendManager", 402,
				recFriendAccept, null, true,
				"mode", "accept",
				"targetId", targetId,
				"mailId", mailId.ToString()
			);
		}
	}

	public void reqFriendRemove(string targetId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Friend Remove", "/FriendManager", 403,
				recFriendRemove, null, true,
				"mode", "remove",
				"targetId", targetId
			);
		}
	}

	public void recFriendList(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		// The friend key holds an array whose entries are JSON strings, each parsed on its own.
		// The result replaces the whole local friend list.
		ArrayList arList = jsonDecode ["friend"] as ArrayList;
		List<DataStateFriend> friendResult = new List<DataStateFriend> ();
		for (int i = 0; i < arList.Count; i++) {
			friendResult.Add (JsonUtility.FromJson<DataStateFriend> (arList [i] as string));
		}
		DataManager.dataAccount.dataFriend = friendResult;
	}

	/// <summary>
	/// A success reply only logs its msg. A data list, when present, replaces the whole friend
	/// list, and the screen refreshes either way.
	/// </summary>
	public void recFriendRequest(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("success")) {
			Debug.Log (jsonDecode ["msg"]);
		}

		if (jsonDecode.ContainsKey ("data")) {
			// JsonUtility reads no top-level list, so the list is read as the account's friend field.
			List<DataStateFriend> friendResult = JsonUtility.FromJson<DataStateAccount> ("{\"dataFriend\":" + jsonDecode ["data"] + "}").dataFriend;
			DataManager.dataAccount.dataFriend = friendResult;
		}
		if (UICustomize.main != null) {
			UICustomize.main.recFriendRequest_UIUpdate ();
		}
	}

	public void recFriendAccept(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		// The new friend entry gets only ID and nickName from the reply and is appended. If mailId
		// is present, every mail with that id is removed, and both the mail and friend views
		// refresh.
		DataStateFriend newFriend = new DataStateFriend ();
		newFriend.ID = System.Convert.ToInt32 (jsonDecode ["ID"]);
		newFriend.nickName = jsonDecode ["nickName"].ToString();
		DataManager.dataAccount.dataFriend.Add (newFriend);
		if (jsonDecode.ContainsKey ("mailId")) {
			int mailId = System.Convert.ToInt32 (jsonDecode ["mailId"]);
			DataManager.dataAccount.dataMails.RemoveAll (delegate(DataStateMail m) {
				return m.id == mailId;
			});
		}
		if (UICustomize.main != null) {
			UICustomize.main.mailUpdateUI ();
			UICustomize.main.recFriendAccept_UIUpdate ();
		}
	}

	public void recFriendRemove(string data){
		// targetId is read as a 64-bit value to compare with each friend's ID. A reply without
		// success or targetId leaves the list as it was but still refreshes the screen.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("success")) {
			if (jsonDecode.ContainsKey ("targetId")) {
				long targetId = System.Convert.ToInt64 (jsonDecode ["targetId"]);
				DataManager.dataAccount.dataFriend.RemoveAll (delegate(DataStateFriend friend) {
					return friend.ID == targetId;
				});
			}
		}
		if (UICustomize.main != null) {
			UICustomize.main.recFriendRemove_UIUpdate ();
		}
	}

	//------------------------------------------------
	public void reqGuildData(){
		// Guild calls are server only as well; for a guest account they do nothing.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Guild Data", "/GuildManager", 410,
				recGuildData, null, true,
				"mode", "getData"
			);
		}
	}

	/// <summary>
	/// The server judges the name; a nameInvalid result reaches the create screen through
	/// recGuildCreate.
	/// </summary>
	public void reqGuildCreate(string name){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Guild Create", "/GuildManager", 411,
				recGuildCreate, null, true,
				"mode", "create",
				"name", name
			);
		}
	}

	public void reqGuildInvite(string targetId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Guild Invite", "/GuildManager", 412,
				recGuildInvite, null, true,
				"mode", "invite",
				"targetId", targetId.ToString()
			);
		}
	}

	/// <summary>
	/// guilId and mailId are sent as given. The reply handler removes that mail and then fetches
	/// the guild again.
	/// </summary>
	public void reqGuildAccept(int guilId, int mailId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Guild Accept", "/GuildManager", 413,
				recGuildAccept, null, true,
				"mode", "accept",
				"guilId", guilId.ToString(),
				"mailId", mailId.ToString()
			);
		}
	}

	public void reqGuildKick(string targetId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Guild Kick", "/GuildManager", 414,
				recGuildKick, null, true,
				"mode", "kick",
				"targetId", targetId.ToString()
			);
		}
	}

	public void reqGuildLeave(){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Guild Leave", "/GuildManager", 415,
				recGuildLeave, null, true,
				"mode", "leave"
			);
		}
	}

	public void reqGuildPromote(string targetId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Guild Promote", "/GuildManager", 416,
				recGuildPromote, null, true,
				"mode", "promote",
				"targetId", targetId.ToString()
			);
		}
	}

	public void recGuildData(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		// The data key is required here, and its JSON replaces the whole guild record.
		DataManager.dataAccount.dataGuild = JsonUtility.FromJson<DataStateGuild>(jsonDecode["data"].ToString());
		if (UICustomize.main != null) {
			UICustomize.main.recGuildInfo_UIUpdate ();
		}
	}

	public void recGuildCreate(string data){
		// On success, token and beru are replaced when present, then reqGuildData starts a second
		// request for the new guild record. The create screen refresh runs at once, before that
		// record arrives.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("success")) {
			if(jsonDecode.ContainsKey("token")){
				DataManager.dataAccount.token = System.Convert.ToInt32(jsonDecode["token"]);
			}
			if(jsonDecode.ContainsKey("beru")){
				DataManager.dataAccount.beru = System.Convert.ToInt32(jsonDecode["beru"]);
			}
			reqGuildData ();
			if (UICustomize.main != null) {
				UICustomize.main.recGuildCreate_UIUpdate ();
			}
		} else if (jsonDecode.ContainsKey ("result")) {
			string result = jsonDecode["result"].ToString ();
			if (result == "nameInvalid") {
				if (UICustomize.main != null) {
					UICustomize.main.recGuildCreateNameInvalid_UIUpdate ();
				}
			}
		}
	}

	public void recGuildInvite(string data){
		// data, when present, is read with as string, so only a string value replaces the guild
		// record; the invite screen refreshes either way.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("data")) {
			DataManager.dataAccount.dataGuild = JsonUtility.FromJson<DataStateGuild> (jsonDecode ["data"] as string);
		}
		if (UICustomize.main != null) {
			UICustomize.main.recGuildInvite_UIUpdate ();
		}
	}

	public void recGuildAccept(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("mailId")) {
			int mailId = System.Convert.ToInt32 (jsonDecode ["mailId"]);
			DataManager.dataAccount.dataMails.RemoveAll (delegate(DataStateMail mail) {
				return mail.id == mailId;
			});
		}
		// The guild is fetched again instead of being built from this reply.
		reqGuildData ();
		if (UICustomize.main != null) {
			UICustomize.main.mailUpdateUI ();
			UICustomize.main.recGuildAccept_UIUpdate ();
		}
	}

	public void recGuildKick(string data){
		// Members whose ID equals targetId are removed from the local guild record.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("targetId")) {
			long target = System.Convert.ToInt64 (jsonDecode ["targetId"]);
			DataManager.dataAccount.dataGuild.guildMember.RemoveAll (delegate(DataStateGuildMember m) {
				return m.ID == target;
			});
		}
		if(UICustomize.main != null){
			UICustomize.main.recGuildKick_UIUpdate ();
		}
	}

	public void recGuildLeave(string data){
		// Leaving resets the guild to a newly constructed DataStateGuild, not to null.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("success")) {
			DataManager.dataAccount.dataGuild = new DataStateGuild ();
		}
		if(UICustomize.main != null){
			UICustomize.main.recGuildLeave_UIUpdate ();
		}
	}

	public void recGuildPromote(string data){
		// leader replaces guildLeader as a 64-bit id.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("leader")) {
			DataManager.dataAccount.dataGuild.guildLeader = System.Convert.ToInt64 (jsonDecode ["leader"]);
		}
		if(UICustomize.main != null){
			UICustomize.main.recGuildPromote_UIUpdate ();
		}
	}
	//-------------------------------------------
	public void reqShopData(){
		// Has no guest check, so guests load the shop catalog too, although reqShopBuyItem does
		// nothing for them.
		Request ("Shop Data", "/ShopManager", 500,
			recShopData, recShopDataFail, true,
			"mode", "getData"
		);
	}

	/// <summary>
	/// Sends store, productType, productKey and payMethod; failures go to recShopBuyItemFail.
	/// </summary>
	public void reqShopBuyItem(string store, int productType, string productKey, int payMethod){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Shop Buy Item", "/ShopManager", 501,
				recShopBuyItem, recShopBuyItemFail, true,
				"mode", "buyItem",
				"store", store,
				"productType", productType.ToString(),
				"productKey", productKey,
				"payMethod", payMethod.ToString()
			);
		}
	}

	public void recShopData(string data){
		// Every section is optional: item and bundle fill the catalog, store0 to store3 feed the
		// currency, avatar, item and booster stores, label and sale update products, and config
		// sets up StoreManager. initialized is set after any successful reply, even when sections
		// are missing.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("item")) {
			PremiumShop.initAllItem (jsonDecode ["item"].ToString ());
		}
		if (jsonDecode.ContainsKey ("bundle")) {
			PremiumShop.initAllBundle (jsonDecode ["bundle"].ToString ());
		}
		if (jsonDecode.ContainsKey ("store0")) {
			PremiumShop.initStoreCurrency (jsonDecode ["store0"].ToString ());
		}
		if (jsonDecode.ContainsKey ("store1")) {
			PremiumShop.initStoreAvatar (jsonDecode ["store1"].ToString ());
		}
		if (jsonDecode.ContainsKey ("store2")) {
			PremiumShop.initStoreItem (jsonDecode ["store2"].ToString ());
		}
		if (jsonDecode.ContainsKey ("store3")) {
			PremiumShop.initStoreBooster (jsonDecode ["store3"].ToString ());
		}

		if (jsonDecode.ContainsKey ("label")) {
			PremiumShop.updateProductLabel (jsonDecode ["label"].ToString());
		}
		if (jsonDecode.ContainsKey ("sale")) {
			PremiumShop.updateProductSale (jsonDecode ["sale"].ToString());
		}
		if (jsonDecode.ContainsKey ("config")) {
			StoreManager.main.InitializeStore (JsonUtility.FromJson<ConfigStore> (jsonDecode ["config"].ToString()));
		}
		PremiumShop.initialized = true;
	}

	public void recShopDataFail(){
	}

	public void recShopBuyItem(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("event")) {
			// event 0 only shows a notice, on the play canvas during play and otherwise on the
			// customize canvas. event 1 carries the new token and beru totals plus optional mail,
			// invenSlot, character and booster sections.
			int e = System.Convert.ToInt32 (jsonDecode ["event"]);
			if (e == 0) {
				// Not enough currency
				if (UIPlay.main != null) {
					UINotice.Open (UIPlay.main.mainCanvas, "Notice", "You don't have enough currency to purchse this item.", this);
				} else if (UICustomize.main != null) {
					UINotice.Open (UICustomize.main.canvas, "Notice", "You don't have enough currency to purchse this item.", this);
				}
			} else if (e == 1) {
				DataManager.dataAccount.token = System.Convert.ToInt32 (jsonDecode ["token"]);
				DataManager.dataAccount.beru = System.Convert.ToInt32 (jsonDecode ["beru"]);
				if (jsonDecode.ContainsKey ("mail")) {
					DataManager.dataAccount.dataMails.Add (JsonUtility.FromJson<DataStateMail> (jsonDecode ["mail"].ToString ()));
				}
				if (jsonDecode.ContainsKey ("invenSlot")) {
					DataManager.dataAccount.inventorySlot = System.Convert.ToInt32 (jsonDecode ["invenSlot"]);
					if (UICustomize.main != null) {
						// modeTabs[1] selects which inventory tab to redraw: 0 the usable items, 1
						// the equipment.
						if (UILobby.modeTabs [1] == 0) {
							UICustomize.main.recDeleteItemUsable_UIUpdate_Inven ();
						} else if (UILobby.modeTabs [1] == 1) {
							UICustomize.main.recDeleteItemEquipment_UIUpdate_Inven ();
						}
					}
				}
				if (jsonDecode.ContainsKey ("character")) {
					// A character section replaces the whole list and resets chaSlotTotal to its
					// length, so the slot range checks in the guest create and delete paths follow
					// the new list. The select screen is rebuilt through a coroutine on
					// UICharacterManager.
					DataManager.dataAccount.dataCharacters = JsonUtility.FromJson<DataManager.DataSet<DataStateCharacter>> (jsonDecode ["character"].ToString ()).data;
					DataManager.dataAccount.chaSlotTotal = DataManager.dataAccount.dataCharacters.Count;
					if (UICharacterManager.main != null) {
						UICharacterManager.main.StartCoroutine (UICharacterManager.main.updateSelectScreen_Process(true));
					}
				}
				if (UIPlay.main != null) {
					// Boosters apply only during play. Each returned entry's id goes into the
					// array passed to applyBooster and adds one to useBooster, so three entries
					// add 3.
					if (jsonDecode.ContainsKey ("booster")) {
						DataManager.DataSet<DataStateItemUsable> boosterId = JsonUtility.FromJson<DataManager.DataSet<DataStateItemUsable>> (jsonDecode ["booster"].ToString ());
						List<int> l = new List<int> ();
						for (int i = 0; i < boosterId.data.Count; i++) {
							l.Add (boosterId.data [i].id);
							DataManager.battleProgress.useBooster++;
						}
						DataManager.characterBattleParameter.applyBooster (l.ToArray ());
					}
					UIPlay.main.shopInfoUpdate ();
					UINotice.Open (UIPlay.main.mainCanvas, "Notice", "Item purchase complete.", this);
				} else if (UICustomize.main != null) {
					if (jsonDecode.ContainsKey ("mail")) {
						UINotice.Open (UICustomize.main.canvas, "Notice", "Item purchase complete, the item has been sent into your mailbox.", this);
					} else {
						UINotice.Open (UICustomize.main.canvas, "Notice", "Item purchase complete", this);
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the retry notice on the customize canvas first, or on the play canvas when there is no
	/// customize screen.
	/// </summary>
	public void recShopBuyItemFail(){
		if(UICustomize.main != null){
			UINotice.Open(UICustomize.main.canvas, "Notice", "Transaction failed, please try again.", this);
		}else if(UIPlay.main != null){
			UINotice.Open(UIPlay.main.mainCanvas, "Notice", "Transaction failed, please try again.", this);
		}
	}


	//-------------------------------------------
	public void reqMailList(){
		// Guests fetch no mail list from the server.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Mail List", "/MailManager", 600,
				recMailList, null, true,
				"mode", "getAll"
			);
		}
	}

	/// <summary>
	/// Guests mark the mail read locally and save; other accounts mark it when the reply names the
	/// mail.
	/// </summary>
	public void reqMailRead(int mailId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recMailRead_Guest (mailId);
			DataManager.SaveGuestData ();
		} else {
			Request ("Mail Set Read", "/MailManager", 601,
				recMailRead, null, true,
				"mode", "setRead",
				"mailId", mailId.ToString()
			);
		}
	}

	/// <summary>
	/// Guests merge attachments locally. Other accounts get the new lists, or a space shortfall,
	/// back in recMailGetAttach.
	/// </summary>
	public void reqMailGetAttach(int mailId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recMailGetAttach_Guest (mailId);
			DataManager.SaveGuestData ();
		} else {
			Request ("Mail Get Attach", "/MailManager", 602,
				recMailGetAttach, null, true,
				"mode", "getAttach",
				"mailId", mailId.ToString()
			);
		}
	}

	public void reqMailDelete(int mailId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recMailDelete_Guest (mailId);
			DataManager.SaveGuestData ();
		} else {
			Request ("Mail Delete", "/MailManager", 603,
				recMailDelete, null, true,
				"mode", "delete",
				"mailId", mailId.ToString()
			);
		}
	}

	public void recMailList(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		// Same shape as the friend list: mail holds JSON strings parsed one by one, and the result
		// replaces the local mail list.
		ArrayList arList = jsonDecode ["mail"] as ArrayList;
		List<DataStateMail> mailList = new List<DataStateMail> ();
		for (int i = 0; i < arList.Count; i++) {
			mailList.Add (JsonUtility.FromJson<DataStateMail> (arList [i] as string));
		}
		DataManager.dataAccount.dataMails = mailList;
	}

	public void recMailRead_Guest(int mailId){
		// Marks the mail with that id as read; if there is no such mail, nothing changes but the
		// screen still refreshes.
		DataStateMail mail = DataManager.dataAccount.dataMails.Find (delegate(DataStateMail m) {
			return m.id == mailId;
		});
		if (mail != null) {
			mail.read = true;
		}
		if (UICustomize.main != null) {
			UICustomize.main.mailUpdateUI ();
		}
	}

	public void recMailRead(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		// The id marked read is the one echoed in the reply.
		int mailId = System.Convert.ToInt32 (jsonDecode ["mailId"]);
		DataStateMail mail = DataManager.dataAccount.dataMails.Find (delegate(DataStateMail m) {
			return m.id == mailId;
		});
		if (mail != null) {
			mail.read = true;
		}
		if (UICustomize.main != null) {
			UICustomize.main.mailUpdateUI ();
		}
	}

	public void recMailGetAttach_Guest(int mailId){
		DataStateAccount account = DataManager.dataAccount;
		DataStateMail mail = account.dataMails.Find (delegate(DataStateMail m) {
			return m.id == mailId;
		});
		if (mail != null) {
			// Free space is the slot total minus one slot per usable and per equipment entry: 50
			// slots with 10 usable and 15 equipment entries leave 25. The attachments are merged
			// only when CheckMergInventory accepts them for that space, and the mail is removed
			// only after the merge, so a full inventory keeps the mail.
			int emptySlot = account.inventorySlot - (account.dataItemUsable.Count + account.dataItemEquipment.Count);
			if (DataManager.CheckMergInventory (account.dataItemUsable, account.dataItemEquipment, mail.itemUsable, mail.itemEquipment, emptySlot)) {
				DataManager.StartMergInventory (account.dataItemUsable, account.dataItemEquipment, mail.itemUsable, mail.itemEquipment);
				account.dataMails.RemoveAll (delegate(DataStateMail m) {
					return m.id == mailId;
				});
				if (UICustomize.main != null) {
					UICustomize.main.mailUpdateUI ();
				}
			}
		}
	}

	public void recMailGetAttach(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		// event 1 carries flagUse and flagEquip, which say which lists the server changed. Only
		// then is data read, and a list replaces the local one only when it has entries; the mail
		// is then dropped.
		int e = System.Convert.ToInt32 (jsonDecode ["event"]);
		if (e == 1) {
			// Item
			bool[] flags = new bool[] {
				(bool)jsonDecode ["flagUse"],
				(bool)jsonDecode["flagEquip"]
			};
			// Starts as a new account so refAccount is set even when neither flag is true.
			DataStateAccount refAccount = new DataStateAccount ();
			if (flags [0] || flags [1]) {
				Debug.Log (jsonDecode ["data"].ToString ());
				refAccount = JsonUtility.FromJson<DataStateAccount> (jsonDecode ["data"].ToString ());
			}
			if (flags [0] && refAccount.dataItemUsable.Count > 0) {
				DataManager.dataAccount.dataItemUsable = refAccount.dataItemUsable;
			} 
			if (flags [1] && refAccount.dataItemEquipment.Count > 0) {
				DataManager.dataAccount.dataItemEquipment = refAccount.dataItemEquipment;
			}
			int mailId = System.Convert.ToInt32 (jsonDecode ["mailId"]);
			DataManager.dataAccount.dataMails.RemoveAll (delegate(DataStateMail m) {
				return m.id == mailId;
			});
			if (UICustomize.main != null) {
				UICustomize.main.mailUpdateUI ();
			}
		} else if (e == 2) {
			// Not enough space
			int required = System.Convert.ToInt32 (jsonDecode ["slot"]);
			if (UICustomize.main != null) {
				UICustomize.main.mailInfoShow ("Your inventory slot is not enough.\nRequired " + required + " empty slot");
			}
		}
	}


	/// <summary>
	/// Guest deletion drops every mail with that id and refreshes the mail screen.
	/// </summary>
	public void recMailDelete_Guest(int mailId){
		DataManager.dataAccount.dataMails.RemoveAll (delegate(DataStateMail m) {
			return m.id == mailId;
		});
		if (UICustomize.main != null) {
			UICustomize.main.mailUpdateUI ();
		}
	}

	public void recMailDelete(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		int mailId = System.Convert.ToInt32 (jsonDecode ["mailId"]);
		DataManager.dataAccount.dataMails.RemoveAll (delegate(DataStateMail m) {
			return m.id == mailId;
		});
		if (UICustomize.main != null) {
			UICustomize.main.mailUpdateUI ();
		}
	}

	//-------------------------------------------
	public void reqQuestData(int chaSlot){
		// Quest data is server only; for a guest account this does nothing.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Quest Data", "/QuestManager", 700,
				recQuestData, null, true,
				"mode", "getData",
				"chaSlot", chaSlot.ToString()
			);
		}
	}

	/// <summary>
	/// Has no guest check; the reply sets DataManager.questUnlockCost.
	/// </summary>
	public void reqQuestUnlockCost(){
		Request ("Quest Unlock Cost", "/QuestManager", 701,
			recQuestUnlockCost, null, true,
			"mode", "unlockCost"
		);
	}

	public void reqUnlockQuest(int chaSlot, int questId){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Quest Unlock", "/QuestManager", 702,
				recUnlockQuest, null, true,
				"mode", "unlockQuest",
				"chaSlot", chaSlot.ToString(),
				"questId", questId.ToString()
			);
		}
	}

	/// <summary>
	/// Sends the battle's usage counts for quest progress; guests send nothing.
	/// </summary>
	public void reqQuestBattleUpdate(int chaSlot, int useSkill, int useOverdrive, int useXceed, int useBooster){
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {

		} else {
			Request ("Quest Battle Update", "/QuestManager", 703,
				recQuestBattleUpdate, null, true,
				"mode", "battleQuest",
				"chaSlot", chaSlot.ToString(),
				"skill", useSkill.ToString(),
				"overdrive", useOverdrive.ToString(),
				"xceed", useXceed.ToString(),
				"booster", useBooster.ToString()
			);
		}
	}

	public void recQuestData(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		// Updates the current character, not the one named by chaSlot in the request. time and
		// unlock are copied when present. For data, the whole body is parsed as a DataSet, whose
		// data field matches that same key.
		DataStateCharacter cha = DataManager.dataAccount.getCurrentCharacter ();
		if (jsonDecode.ContainsKey ("time")) {
			cha.questTime = System.Convert.ToInt32(jsonDecode["time"]);
		}
		if (jsonDecode.ContainsKey ("unlock")) {
			cha.questUnlock = System.Convert.ToInt32(jsonDecode["unlock"]);
		}
		if (jsonDecode.ContainsKey ("data")) {
			cha.dataQuests = JsonUtility.FromJson<DataManager.DataSet<DataStateQuest>>(data).data;
		}
		// The quest view is rebuilt only while the lobby is in Profile mode with tab 6 at 0.
		if (UICustomize.main != null) {
			if (UILobby.mode == UILobby.Modes.Profile && UILobby.modeTabs [6] == 0) {
				UICustomize.main.questInitialize ();
			}
		}
	}

	public void recQuestUnlockCost(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		DataManager.questUnlockCost = System.Convert.ToInt32 (jsonDecode ["cost"]);
	}

	public void recUnlockQuest(string data){
		// unlock and token replace the local values when present, then the same quest view check
		// as in recQuestData applies.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("unlock")) {
			DataManager.dataAccount.getCurrentCharacter().questUnlock = System.Convert.ToInt32 (jsonDecode ["unlock"]);
		}
		if (jsonDecode.ContainsKey ("token")) {
			DataManager.dataAccount.token = System.Convert.ToInt32 (jsonDecode ["token"]);
		}
		if (UICustomize.main != null) {
			if (UILobby.mode == UILobby.Modes.Profile && UILobby.modeTabs [6] == 0) {
				UICustomize.main.questInitialize ();
			}
		}
	}

	public void recQuestBattleUpdate(string data){
		// Only state 1 applies changes: the quest list and beru are replaced, and completion
		// notices are appended to questCompleteNotices.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		if (jsonDecode.ContainsKey ("state")) {
			int state = System.Convert.ToInt32 (jsonDecode ["state"]);
			if (state == 1) {
				DataStateAccount account = DataManager.dataAccount;
				DataStateCharacter cha = account.getCurrentCharacter ();
				cha.dataQuests = JsonUtility.FromJson<DataManager.DataSet<DataStateQuest>> (jsonDecode ["quest"].ToString ()).data;

				account.beru = System.Convert.ToInt32(jsonDecode["beru"]);

				List<DataManager.QuestCompleteNotice> completeNotice = JsonUtility.FromJson<DataManager.DataSet<DataManager.QuestCompleteNotice>> (jsonDecode ["complete"].ToString ()).data;
				if (completeNotice.Count > 0) {
					DataManager.questCompleteNotices.AddRange (completeNotice);
				}
			}
		}
	}

	//-------------------------------------------
	public void reqRankData(){
		Request ("Ranking Data", "/Rank", 800,
			recRankData, null, true,
			"mode", "getData"
		);
	}

	public void recRankData(string data){
		// Both the solo and the guild sections are required in the reply.
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		DataManager.rankSoloData = JsonUtility.FromJson<DataManager.RankSoloData> (jsonDecode ["solo"].ToString ());
		DataManager.rankGuildData = JsonUtility.FromJson<DataManager.RankGuildData> (jsonDecode ["guild"].ToString ());
	}

	//-------------------------------------------
	public void reqBattleSaveData(int chaSlot, string data){
		// Guests store the save on the current character at once; other accounts send it and store
		// the reply body as the save in recBattleSaveDataComplete.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recBattleSaveDataComplete_Guest (data);
			DataManager.SaveGuestData ();
		} else {
			Request ("Battle Save", "/Battle", 1000,
				recBattleSaveDataComplete, recBattleSaveDataFail, true,
				"mode", "save",
				"chaSlot", chaSlot.ToString(),
				"data", data
			);
		}
	}

	public void reqBattleReward(int chaSlot, string data, int watchADS, int boostExp){
		// There is no guest branch, so rewards go to the server. recBattleRewardComplete then uses
		// the auth key to decide between the server's figures and a local calculation.
		Debug.Log (data);
		Request ("Battle Reward", "/Battle", 1001,
			recBattleRewardComplete, recBattleRewardFail, true,
			"mode", "reward",
			"chaSlot", chaSlot.ToString(),
			"data", data,
			"double", watchADS.ToString(),
			"boostExp", boostExp.ToString()
		);
	}

	public void reqBattleContinue(){
		// Guests pay continueCost tokens locally; other accounts get the new token total from the
		// server.
		if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest) {
			recMissionContinue_Success_Guest ();
			DataManager.SaveGuestData ();
		} else {
			Request ("Battle Continue", "/Battle", 1002,
				recMissionContinue_Success, recMissionContinue_Fail, true,
				"mode", "continue"
			);
		}
	}

	public void recBattleSaveDataComplete_Guest(string data){
		// Parses the given data directly and reports success to the play screen with no server
		// step.
		DataManager.dataAccount.getCurrentCharacter().saveBattle = JsonUtility.FromJson<DataManager.BattleSave>(data);
		if(UIPlay.main != null){
			UIPlay.main.saveGameProcessResult (true);
		}
	}

	public void recBattleSaveDataComplete(string data){
		Debug.Log (data);
		DataManager.dataAccount.getCurrentCharacter().saveBattle = JsonUtility.FromJson<DataManager.BattleSave>(data);
		if(UIPlay.main != null){
			UIPlay.main.saveGameProcessResult (true);
		}
	}

	public void recBattleSaveDataFail(){
		if(UIPlay.main != null){
			UIPlay.main.saveGameProcessResult (false);
		}
	}

	public void recBattleRewardComplete(string data){
		Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
		// result arrives as a JSON string inside the body, and its quest notices are queued first.
		// The double value is the beru the play screen is shown as received, in both branches.
		DataManager.BattleResult result = JsonUtility.FromJson<DataManager.BattleResult>(jsonDecode["result"] as string);
		if (result.quest.Count > 0) {
			DataManager.questCompleteNotices.AddRange (result.quest);
		}
		int reciveBeru = System.Convert.ToInt32(jsonDecode["double"]);

		// With auth, the server's lv, exp, stv, stt, beru and battle record overwrite the local
		// values, followed by the optional quests and rankings.
		if (jsonDecode.ContainsKey ("auth")) {
			DataStateAccount account = DataManager.dataAccount;
			DataStateCharacter cha = account.getCurrentCharacter ();
			cha.lv = System.Convert.ToInt32 (jsonDecode ["lv"]);
			cha.exp = System.Convert.ToInt32 (jsonDecode ["exp"]);
			cha.stv = System.Convert.ToInt32 (jsonDecode ["stv"]);
			cha.stt = System.Convert.ToInt32 (jsonDecode ["stt"]);
			account.beru = System.Convert.ToInt32 (jsonDecode ["beru"]);
			if (jsonDecode.ContainsKey ("quest")) {
				cha.dataQuests = JsonUtility.FromJson<DataManager.DataSet<DataStateQuest>> (jsonDecode ["quest"].ToString ()).data;
			}
			cha.dataBattle = JsonUtility.FromJson<DataStateBattle> (jsonDecode ["record"].ToString ());
			cha.saveBattleClear ();
			if(jsonDecode.ContainsKey("rankSolo")){
				DataManager.rankSoloData = JsonUtility.FromJson<DataManager.RankSoloData> (jsonDecode ["rankSolo"].ToString ());
			}
			if(jsonDecode.ContainsKey("rankGuild")){
				DataManager.rankGuildData = JsonUtility.FromJson<DataManager.RankGuildData> (jsonDecode ["rankGuild"].ToString ());
			}
			if (jsonDecode.ContainsKey ("guildScore")) {
				// guildScore is wrapped in a DataSet of longs and stored on guildRank as an array.
				cha.guildRank = JsonUtility.FromJson<DataManager.DataSet<long>> (jsonDecode ["guildScore"].ToString ()).data.ToArray ();
			}
		} else {
			// Without auth, the reward is applied locally and saved as guest data: exp is added,
			// UpdateCharacterLevel applies level-ups against maxLv from the reply, and its result
			// is passed on to UpdateCharacterStamina.
			DataStateAccount account = DataManager.dataAccount;
			DataStateCharacter cha = account.getCurrentCharacter ();
			cha.exp += result.exp;
			result.levelUp = DataManager.UpdateCharacterLevel (cha, System.Convert.ToInt32 (jsonDecode ["maxLv"]));
			DataManager.UpdateCharacterStamina (cha, result.levelUp);
			account.beru += result.beru;
			// Battle stats keep best values: Play goes up by one, Score keeps the higher score,
			// and Wave with Time keeps the deepest wave, or the faster time on an equal wave. With
			// a stored wave 5 in 300, a run of wave 5 in 280 keeps wave 5 and stores 280, and a
			// run of wave 6 in 400 stores wave 6 and 400.
			DataStateBattle.Parameter param = cha.dataBattle.getParameter ();
			param.Play++;
			if (result.score > param.Score) {
				param.Score = result.score;
			}
			if (result.wave > param.Wave) {
				param.Wave = result.wave;
				param.Time = result.time;
			} else if (result.wave == param.Wave && result.time < param.Time) {
				param.Time = result.time;
			}
			// The updated parameter is written back, then the stored battle save is cleared now
			// that the reward is recorded.
			cha.dataBattle.setParameter (param);
			cha.saveBattleClear ();
			DataManager.SaveGuestData ();
		}

		if(UIPlay.main != null){
			UIPlay.main.rewardProcessResult (reciveBeru,true);
		}
	}

	/// <summary>
	/// Reports the failed reward with 0 beru.
	/// </summary>
	public void recBattleRewardFail(){
		if(UIPlay.main != null){
			UIPlay.main.rewardProcessResult (0, false);
		}
	}

	public void recMissionContinue_Success_Guest(){
		// Deducts continueCost from the local token count, then lets the play screen resume.
		DataManager.dataAccount.token -= ConfigBattle.GetData ().continueCost;
		if (UIPlay.main != null) {
			UIPlay.main.ContinueSuccess ();
		}
	}

	public void recMissionContinue_Success(string data){
		// An empty or null body still counts as success; the token total is replaced only when the
		// reply contains token.
		if (!String.IsNullOrEmpty (data)) {
			Hashtable jsonDecode = (Hashtable)JSONStream.Decode(data);
			if (jsonDecode.ContainsKey ("token")) {
				DataManager.dataAccount.token = System.Convert.ToInt32 (jsonDecode ["token"]);
			}
		}
		if (UIPlay.main != null) {
			UIPlay.main.ContinueSuccess ();
		}
	}

	public void recMissionContinue_Fail(){
		if (UIPlay.main != null) {
			UIPlay.main.ContinueFail ();
		}
	}
}
