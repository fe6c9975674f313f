/*
 * Holds the play-mode client's global state in static fields and provides static lookups that turn
 * numeric ids into file paths, Resources paths and asset bundle names for localized text, data
 * tables, icons, materials and voice clips. initialize runs once, guarded by the initialized flag.
 * It sets up input, loads the chat word filter, creates the global object, fills the shader and
 * shader-property-id fields that other code reads back from here, and loads the monster location
 * asset. Many localized lookups build a path from the current language, retry with English when
 * that file is missing, and otherwise log through errorReport and return null. A few lookups cache
 * parsed tables in static fields tagged with the language they were read for. The name
 * dictionaries fill lazily and are re-read for a new language by the reload methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using System.Xml;
using System.Reflection;

/// <summary>
/// Client Class contains static properties represents Client in Play Mode.
/// </summary>
public class Client
{
    public static AsyncOperation mapAsyncOperation;
    /// <summary>
    /// Filled at the end of initialize from a Resources asset. It stays null before that call, and
    /// also if the asset is missing or is not a dbBlasterLocation.
    /// </summary>
    public static dbBlasterLocation dataMonLocation;
    public static Sky sky;

    /// <summary>
    /// Passed to Encryption.Decrypt whenever a word filter file is read outside the editor.
    /// initialize reads the chat filter, so whatever value this needs must be set before initialize
    /// is called.
    /// </summary>
    public static string localkey = string.Empty;
    /// <summary>
    /// Set to true only as the last step of initialize. If any step in between throws, the flag
    /// stays false, and the next call repeats the whole sequence from the start, including creating
    /// the global object again.
    /// </summary>
    public static bool initialized = false;
    /// <summary>
    /// Built by reflection when the class's static fields are first initialized. Type.GetFields
    /// with no arguments returns the public fields, so the list holds every public static field
    /// declared on Client, this one included; the private caches further down are not in it.
    /// </summary>
    public static readonly List<FieldInfo> clientStaticField = new List<FieldInfo>(typeof(Client).GetFields());

    public static string serverIP = "192.168.1.254";
    public static int serverPort = 9305;
    public static int serverPortTcp = 9300;

    public static string version = "Develop";
    /// <summary>
    /// Read in two places. In the editor it forms the word filter file name
    /// WordFilter_&lt;key&gt;.xml. In every build it must equal the first attribute on the root
    /// element of the filter document.
    /// </summary>
    public static string authorizeKey = "SVQuatato_Local";
    public static string registerURL = "http://www.google.com";
    public static string premiumShopRefillURL = "http://www.google.com";
    public static string premiumShopAdvertiseURL = "http://www.shop.example/product/bboPremiumAds.png";

    //  Language Settings -------------------
    public enum Languages
    {
        /// <summary>
        /// Values start at 0 and follow declaration order, and languageContents is indexed in that
        /// same order. A new language therefore needs a label at the matching position. Each name's
        /// ToString also forms file and folder names; for example, Thai gives
        /// Localize_Level_Thai.local.
        /// </summary>
        English = 0,
        Thai,
        TraditionalChinese,
        SimplifiedChinese,
        Japanese,
        Korean,
        Spanish,
        Portuguese,
        Indonesian,
    }

    public static Languages language = Languages.English;
    /// <summary>
    /// Display labels, one for each Languages value, in enum order. Index 1 is the label for Thai,
    /// and so on.
    /// </summary>
    public static readonly GUIContent[] languageContents =
    {
        new GUIContent("English"),
        new GUIContent("ไทย"),
        new GUIContent("繁體字"),
        new GUIContent("简体字"),
        new GUIContent("日本語"),
        new GUIContent("한국어"),
        new GUIContent("Español"),
        new GUIContent("Português"),
        new GUIContent("Bahasa Indonesia"),
    };
    /// <summary>
    /// Lists the languages to offer. It holds all nine enum values in declaration order, so its
    /// index and the enum value currently agree.
    /// </summary>
    public static Languages[] languageAvailable =
    {
        Languages.English,
        Languages.Thai,
        Languages.TraditionalChinese,
        Languages.SimplifiedChinese,
        Languages.Japanese,
        Languages.Korean,
        Languages.Spanish,
        Languages.Portuguese,
        Languages.Indonesian
    };
    /// <summary>
    /// The voice language getDialogVoice retries when the current language has no clip.
    /// getVoiceUnit does not read this field; it retries with the literal Thai instead.
    /// </summary>
    public static Languages mainVoice = Languages.Thai;

    //  Filter Words Settings ---------------
    public static string[] wordFilter_Account = new string[0];
    /// <summary>
    /// Starts as an empty array, so checkMessageIsBadKeyword finds nothing until
    /// loadWordFilter_Chat replaces the array.
    /// </summary>
    public static string[] wordFilter_Chat = new string[0];

    //  Performance Settings ----------------
    public static float FPS = 0;
    public static bool FPSEnabled = true;
    public static int latency = 0;

    //  Game Settings -----------------------
    public static Level level = new Level();

    public static List<int> dataLobbyFieldList = new List<int>();
    public static bool loadingScreenFlag_StoryStarted = false;

    public static bool missionStarted = false;
    public static int missionStageId = -1; // Id ของ MissionId ที่กำลังเล่นอยู่ Default = -1
    public static int missionSectionProgress_Current = 1;
    public static int missionSectionProgress_Total = 1;

    public static bool pvpStarted = false;
    public static bool pvpCustomEnabled = true;
    public static bool pvpRankEnabled = true;
    public static bool pvpGuildWarEnabled = true;
    public static int pvpStartTime = -1;
    public static int pvpEndTime = -1;
    public static int pvpPlayers = 24;
    public static int pvpSpectators = 0;
    public static bool pvpAllowSpectators = false;
    public static int[] pvpParamsTemp = new int[7] { 0, 0, 0, 0, 0, 0, 0 };

    /// <summary>
    /// Cleared and replaced by clearUnitData together with the three localized-name dictionaries
    /// below.
    /// </summary>
    public static Dictionary<int, DataBaseCharacter> dataCharacter = new Dictionary<int, DataBaseCharacter>();
    /// <summary>
    /// Maps the int value of a character type to its localized class name. Entries are added on
    /// first use by updateCharacter_LocalizeClassName and re-read in the current language by
    /// reloadCharacter_LocalizeClassName.
    /// </summary>
    public static Dictionary<int, string> dataCharacter_LocalizeClassName = new Dictionary<int, string>();
    /// <summary>
    /// Maps a monster id to the "name" entry of its localize record. It fills lazily and is re-read
    /// by reloadMonster_LocalizeName.
    /// </summary>
    public static Dictionary<int, string> dataMonster_LocalizeName = new Dictionary<int, string>();
    /// <summary>
    /// Maps an NPC id to its localized name. Id 0 is answered from Player.Name rather than from a
    /// file; see getNPCLocalizeData.
    /// </summary>
    public static Dictionary<int, string> dataNPC_LocalizeName = new Dictionary<int, string>();

    /// <summary>
    /// Written by recWeatherMoonType with value/255 passed to MathX.Lerp between -1 and 1, not by a
    /// plain division like the cloud, rain and snow fields.
    /// </summary>
    public static float weatherMoonType = 0;
    public static float weatherWindSpeed = 16f;
    public static float weatherCloudOpacity = 1f;
    public static float weatherCloudDirection = 0.3f;
    public static float weatherCloudSpeed = 0.2f;
    public static float weatherCloudDensity = 0.5f;
    public static bool weatherRainEnabled = false;
    public static float weatherRainDensity = 0.5f;
    public static bool weatherSnowEnabled = false;
    public static float weatherSnowDensity = 0.5f;
    public static bool weatherAuroraEnabled = false;

    public static bool chatOptionAll = true;
    public static bool chatOptionPersonal = true;
    public static bool chatOptionPublic = true;
    public static bool chatOptionParty = true;
    public static bool chatOptionGuild = true;
    public static bool chatOptionInfo = true;
    public static bool chatOptionAnnounce = true;
    public static bool chatOptionContactOffline = true;
    public static bool chatOptionShowOffline = true;
    public static int chatOptionFontSize = 15;

    public static bool mapOptionScaleSync = false;
    /// <summary>
    /// Readonly two-thirds default that resetViewScale copies back into mapOptionMinimapScaleRate.
    /// The rate starts at the same value.
    /// </summary>
    public static readonly float mapOptionScale_Default = 2f / 3f;
    public static float mapOptionMinimapScaleRate = 2f / 3f;

    public static List<int> gmIdList = new List<int>();

    public static Hashtable configSVData = new Hashtable();
    public static bool configSVDataAvailable = false;

    // Shader
    public static Shader shaChaBody_AlphaBlend;
    public static Shader shaChaBody_AlphaTest;
    public static Shader shaChaBody_AlphaTest_Unlit;
    /// <summary>
    /// Instance ids of the body shaders, set in initialize right after each shader is assigned.
    /// They are 0 until then.
    /// </summary>
    public static int shaChaBody_AlphaBlend_Id = 0;
    public static int shaChaBody_AlphaTest_Id = 0;
    public static int shaChaBody_AlphaTest_Unlit_Id = 0;

    public static Shader shaChaHair_AlphaBlend;
    public static Shader shaChaHair_AlphaTest;
    public static Shader shaChaHair_AlphaTest_Unlit;
    /// <summary>
    /// Instance ids of the hair shaders, filled the same way as the body ids. The headgear and
    /// weapon shaders below get no id fields.
    /// </summary>
    public static int shaChaHair_AlphaBlend_Id = 0;
    public static int shaChaHair_AlphaTest_Id = 0;
    public static int shaChaHair_AlphaTest_Unlit_Id = 0;

    public static Shader shaChaHeadgear_AlphaBlend;
    public static Shader shaChaHeadgear_AlphaTest;
    public static Shader shaChaHeadgear_AlphaTest_Unlit;

    public static Shader shaChaWeapon_AlphaBlend;
    public static Shader shaChaWeapon_AlphaTest;
    public static Shader shaChaWeapon_AlphaTest_Unlit;

    public static Shader shaMonster_AlphaBlend;
    public static Shader shaMonster_AlphaTest;
    public static Shader shaMonster_Soliqua_AlphaBlend;
    public static Shader shaMonster_Soliqua_AlphaTest;

    public static Shader shaMonsterCore_AlphaBlend;
    public static Shader shaMonsterCore_Opaque;

    public static Shader shaNPC_AlphaBlend;
    public static Shader shaNPC_AlphaTest;

    public static Shader shaProp_AlphaBlend;
    public static Shader shaProp_AlphaTest;
    public static Shader shaProp_Opaque;

    public static Shader shaProp_Specular_AlphaBlend;
    public static Shader shaProp_Specular_AlphaTest;
    public static Shader shaProp_Specular_Opaque;

    /// <summary>
    /// Shader property ids from Shader.PropertyToID. All are 0 until initialize fills them.
    /// Material setters that take an int id skip the name-to-id lookup on each call;
    /// getChaClassMaterial uses shaPropId_MainTex this way.
    /// </summary>
    public static int shaPropId_MainTex = 0;
    public static int shaPropId_EmoTex = 0;
    public static int shaPropId_MaskTex = 0;
    public static int shaPropId_MovTex = 0;
    public static int shaPropId_ChestTex = 0;
    public static int shaPropId_HairTex = 0;
    public static int shaPropId_SubTex = 0;
    public static int shaPropId_Flip = 0;
    public static int shaPropId_Scale = 0;
    public static int shaPropId_BarColor = 0;
    public static int shaPropId_Hurt = 0;
    public static int shaPropId_Cooldown = 0;
    public static int shaPropId_Blend = 0;
    public static int shaPropId_NumFactor1 = 0;
    public static int shaPropId_NumFactor2 = 0;
    public static int shaPropId_NumFactor3 = 0;
    public static int shaPropId_NumFactor4 = 0;
    public static int shaPropId_NumFactor5 = 0;
    public static int shaPropId_NumFactor6 = 0;
    public static int shaPropId_NumFactor7 = 0;
    public static int shaPropId_NumFactor8 = 0;
    public static int shaPropId_NumFactor9 = 0;
    /// <summary>
    /// Six property ids stored in reverse: index 0 is _NumFactor6 and index 5 is _NumFactor1. The
    /// field is null until initialize allocates it.
    /// </summary>
    public static int[] shaPropId_NumFactorDamage;
    public static int shaPropId_MskTog = 0;
    public static int shaPropId_Space = 0;
    public static int shaPropId_Emis = 0;
    public static int shaPropId_Pow = 0;
    public static int shaPropId_SubPow = 0;
    public static int shaPropId_Ofs = 0;
    public static int shaPropId_Anim = 0;
    public static int shaPropId_Damage = 0;
    public static int shaPropId_Size = 0;
    public static int shaPropId_Move = 0;
    public static int shaPropId_Aura = 0;
    public static int shaPropId_Hover = 0;
    public static int shaPropId_Fade = 0;
    public static int shaPropId_Offset = 0;
    public static int shaPropId_AccumOrig = 0;
    public static int shaPropId_StretchWidth = 0;
    public static int shaPropId_Threshold = 0;
    public static int shaPropId_Intensity = 0;
    public static int shaPropId_UseSrcAlphaAsMask = 0;
    public static int shaPropId_VignetteIntensity = 0;
    public static int shaPropId_SkillAlpha = 0;
    public static int shaPropId_Gray = 0;
    public static int shaPropId_GlowCol = 0;
    public static int shaPropId_GlowPow = 0;

    public static Vector2 ScreenSize = Vector2.zero;

    #region Code Region - Public Methods

    /// <summary>
    /// Does nothing once initialized is true. Otherwise it runs the whole setup in order and sets
    /// the flag at the end. Every shader and property-id field, and dataMonLocation, hold their
    /// defaults until this completes.
    /// </summary>
    public static void initialize()
    {
        if (Client.initialized == false)
        {
            // Input setup runs first, before anything here that can quit or throw.
            InputX.initialize();

            // Only the chat filter is loaded here. A build whose filter root attribute does not
            // match authorizeKey asks the application to quit at this point, and the steps below
            // still run during this call.
            Client.loadWordFilter_Chat();

            // Instantiates the objGlobal prefab from Resources at the origin. Its Process
            // component becomes Process.main, and the object is renamed _00_Global.
            GameObject objGlobal = Object.Instantiate(Resources.Load("System/objGlobal"), Vector3.zero, Quaternion.identity) as GameObject;
            Process.main = objGlobal.GetComponent<Process>();
            objGlobal.name = "_00_Global";

            // The protection module is started only in player builds, never in the editor.
            if (!UnityEngine.Application.isEditor)
            {
                Process.protectionModuleStart();
            }

            // Each shader comes from the shader property of a material asset loaded from
            // Resources. If a material is missing, the as-cast gives null, reading .shader throws,
            // and initialized stays false.
            Client.shaChaBody_AlphaBlend = (Resources.Load("Units/_Materials/matChaBody_AlphaBlend") as Material).shader;
            Client.shaChaBody_AlphaBlend_Id = Client.shaChaBody_AlphaBlend.GetInstanceID();
            Client.shaChaBody_AlphaTest = (Resources.Load("Units/_Materials/matChaBody_AlphaTest") as Material).shader;
            Client.shaChaBody_AlphaTest_Id = Client.shaChaBody_AlphaTest.GetInstanceID();
            Client.shaChaBody_AlphaTest_Unlit = (Resources.Load("Units/_Materials/matChaBody_AlphaTest_Unlit") as Material).shader;
            Client.shaChaBody_AlphaTest_Unlit_Id = Client.shaChaBody_AlphaTest_Unlit.GetInstanceID();

            Client.shaChaHair_AlphaBlend = (Resources.Load("Units/_Materials/matChaHair_AlphaBlend") as Material).shader;
            Client.shaChaHair_AlphaBlend_Id = Client.shaChaHair_AlphaBlend.GetInstanceID();
            Client.shaChaHair_AlphaTest = (Resources.Load("Units/_Materials/matChaHair_AlphaTest") as Material).shader;
            Client.shaChaHair_AlphaTest_Id = Client.shaChaHair_AlphaTest.GetInstanceID();
            Client.shaChaHair_AlphaTest_Unlit = (Resources.Load("Units/_Materials/matChaHair_AlphaTest_Unlit") as Material).shader;
            Client.shaChaHair_AlphaTest_Unlit_Id = Client.shaChaHair_AlphaTest_Unlit.GetInstanceID();

            Client.shaChaHeadgear_AlphaBlend = (Resources.Load("Units/_Materials/matChaHeadgear_AlphaBlend") as Material).shader;
            Client.shaChaHeadgear_AlphaTest = (Resources.Load("Units/_Materials/matChaHeadgear_AlphaTest") as Material).shader;
            Client.shaChaHeadgear_AlphaTest_Unlit = (Resources.Load("Units/_Materials/matChaHeadgear_AlphaTest_Unlit") as Material).shader;

            Client.shaChaWeapon_AlphaBlend = (Resources.Load("Units/_Materials/matChaWeapon_AlphaBlend") as Material).shader;
            Client.shaChaWeapon_AlphaTest = (Resources.Load("Units/_Materials/matChaWeapon_AlphaTest") as Material).shader;
            Client.shaChaWeapon_AlphaTest_Unlit = (Resources.Load("Units/_Materials/matChaWeapon_AlphaTest_Unlit") as Material).shader;

            Client.shaMonster_AlphaBlend = (Resources.Load("Units/_Materials/matMonster_AlphaBlend") as Material).shader;
            Client.shaMonster_AlphaTest = (Resources.Load("Units/_Materials/matMonster_AlphaTest") as Material).shader;
            Client.shaMonster_Soliqua_AlphaBlend = (Resources.Load("Units/_Materials/matMonster_Soliqua_AlphaBlend") as Material).shader;
            Client.shaMonster_Soliqua_AlphaTest = (Resources.Load("Units/_Materials/matMonster_Soliqua_AlphaTest") as Material).shader;

            Client.shaMonsterCore_AlphaBlend = (Resources.Load("Units/_Materials/matMonsterCore_AlphaBlend") as Material).shader;
            // The field named Opaque takes its shader from the matMonsterCore_AlphaTest material
            // asset.
            Client.shaMonsterCore_Opaque = (Resources.Load("Units/_Materials/matMonsterCore_AlphaTest") as Material).shader;

            Client.shaNPC_AlphaBlend = (Resources.Load("Units/_Materials/matNPC_AlphaBlend") as Material).shader;
            Client.shaNPC_AlphaTest = (Resources.Load("Units/_Materials/matNPC_AlphaTest") as Material).shader;

            Client.shaProp_AlphaBlend = (Resources.Load("Props/_Materials/matProp_AlphaBlend") as Material).shader;
            Client.shaProp_AlphaTest = (Resources.Load("Props/_Materials/matProp_AlphaTest") as Material).shader;
            Client.shaProp_Opaque = (Resources.Load("Props/_Materials/matProp_Opaque") as Material).shader;

            Client.shaProp_Specular_AlphaBlend = (Resources.Load("Props/_Materials/matProp_Specular_AlphaBlend") as Material).shader;
            Client.shaProp_Specular_AlphaTest = (Resources.Load("Props/_Materials/matProp_Specular_AlphaTest") as Material).shader;
            Client.shaProp_Specular_Opaque = (Resources.Load("Props/_Materials/matProp_Specular_Opaque") as Material).shader;

            // Each id is derived from the property name, so the same name always yields the same
            // int for any shader that declares that property.
            Client.shaPropId_MainTex = Shader.PropertyToID("_MainTex");
            Client.shaPropId_EmoTex = Shader.PropertyToID("_EmoTex");
            Client.shaPropId_MaskTex = Shader.PropertyToID("_MaskTex");
            Client.shaPropId_MovTex = Shader.PropertyToID("_MovTex");
            Client.shaPropId_ChestTex = Shader.PropertyToID("_ChestTex");
            Client.shaPropId_HairTex = Shader.PropertyToID("_HairTex");
            Client.shaPropId_SubTex = Shader.PropertyToID("_SubTex");
            Client.shaPropId_Flip = Shader.PropertyToID("_Flip");
            Client.shaPropId_Scale = Shader.PropertyToID("_Scale");
            Client.shaPropId_BarColor = Shader.PropertyToID("_BarColor");
            Client.shaPropId_Hurt = Shader.PropertyToID("_Hurt");
            Client.shaPropId_Cooldown = Shader.PropertyToID("_Cooldown");
            Client.shaPropId_Blend = Shader.PropertyToID("_Blend");
            Client.shaPropId_NumFactor1 = Shader.PropertyToID("_NumFactor1");
            Client.shaPropId_NumFactor2 = Shader.PropertyToID("_NumFactor2");
            Client.shaPropId_NumFactor3 = Shader.PropertyToID("_NumFactor3");
            Client.shaPropId_NumFactor4 = Shader.PropertyToID("_NumFactor4");
            Client.shaPropId_NumFactor5 = Shader.PropertyToID("_NumFactor5");
            Client.shaPropId_NumFactor6 = Shader.PropertyToID("_NumFactor6");
            Client.shaPropId_NumFactor7 = Shader.PropertyToID("_NumFactor7");
            Client.shaPropId_NumFactor8 = Shader.PropertyToID("_NumFactor8");
            Client.shaPropId_NumFactor9 = Shader.PropertyToID("_NumFactor9");
            // Reversed mapping: for example, shaPropId_NumFactorDamage[0] equals
            // shaPropId_NumFactor6, and shaPropId_NumFactorDamage[5] equals shaPropId_NumFactor1.
            Client.shaPropId_NumFactorDamage = new int[6];
            Client.shaPropId_NumFactorDamage[0] = Shader.PropertyToID("_NumFactor6");
            Client.shaPropId_NumFactorDamage[1] = Shader.PropertyToID("_NumFactor5");
            Client.shaPropId_NumFactorDamage[2] = Shader.PropertyToID("_NumFactor4");
            Client.shaPropId_NumFactorDamage[3] = Shader.PropertyToID("_NumFactor3");
            Client.shaPropId_NumFactorDamage[4] = Shader.PropertyToID("_NumFactor2");
            Client.shaPropId_NumFactorDamage[5] = Shader.PropertyToID("_NumFactor1");
            Client.shaPropId_MskTog = Shader.PropertyToID("_MskTog");
            Client.shaPropId_Space = Shader.PropertyToID("_Space");
            Client.shaPropId_Emis = Shader.PropertyToID("_Emis");
            Client.shaPropId_Pow = Shader.PropertyToID("_Pow");
            Client.shaPropId_SubPow = Shader.PropertyToID("_SubPow");
            Client.shaPropId_Ofs = Shader.PropertyToID("_Ofs");
            Client.shaPropId_Anim = Shader.PropertyToID("_Anim");
            Client.shaPropId_Damage = Shader.PropertyToID("_Damage");
            Client.shaPropId_Size = Shader.PropertyToID("_Size");
            Client.shaPropId_Move = Shader.PropertyToID("_Move");
            Client.shaPropId_Aura = Shader.PropertyToID("_Aura");
            Client.shaPropId_Hover = Shader.PropertyToID("_Hover");
            Client.shaPropId_Fade = Shader.PropertyToID("_Fade");
            Client.shaPropId_Offset = Shader.PropertyToID("_Offset");
            Client.shaPropId_AccumOrig = Shader.PropertyToID("_AccumOrig");
            Client.shaPropId_StretchWidth = Shader.PropertyToID("_StretchWidth");
            Client.shaPropId_Threshold = Shader.PropertyToID("_Threshold");
            Client.shaPropId_Intensity = Shader.PropertyToID("_Intensity");
            Client.shaPropId_UseSrcAlphaAsMask = Shader.PropertyToID("_UseSrcAlphaAsMask");
            Client.shaPropId_VignetteIntensity = Shader.PropertyToID("_VignetteIntensity");
            Client.shaPropId_SkillAlpha = Shader.PropertyToID("_SkillAlpha");
            Client.shaPropId_Gray = Shader.PropertyToID("_Gray");
            Client.shaPropId_GlowCol = Shader.PropertyToID("_GlowCol");
            Client.shaPropId_GlowPow = Shader.PropertyToID("_GlowPow");

            Client.initialLocalization();

            // Loaded last, just before the flag is set.
            Client.dataMonLocation = Resources.Load("LocalData/Monster/BlasterLocationData") as dbBlasterLocation;

            Client.initialized = true;
        }
    }

    public static void initialLocalization()
    {
    }

    /// <summary>
    /// Reads the word filter document and keeps the inner text of every acc/accw element as the
    /// account filter. The editor reads plain XML from WordFilter_&lt;authorizeKey&gt;.xml. Builds
    /// read WordFilter.bbd and decrypt it with localkey first. It reads the same file as
    /// loadWordFilter_Chat and differs only in the element path.
    /// </summary>
    public static void loadWordFilter_Account()
    {
        string readFilePath;

        if (UnityEngine.Application.isEditor == true)
        {
            readFilePath = Application.dataPath + "/LocalData/Filter/WordFilter_" + Client.authorizeKey + ".xml";
        }
        else
        {
            readFilePath = Application.dataPath + "/LocalData/Filter/WordFilter.bbd";
        }

        // The whole file is read as UTF-8. A missing file makes StreamReader throw, and
        // wordFilter_Account keeps its old value.
        StreamReader fileReader = new StreamReader(readFilePath, Encoding.UTF8);
        string raw = fileReader.ReadToEnd();
        fileReader.Close();

        XmlDocument xmlData = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities named in the
        // document.
        xmlData.XmlResolver = null;

        xmlData.LoadXml(Application.isEditor ? raw : Encryption.Decrypt(raw, Client.localkey));
        XmlElement root = xmlData.DocumentElement;

        XmlAttributeCollection xmlAttCol = root.Attributes;

        // The first attribute on the root must equal authorizeKey. In the editor a mismatch only
        // logs and the words still load. Outside the editor Application.Quit is requested, but
        // this method still runs to the end during this call.
        if (xmlAttCol[0].Value != Client.authorizeKey)
        {
            Debug.LogError("Authorize Key Fault");
            if (!UnityEngine.Application.isEditor)
                Application.Quit();
        }

        // The path is relative to the root: acc children of the root, then their accw children. If
        // none match, the filter becomes an empty array.
        XmlNodeList xmlNl = root.SelectNodes("acc/accw");
        List<string> temp = new List<string>();

        for (int i = 0; i < xmlNl.Count; i++)
        {
            temp.Add(xmlNl[i].InnerText);
        }

        // Replaces the array wholesale, so words from an earlier load are dropped rather than
        // merged.
        wordFilter_Account = temp.ToArray();
    }

    /// <summary>
    /// Leaves an empty array rather than null, so chkWordFilter_Account returns false for any input
    /// instead of throwing.
    /// </summary>
    public static void clearWordFilter_Account()
    {
        Client.wordFilter_Account = null;
        Client.wordFilter_Account = new string[0];
    }

    /// <summary>
    /// Returns true on the first filter word found anywhere inside rawString, using the ordinal,
    /// case-sensitive string.Contains. For example, the word "abc" matches "xxabcx" but not
    /// "xxABCx". A null rawString throws when there is at least one filter word.
    /// </summary>
    public static bool chkWordFilter_Account(string rawString)
    {
        for (int i = 0; i < Client.wordFilter_Account.Length; i++)
        {
            if (rawString.Contains(Client.wordFilter_Account[i]))
                return true;
        }
        return false;
    }

	/// <summary>
	/// Same steps as loadWordFilter_Account on the same file, but it collects chat/chatw elements
	/// into wordFilter_Chat. initialize calls this one.
	/// </summary>
	public static void loadWordFilter_Chat()
    {
        string readFilePath;

        if (UnityEngine.Application.isEditor == true)
        {
            readFilePath = Application.dataPath + "/LocalData/Filter/WordFilter_" + Client.authorizeKey + ".xml";
        }
        else
        {
            readFilePath = Application.dataPath + "/LocalData/Filter/WordFilter.bbd";
        }

        StreamReader fileReader = new StreamReader(readFilePath, System.Text.Encoding.UTF8);
        string raw = fileReader.ReadToEnd();
        fileReader.Close();

        XmlDocument xmlData = new XmlDocument();
        xmlData.XmlResolver = null;

        // Editor builds parse the raw text. Player builds decrypt first with localkey, so a wrong
        // key surfaces as a LoadXml parse exception.
        xmlData.LoadXml(Application.isEditor ? raw : Encryption.Decrypt(raw, Client.localkey));
        XmlElement root = xmlData.DocumentElement;

        XmlAttributeCollection xmlAttCol = root.Attributes;

        if (xmlAttCol[0].Value != Client.authorizeKey)
        {
            Debug.LogError("Authorize Key Fault");
            if (!UnityEngine.Application.isEditor)
                Application.Quit();
        }

        XmlNodeList xmlNl = root.SelectNodes("chat/chatw");
        List<string> temp = new List<string>();

        for (int i = 0; i < xmlNl.Count; i++)
        {
            temp.Add(xmlNl[i].InnerText);
        }


        wordFilter_Chat = temp.ToArray();
    }

    /// <summary>
    /// Does nothing for types.None or for a type already cached. Otherwise it loads the localize
    /// table for the type's person and stores its class&lt;NNNN&gt;_name entry. For example, type
    /// 1203 reads key "class1203_name". If getCharacterLocalizeData returns null, the indexing
    /// throws and nothing is cached.
    /// </summary>
    public static void updateCharacter_LocalizeClassName(DataBaseCharacter.types newChaType)
    {
        if (newChaType == DataBaseCharacter.types.None)
            return;

        if (Client.dataCharacter_LocalizeClassName.ContainsKey((int)newChaType) == false)
        {
            Hashtable jsonRoot = Client.getCharacterLocalizeData(DataBaseCharacter.getPersonByType(newChaType));
            Client.dataCharacter_LocalizeClassName.Add((int)newChaType, jsonRoot["class" + string.Format("{0:0000}", (int)newChaType) + "_name"].ToString());
        }
    }

    /// <summary>
    /// Fills the cache if needed, then indexes it. For types.None nothing is added, so the lookup
    /// only succeeds if that key is already present.
    /// </summary>
    public static string getCharacter_LocalizeClassName(DataBaseCharacter.types newChaType)
    {
        updateCharacter_LocalizeClassName(newChaType);
        return Client.dataCharacter_LocalizeClassName[(int)newChaType];
    }

    /// <summary>
    /// Re-reads every cached key from the current language's files into a separate dictionary, then
    /// swaps it in. Writing into the dictionary being enumerated would throw, so the new one is
    /// built aside. Only keys cached before the call are reloaded.
    /// </summary>
    public static void reloadCharacter_LocalizeClassName()
    {
        Dictionary<int, string> newDict = new Dictionary<int, string>();
        foreach (KeyValuePair<int, string> kv in Client.dataCharacter_LocalizeClassName)
        {
            Hashtable jsonRoot = Client.getCharacterLocalizeData(DataBaseCharacter.getPersonByType((DataBaseCharacter.types)kv.Key));
            newDict.Add(kv.Key, jsonRoot["class" + string.Format("{0:0000}", kv.Key) + "_name"].ToString());
        }
        Client.dataCharacter_LocalizeClassName = new Dictionary<int, string>(newDict);
    }

    /// <summary>
    /// Adds the "name" entry of the monster's localize record the first time an id is seen. Later
    /// calls never re-read the file until reloadMonster_LocalizeName runs.
    /// </summary>
    public static void updateMonster_LocalizeName(int monsterId)
    {
        if (Client.dataMonster_LocalizeName.ContainsKey(monsterId) == false)
        {
            Hashtable jsonRoot = Client.getMonsterLocalizeData(monsterId);
            Client.dataMonster_LocalizeName.Add(monsterId, jsonRoot["name"].ToString());
        }
    }

    /// <summary>
    /// Same rebuild-then-swap as the character reload, for every monster id already cached.
    /// </summary>
    public static void reloadMonster_LocalizeName()
    {
        Dictionary<int, string> newDict = new Dictionary<int, string>();
        foreach (KeyValuePair<int, string> kv in Client.dataMonster_LocalizeName)
        {
            Hashtable jsonRoot = Client.getMonsterLocalizeData(kv.Key);
            newDict.Add(kv.Key, jsonRoot["name"].ToString());
        }
        Client.dataMonster_LocalizeName = new Dictionary<int, string>(newDict);
    }

    /// <summary>
    /// Each dictionary is cleared and then replaced with a new one. Any reference taken earlier to
    /// the old dictionary therefore now sees it empty.
    /// </summary>
    public static void clearUnitData()
    {
        Client.dataCharacter.Clear();
        Client.dataCharacter = new Dictionary<int, DataBaseCharacter>();
        Client.dataCharacter_LocalizeClassName.Clear();
        Client.dataCharacter_LocalizeClassName = new Dictionary<int, string>();
        Client.dataMonster_LocalizeName.Clear();
        Client.dataMonster_LocalizeName = new Dictionary<int, string>();
        Client.dataNPC_LocalizeName.Clear();
        Client.dataNPC_LocalizeName = new Dictionary<int, string>();
    }

    /// <summary>
    /// Caches the NPC's localized name on first use. Id 0 stores the current Player.Name via
    /// getNPCLocalizeData.
    /// </summary>
    public static void updateNPC_LocalizeName(int npcId)
    {
        if (Client.dataNPC_LocalizeName.ContainsKey(npcId) == false)
        {
            Hashtable jsonRoot = Client.getNPCLocalizeData(npcId);
            Client.dataNPC_LocalizeName.Add(npcId, jsonRoot["name"].ToString());
        }
    }

    /// <summary>
    /// Rebuilds every cached NPC name in the current language. Entry 0 picks up Player.Name as it
    /// is at reload time.
    /// </summary>
    public static void reloadNPC_LocalizeName()
    {
        Dictionary<int, string> newDict = new Dictionary<int, string>();
        foreach (KeyValuePair<int, string> kv in Client.dataNPC_LocalizeName)
        {
            Hashtable jsonRoot = Client.getNPCLocalizeData(kv.Key);
            newDict.Add(kv.Key, jsonRoot["name"].ToString());
        }
        Client.dataNPC_LocalizeName = new Dictionary<int, string>(newDict);
    }

    /// <summary>
    /// value/255 is passed to MathX.Lerp with ends -1 and 1. A value of 0 passes 0 and a value of
    /// 255 passes 1.
    /// </summary>
    public static void recWeatherMoonType(int value)
    {
        Client.weatherMoonType = MathX.Lerp(-1f, 1f, (float)value / 255f);
    }

    /// <summary>
    /// Maps a 0..255 value to 0..1: 0 gives 0, 128 gives about 0.502, and 255 gives 1. There is no
    /// clamp, so larger inputs give values above 1. The five setters below work the same way.
    /// </summary>
    public static void recWeatherCloudOpacity(int value)
    {
        Client.weatherCloudOpacity = (float)value / 255f;
    }

    public static void recWeatherCloudDirection(int value)
    {
        Client.weatherCloudDirection = (float)value / 255f;
    }

    public static void recWeatherCloudSpeed(int value)
    {
        Client.weatherCloudSpeed = (float)value / 255f;
    }

    public static void recWeatherCloudDensity(int value)
    {
        Client.weatherCloudDensity = (float)value / 255f;
    }

    public static void recWeatherRainDensity(int value)
    {
        Client.weatherRainDensity = (float)value / 255f;
    }

    public static void recWeatherSnowDensity(int value)
    {
        Client.weatherSnowDensity = (float)value / 255f;
    }

    /// <summary>
    /// Restores the minimap scale rate to the readonly two-thirds default.
    /// </summary>
    public static void resetViewScale()
    {
        Client.mapOptionMinimapScaleRate = Client.mapOptionScale_Default;
    }

    /// <summary>
    /// Returns the parsed HUD text table for the current language. It reloads only when the
    /// language differs from the one the cache was read for, or when the cache is null. Because the
    /// cache starts null, the first call always reads the file. There is no English fallback here.
    /// </summary>
    public static Hashtable getLocalizeGUIHUDData()
    {
        if (Client.language != getLocalizeGUIHUDData_Type || getLocalizeGUIHUDData_Temp == null)
        {
            string readFilePath = Application.dataPath + "/LocalData/GUI/Localize/Localize_GUIHUD_" + Client.language.ToString() + ".local";
            getLocalizeGUIHUDData_Temp = JSONStream.loadFile(readFilePath);
            getLocalizeGUIHUDData_Type = Client.language;
        }

        return getLocalizeGUIHUDData_Temp;
    }
    /// <summary>
    /// Language the cached HUD table was read for. Together with the null check it decides when to
    /// reload.
    /// </summary>
    static Languages getLocalizeGUIHUDData_Type = Languages.English;
    static Hashtable getLocalizeGUIHUDData_Temp = null;

    /// <summary>
    /// Same cache-and-reload scheme as getLocalizeGUIHUDData, for the window text table in
    /// Localize_GUIWin_&lt;language&gt;.local.
    /// </summary>
    public static Hashtable getLocalizeGUIWinData()
    {
        if (Client.language != getLocalizeGUIWinData_Type || getLocalizeGUIWinData_Temp == null)
        {
            string readFilePath = Application.dataPath + "/LocalData/GUI/Localize/Localize_GUIWin_" + Client.language.ToString() + ".local";
            getLocalizeGUIWinData_Temp = JSONStream.loadFile(readFilePath);
            getLocalizeGUIWinData_Type = Client.language;
        }

        return getLocalizeGUIWinData_Temp;
    }
    static Languages getLocalizeGUIWinData_Type = Languages.English;
    static Hashtable getLocalizeGUIWinData_Temp = null;

    /// <summary>
    /// Loads Localize/&lt;lang&gt;/&lt;path&gt;_&lt;lang&gt; from Resources. For example, path
    /// "GUI/Logo" in Thai gives Localize/Thai/GUI/Logo_Thai. If that is absent and the language is
    /// not English, it tries Localize/English/GUI/Logo_English. If nothing is found, it logs case 3
    /// and returns null.
    /// </summary>
    public static UnityEngine.Object getResourceByLocalize(string path)
    {
        string readResPath = "Localize/" + Client.language.ToString() + "/" + path + "_" + Client.language.ToString();
        Object resource = Resources.Load(readResPath);
        if (resource != null)
            return resource;

        if (Client.language != Languages.English)
        {
            readResPath = "Localize/English/" + path + "_English";
            resource = Resources.Load(readResPath);
            if (resource != null) return resource;
            Client.errorReport(3, "Not found localize resource from path " + readResPath, true);
            return null;
        }
        else
        {
            Client.errorReport(3, "Not found localize resource from path " + readResPath, true);
            return null;
        }
    }

    /// <summary>
    /// Picks the current-language level file, falls back to the English file, and otherwise logs
    /// case 15 and returns null. The record key is the id padded to six digits, so level 42 is
    /// looked up as "000042".
    /// </summary>
    public static Hashtable getLevelLocalizeData(int levelId)
    {
        string readFilePath = Application.dataPath + "/LocalData/Level/Localize/Localize_Level_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath) == true)
        {
            return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:000000}", levelId), LocalizeSerializer.DecodeMethods.Object1Level);
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Level/Localize/Localize_Level_English.local";

            if (File.Exists(readFilePath) == true)
            {
                return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:000000}", levelId), LocalizeSerializer.DecodeMethods.Object1Level);
            }
            else
            {
                Client.errorReport(15, "Not found level localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(15, "Not found level localize data.", true);
            return null;
        }
    }

    /// <summary>
    /// Reads the "desc_abnormal" section of the item description file and returns the entry for the
    /// three-digit id; id 7 reads "007". A missing entry gives null through the as-cast. A file
    /// without that section throws on the indexing.
    /// </summary>
    public static Hashtable getAbnormalLocalizeData(int abnormalId)
    {
        string readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_ItemDesc_" + Client.language.ToString() + ".local";
        if (File.Exists(readFilePath) == true)
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
            Hashtable localData = (jsonRoot["desc_abnormal"] as Hashtable)[string.Format("{0:000}", abnormalId)] as Hashtable;
            return localData;
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_ItemDesc_English.local";
            if (File.Exists(readFilePath) == true)
            {
                Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
                Hashtable localData = (jsonRoot["desc_abnormal"] as Hashtable)[string.Format("{0:000}", abnormalId)] as Hashtable;
                return localData;
            }
            else
            {
                Client.errorReport(21, "Not found abnormal state localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(21, "Not found abnormal state localize data.", true);
            return null;
        }
    }

    /// <summary>
    /// Tries the icon for the exact hair colour, for example type 1203 with colour 5 gives
    /// texIcon_Char1203_05. If the bundle loader returns null, it falls back to the colour-00 icon
    /// of the same type.
    /// </summary>
    public static Texture2D getChaIcon(DataBaseCharacter.types chaType, int hairColorId)
    {
        string texFileName = "texIcon_Char" + string.Format("{0:0000}", (int)chaType) + "_" + string.Format("{0:00}", hairColorId);
        Texture2D iconTex = AssetBundleLoader.LoadBundle<Texture2D>(
            "bb_ui_ico.unity3d",
            texFileName,
            "Assets/Bundles/GUI/Icons/Characters/" + texFileName + ".png"
        ) as Texture2D;

        if (iconTex == null)
        {
            texFileName = "texIcon_Char" + string.Format("{0:0000}", (int)chaType) + "_00";

            return AssetBundleLoader.LoadBundle<Texture2D>(
                "bb_ui_ico.unity3d",
                texFileName,
                "Assets/Bundles/GUI/Icons/Characters/" + texFileName + ".png"
            ) as Texture2D;
        }
        else
        {
            return iconTex;
        }
    }

    /// <summary>
    /// Same fallback as getChaIcon, for the .tga class image under Icons/Class.
    /// </summary>
    public static Texture2D getChaClassImage(DataBaseCharacter.types chaType, int hairColorId)
    {
        string texFileName = "texIcon_Class" + string.Format("{0:0000}", (int)chaType) + "_" + string.Format("{0:00}", hairColorId);
        Texture2D iconTex = AssetBundleLoader.LoadBundle<Texture2D>(
            "bb_ui_ico.unity3d",
            texFileName,
            "Assets/Bundles/GUI/Icons/Class/" + texFileName + ".tga"
        ) as Texture2D;

        if (iconTex == null)
        {
            texFileName = "texIcon_Class" + string.Format("{0:0000}", (int)chaType) + "_00";

            return AssetBundleLoader.LoadBundle<Texture2D>(
                "bb_ui_ico.unity3d",
                texFileName,
                "Assets/Bundles/GUI/Icons/Class/" + texFileName + ".tga"
            ) as Texture2D;
        }
        else
        {
            return iconTex;
        }
    }

    /// <summary>
    /// Builds a new material copied from the shared class-avatar material on every call, so each
    /// caller owns its own copy. It sets _UV, the per-type hair mask, and then the main texture,
    /// sub texture and blend weights chosen by hairColorId.
    /// </summary>
    public static Material getChaClassMaterial(DataBaseCharacter.types chaType, int hairColorId, Vector4 uvOffset)
    {
        Material classImgMaterial = new Material((Resources.Load("GUI/Materials/Shared/matGUIShared_ClassAvatar") as Material));
        classImgMaterial.SetVector("_UV", uvOffset);

        // Mask
        string texMskFileName = "texIcon_Class" + string.Format("{0:0000}", (int)chaType) + "_HairMsk";
        Texture2D iconMskTex = AssetBundleLoader.LoadBundle<Texture2D>(
            "bb_ui_ico.unity3d",
            texMskFileName,
            "Assets/Bundles/GUI/Icons/Class/" + texMskFileName + ".tga"
        ) as Texture2D;
        classImgMaterial.SetTexture("_MskTex", iconMskTex);

        // Ids 0 to 20 each have their own texture: the main texture is that colour, there is no
        // sub texture, and the blend vector is zero.
        if (hairColorId < 21) // Single Color
        {
            // MainTex
            string texFileName = "texIcon_Class" + string.Format("{0:0000}", (int)chaType) + "_" + string.Format("{0:00}", hairColorId);
            Texture2D iconTex = AssetBundleLoader.LoadBundle<Texture2D>(
                "bb_ui_ico.unity3d",
                texFileName,
                "Assets/Bundles/GUI/Icons/Class/" + texFileName + ".tga"
            ) as Texture2D;

            classImgMaterial.SetTexture(Client.shaPropId_MainTex, iconTex);

            // SubTex
            classImgMaterial.SetTexture("_SubTex", null);

            // Blend
            classImgMaterial.SetVector("_Blend", Vector4.zero);
        }
        else // 2 Collors
        {
            // Ids from 21 upward come in groups of three that share one main texture: 21 to 23 use
            // 03, 24 to 26 use 05, and 27 to 29 use 07. For example, id 24 gives 24-21=3, then
            // (3-0)/3=1, then 1*2+3=5.
            int colorStep = hairColorId - 21;
            colorStep = ((colorStep - colorStep % 3) / 3) * 2 + 3; // Step 3, 5, 7, 9, ...

            // MainTex
            string texFileName = "texIcon_Class" + string.Format("{0:0000}", (int)chaType) + "_" + string.Format("{0:00}", colorStep);
            Texture2D iconTex = AssetBundleLoader.LoadBundle<Texture2D>(
                "bb_ui_ico.unity3d",
                texFileName,
                "Assets/Bundles/GUI/Icons/Class/" + texFileName + ".tga"
            ) as Texture2D;

            classImgMaterial.SetTexture(Client.shaPropId_MainTex, iconTex);

            // The position within the group selects the blend channel. For example, 21 gives
            // (21-20)%3=1 (x), 22 gives 2 (y), and 23 gives 0 (z).
            switch ((hairColorId - 20) % 3)
            {
                // First of the group: sub texture colour 00 with blend x set to 1.
                case 1:
                    // SubTex
                    string texSubFileName = "texIcon_Class" + string.Format("{0:0000}", (int)chaType) + "_" + string.Format("{0:00}", 0);
                    Texture2D iconSubTex = AssetBundleLoader.LoadBundle<Texture2D>(
                        "bb_ui_ico.unity3d",
                        texSubFileName,
                        "Assets/Bundles/GUI/Icons/Class/" + texSubFileName + ".tga"
                    ) as Texture2D;

                    classImgMaterial.SetTexture("_SubTex", iconSubTex);

                    // Blend
                    classImgMaterial.SetVector("_Blend", new Vector4(1f, 0f, 0f, 0f));
                    break;

                // Second of the group: no sub texture, with blend y set to 1.
                case 2:
                    // SubTex
                    classImgMaterial.SetTexture("_SubTex", null);

                    // Blend
                    classImgMaterial.SetVector("_Blend", new Vector4(0f, 1f, 0f, 0f));
                    break;

                // Third of the group: sub texture colour 01 with blend z set to 1.
                case 0:
                    // SubTex
                    string texSubFileName2 = "texIcon_Class" + string.Format("{0:0000}", (int)chaType) + "_" + string.Format("{0:00}", 1);
                    Texture2D iconSubTex2 = AssetBundleLoader.LoadBundle<Texture2D>(
                        "bb_ui_ico.unity3d",
                        texSubFileName2,
                        "Assets/Bundles/GUI/Icons/Class/" + texSubFileName2 + ".tga"
                    ) as Texture2D;

                    classImgMaterial.SetTexture("_SubTex", iconSubTex2);

                    // Blend
                    classImgMaterial.SetVector("_Blend", new Vector4(0f, 0f, 1f, 0f));
                    break;
            }
        }

        return classImgMaterial;
    }

    /// <summary>
    /// Returns the table for one person from the character localize file. The key is the person's
    /// number padded to two digits, so person 3 reads "03". It uses the same language, then
    /// English, then error 32 chain as the other lookups.
    /// </summary>
    public static Hashtable getCharacterLocalizeData(DataBaseCharacter.persons person)
    {
        string readFilePath = Application.dataPath + "/LocalData/Character/Localize/Localize_Cha_" + Client.language.ToString() + ".local";
        if (File.Exists(readFilePath) == true)
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
            return jsonRoot[string.Format("{0:00}", (int)person)] as Hashtable;
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Character/Localize/Localize_Cha_English.localize";

            if (File.Exists(readFilePath) == true)
            {
                Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
                return jsonRoot[string.Format("{0:00}", (int)person)] as Hashtable;
            }
            else
            {
                Client.errorReport(32, "Not found character localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(32, "Not found character localize data.", true);
            return null;
        }
    }

    /// <summary>
    /// สำหรับ UI Button เพื่อ Card ให้โชว์ชื่อ Class
    /// </summary>
    public static string getCharacterClassName(int classId)
    {
        // The first two digits of the four-digit class id pick the person table, and the full id
        // picks the name. For example, class 1203 reads table "12" and then key "class1203_name".
        string readFilePath = Application.dataPath + "/LocalData/Character/Localize/Localize_Cha_" + Client.language.ToString() + ".local";
        if (File.Exists(readFilePath) == true)
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
            Hashtable tmp = jsonRoot[string.Format("{0:0000}", classId).Substring(0, 2)] as Hashtable;
            return tmp["class" + string.Format("{0:0000}", classId) + "_name"].ToString();
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Character/Localize/Localize_Cha_English.localize";

            if (File.Exists(readFilePath) == true)
            {
                Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
                Hashtable tmp = jsonRoot[string.Format("{0:0000}", classId).Substring(0, 2)] as Hashtable;
                return tmp["class" + string.Format("{0:0000}", classId) + "_name"].ToString();
            }
            else
            {
                Client.errorReport(32, "Not found character localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(32, "Not found character localize data.", true);
            return null;
        }
    }

    /// <summary>
    /// Reads Data_ChaAct&lt;NNNN&gt;.bbd as JSON, passing true as loadFile's second argument
    /// outside the editor, as the other .bbd readers here do. A missing file logs case 33 and
    /// returns null.
    /// </summary>
    public static Hashtable getCharacterActionDataFile(int characterType)
    {
        string readPath = Application.dataPath + "/LocalData/Character/Data/Data_ChaAct" + string.Format("{0:0000}", characterType) + ".bbd";

        if (File.Exists(readPath) == true)
        {
            return JSONStream.loadFile(readPath, !UnityEngine.Application.isEditor);
        }
        else
        {
            Client.errorReport(33, "Not found action data for class " + string.Format("{0:0000}", characterType), true);
            return null;
        }
    }

    /// <summary>
    /// Loads the dbAction&lt;NNNN&gt; asset from Resources. A missing asset, or one of another
    /// type, logs case 33 and returns null.
    /// </summary>
    public static dbActionParametric getCharacterActionData(int characterType)
    {
        dbActionParametric actionData = Resources.Load("LocalData/Actions/dbAction" + string.Format("{0:0000}", characterType)) as dbActionParametric;

        if (actionData != null)
        {
            return actionData;
        }

        Client.errorReport(33, "Not found action data for class " + string.Format("{0:0000}", characterType), true);
        return null;
    }

    /// <summary>
    /// Skill localize record keyed by the six-digit id, with the usual English fallback and error
    /// 34.
    /// </summary>
    public static Hashtable getSkillLocalizeData(int skillId)
    {
        string readFilePath = Application.dataPath + "/LocalData/Skill/Localize/Localize_Skill_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath) == true)
        {
            return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:000000}", skillId), LocalizeSerializer.DecodeMethods.Object1Level);
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Skill/Localize/Localize_Skill_English.local";

            if (File.Exists(readFilePath) == true)
            {
                return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:000000}", skillId), LocalizeSerializer.DecodeMethods.Object1Level);
            }
            else
            {
                Client.errorReport(34, "Not found character skill localize data", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(34, "Not found character skill localize data", true);
            return null;
        }
    }

    /// <summary>
    /// Title 0 yields an empty string, and every other id yields the fixed text "Untitle".
    /// </summary>
    public static string getLocalizeCharacterTitle(int titleId)
    {
        if (titleId == 0)
            return string.Empty;

        return "Untitle";
    }

    //	Monster ---------------------------------
    public static string getPathMonTemplate(int monsterId)
    {
        // The first three digits of the six-digit id choose the folder. For example, monster
        // 123456 gives Units/Monsters/123/Prefabs/objMon123456, and ids below 1000 land in folder
        // 000.
        string monId = string.Format("{0:000000}", monsterId);
        return "Units/Monsters/" + monId.Substring(0, 3) + "/Prefabs/objMon" + monId;
    }

    /// <summary>
    /// Monster localize record keyed by the six-digit id, with the usual English fallback and error
    /// 40.
    /// </summary>
    public static Hashtable getMonsterLocalizeData(int monsterId)
    {
        string readFilePath = Application.dataPath + "/LocalData/Monster/Localize/Localize_Monster_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath) == true)
        {
            return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:000000}", monsterId), LocalizeSerializer.DecodeMethods.Object1Level);
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Monster/Localize/Localize_Monster_English.local";

            if (File.Exists(readFilePath) == true)
            {
                return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:000000}", monsterId), LocalizeSerializer.DecodeMethods.Object1Level);
            }
            else
            {
                Client.errorReport(40, "Not found monster localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(40, "Not found monster localize data.", true);
            return null;
        }

    }

    public static string getPathMonSkill(int monsterId, string skillKey)
    {
        // Builds a Resources path for a monster skill effect. For example, monster 42 with key
        // "atk" gives Efx/Skill/Monster/000042/objEfx_Mon000042_atk.
        return "Efx/Skill/Monster/" + string.Format("{0:000000}", monsterId) + "/objEfx_Mon" + string.Format("{0:000000}", monsterId) + "_" + skillKey;
    }

    public static Material getMonMaterial(int monsterID)
    {
        // Loads matMon<NNNNNN>_Main from the monster material bundle. The third argument is the
        // asset's project path, built from the same name.
        return AssetBundleLoader.LoadBundle<Material>(
            "bb_mon_mat.unity3d",
            "matMon" + string.Format("{0:000000}", monsterID) + "_Main",
            "Assets/Bundles/Monsters/Materials/matMon" + string.Format("{0:000000}", monsterID) + "_Main.mat"
        ) as Material;
    }

    //	NPC --------------------------------------

    /// <summary>
    /// NPCBaseId Or NPCId ก็ได้
    /// </summary>
    public static GameObject getNPCTemplate(int npcBaseId)
    {
        // The prefab name pads the id to five digits, so 123 becomes objNPC00123.
        string npcFileName = "objNPC" + string.Format("{0:00000}", npcBaseId);
        return AssetBundleLoader.LoadBundle<GameObject>(
            "bb_npc.unity3d",
            npcFileName,
            "Assets/Bundles/NPCs/Prefabs/" + npcFileName + ".prefab"
        ) as GameObject;
    }

    /// <summary>
    /// NPCBaseId Or NPCId ก็ได้
    /// </summary>
    public static Hashtable getNPCData(int npcBaseId)
    {
        // One data file holds 1000 ids. For example, NPC 12345 is read from Data_NPC12000.bbd
        // under key "npc12345". A missing file logs case 50 and returns null.
        string jsonFileName = string.Format("{0:00000}", npcBaseId - (npcBaseId % 1000));
        string readFilePath = Application.dataPath + "/LocalData/NPC/Data/Data_NPC" + jsonFileName + ".bbd";

        if (File.Exists(readFilePath))
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath, !UnityEngine.Application.isEditor);
            return jsonRoot["npc" + string.Format("{0:00000}", npcBaseId)] as Hashtable;
        }
        else
        {
            Client.errorReport(50, "Not found NPC data " + string.Format("{0:00000}", npcBaseId), true);
            return null;
        }
    }

    /// <summary>
    /// Id 0 is answered with a one-entry table holding Player.Name under "name" and reads no file.
    /// Other ids use the five-digit key with the usual English fallback and error 51.
    /// </summary>
    public static Hashtable getNPCLocalizeData(int npcUniqueId)
    {
        if (npcUniqueId == 0)
            return new Hashtable { { "name", Player.Name } };

        string readFilePath = Application.dataPath + "/LocalData/NPC/Localize/Localize_NPC_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath))
        {
            return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:00000}", npcUniqueId), LocalizeSerializer.DecodeMethods.Object1Level);
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/NPC/Localize/Localize_NPC_English.local";

            if (File.Exists(readFilePath))
            {
                return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:00000}", npcUniqueId), LocalizeSerializer.DecodeMethods.Object1Level);
            }
            else
            {
                Client.errorReport(51, "Not found NPC localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(51, "Not found NPC localize data.", true);
            return null;
        }
    }

    // Item
    public static Hashtable getItemLocalizeData(int itemId)
    {
        // The first digit of the six-digit id picks the file. For example, item 305012 in Thai
        // reads Localize_Item3_Thai.local, key "305012". If the file exists but lacks the record,
        // it logs and returns null without trying English.
        string readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_Item" + string.Format("{0:000000}", itemId).Substring(0, 1) + "_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath))
        {
            Hashtable localData = LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:000000}", itemId), LocalizeSerializer.DecodeMethods.Object1Level);

            if (localData != null)
                return localData;
            else
            {
                Debug.LogError("Not found item " + string.Format("{0:000000}", itemId) + " localize data.");
                return null;
            }
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_Item" + string.Format("{0:000000}", itemId).Substring(0, 1) + "_English.local";

            if (File.Exists(readFilePath))
            {
                Hashtable localData = LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:000000}", itemId), LocalizeSerializer.DecodeMethods.Object1Level);

                if (localData != null)
                    return localData;
                else
                {
                    Client.errorReport(60, "Not found item localize data.", true);
                    return null;
                }
            }
            else
            {
                Client.errorReport(60, "Not found item localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(60, "Not found item localize data.", true);
            return null;
        }
    }

    /// <summary>
    /// Returns the whole item description table, not a single record. getAbnormalLocalizeData and
    /// getEmotionLocalizeName read sections of the same file themselves.
    /// </summary>
    public static Hashtable getItemDescriptionLocalizeData()
    {
        string readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_ItemDesc_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath))
        {
            return JSONStream.loadFile(readFilePath);
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_ItemDesc_English.local";

            if (File.Exists(readFilePath))
            {
                return JSONStream.loadFile(readFilePath);
            }
            else
            {
                Client.errorReport(61, "Not found item description localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(61, "Not found item description localize data.", true);
            return null;
        }
    }

    /// <summary>
    /// Returns the item set text keyed by the six-digit id. If the key is missing, ToString on the
    /// null entry throws.
    /// </summary>
    public static string getItemSetDescriptionLocalizeData(int itemSetId)
    {
        string readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_ItemSet_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath))
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
            return jsonRoot[string.Format("{0:000000}", itemSetId)].ToString();
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_ItemSet_English.local";

            if (File.Exists(readFilePath))
            {
                Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
                return jsonRoot[string.Format("{0:000000}", itemSetId)].ToString();
            }
            else
            {
                Client.errorReport(62, "Not found item set description localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(62, "Not found item set description localize data.", true);
            return null;
        }
    }

    // Profile

    /// <summary>
    /// ใช้ JSONTexts
    /// </summary>
    public static Hashtable getProfileData(int profileId)
    {
        // Looks in Profile/<language>, then Profile/English, then the default profile file. This
        // lookup never logs and never returns null by itself.
        string jsonPath = Application.dataPath + "/LocalData/Profile/" + Client.language.ToString() + "/profile" + string.Format("{0:0000000}", profileId) + ".local";

        if (File.Exists(jsonPath))
        {
            return JSONStream.loadFile(jsonPath);
        }
        else if (Client.language != Languages.English)
        {
            jsonPath = Application.dataPath + "/LocalData/Profile/English/profile" + string.Format("{0:0000000}", profileId) + ".local";
            return File.Exists(jsonPath) ? JSONStream.loadFile(jsonPath) : Client.getProfileData_Default(profileId);
        }
        else
        {
            return Client.getProfileData_Default(profileId);
        }
    }

    public static Hashtable getProfileData_Default(int profileId)
    {
        string profileKey = string.Format("{0:0000000}", profileId);
        // The default file is chosen by the first digit of the seven-digit id. For example,
        // 1234567 reads profile1.local. There is no existence check here.
        return JSONStream.loadFile(Application.dataPath + "/LocalData/Profile/Default/profile" + profileKey.Substring(0, 1) + ".local");
    }

    // Story

    public static dbStoryData getStoryData(int storyId)
    {
        // Loads the dbStoryData<NNNNN> asset from Resources. A missing asset logs case 80 and
        // returns null.
        dbStoryData result = Resources.Load("LocalData/Story/dbStoryData" + string.Format("{0:00000}", storyId)) as dbStoryData;

        if (result != null)
        {
            return result;
        }
        else
        {
            Client.errorReport(80, "Not found Story Data.", true);
            return null;
        }
    }

    public static Hashtable getStoryDataAtStep(int storyId, int step)
    {
        dbStoryData result = Resources.Load("LocalData/Story/dbStoryData" + string.Format("{0:00000}", storyId)) as dbStoryData;

        if (result != null)
        {
            // The decoded table is trimmed in place, so the caller gets only the groups up to
            // step.
            Hashtable cutStep = JSONStream.Decode(result.data);

            // Scans s1 upward for at most 19 groups and stops at the first missing one. For
            // example, with s1 to s5 present and step 3, s4 and s5 are removed and s1 to s3
            // remain.
            for (int i = 1; i < 20; i++) // 19 Group in Story
            {
                if (cutStep.ContainsKey("s" + i)) // ถ้ามี Step นี้นะ
                {
                    if (i > step) // และ Step นี้บิดไป
                    {
                        cutStep.Remove("s" + i); // ก็ตัดทิ้ง
                    }
                }
                else // ถ้าไม่มี Group นี้ก็หมดแล้ว
                {
                    break;
                }
            }

            return cutStep;
        }
        else
        {
            Client.errorReport(80, "Not found Story Data.", true);
            return null;
        }
    }

    public static Hashtable getProfileStory_LocalizeData(int storyId)
    {
        string jsonPath = Application.dataPath + "/LocalData/Story/Localize/Localize_Story_" + Client.language.ToString() + ".local";

        if (File.Exists(jsonPath))
        {
            // The story record key pads the id to eight digits; for example, 15 becomes
            // "00000015".
            return LocalizeSerializer.loadObjFrom_File(jsonPath, string.Format("{0:00000000}", storyId), LocalizeSerializer.DecodeMethods.Object1Level);
        }
        else if (Client.language != Languages.English)
        {
            jsonPath = Application.dataPath + "/LocalData/Story/Localize/Localize_Story_English.local";

            if (File.Exists(jsonPath))
            {
                return LocalizeSerializer.loadObjFrom_File(jsonPath, string.Format("{0:00000000}", storyId), LocalizeSerializer.DecodeMethods.Object1Level);
            }
            else
            {
                Client.errorReport(85, "Not found story localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(85, "Not found story localize data.", true);
            return null;
        }
    }

    // Quest
    static Languages getQuestLocalizeData_Type = Languages.English;
    /// <summary>
    /// Quest localize files cached by block key. The whole cache is dropped when the language
    /// changes.
    /// </summary>
    static Dictionary<int, Hashtable> getQuestLocalizeData_Temp = new Dictionary<int, Hashtable>();

    /// <summary>
    /// Looks up a quest's localize record, reading each 20-quest file at most once per language. It
    /// does not check that the file exists and has no English fallback. If the record is absent
    /// from the loaded file, it returns null.
    /// </summary>
    public static Hashtable getQuestLocalizeData(int questId)
    {
        // Dictionary Cashing
        if (Client.language != getQuestLocalizeData_Type)
        {
            Client.getQuestLocalizeData_Temp.Clear();
            Client.getQuestLocalizeData_Temp = null;
            Client.getQuestLocalizeData_Temp = new Dictionary<int, Hashtable>();
            getQuestLocalizeData_Type = Client.language;
        }

        // For example, quest 1047 gives block 1040. The file is
        // Localize_Quest00001040_<language>.local and the record key is "00001047".
        int subKey = questId - (questId % 20); // Data ทุก 20 Quest เป็น 1 ไฟล์ จะช่วย Dictionary ไม่ให้เก็บเยอะเมื่อ User เล่น Quest เพิ่ม

        if (Client.getQuestLocalizeData_Temp.ContainsKey(subKey) == false) // ถ้ายังไม่เคยอ่าน
        {
            string jsonPath = Application.dataPath + "/LocalData/Quest/Localize/Localize_Quest" + string.Format("{0:00000000}", subKey) + "_" + Client.language.ToString() + ".local";
            Client.getQuestLocalizeData_Temp.Add(subKey, JSONStream.loadFile(jsonPath));
        }

        if (Client.getQuestLocalizeData_Temp[subKey].ContainsKey(string.Format("{0:00000000}", questId)))
        {
            return Client.getQuestLocalizeData_Temp[subKey][string.Format("{0:00000000}", questId)] as Hashtable;
        }

        return null;
    }

    public static Hashtable getMissionData(int missionId)
    {
        // One mission file covers 100000 ids. For example, mission 1234567 reads
        // Data_Mission01200000.bbd under key "01234567".
        string jsonFileName = string.Format("{0:00000000}", missionId - (missionId % 100000));
        string readFilePath = Application.dataPath + "/LocalData/Mission/Data/Data_Mission" + jsonFileName + ".bbd";

        if (File.Exists(readFilePath))
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath, !UnityEngine.Application.isEditor);
            return jsonRoot[string.Format("{0:00000000}", missionId)] as Hashtable;
        }
        else
        {
            Client.errorReport(100, "Not found Mission data " + string.Format("{0:00000000}", missionId), true);
            return null;
        }
    }

    /// <summary>
    /// Mission localize record keyed by the eight-digit id, with the usual English fallback and
    /// error 101.
    /// </summary>
    public static Hashtable getMissionLocalizeData(int missionId)
    {
        string readFilePath = Application.dataPath + "/LocalData/Mission/Localize/Localize_Mission_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath) == true)
        {
            return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:00000000}", missionId), LocalizeSerializer.DecodeMethods.Object1Level);
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Mission/Localize/Localize_Mission_English.local";

            if (File.Exists(readFilePath) == true)
            {
                return LocalizeSerializer.loadObjFrom_File(readFilePath, string.Format("{0:00000000}", missionId), LocalizeSerializer.DecodeMethods.Object1Level);
            }
            else
            {
                Client.errorReport(101, "Not found mission localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(101, "Not found mission localize data.", true);
            return null;
        }
    }

    public static Texture2D getArenaImg(int arenaMapId)
    {
        // The id is appended without padding, so arena 7 gives texImage_Arena7. If that is absent,
        // the plain texImage_Arena image is loaded instead.
        string texFileName = "texImage_Arena" + arenaMapId;
        Texture2D arenaImg = AssetBundleLoader.LoadBundle<Texture2D>(
            "bb_ui_img.unity3d",
            texFileName,
            "Assets/Bundles/GUI/Images/Arena/" + texFileName + ".tga"
        ) as Texture2D;

        if (arenaImg == null)
        {
            texFileName = "texImage_Arena";

            return AssetBundleLoader.LoadBundle<Texture2D>(
                "bb_ui_img.unity3d",
                texFileName,
                "Assets/Bundles/GUI/Images/Arena/" + texFileName + ".tga"
            ) as Texture2D;
        }
        else
        {
            return arenaImg;
        }
    }

    // Dialog

    public static Hashtable getDialogData(int dialogId)
    {
        // One file covers a million ids. For example, dialog 123456789 reads
        // Dialog123000000_Data.local under key "d123456789". A missing file returns null without
        // logging.
        string jsonFileName = string.Format("{0:000000000}", dialogId - (dialogId % 1000000));
        string readFilePath = Application.dataPath + "/LocalData/Dialog/Data/Dialog" + jsonFileName + "_Data.local";

        if (File.Exists(readFilePath))
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
            return jsonRoot["d" + string.Format("{0:000000000}", dialogId)] as Hashtable;
        }
        else
        {
            return null;
        }
    }

    public static Hashtable getDialogGroupData(int dialogGroupId)
    {
        // Same scheme with 10000 ids per file and a "g" key prefix.
        string jsonFileName = string.Format("{0:000000000}", dialogGroupId - (dialogGroupId % 10000));
        string readFilePath = Application.dataPath + "/LocalData/Dialog/Data/DialogGroup" + jsonFileName + "_Data.local";

        if (File.Exists(readFilePath))
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
            return jsonRoot["g" + string.Format("{0:000000000}", dialogGroupId)] as Hashtable;
        }
        else
        {
            return null;
        }
    }

    public static AudioClip getDialogSoundData(int dialogSoundId)
    {
        // Blocks of 1000 ids, with a "v" key. The value found is a clip name loaded from
        // Sounds/Voice in Resources. A missing key throws on ToString.
        string jsonFileName = string.Format("{0:000000000}", dialogSoundId - (dialogSoundId % 1000));
        string readFilePath = Application.dataPath + "/LocalData/Dialog/Data/DialogSound" + jsonFileName + "_Data.local";

        if (File.Exists(readFilePath))
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
            string name = jsonRoot["v" + string.Format("{0:000000000}", dialogSoundId)].ToString();
            return Resources.Load("Sounds/Voice/" + name) as AudioClip;
        }
        else
        {
            return null;
        }
    }

    public static string getDialogScriptLocalizeData(int scriptId)
    {
        // Blocks of 2000 ids per language file, so script 5001 is read from the 000004000 file
        // under key "s000005001".
        string jsonFileName = string.Format("{0:000000000}", scriptId - (scriptId % 2000));
        string readFilePath = Application.dataPath + "/LocalData/Dialog/Localize/Localize_DialogScript" + jsonFileName + "_" + Client.language.ToString() + ".local";

        return LocalizeSerializer.loadTextFrom_File(readFilePath, "s" + string.Format("{0:000000000}", scriptId));
    }

    public static string getDialogTitleLocalizeData(int titleId)
    {
        // Blocks of 500 ids, so title 1234 is read from the 000001000 file under key "t000001234".
        string jsonFileName = string.Format("{0:000000000}", titleId - (titleId % 500));
        string readFilePath = Application.dataPath + "/LocalData/Dialog/Localize/Localize_DialogTitle" + jsonFileName + "_" + Client.language.ToString() + ".local";

        return LocalizeSerializer.loadTextFrom_File(readFilePath, "t" + string.Format("{0:000000000}", titleId));
    }

    public static AudioClip getDialogVoice(int npcUniqueId, string voiceData)
    {
        // The name ends in "@" followed by the language. For example, NPC 12 with voice "a01" in
        // Thai is voiNPC00012_a01@Thai. If that clip is not found and mainVoice differs from the
        // current language, the mainVoice clip is tried. Otherwise the result is null.
        string fileName = "voiNPC" + string.Format("{0:00000}", npcUniqueId) + "_" + voiceData + "@";

        AudioClip showVoice = AssetBundleLoader.LoadBundle<AudioClip>(
            "bb_sou_dia.unity3d",
            fileName + Client.language.ToString(),
            "Assets/Bundles/NPCs/Sounds/Dialog/" + Client.language.ToString() + "/" + fileName + Client.language.ToString() + ".ogg"
        ) as AudioClip;

        if (showVoice != null)
        {
            return showVoice;
        }
        else if (Client.mainVoice != Client.language)
        {
            return AssetBundleLoader.LoadBundle<AudioClip>(
                "bb_sou_dia.unity3d",
                fileName + Client.mainVoice.ToString(),
                "Assets/Bundles/NPCs/Sounds/Dialog/" + Client.mainVoice.ToString() + "/" + fileName + Client.mainVoice.ToString() + ".ogg"
            ) as AudioClip;
        }
        else return null;
    }

    public static AudioClip getVoiceUnit(DataBaseCharacter.types chaType, string fileName)
    {
        // Builds voiCha<NNNN>_<name>@ so that the string overload treats it as a localized voice.
        return Client.getVoiceUnit("voiCha" + string.Format("{0:0000}", (int)chaType) + "_" + fileName + "@");
    }

    /// <summary>
    /// Loads a voice clip from Resources. A name containing "@" is localized: it is looked up under
    /// Sounds/Voice/&lt;language&gt;/ with the language appended, then under Thai, else it logs
    /// case 122. Any other name is read from Sounds/Voice/Shared with no fallback.
    /// </summary>
    public static AudioClip getVoiceUnit(string voicePath)
    {
        string voicePathCash = voicePath;

        // กรณีมีสุ่มเลือกเสียง
        if (voicePath.Contains("Rdm0"))
        {
            voicePathCash = voicePathCash.Replace("Rdm0", "Rdm" + UnityEngine.Random.Range(0, 2));
        }
        else if (voicePath.Contains("Rdm1"))
        {
            voicePathCash = voicePathCash.Replace("Rdm1", "Rdm" + UnityEngine.Random.Range(0, 2));
        }

        if (voicePath.Contains("@"))
        {
            AudioClip clip = Resources.Load("Sounds/Voice/" + Client.language.ToString() + "/" + voicePathCash + Client.language.ToString()) as AudioClip;

            if (clip != null)
            {
                return clip;
            }
            else
            {
                if (Client.language != Languages.Thai)
                {
                    clip = Resources.Load("Sounds/Voice/Thai/" + voicePathCash + "Thai") as AudioClip;

                    if (clip != null)
                    {
                        return clip;
                    }
                    else
                    {
                        Client.errorReport(122, "Not found voice clip " + voicePath + " for " + Client.language.ToString(), true);
                        return null;
                    }
                }
                else
                {
                    Client.errorReport(122, "Not found voice clip " + voicePath + " for " + Client.language.ToString(), true);
                    return null;
                }
            }
        }
        else // Shared Sound
        {
            return Resources.Load("Sounds/Voice/Shared/" + voicePathCash) as AudioClip;
        }
    }

    // Subtitles

    public static Hashtable getLocalizeSubtitle()
    {
        // Returns the whole subtitle table, with the usual English fallback and error 130.
        string readFilePath = Application.dataPath + "/LocalData/Subtitle/Localize/Localize_Subtitle_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath))
        {
            return JSONStream.loadFile(readFilePath);
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Subtitle/Localize/Localize_Subtitle_English.local";

            if (File.Exists(readFilePath))
            {
                return JSONStream.loadFile(readFilePath);
            }
            else
            {
                Client.errorReport(130, "Not found subtitle localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(130, "Not found subtitle localize data.", true);
            return null;
        }
    }

    static Languages getLocalizeInfoLog_Type = Languages.English;
    static Hashtable getLocalizeInfoLog_Temp = null;

    /// <summary>
    /// Caches the log text table per language, like the HUD table, and returns the entry for the
    /// six-digit key. For example, type 12 reads "000012". A missing key logs case 160 and returns
    /// null.
    /// </summary>
    public static string getLocalizeInfoLog(int logType)
    {
        if (Client.language != getLocalizeInfoLog_Type || getLocalizeInfoLog_Temp == null)
        {
            string jsonPath = Application.dataPath + "/LocalData/Log/Localize/Localize_Log_" + Client.language.ToString() + ".local";
            getLocalizeInfoLog_Temp = JSONStream.loadFile(jsonPath);
            getLocalizeInfoLog_Type = Client.language;
        }

        if (getLocalizeInfoLog_Temp.ContainsKey(string.Format("{0:000000}", logType)))
        {
            return getLocalizeInfoLog_Temp[string.Format("{0:000000}", logType)].ToString();
        }
        else
        {
            Client.errorReport(160, "Not found log info localize data. at key " + logType, true);
            return null;
        }
    }

    // Faction

    public static Hashtable getFactionLocalizeData(int factionId)
    {
        // Faction table keyed by the two-digit id, with the usual English fallback and error 201.
        string readFilePath = Application.dataPath + "/LocalData/Faction/Localize/Localize_Faction_" + Client.language.ToString() + ".local";
        if (File.Exists(readFilePath))
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
            return jsonRoot[string.Format("{0:00}", factionId)] as Hashtable;
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Faction/Localize/Localize_Faction_English.local";
            if (File.Exists(readFilePath))
            {
                Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
                return jsonRoot[string.Format("{0:00}", factionId)] as Hashtable;
            }
            else
            {
                Client.errorReport(201, "Not found faction localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(201, "Not found faction localize data.", true);
            return null;
        }
    }

    // Emotion
    public static dbEmotionElement getEmotionData(DataBaseCharacter.persons chaPerson, Emotion.Types emotionType)
    {
        // Path pattern: LocalData/Emotions/<two-digit person>_<short name>/emo<short
        // name><three-digit emotion>. Both parts come from DataBaseCharacter.shortNames at the
        // person's index.
        return Resources.Load("LocalData/Emotions/" + string.Format("{0:00}", (int)chaPerson) + "_" + DataBaseCharacter.shortNames[(int)chaPerson] + "/emo" + DataBaseCharacter.shortNames[(int)chaPerson] + string.Format("{0:000}", (int)emotionType)) as dbEmotionElement;
    }

    public static string getEmotionLocalizeName(Emotion.Types emotionType)
    {
        // Reads the "desc_emo" section of the item description file using the three-digit emotion
        // number. A missing entry throws on ToString.
        string readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_ItemDesc_" + Client.language.ToString() + ".local";

        if (File.Exists(readFilePath))
        {
            Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
            return (jsonRoot["desc_emo"] as Hashtable)[string.Format("{0:000}", (int)emotionType)].ToString();
        }
        else if (Client.language != Languages.English)
        {
            readFilePath = Application.dataPath + "/LocalData/Item/Localize/Localize_ItemDesc_English.local";

            if (File.Exists(readFilePath))
            {
                Hashtable jsonRoot = JSONStream.loadFile(readFilePath);
                return (jsonRoot["desc_emo"] as Hashtable)[string.Format("{0:000}", (int)emotionType)].ToString();
            }
            else
            {
                Client.errorReport(501, "Not found emotion localize data.", true);
                return null;
            }
        }
        else
        {
            Client.errorReport(501, "Not found emotion localize data.", true);
            return null;
        }
    }

    /// <summary>
    /// Writes one Debug.LogError line as "File Error Case : &lt;case&gt; Log : &lt;text&gt;".
    /// Callers do their own return of null afterwards.
    /// </summary>
    public static void errorReport(int errorCase, string errorLog, bool quitApplication)
    {
        Debug.LogError("File Error Case : " + errorCase + " Log : " + errorLog);
    }

    /// <summary>
    /// Replaces every occurrence of each filter word with " _ ", word by word in list order. Later
    /// words are matched against the already-edited text. For example, with the filter ["bad"], "so
    /// bad" becomes "so  _ " and the method returns true. It returns false when nothing matched,
    /// and then leaves rawString unchanged.
    /// </summary>
    public static bool checkMessageIsBadKeyword(ref string rawString)
    {
        bool result = false;

        for (int i = 0; i < Client.wordFilter_Chat.Length; i++)
        {
            if (rawString.Contains(Client.wordFilter_Chat[i]))
            {
                result = true;
                rawString = rawString.Replace(Client.wordFilter_Chat[i], " _ ");
            }
        }

        return result;
    }

    public enum messageCommandTypes
    {
        None,
        System,
        Emotion,
    }

    public static messageCommandTypes checkMessageIsCommand(string rawString)
    {
        // Only text that starts with '/' and is 15 characters or shorter counts as a command.
        // Emotion commands are checked before system commands. For example, "/sys" yields System,
        // while "/sys now" yields None because matching is exact.
        if (rawString.Length > 0 && rawString[0] == '/')
        {
            if (rawString.Length < 16)
            {
                if (checkMessageIsEmotionCommand(rawString))
                {
                    return messageCommandTypes.Emotion;
                }
                else if (checkMessageIsSystemCommand(rawString))
                {
                    return messageCommandTypes.System;
                }
                else
                {
                    return messageCommandTypes.None;
                }
            }
            else
            {
                return messageCommandTypes.None;
            }
        }
        else
        {
            return messageCommandTypes.None;
        }
    }

    static bool checkMessageIsEmotionCommand(string rawString)
    {
        return false;
    }

    /// <summary>
    /// Compared by exact, case-sensitive equality against the whole message, so "/SYS" and "/sys "
    /// do not match.
    /// </summary>
    public static readonly string[] SystemCommands = new string[] { "/sys" };

    static bool checkMessageIsSystemCommand(string rawString)
    {
        for (int i = 0; i < Client.SystemCommands.Length; i++)
        {
            if (rawString == Client.SystemCommands[i])
                return true;
        }

        return false;
    }

    public static bool chkCashshopAvailableForServer()
    {
        return true;
    }
    #endregion
}
