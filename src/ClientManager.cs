/*
 * Central MonoBehaviour that drives scene changes, unit creation and the battle loop, reached
 * through the static main set in Awake. Each enter method (register, character select, lobby,
 * stage) starts a coroutine that loads scenes and asset bundles and sets sceneOperationMode; the
 * lobby and stage coroutines then run sceneInitializeProcess, which acts on that mode and resets
 * it to None. In battle, Update calls battleUpdate every frame; while the phase is Play it spawns
 * monsters in waves and groups, and battleChangePhase moves the phase through Begin, Play, End and
 * PostProcess. Monsters, guests, damage numbers and effect pools live in static or shared
 * collections that monsterClear, guestClear and ObjectPoolInitialize reset between scenes. The
 * damage entry points look up the units, spawn hit effects and numbers, then hand off to each
 * unit's own rec methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ClientManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach this component; if several instances wake, the last
    /// one assigned stays.
    /// </summary>
    public static ClientManager main;

    /// <summary>
    /// Progress messages appended by the battle loading steps; nothing here trims the list.
    /// </summary>
    public List<string> logs = new List<string>();
    Vector2 scroll = Vector2.zero;

    public string localkey;

    /// <summary>
    /// Live monsters keyed by the unique id given in createNewMonster; the damage, knock and defeat
    /// handlers look units up here.
    /// </summary>
    public static Dictionary<int, MonDirector> monsters = new Dictionary<int, MonDirector>();
    /// <summary>
    /// Last boss created by createNewMonster.
    /// </summary>
    public static MonDirector bossMonster = null;
    /// <summary>
    /// Guest characters keyed by a long id; guestClear empties and replaces this when the lobby is
    /// entered.
    /// </summary>
    public static Dictionary<long, ChaDirector> guests = new Dictionary<long, ChaDirector>();

    /// <summary>
    /// True from lobbyEnterProcess until stageEnterProcess; while set, battleUpdate returns at once
    /// and createNewCharacter skips loading the action table.
    /// </summary>
    public static bool stayInLobby = false;
    /// <summary>
    /// Order matters: stageEnterProcess picks from a prefix of this list whose length comes from
    /// battleSceneRandomRange, so earlier entries are reachable at lower levels.
    /// </summary>
    static readonly string[] battleSceneList = new string[]
    {
        "scn104_Mission",
        "scn108_Mission",
        "scn109_Mission",
        "scn112_Mission",
        "scn120_Mission",
        "scn128_Mission",
        "scn131_Mission",
        "scn132_Mission",
        "scn136_Mission",
        "scn140_Mission"
    };
    /// <summary>
    /// Exclusive upper bounds for Random.Range over battleSceneList by character level: below 12
    /// picks index 0 to 3, below 24 picks 0 to 7, otherwise 0 to 9, which covers all ten scenes.
    /// </summary>
    static readonly int[] battleSceneRandomRange = new int[]
    {
        4,
        8,
        10
    };
    public enum SceneInitializeModes
    {
        None = 0,
        CharacterSelect = 1,
        Lobby = 2,
        Battle = 4,
        Register = 5,
    }

    /// <summary>
    /// Written by the enter coroutines before their scene loads and read by sceneInitializeProcess
    /// to choose what to build; reset to None when that process ends.
    /// </summary>
    SceneInitializeModes sceneOperationMode = SceneInitializeModes.None;

    /// <summary>
    /// When true, battleUpdatePhase_Play does nothing; battleWaitingBossDieProcess holds it during
    /// the boss death sequence, and stageEnterProcess clears it.
    /// </summary>
    public static bool battleWaiting = false;
    public static Dictionary<int, Transform> skillEffects = new Dictionary<int, Transform>(120);
    
    /// <summary>
    /// Monster defeat effect objects ready for use; monsterDefeatEfx dequeues one per defeat and
    /// does nothing when the queue is empty.
    /// </summary>
    public static Queue<GameObject> efxMonsterDefeat = new Queue<GameObject>();
    /// <summary>
    /// Reusable damage number renderers; dmgShow takes from it and dmgPoolReturn puts them back.
    /// </summary>
    static Queue<DamageRenderer> dmgPool = new Queue<DamageRenderer>();
    /// <summary>
    /// Cache for loadLocalize keyed by group name and language.
    /// </summary>
    static Dictionary<string, LocalizeManager> localizeData = new Dictionary<string, LocalizeManager>();

    /// <summary>
    /// Raised by the two parallel coroutines started in lobbyEnterProcess, which waits until both
    /// are true.
    /// </summary>
    public bool lobbyStreamingComplete = false;
    public bool lobbyLoadSceneComplete = false;  
    /// <summary>
    /// Cached alive counts and the Time.time of their last recount, used by
    /// stageGetMonsterTotalAlive and stageGetMinionTotalAlive to recount at most every 0.1 seconds.
    /// </summary>
    int stageMonsterTotalAliveLastCheck = 0;
    float stageMonsterTotalAliveLastTime = 0;
    int stageMinionTotalAliveLastCheck = 0;
    float stageMinionTotalAliveLastTime = 0;
    /// <summary>
    /// True while battleCreateMonsterPool is running.
    /// </summary>
    bool battleCreateMonsterPoolProgressing = false;
    /// <summary>
    /// Guard that keeps battleChangePhase from running two phase changes at once;
    /// battleUpdatePhase_Play also checks it before asking for the End phase.
    /// </summary>
    bool battleChangingPhase = false;
    /// <summary>
    /// Last amounts healed per tick by the two regeneration coroutines.
    /// </summary>
    int generateHPBase = 0;
    int generateHPItem = 0;

    void Awake()
    {
        main = this;
    }

    // Update is called once per frame
    void Update()
    {
        // Order per frame: battle logic first, then the frame rate sample, then user audio
        // settings pushed to the sources.
        battleUpdate();
        debugFPSCalculate();
        updateSound();
    }

    /// <summary>
    /// Builds or reuses a character object, tags it as player or other character, and hands all
    /// appearance data to ChaDirector.recCreateCharacter, returning that director. For Play mode
    /// outside the lobby it first makes sure the action table for the class type is loaded.
    /// </summary>
    public ChaDirector createNewCharacter(bool isPlayer, ChaDirector.modes mode, GameObject template, Vector3 position, int nId, string nName, DataBaseCharacter.types nType, int nHairStyle, int nHairCol, int nWeapon, int nArmor, int nHeadgear)
    {
        DataBaseCharacter.persons nPerson = DataBaseCharacter.getPersonByType(nType);

        // The action table is loaded once per class type: it is filled only while empty, so later
        // characters of the same type reuse it. In the lobby it is not loaded at all.
        if (mode == ChaDirector.modes.Play && !stayInLobby)
        {
            DataBaseCharacter dbd = DataBase.AccessData<DataBaseCharacter>((int)nType);
            if (dbd.actions.Count == 0)
            {
                Dictionary<string, DataBaseCharacter.ActionData> tempAction = new Dictionary<string, DataBaseCharacter.ActionData>();
                // The asset name uses the type number padded to four digits, so type 7 loads
                // LocalData/Actions/dbAction0007. Dictionary.Add throws if two entries share a
                // paramKey.
                dbActionParametric actionLoad = Resources.Load<dbActionParametric>("LocalData/Actions/" + "dbAction" + string.Format("{0:0000}", (int)nType));
                for (int i = 0; i < actionLoad.actions.Count; i++)
                {
                    tempAction.Add(actionLoad.actions[i].paramKey, new DataBaseCharacter.ActionData((int)nType, actionLoad.actions[i]));
                }
                // The table is assigned only after every entry is added, so dbd.actions stays
                // empty until loading finishes.
                dbd.actions = tempAction;
            }
        }

        // The scale passed to the director is always 1 here.
        float nScale = 1;
        GameObject nChaObject;
        // A given template object is reactivated, moved to the position and given no rotation;
        // without one, a fresh controller prefab is instantiated from Resources.
        if (template != null)
        {
            nChaObject = template;
            nChaObject.SetActive(true);
            nChaObject.transform.position = position;
            nChaObject.transform.rotation = Quaternion.identity;
        }
        else
        {
            nChaObject = Instantiate(Resources.Load<GameObject>("Units/Prefabs/" + "objCharacterController"), position, Quaternion.identity) as GameObject;
        }       
        ChaDirector dirChar = nChaObject.GetComponent(typeof(ChaDirector)) as ChaDirector;
        // Creating a player replaces ChaDirector.main, which the damage, knock and awake handlers
        // in this class act on.
        if (isPlayer)
        {
            ChaDirector.main = dirChar;
            nChaObject.tag = "Player";
            nChaObject.layer = LayerMask.NameToLayer("Player");
        }
        else
        {
            nChaObject.tag = "Character";
            nChaObject.layer = LayerMask.NameToLayer("Character");
        }
        dirChar.recCreateCharacter(mode, isPlayer, nScale, nId, nName, nPerson, nType, nHairStyle, nHairCol, nWeapon, nArmor, nHeadgear);
        return dirChar;
    }

    /// <summary>
    /// Builds the player character from the account's saved slot data. Lobby mode reuses the
    /// lobby's existing character object from Pathfinder; Battle mode instantiates a new one. Any
    /// other mode, including CharacterSelect, returns null, so callers must pass Lobby or Battle.
    /// The three equipmentSetBase entries fill the weapon, armor and headgear arguments in that
    /// order.
    /// </summary>
    public ChaDirector createNewCharacterFromSlot(int slotID, SceneInitializeModes mode)
    {
        ChaDirector play = null;
        DataStateCharacter dsp = DataManager.dataAccount.dataCharacters[slotID];
        if (mode == SceneInitializeModes.Lobby)
        {
            play = createNewCharacter(true, ChaDirector.modes.Play,
            Pathfinder.main.lobbyPlayer_ChaObject, Vector3.zero, slotID, dsp.Name, dsp.classType,
            dsp.hairStyle, dsp.hairColor, dsp.equipmentSetBase[0], dsp.equipmentSetBase[1], dsp.equipmentSetBase[2]);
        }
        else if (mode == SceneInitializeModes.Battle)
        {
            play = createNewCharacter(true, ChaDirector.modes.Play,
            null, Vector3.zero, slotID, dsp.Name, dsp.classType,
            dsp.hairStyle, dsp.hairColor, dsp.equipmentSetBase[0], dsp.equipmentSetBase[1], dsp.equipmentSetBase[2]);
        }
        else if (mode == SceneInitializeModes.CharacterSelect)
        {

        }
        return play;
    }

    /// <summary>
    /// Creates the mercenary as a non-player character at x -4 and the mercenary move depth, with
    /// unique id -1; monsterDamage relies on ids below zero to pick ChaDirector.mercenary as the
    /// attacker.
    /// </summary>
    ChaDirector createNewMercenary()
    {
        return createNewCharacter(false, ChaDirector.modes.Play,
        null, new Vector3(-4, 0, ChaDirector.mercenaryMoveDepth), -1, DataManager.mercenary.Name, DataManager.mercenary.classType,
        DataManager.mercenary.hairStyle, DataManager.mercenary.hairColor,
        DataManager.mercenary.equipmentSetBase[0], DataManager.mercenary.equipmentSetBase[1], DataManager.mercenary.equipmentSetBase[2]);
    }

    /// <summary>
    /// Handles a monster hitting the player: spawns the attacker action's damage effects at the
    /// player, reports the damage back to the attacking monster, shows the number, then applies the
    /// hit to ChaDirector.main. The attacker id must be in monsters, since the dictionary indexer
    /// throws on a missing key.
    /// </summary>
    public void characterDamage(int attackerUniqueId, int actionId, float damageScrollDirection, Element.types element, int damagePoint, damagePointTypes damagePointType, bool hurt, int raiseStyle)
    {
        // Damage numbers and effects on the player always scroll left.
        Vector3 scroll = Vector3.left;
        Vector3 position = Effect.getEfxCharacterDamagePos(ChaDirector.main);
        position.z -= 0.5f;     // Monster must be left of character

        bool isCriticalDamage = (damagePointType == damagePointTypes.playerCriticalDamage) || (damagePointType == damagePointTypes.monsterCriticalDamage);
        MonDirector attacker = monsters[attackerUniqueId];
        // The monster id and action id are converted into the key used by monAllAtk, which
        // createNewMonster fills on the first spawn of that monster type.
        DataBaseMonster.ActionData actData = DataBase.AccessData<DataBaseMonster>(attacker.MonId).monAllAtk[Action.convertMonsterIdToKey(attacker.MonId, actionId)];
        // The effect flag is forced true and no sound override is used, so the monster's own hit
        // sounds play when it has any.
        displayUnitOnDamageEfx(ChaDirector.main, attacker, true, actData.Efx_Damage, false, false, isCriticalDamage, element, position, scroll);

        attacker.recAtkResult(damagePoint);
        dmgShow(damagePoint, damagePointType, position, scroll);

        ChaDirector.main.recDamage(attackerUniqueId, hurt, damageScrollDirection, raiseStyle);
    }

    public void recCharacterKnock(bool applyFall, bool applyDead, int bounceStyle)
    {
        // Always acts on ChaDirector.main, with -1 as the first argument.
        ChaDirector.main.recKnock(-1, applyFall, applyDead, bounceStyle);
    }

    public void recCharacterAwake()
    {
        ChaDirector.main.recAwake();
    }

    /// <summary>
    /// Loads a class template prefab. Each asset helper here passes DataManager.assetLoad three
    /// strings built from the same parts: a bundle file name ending in .unity3d, an asset name, and
    /// a project path under Assets/Bundles. The bundle name uses the lower-case short name; the
    /// other two keep its case.
    /// </summary>
    public static GameObject getChaTemplate(DataBaseCharacter.persons person, DataBaseCharacter.types type)
    {
        return DataManager.assetLoad<GameObject>("asb_cha" + DataBaseCharacter.shortNames[(int)person].ToLower() + ".unity3d", "obj" + DataBaseCharacter.shortNames[(int)person] + DataBaseCharacter.getTypeKey(type), "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)person] + "/Templates/" + DataBaseCharacter.getTypeKey(type) + "/Prefabs/" + "obj" + DataBaseCharacter.shortNames[(int)person] + DataBaseCharacter.getTypeKey(type) + ".prefab");
    }

    /// <summary>
    /// Returns the three strings for a body part without loading anything. The type is padded to
    /// four digits and the part enum's name is appended, so type 12 gives an asset name ending in
    /// 0012_Nkd followed by the part name.
    /// </summary>
    public static string[] getPathChaNaked(DataBaseCharacter.persons person, DataBaseCharacter.types type, DataBaseCharacter.parts part)
    {
        string[] path = new string[3] { "asb_cha" + DataBaseCharacter.shortNames[(int)person].ToLower() + ".unity3d", "obj" + DataBaseCharacter.shortNames[(int)person] + string.Format("{0:0000}", (int)type) + "_Nkd" + part.ToString(), "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)person] + "/Nakeds/" + string.Format("{0:0000}", (int)type) + "/Prefabs/" + "obj" + DataBaseCharacter.shortNames[(int)person] + string.Format("{0:0000}", (int)type) + "_Nkd" + part.ToString() + ".prefab" };
        return path;
    }

    public static Texture2D getChaFace(DataBaseCharacter.persons person, DataBaseCharacter.types type, DataBaseCharacter.emotions emotion)
    {
        string assetPath = "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)person] + "/Nakeds/" + string.Format("{0:0000}", (int)type) + "/Textures/" + "tex" + DataBaseCharacter.shortNames[(int)person] + string.Format("{0:0000}", (int)type) + "_NkdHead";
        // Emotion 0 adds no suffix, so the base head texture is used; any other emotion adds a
        // three-digit suffix, so emotion 5 gives a name ending in _NkdHead005.
        string emotionKey = ((int)emotion == 0) ? (string.Empty) : (string.Format("{0:000}", (int)emotion));

        Texture2D tex = DataManager.assetLoad<Texture2D>("asb_cha" + DataBaseCharacter.shortNames[(int)person].ToLower() + ".unity3d",
                "tex" + DataBaseCharacter.shortNames[(int)person] + string.Format("{0:0000}", (int)type) + "_NkdHead" + emotionKey,
                assetPath + emotionKey + ".tga");

        return tex;
    }

    /// <summary>
    /// Six-digit zero padding: equipment id 42 gives asb_eqm000042.unity3d, objEqm000042 and
    /// Assets/Bundles/Equipment/Eqm000042/objEqm000042.prefab.
    /// </summary>
    public static string[] getPathChaEquip(int equipmentId)
    {
        string idStr = string.Format("{0:000000}", equipmentId);
        string[] path = new string[3]
        {
            "asb_eqm" + idStr + ".unity3d",
            "objEqm" + idStr,
            "Assets/Bundles/Equipment/Eqm" + idStr + "/objEqm" + idStr + ".prefab"
        };
        return path;
    }

    /// <summary>
    /// Same layout as getPathChaEquip with the wpn and Wpn prefixes.
    /// </summary>
    public static string[] getPathChaWeapon(int weaponId)
    {
        string idStr = string.Format("{0:000000}", weaponId);
        string[] path = new string[3]
        {
            "asb_wpn" + idStr + ".unity3d",
            "objWpn" + idStr,
            "Assets/Bundles/Weapons/Wpn" + idStr + "/objWpn" + idStr + ".prefab"
        };
        return path;
    }

    /// <summary>
    /// Loads and returns the weapon attach model itself, a .FBX asset in the character bundle,
    /// rather than a path.
    /// </summary>
    public static GameObject getPathChaWeaponAttach(DataBaseCharacter.persons person, DataBaseCharacter.types type)
    {
        string instanceName = "stm" + DataBaseCharacter.shortNames[(int)person] + string.Format("{0:0000}", (int)type) + "_WeaponAttach";
        return DataManager.assetLoad<GameObject>("asb_cha" + DataBaseCharacter.shortNames[(int)person].ToLower() + ".unity3d",
            instanceName,
            "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)person] + "/Attachs/" + instanceName + ".FBX");
    }

    /// <summary>
    /// Hair lives in a separate _hair bundle per person; style id 3 becomes _Hair03 in the asset
    /// name.
    /// </summary>
    public static GameObject getChaHair(DataBaseCharacter.persons person, int hairStyleId)
    {
        string instanceName = "obj" + DataBaseCharacter.shortNames[(int)person] + "_Hair" + string.Format("{0:00}", hairStyleId);
        return DataManager.assetLoad<GameObject>("asb_cha" + DataBaseCharacter.shortNames[(int)person].ToLower() + "_hair.unity3d",
            instanceName,
            "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)person] + "_Hair/Prefabs/" + instanceName + ".prefab");
    }

    public static Texture2D getChaHairTexture(DataBaseCharacter.persons person, int hairStyleId)
    {
        string instanceName = "tex" + DataBaseCharacter.shortNames[(int)person] + "_Hair" + string.Format("{0:00}", hairStyleId);
        return DataManager.assetLoad<Texture2D>("asb_cha" + DataBaseCharacter.shortNames[(int)person].ToLower() + "_hair.unity3d", instanceName,
            "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)person] + "_hair/Textures/" + instanceName + ".tga");
    }

    /// <summary>
    /// Same name as getChaHairTexture with Msk appended.
    /// </summary>
    public static Texture2D getChaHairTextureMask(DataBaseCharacter.persons person, int hairStyleId)
    {
        string instanceName = "tex" + DataBaseCharacter.shortNames[(int)person] + "_Hair" + string.Format("{0:00}", hairStyleId) + "Msk";
        return DataManager.assetLoad<Texture2D>("asb_cha" + DataBaseCharacter.shortNames[(int)person].ToLower() + "_hair.unity3d", instanceName,
            "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)person] + "_hair/Textures/" + instanceName + ".tga");
    }

    /// <summary>
    /// Loaded from Resources, not a bundle; person 2 and emotion 15 give a folder starting 02_ and
    /// an asset name ending in 015. The as cast yields null if the asset is missing or of another
    /// type.
    /// </summary>
    public static dbEmotionElement getEmotionData(DataBaseCharacter.persons chaPerson, Emotion.Types emotionType)
    {
        return Resources.Load("LocalData/Emotions/" + string.Format("{0:00}", (int)chaPerson) + "_" + DataBaseCharacter.shortNames[(int)chaPerson] + "/" + "emo" + DataBaseCharacter.shortNames[(int)chaPerson] + string.Format("{0:000}", (int)emotionType)) as dbEmotionElement;
    }

    /// <summary>
    /// Spawns or reuses a monster, registers it under monsterUniqueId, and creates its battle stats
    /// in DataManager.monsterState. The first spawn of a monster type also builds that type's
    /// action lookups by key and by id.
    /// </summary>
    public MonDirector createNewMonster(bool isBoss, Vector3 position, int monsterUniqueId, int monsterBaseId)
    {
        DataBaseMonster monsterData = DataBase.AccessData<DataBaseMonster>(monsterBaseId);
        // Both lookups are filled only while empty, so each is built once per monster type and
        // shared afterwards.
        if (monsterData.monAllAtk.Count == 0)
        {
            monsterData.allActionData.ForEach(delegate (DataBaseMonster.ActionData act)
            {
                monsterData.monAllAtk.Add(act.actionKey, act);
            });
        }

        if (monsterData.monAllAtkID.Count == 0)
        {
            monsterData.allActionData.ForEach(delegate (DataBaseMonster.ActionData act)
            {
                monsterData.monAllAtkID.Add(act.actionID, act);
            });
        }

        MonDirector monsterDirector;
        // A type that already has a pool takes an instance from it; otherwise one object is
        // created directly and a pool of 5 is set up for later spawns of this type.
        if (monPool.ContainsKey(monsterBaseId))
        {
            monsterDirector = monPool[monsterBaseId].useMonster(position, monsterUniqueId);
        }
        else
        {
            monsterDirector = createMonsterGameObject(position, monsterBaseId);
            createMonsterPool(monsterBaseId, 5);
            monsterDirector.monPool = monPool[monsterBaseId];
        }
        monsterDirector.uniqueId = monsterUniqueId;
        // A reused unique id replaces the old director in monsters.
        if (monsters.ContainsKey(monsterUniqueId))
        {
            monsters[monsterUniqueId] = monsterDirector;
        }
        else
        {
            monsters.Add(monsterUniqueId, monsterDirector);
        }

        //Create Monster State Data
        DataStateMonster state = new DataStateMonster();
        state.baseId = monsterBaseId;
        state.isBoss = isBoss;
        // Level is rolled separately for bosses and regular monsters, and all three stats are
        // taken for that level.
        int level = (isBoss) ? (DataManager.battleProgress.getBossRandomLevel()) : (DataManager.battleProgress.getMonsterRandomLevel());
        if (isBoss)
        {
            bossMonster = monsterDirector;
        }
        // HP starts full.
        state.HpMax = state.Hp = monsterData.getParameterHPMax_ByLevel(level);
        state.Attack = monsterData.getParameterAttack_ByLevel(level);
        state.Defence = monsterData.getParameterDefense_ByLevel(level);
        // Dictionary.Add throws on a duplicate key, so the unique id must not already be in
        // monsterState; monsterClear empties it before each battle.
        DataManager.monsterState.Add(monsterUniqueId, state);

        return monsterDirector;
    }

    /// <summary>
    /// Instantiates the monster controller prefab, marks it as a monster and initialises it with
    /// unique id -1; createNewMonster sets the real id afterwards.
    /// </summary>
    public static MonDirector createMonsterGameObject(Vector3 position, int monsterBaseId)
    {
        GameObject monsterObj = Instantiate(Resources.Load<GameObject>("Units/Prefabs/" + "objMonsterController"), position, Quaternion.identity) as GameObject;
        MonDirector monsterDirector = monsterObj.GetComponent(typeof(MonDirector)) as MonDirector;
        monsterDirector.unitType = UnitDirector.types.Monster;
        monsterDirector.tag = "Monster";
        monsterDirector.recCreateMonster(position, -1, monsterBaseId, null, true);
        return monsterDirector;
    }

    /// <summary>
    /// Monster pools keyed by monster base id.
    /// </summary>
    public Dictionary<int, MonsterPool> monPool = new Dictionary<int, MonsterPool>();
    /// <summary>
    /// Does nothing when a pool for the id exists, so the size from the first call stays: a pool
    /// made with size 2 in battleCreateMonsterPool is not grown by the size 5 in createNewMonster.
    /// </summary>
    public void createMonsterPool(int baseId, int size)
    {
        if (!monPool.ContainsKey(baseId))
        {
            monPool.Add(baseId, new MonsterPool(baseId, size));
        }
    }

    /// <summary>
    /// Empties and then replaces the monster registry, the monster state table and the pools, so
    /// code still holding the old dictionaries sees them empty. bossMonster is left as it was.
    /// </summary>
    void monsterClear()
    {
        monsters.Clear();
        monsters = new Dictionary<int, MonDirector>();

        DataManager.monsterState.Clear();
        DataManager.monsterState = new Dictionary<int, DataStateMonster>();

        monPool.Clear();
        monPool = new Dictionary<int, MonsterPool>();
    }

    /// <summary>
    /// Handles the player or mercenary hitting a monster; ids not in monsters are ignored. It
    /// places the hit effect on the struck part, plays the action's screen, shake and camera
    /// effects, records the hit time, shows the number and then calls the monster's recDamage.
    /// </summary>
    public void monsterDamage(int monsterUniqueId, int actionId, int characterUniqueId, Element.types element, int damagePoint, damagePointTypes damagePointType, float damageScrollDirection, int attackerHitCount, int damageOnPartIndex, bool hurt, int raiseMode)
    {
        if (monsters.ContainsKey(monsterUniqueId))
        {
            MonDirector monsterController = monsters[monsterUniqueId];

            // A positive direction scrolls effects and numbers right; zero or negative scrolls
            // left.
            Vector3 scroll = (damageScrollDirection > 0) ? (Vector3.right) : (Vector3.left);
            Vector3 position = Effect.getEfxMonsterDamagePos(monsterController, damageOnPartIndex, scroll);
            position.z -= 0.5f;     // Monster must be left of character

            bool isCriticalDamage = (damagePointType == damagePointTypes.playerCriticalDamage) || (damagePointType == damagePointTypes.monsterCriticalDamage);

            DataBaseCharacter.ActionData actData;
            ChaDirector attacker;
            // An id of -1, as given to the mercenary, uses the mercenary's class actions; any
            // non-negative id uses the player's.
            if (characterUniqueId > -1)
            {
                actData = DataBase.AccessData<DataBaseCharacter>((int)ChaDirector.main.chaType).actions[Action.convertIdToKey(actionId)];
                attacker = ChaDirector.main;
            }
            else
            {
                actData = DataBase.AccessData<DataBaseCharacter>((int)ChaDirector.mercenary.chaType).actions[Action.convertIdToKey(actionId)];
                attacker = ChaDirector.mercenary;
            }
            
            displayUnitOnDamageEfx(monsterController, attacker, actData.efxOnDmgFlag, actData.efxOnDmg, actData.overrideDamageSFX, actData.overrideDamageSFXOnElement, isCriticalDamage, element, position, scroll);

            if (actData.efxScreenSplashHard) { UIPlay.main.dmgEfxHardTrigger(); }
            if (actData.efxScreenSplashSoft) { UIPlay.main.dmgEfxSoftTrigger(); }
            if (actData.efxCameraShake) { CameraControl.main.shakeEfxStart(0.048f, 0.18f); }
            // Camera views flagged to apply by time are skipped here; only the others start on
            // damage.
            if (actData.onDamageCameraView != CameraControl.OnDamageCameraViews.None && (!actData.applyCameraViewByTime))
            {
                CameraControl.main.StartCoroutine(CameraControl.main.startOnDamageCameraView(actData.onDamageCameraView, actData.onDamageCameraViewDuration));
            }

            // Set before recDamage so the monster's stats already hold this hit time when it
            // handles the damage.
            monsterController.monStats.lastTimeHitByPlayer = Time.time;
            dmgShow(damagePoint, damagePointType, position, scroll);
            monsterController.recDamage(scroll, hurt, element, damagePoint, damagePointType, attackerHitCount, damageOnPartIndex, raiseMode);
        }
    }

    /// <summary>
    /// Unknown ids are ignored; the bounce style enum is passed on as its int value.
    /// </summary>
    public void recMonsterKnock(int monsterUniqueId, float bounceDirection, bool applyFall, bool applyDead, DataBaseSkill.BounceStyles bounceStyle)
    {
        if (monsters.ContainsKey(monsterUniqueId))
        {
            monsters[monsterUniqueId].recBounce(bounceDirection, applyFall, applyDead, (int)bounceStyle);
        }
    }

    public static Material getMonMaterial(int monsterID)
    {
        // Six-digit id: monster 123 gives matMon000123_Main.
        return DataBaseMonster.assetLoad<Material>(monsterID, "matMon" + string.Format("{0:000000}", monsterID) + "_Main", ".mat");
    }

    /// <summary>
    /// Starts one defeat effect if the queue has any. The effect goes at the monster's position, or
    /// one unit right of the player when the monster is no longer registered. The dequeued object
    /// is not put back here.
    /// </summary>
    public void monsterDefeatEfx(int monsterUniqueId, int score, float time)
    {
        if (efxMonsterDefeat.Count > 0)
        {
            Vector3 pos;
            if (monsters.ContainsKey(monsterUniqueId))
            {
                pos = monsters[monsterUniqueId].thisTransform.position;
            }
            else
            {
                pos = ChaDirector.main.thisTransform.position + new Vector3(1, 0, 0);
            }

            GameObject efxMonsterDefeatObj = efxMonsterDefeat.Dequeue();
            efxMonsterDefeatObj.GetComponent<EffectMonsterDefeat>().StartEffect(score, time, pos);
        }
    }

    /// <summary>
    /// Like monsterClear, replaces the guest registry and the guest material list with new empty
    /// ones.
    /// </summary>
    void guestClear()
    {
        guests.Clear();
        guests = new Dictionary<long, ChaDirector>();

        guestsChaMaterials.Clear();
        guestsChaMaterials = new List<Material>();
    }

    /// <summary>
    /// One shared material per equipment id, matched by the material's name being the id as text.
    /// </summary>
    public List<Material> guestsChaMaterials = new List<Material>();
    /// <summary>
    /// Creates a material for the id only if none with that name exists, so repeated calls leave
    /// one material per id.
    /// </summary>
    public void guestsChaMaterialSet(int equipmentID)
    {
        bool add = false;
        string equipmentIDStr = equipmentID.ToString();
        for (int i = 0; i < guestsChaMaterials.Count; i++)
        {
            if (guestsChaMaterials[i].name == equipmentIDStr) { add = true; break; }
        }
        if (!add)
        {
            Material mat = new Material(GameManager.shaChaBody_AlphaTest);
            mat.name = equipmentIDStr;
            guestsChaMaterials.Add(mat);
        }
    }

    /// <summary>
    /// Linear search by name; returns null when guestsChaMaterialSet has not been called for the
    /// id.
    /// </summary>
    public Material guestsChaMaterialGet(int equipmentID)
    {
        string equipmentIDStr = equipmentID.ToString();
        for (int i = 0; i < guestsChaMaterials.Count; i++)
        {
            if (guestsChaMaterials[i].name == equipmentIDStr) { return guestsChaMaterials[i]; }
        }
        return null;
    }

    /// <summary>
    /// Final step of the lobby and stage enter coroutines, acting on sceneOperationMode. Lobby
    /// creates the player from the current slot, waits until it is ready and then starts the
    /// lobby's guest, mercenary and quest coroutines. Battle runs battleInitialize and
    /// stageInitialize in order, then starts the Begin phase without waiting for it. Afterwards the
    /// loading screen is hidden and cleared, and the mode returns to None.
    /// </summary>
    IEnumerator sceneInitializeProcess(int sceneID)
    {
        if (sceneOperationMode == SceneInitializeModes.CharacterSelect)
        {


        }
        else if (sceneOperationMode == SceneInitializeModes.Lobby)
        {
            ChaDirector play = createNewCharacterFromSlot(DataManager.dataAccount.chaPlayingSlot, sceneOperationMode);
            // Polled once per frame; the lobby UI steps after this expect the player to be built.
            while (!play.isReady)
            {
                yield return new WaitForEndOfFrame();
            }

            //Guest Preload Process / Mission Mercenary Process
            UILobby.main.StartCoroutine(UILobby.main.guestUnitSpawn());
            UILobby.main.missionMercenaryCreateList();
            UILobby.main.StartCoroutine(UILobby.main.missionMercenaryCreateList_GetAvatarImage());
            UILobby.main.StartCoroutine(UILobby.main.questInfoUpdate());
        }
        else if (sceneOperationMode == SceneInitializeModes.Battle)
        {
            logs.Add("Battle Scene Initialize 1....");
            // Monster pools are built before the characters, and the phase change starts only
            // after both.
            yield return StartCoroutine(battleInitialize());
            logs.Add("Battle Scene Initialize 2....");
            yield return StartCoroutine(stageInitialize());
            logs.Add("Battle Scene Initialize 3....");
            StartCoroutine(battleChangePhase(DataManager.BattleProgress.Phases.Begin, 0));
            logs.Add("Battle Scene Initialize 4....");
        }

        // Runs only when a loading screen exists; the 0.2 second pause comes between hiding its
        // group and clearing it.
        if (UILoading.main != null)
        {
            UIX.groupLoading.toggle(false);
            yield return new WaitForSeconds(0.2f);
            UILoading.main.clear();
        }
        sceneOperationMode = SceneInitializeModes.None;
    }

    /// <summary>
    /// Scene Register Preprocess
    /// </summary>
    public void registerEnter()
    {
        // Starts the coroutine so the caller returns at once.
        StartCoroutine(registerEnterProcess());
    }

    /// <summary>
    /// Waits 0.6 seconds, then loads the initialize scene in Login mode, opens the login group,
    /// starts track 1 and calls loginMethod with 1. UIInitialize.mode is set before the load, and
    /// one extra frame passes before UIInitialize.main is used.
    /// </summary>
    IEnumerator registerEnterProcess()
    {
        yield return new WaitForSeconds(0.6f);
        sceneOperationMode = SceneInitializeModes.Register;

        //Load Scene
        UIInitialize.mode = UIInitialize.Modes.Login;
        yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("scn000_Initialize");
        yield return new WaitForEndOfFrame();
        UIX.groupLogin.toggle(true);
        BGMControl.main.playBGM(BGMControl.Tracks.Track01, 3f);
        UIInitialize.main.loginMethod(1);
    }
    
    /// <summary>
    /// Scene CharacterSelect Preprocess
    /// </summary>
    public void characterSelectEnter()
    {
        StartCoroutine(characterSelectEnterProcess());
    }

    /// <summary>
    /// Like registerEnterProcess but in CharacterSelect mode: requests shop data if not yet loaded,
    /// shows a loading status, waits for the select screen to initialise, hides the status and
    /// enters the select screen with -1.
    /// </summary>
    IEnumerator characterSelectEnterProcess()
    {
        yield return new WaitForSeconds(0.6f);
        sceneOperationMode = SceneInitializeModes.CharacterSelect;
        if (!PremiumShop.initialized)
        {
            NetworkManager.main.reqShopData();
        }

        //Load Scene
        UIInitialize.mode = UIInitialize.Modes.CharacterSelect;
        yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("scn000_Initialize");
        yield return new WaitForEndOfFrame();
        UIX.groupLogin.toggle(true);
        BGMControl.main.playBGM(BGMControl.Tracks.Track01, 3f);
        yield return new WaitForSeconds(0.4f);
        UIInitialize.main.loginText_Status.text = "Loading Content...";
        UIInitialize.main.loginStatusGroupControl.toggle(true);
        yield return new WaitForSeconds(1.2f);

        yield return UICharacterManager.main.StartCoroutine(UICharacterManager.main.selectScreenInitialize());
        UIInitialize.main.loginStatusGroupControl.toggle(false);
        yield return new WaitForSeconds(0.4f);
        UICharacterManager.main.enterSelectScreen(-1);
    }

    /// <summary>
    /// Scene Lobby Preprocess
    /// </summary>
    public void lobbyEnter(UILobby.Modes enterLobbyMode)
    {
        StartCoroutine(lobbyEnterProcess(enterLobbyMode));
    }

    /// <summary>
    /// Lobby entry: shows the loading scene, saves or waits for account data, clears battle units
    /// and guests, builds the list of bundles the lobby needs, then streams those bundles and loads
    /// the lobby scene in parallel. Once both finish it starts the lobby music, builds the lobby
    /// effect pool, runs UILobby's avpInitialize and then sceneInitializeProcess.
    /// </summary>
    IEnumerator lobbyEnterProcess(UILobby.Modes enterLobbyMode)
    {
        yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("scn001_Loading");

        BGMControl.main.clearBGM(1f);
        lobbyStreamingComplete = false;
        lobbyLoadSceneComplete = false;

        // Waits frame by frame until UILoading.main exists, since the next line writes to it.
        while (UILoading.main == null)
        {
            yield return new WaitForEndOfFrame();
        }

        UILoading.main.loadText_Status.text = "Waiting...";
        //Data Upload Process
        if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest)
        {
            DataManager.SaveGuestData();
        }
        // When online and unit data has not been confirmed sent, polls once a second for up to 30
        // seconds, then carries on whether or not it arrived.
        if (GameManager.connectedToServer)
        {
            if (!DataManager.unitDataSent)
            {
                int waitTime = 0;
                while (!DataManager.unitDataSent && waitTime < 30)
                {
                    yield return new WaitForSeconds(1);
                    waitTime += 1;
                }
            }
        }
        DataManager.unitInitializeData();
        if (!PremiumShop.initialized)
        {
            NetworkManager.main.reqShopData();
        }
        if (DataManager.questUnlockCost == 0)
        {
            NetworkManager.main.reqQuestUnlockCost();
        }

        // Units from a previous battle and old guests are cleared before the new guest and
        // mercenary lists are built.
        monsterClear();
        guestClear();
        DataManager.createGuestList();
        DataManager.createMercenaryList();

        //Lobby Preload Asset
        List<string> streamingAssetList = new List<string>();
        // The list is kept free of duplicates, so bundles shared by several characters are
        // streamed once; null guest slots are skipped.
        streamingAssetListUpdate(ref streamingAssetList, DataManager.assetGetStreamingBundleList_DefaultObject());
        streamingAssetListUpdate(ref streamingAssetList, DataManager.assetGetStreamingBundleList_Character(DataManager.dataAccount.getCurrentCharacter()));
        for (int i = 0; i < DataManager.guestList.Length; i++)
        {
            if (DataManager.guestList[i] != null)
            {
                streamingAssetListUpdate(ref streamingAssetList, DataManager.assetGetStreamingBundleList_Character(DataManager.guestList[i]));
            }
        }
        for (int i = 0; i < DataManager.mercenaryList.Length; i++)
        {
            streamingAssetListUpdate(ref streamingAssetList, DataManager.assetGetStreamingBundleList_Character(DataManager.mercenaryList[i]));
        }
        streamingAssetListUpdate(ref streamingAssetList, DataManager.assetGetStreamingBundleList_BGM(BGMControl.Tracks.Track02));

        // Started without waiting so it runs alongside the scene load below.
        StartCoroutine(lobbyEnterProcess_CheckStreamingBundle(streamingAssetList));

        // Set before the lobby scene loads so sceneInitializeProcess later runs the lobby branch;
        // stayInLobby also keeps battleUpdate idle.
        sceneOperationMode = SceneInitializeModes.Lobby;
        UILobby.mode = enterLobbyMode;
        stayInLobby = true;

        StartCoroutine(lobbyEnterProcess_CheckLoadScene());

        // Continues only after both the bundle stream and the scene load report complete.
        while (!lobbyStreamingComplete || !lobbyLoadSceneComplete)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
        BGMControl.main.playBGM(BGMControl.Tracks.Track02, 3f);
        // In lobby mode this builds only the move dust pool.
        yield return StartCoroutine(ObjectPoolInitialize(true));

        float processTime = Time.realtimeSinceStartup;

        yield return UILobby.main.StartCoroutine(UILobby.main.avpInitialize());
        StartCoroutine(sceneInitializeProcess(0));
    }

    /// <summary>
    /// Appends each entry not already present, keeping order: {a, b} plus {b, c} becomes {a, b, c}.
    /// Each Contains is a linear search.
    /// </summary>
    public void streamingAssetListUpdate(ref List<string> list, string[] additionalList)
    {
        for (int i = 0; i < additionalList.Length; i++)
        {
            if (!list.Contains(additionalList[i]))
            {
                list.Add(additionalList[i]);
            }
        }
    }

    /// <summary>
    /// Registers the list with the loading screen for progress display, then waits for DataManager
    /// to preload every bundle and raises lobbyStreamingComplete.
    /// </summary>
    IEnumerator lobbyEnterProcess_CheckStreamingBundle(List<string> streamingAssetList)
    {
        lobbyStreamingComplete = false;
        float processTime = Time.realtimeSinceStartup;
        UILoading.main.progressSetStreamingBundleList(streamingAssetList.ToArray(), true);
        yield return DataManager.main.StartCoroutine(DataManager.main.assetBundlePreloading(streamingAssetList.ToArray()));
        lobbyStreamingComplete = true;
    }

    /// <summary>
    /// Loads the lobby scene and raises lobbyLoadSceneComplete when done.
    /// </summary>
    IEnumerator lobbyEnterProcess_CheckLoadScene()
    {
        lobbyLoadSceneComplete = false;
        float processTime = Time.realtimeSinceStartup;

        yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("scn003_Lobby");
        lobbyLoadSceneComplete = true;
    }

    /// <summary>
    /// Scene Battle Preprocess
    /// </summary>
    public void stageEnter(int stageID)
    {
        StartCoroutine(stageEnterProcess(stageID));
    }

    /// <summary>
    /// Stage entry: shows the loading scene, resets battle state, loads the stage data, picks a
    /// battle scene by level, preloads its bundles and loads the scene, then builds the play UI,
    /// effect root, effect pools and ground colliders before running sceneInitializeProcess.
    /// </summary>
    IEnumerator stageEnterProcess(int stageID)
    {
        yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("scn001_Loading");
        BGMControl.main.clearBGM(1f);

        if (!PremiumShop.initialized)
        {
            NetworkManager.main.reqShopData();
        }

        monsterClear();
        List<string> streamingAssetList = new List<string>();
        // Sent with the playing slot, a fixed 10 and the stage id.
        NetworkManager.main.reqUpdateStamina(DataManager.dataAccount.chaPlayingSlot, 10, stageID);

        MonAI.GlobalAIThink = true;
        battleWaiting = false;
        // Phase None keeps battleUpdate idle until battleChangePhase sets Begin during scene
        // initialisation.
        DataManager.battleProgress.phase = DataManager.BattleProgress.Phases.None;
        DataManager.battleData = DataBase.AccessData<DataBaseBattle>(stageID);
        streamingAssetList.AddRange(DataManager.assetGetStreamingBundleList_Monster(DataManager.battleData));

        string sceneRandomName = string.Empty;
        // Level 1 to 11 draws from the first four scenes, 12 to 23 from the first eight, and 24 or
        // more from all ten.
        if (DataManager.dataAccount.getCurrentCharacter().lv < 12)
        {
            sceneRandomName = battleSceneList[UnityEngine.Random.Range(0, battleSceneRandomRange[0])];
        }
        else if (DataManager.dataAccount.getCurrentCharacter().lv < 24)
        {
            sceneRandomName = battleSceneList[UnityEngine.Random.Range(0, battleSceneRandomRange[1])];
        }
        else
        {
            sceneRandomName = battleSceneList[UnityEngine.Random.Range(0, battleSceneRandomRange[2])];
        }

        // Bundle name from the lower-cased scene name: scn104_Mission becomes
        // asb_scn104_mission.unity3d.
        string sceneBundleName = "asb_" + sceneRandomName.ToLower() + ".unity3d";
        streamingAssetList.Add(sceneBundleName);
        streamingAssetList.AddRange(DataManager.assetGetStreamingBundleList_BGM(BGMControl.Tracks.Track06));

        UILoading.main.progressSetStreamingBundleList(streamingAssetList.ToArray(), false);
        yield return DataManager.main.StartCoroutine(DataManager.main.assetBundlePreloading(streamingAssetList.ToArray()));

        logs.Add("Load Asset Complete....");
        // Both are set before the scene load so sceneInitializeProcess runs the battle branch and
        // battleUpdate is no longer held by the lobby flag.
        sceneOperationMode = SceneInitializeModes.Battle;
        stayInLobby = false;

        // In the editor the scene loads by name; elsewhere the first scene path in the loaded
        // bundle is used, reduced to its file name without extension. If the bundle is not loaded
        // or holds no scenes, no scene is loaded and the steps below still run.
        if (Application.isEditor)
        {
            yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneRandomName);
        }
        else if (DataManager.assetBundleLoaded.ContainsKey(sceneBundleName))
        {
            string[] scenePaths = DataManager.assetBundleLoaded[sceneBundleName].GetAllScenePaths();
            if (scenePaths.Length > 0)
            {
                string sceneName = System.IO.Path.GetFileNameWithoutExtension(scenePaths[0]);
                yield return new WaitForEndOfFrame();
                yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
            }
        }
        GameObject guiPlayContainer = Instantiate(Resources.Load<GameObject>("GUI/Prefabs/objUIPlay"));

        // A new root is made for each stage and is passed to the effect pools built next and to
        // the effect pools made in battleCreateMonsterPool.
        EffectRoot = new GameObject("EffectRoot").transform;
        EffectRoot.position = Vector3.zero;

        // Resets SkillSystem.ObjPool, which battleCreateMonsterPool fills later during
        // sceneInitializeProcess, so this must run first.
        yield return StartCoroutine(ObjectPoolInitialize(false));
        logs.Add("Efx Pool Complete....");

        PlatformController.CreateGroundColliderSet();
        
        StartCoroutine(sceneInitializeProcess(stageID));
    }

    /// <summary>
    /// Initialises mercenary and character battle parameters, then creates the player and, when
    /// enabled, the mercenary, waiting each frame until every created character reports ready.
    /// </summary>
    IEnumerator stageInitialize()
    {
        DataManager.mercenaryBattleParameterInitialize();
        DataManager.characterBattleParameterInitialize();

        if (DataManager.mercenaryEnabled)
        {
            ChaDirector play = createNewCharacterFromSlot(DataManager.dataAccount.chaPlayingSlot, sceneOperationMode);
            ChaDirector mercenary = createNewMercenary();
            while (!play.isReady || !mercenary.isReady)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            ChaDirector play = createNewCharacterFromSlot(DataManager.dataAccount.chaPlayingSlot, sceneOperationMode);
            while (!play.isReady)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Counts monster states with HP above zero, bosses included. It recounts only when more than
    /// 0.1 seconds have passed since the last recount and otherwise returns the cached value, so
    /// calls at 5.00 and 5.05 seconds return the same number.
    /// </summary>
    int stageGetMonsterTotalAlive()
    {
        if (Time.time - stageMonsterTotalAliveLastTime > 0.1f)
        {
            stageMonsterTotalAliveLastTime = Time.time;
            int total = 0;
            foreach (KeyValuePair<int, DataStateMonster> data in DataManager.monsterState)
            {
                if (data.Value.Hp > 0)
                {
                    total++;
                }
            }
            stageMonsterTotalAliveLastCheck = total;
            return total;
        }
        else
        {
            return stageMonsterTotalAliveLastCheck;
        }
    }
    
    /// <summary>
    /// Same throttled count as stageGetMonsterTotalAlive with bosses left out, using its own cache
    /// and timestamp.
    /// </summary>
    int stageGetMinionTotalAlive()
    {
        if (Time.time - stageMinionTotalAliveLastTime > 0.1f)
        {
            stageMinionTotalAliveLastTime = Time.time;
            int total = 0;
            foreach (KeyValuePair<int, DataStateMonster> data in DataManager.monsterState)
            {
                if (data.Value.Hp > 0 && !data.Value.isBoss)
                {
                    total++;
                }
            }
            stageMinionTotalAliveLastCheck = total;
            return total;
        }
        else
        {
            return stageMinionTotalAliveLastCheck;
        }
    }

    /// <summary>
    /// Resets battle parameters and the alive count caches, then builds the monster pools. Zeroed
    /// timestamps make the next count a full recount once Time.time passes 0.1.
    /// </summary>
    IEnumerator battleInitialize()
    {
        DataManager.battleParameterInitialize();
        stageMonsterTotalAliveLastCheck = 0;
        stageMonsterTotalAliveLastTime = 0;
        stageMinionTotalAliveLastCheck = 0;
        stageMinionTotalAliveLastTime = 0;

        float processTime = Time.realtimeSinceStartup;
        yield return StartCoroutine(battleCreateMonsterPool());
    }

    /// <summary>
    /// Prepares pools for the monsters of the current block of three groups, starting at the
    /// current group. With current index 4, minGroup is 3 and maxGroup is 6, so groups 4 and 5 are
    /// scanned. Each monster id is pooled once, then the effect objects those monster types list
    /// for preloading are turned into skill effect pools.
    /// </summary>
    public IEnumerator battleCreateMonsterPool()
    {
        battleCreateMonsterPoolProgressing = true;

        int minGroup = DataManager.battleProgress.groupDataCurrentIndex - (DataManager.battleProgress.groupDataCurrentIndex % 3);
        int maxGroup = minGroup + 3;
        List<int> monsterList = new List<int>();
        for (int i = 0; i < DataManager.battleData.groups.Count; i++)
        {
            if (i >= DataManager.battleProgress.groupDataCurrentIndex && i >= minGroup && i < maxGroup)
            {
                for (int j = 0; j < DataManager.battleData.groups[i].spawnMonsters.Count; j++)
                {
                    int monsterID = DataManager.battleData.groups[i].spawnMonsters[j].monsterID;
                    if (!monsterList.Contains(monsterID))
                    {
                        monsterList.Add(monsterID);
                        createMonsterPool(monsterID, 2);
                        int timeCounter = 0;
                        // Polls every 0.25 seconds until the pool holds at least its start size;
                        // after 61 polls, about 15 seconds, it moves on anyway.
                        while (true)
                        {
                            yield return new WaitForSeconds(0.25f);
                            if (monPool.ContainsKey(monsterID) && (monPool[monsterID].pool.Count >= monPool[monsterID].startSize))
                            {
                                break;
                            }
                            timeCounter++;
                            if (timeCounter > 60) { break; }
                        }
                    }
                }
                // A boss gets a pool of 1 and a single 0.25 second wait with no readiness check.
                if (DataManager.battleData.groups[i].spawnBossEnabled)
                {
                    int bossID = DataManager.battleData.groups[i].spawnBoss.monsterID;
                    if (!monsterList.Contains(bossID))
                    {
                        monsterList.Add(bossID);
                        createMonsterPool(DataManager.battleData.groups[i].spawnBoss.monsterID, 1);
                        yield return new WaitForSeconds(0.25f);
                    }
                }
            }
        }

        //MonSefAtk Effect Preload
        List<GameObject> efxObjList = new List<GameObject>();
        List<AudioClip> efxSFXList = new List<AudioClip>();
        for (int i = 0; i < monsterList.Count; i++)
        {
            DataBase.AccessData<DataBaseMonster>(monsterList[i]).getPreload(ref efxObjList, ref efxSFXList);
        }

        float processTime = Time.realtimeSinceStartup;
        // Each new effect prefab gets a pool of 10, and one extra copy is instantiated and
        // destroyed a frame later; prefabs already pooled are skipped.
        for (int i = 0; i < efxObjList.Count; i++)
        {
            if (!SkillSystem.ObjPool.ContainsKey(efxObjList[i]))
            {
                UnityEngine.Object preloadObj = UnityEngine.Object.Instantiate(efxObjList[i], Vector3.zero, Quaternion.identity);
                SkillSystem.ObjPool.Add(efxObjList[i], new ObjectPool(efxObjList[i], 10, true, true, false, EffectRoot));
                yield return new WaitForEndOfFrame();
                UnityEngine.Object.Destroy(preloadObj);
            }
        }

        battleCreateMonsterPoolProgressing = false;
    }

    /// <summary>
    /// Clears each monster pool with a frame between them, then resets the monster registries, then
    /// destroys every queued object in each skill effect pool, again one frame per pool.
    /// </summary>
    public IEnumerator battleClearMonsterPool()
    {
        foreach (KeyValuePair<int, MonsterPool> mp in monPool)
        {
            mp.Value.clearPool();
            yield return new WaitForEndOfFrame();
        }
        monsterClear();
        //Effect
        foreach (KeyValuePair<GameObject, ObjectPool> op in SkillSystem.ObjPool)
        {
            while (op.Value.objs.Count > 0)
            {
                UnityEngine.Object.Destroy(op.Value.objs.Dequeue());
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Runs every frame but acts only in the Play phase and outside the lobby; the other phases are
    /// driven by battleChangePhase.
    /// </summary>
    void battleUpdate()
    {
        if(DataManager.battleProgress.phase == DataManager.BattleProgress.Phases.None || stayInLobby) { return; }

        switch (DataManager.battleProgress.phase)
        {
            case DataManager.BattleProgress.Phases.Initialize:
                break;
            case DataManager.BattleProgress.Phases.Begin:
                break;
            case DataManager.BattleProgress.Phases.Play:
                battleUpdatePhase_Play();
                threadCharacter_Update();
                DataManager.characterBattleParameter.updateOverdrivePointGainMultiplier();
                break;
            case DataManager.BattleProgress.Phases.End:
                break;
            case DataManager.BattleProgress.Phases.PostProcess:
                break;
        }
    }
    
    /// <summary>
    /// One frame of the wave spawner. While battleWaiting is set it does nothing. Otherwise it
    /// spends the countdown, refreshes the alive counts, and then either ends the battle, closes a
    /// finished wave, spawns the next monster of the current pattern, or switches the camera back
    /// to movement once all monsters are gone.
    /// </summary>
    void battleUpdatePhase_Play()
    {
        if (battleWaiting) { return; }
        // Local copy of the current group's boss flag; it is updated together with the stored flag
        // when the boss spawns below.
        bool battleBossAlreadySpawn = DataManager.battleProgress.bossAlreadySpawn[DataManager.battleProgress.groupDataCurrentIndex];
        // The battle can only be marked ended after the time stock runs out and the current
        // group's boss has spawned.
        if (DataManager.battleProgress.timeCountdownEnabled)
        {
            DataManager.battleProgress.DeleteTimeStock(Time.deltaTime);
            if (!DataManager.battleProgress.battleEnd)
            {
                if (DataManager.battleProgress.timeStock <= 0 && (battleBossAlreadySpawn))
                {
                    DataManager.battleProgress.battleEnd = true;
                }
            }
        }

        stageGetMonsterTotalAlive();
        stageGetMinionTotalAlive();

        // End is requested when no monster is alive, the battle is marked ended and the boss has
        // spawned; the battleChangingPhase check stops repeated requests while the change runs.
        if (stageMonsterTotalAliveLastCheck == 0 && DataManager.battleProgress.battleEnd && battleBossAlreadySpawn)
        {
            if (!battleChangingPhase)
            {
                StartCoroutine(battleChangePhase(DataManager.BattleProgress.Phases.End, 0));
            }
        }
        else if (!DataManager.battleProgress.battleEnd)
        {
            bool currentGroupBossExist = DataManager.battleData.groups[DataManager.battleProgress.groupDataCurrentIndex].spawnBossEnabled;

            // The current pattern has spawned all its monsters, so nothing more spawns until the
            // wave is closed.
            if (DataManager.battleProgress.spawnMonsterTotalInCurrentPattern >= DataManager.battleProgress.getSpawnPatternAmount())
            {
                if (stageMinionTotalAliveLastCheck == 0)
                {
                    // The boss appears only after the first wave of a group that has a boss, and
                    // only once per group. It spawns 10 units ahead of the player on x.
                    if (DataManager.battleProgress.spawnTotalWaveInGroup == 0 && currentGroupBossExist && !battleBossAlreadySpawn)
                    {
                        Debug.LogWarning("Let's Spawn Boss !!!!!!!");
                        int generateID = DataManager.monsterGenerateID();
                        int battleBossSpawnID = DataManager.battleData.groups[DataManager.battleProgress.groupDataCurrentIndex].spawnBoss.monsterID;
                        MonDirector boss = createNewMonster(true, new Vector3(ChaDirector.main.thisTransform.position.x + 10, 0, 0), generateID, battleBossSpawnID);
                        battleBossAlreadySpawn = DataManager.battleProgress.bossAlreadySpawn[DataManager.battleProgress.groupDataCurrentIndex] = true;
                        UIPlay.main.warnOpen(boss);
                        // Raises the cached count so the group check below does not see zero
                        // monsters in the same frame and advance before the boss is counted.
                        stageMonsterTotalAliveLastCheck++;
                    }

                    // Closing a wave: its time starts the interval before the next wave, the
                    // pattern advances and its spawn count resets.
                    DataManager.battleProgress.waveClearAtTime = Time.time;
                    Debug.LogWarning("End of the wave......");
                    DataManager.battleProgress.moveNextPattern();
                    DataManager.battleProgress.spawnMonsterTotalInCurrentPattern = 0;
                    DataManager.battleProgress.clearWaveTotal++;
                    DataManager.battleProgress.spawnTotalWaveInGroup++;
                }

                // The group advances only when nothing is alive and the group's boss has spawned.
                if (stageMonsterTotalAliveLastCheck == 0 && stageMinionTotalAliveLastCheck == 0 && battleBossAlreadySpawn)
                {
                    DataManager.battleProgress.setNextGroup();
                    Debug.LogWarning("Start Next Group " + DataManager.battleProgress.groupDataCurrentIndex);
                }
            }
            else if (Time.time - DataManager.battleProgress.waveClearAtTime >= DataManager.battleProgress.spawnWaveInterval[DataManager.battleProgress.groupDataCurrentIndex] && DataManager.battleProgress.spawnMonsterEnabled)
            {
                // Reached when the pattern still has monsters to spawn, spawning is enabled, and
                // the group's wave interval has passed since the last wave closed. The first spawn
                // of a wave switches the camera from Move to Battle.
                if (CameraControl.main.stageDisplayMode == CameraControl.DisplayStageModes.Move)
                {
                    CameraControl.main.changeStageParameter(CameraControl.DisplayStageModes.Battle);
                    Debug.LogWarning("Enter New wave......");
                }
                // One monster per unit interval: with a wave interval of 3 and a unit interval of
                // 0.5, a wave closed at 10 s starts spawning at 13 s and adds one monster every
                // 0.5 s until the pattern amount is reached.
                if (Time.time - DataManager.battleProgress.spawnMonsterLastTime >= DataManager.battleProgress.spawnUnitInterval[DataManager.battleProgress.groupDataCurrentIndex])
                {
                    DataManager.battleProgress.spawnMonsterLastTime = Time.time;
                    int generateID = DataManager.monsterGenerateID();
                    int battleSpawnMonsterID = DataManager.battleSpawnMonsterID();
                    // An id of -1 spawns nothing this tick, though the spawn time was already
                    // updated.
                    if (battleSpawnMonsterID > -1)
                    {
                        createNewMonster(false, new Vector3(ChaDirector.main.thisTransform.position.x + 10, 0, 0), generateID, battleSpawnMonsterID);

                        DataManager.battleProgress.spawnMonsterTotal++;
                        DataManager.battleProgress.spawnMonsterTotalInCurrentPattern++;

                        // Bumped by hand so the counts stay above zero until the next recount, up
                        // to 0.1 s later.
                        stageMonsterTotalAliveLastCheck++;
                        stageMinionTotalAliveLastCheck++;
                    }
                }
            }
            else if (stageMonsterTotalAliveLastCheck == 0 && stageMinionTotalAliveLastCheck == 0)
            {
                // Between waves, once nothing is alive and the player starts moving, the camera
                // returns to Move mode and the wave report opens.
                if (CameraControl.main.stageDisplayMode == CameraControl.DisplayStageModes.Battle)
                {
                    if (ChaDirector.main.isMoving)
                    {
                        CameraControl.main.changeStageParameter(CameraControl.DisplayStageModes.Move); 
                        UIPlay.main.StartCoroutine(UIPlay.main.waveReportOpenProcess(false));
                    }
                }
            }
        }
        // When spawning is turned off, any remaining minions are removed.
        if (!DataManager.battleProgress.spawnMonsterEnabled && stageMinionTotalAliveLastCheck > 0)
        {
            ProcessManager.monsterMinionEliminateAll();
        }
    }

    /// <summary>
    /// Locks the play UI and starts the boss death wait.
    /// </summary>
    public void battleWaitingBossDie()
    {
        UIPlay.main.Lock();
        StartCoroutine(battleWaitingBossDieProcess());
    }

    /// <summary>
    /// Pauses the wave loop through battleWaiting for 5.8 seconds in all: the HUD is hidden after 2
    /// seconds, the UI unlocks after 3.8 more, and a block the player is holding is finished before
    /// the loop resumes.
    /// </summary>
    IEnumerator battleWaitingBossDieProcess()
    {
        battleWaiting = true;
        yield return new WaitForSeconds(2f);
        UIPlay.main.hudPlayToggle(false);


        yield return new WaitForSeconds(3.8f);
        UIPlay.main.locking = false;

        if (ChaDirector.main.isBlocking) { ChaDirector.main.recBlockFinish(); }
        battleWaiting = false;
    }

    /// <summary>
    /// Moves the battle to newPhase after additionalDelay seconds; calls made while another change
    /// is running are ignored. Begin plays the intro and chains into Play, Play unlocks the UI and
    /// starts HP regeneration, End runs the outro and chains into PostProcess, and PostProcess
    /// opens the final report.
    /// </summary>
    public IEnumerator battleChangePhase(DataManager.BattleProgress.Phases newPhase, float additionalDelay)
    {
        if (!battleChangingPhase)
        {
            battleChangingPhase = true;
            yield return new WaitForSeconds(additionalDelay);

            switch (newPhase)
            {
                case DataManager.BattleProgress.Phases.Initialize:
                    DataManager.battleProgress.phase = newPhase;
                    break;
                case DataManager.BattleProgress.Phases.Begin:
                    DataManager.battleProgress.phase = newPhase;
                    yield return new WaitForSeconds(0.24f);
                    BGMControl.main.playBGM(BGMControl.Tracks.Track06, 2.4f);

                    UIX.groupBattleEventStart.toggle(true);
                    UIX.groupStageEventBG.toggle(true);
                    yield return new WaitForSeconds(1.5f);
                    UIPlay.main.hudPlayToggle(true);

                    // Cleared before chaining, since the new call checks the flag and would
                    // otherwise return without changing phase.
                    battleChangingPhase = false;
                    StartCoroutine(battleChangePhase(DataManager.BattleProgress.Phases.Play, 0));
                    break;
                case DataManager.BattleProgress.Phases.Play:
                    DataManager.battleProgress.phase = newPhase;
                    UIPlay.main.locking = false;
                    StartCoroutine(threadCharacter_HPRegeneration());
                    break;
                case DataManager.BattleProgress.Phases.End:
                    DataManager.battleProgress.phase = newPhase;

                    UIPlay.main.Lock();
                    yield return new WaitForSeconds(1.7f);
                    UIPlay.main.hudPlayToggle(false);

                    // A group with a boss waits 6.2 seconds before the end banner, otherwise 0.1.
                    bool spawnBossEnabled = DataManager.battleData.groups[DataManager.battleProgress.groupDataCurrentIndex].spawnBossEnabled;
                    if (spawnBossEnabled)
                    {
                        yield return new WaitForSeconds(6.2f);
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    UIX.groupBattleEventEnd.toggle(true);
                    UIX.groupStageEventBG.reset();
                    UIX.groupStageEventBG.toggle(true);

                    BGMControl.main.clearBGM(2f);
                    yield return new WaitForSeconds(1.5f);

                    battleChangingPhase = false;
                    StartCoroutine(battleChangePhase(DataManager.BattleProgress.Phases.PostProcess, 0));
                    break;
                case DataManager.BattleProgress.Phases.PostProcess:
                    DataManager.battleProgress.phase = newPhase;
                    UIPlay.main.StartCoroutine(UIPlay.main.waveReportOpenProcess(true));
                    break;
            }
            battleChangingPhase = false;
        }
    }
    
    /// <summary>
    /// Heals the player once a second while the phase stays Play and stops when it changes. Each
    /// tick adds HPMax times the rate, rounded down and capped at HPMax: HPMax 1000 at rate 0.02
    /// adds 20. No healing happens at HP 0.
    /// </summary>
    public IEnumerator threadCharacter_HPRegeneration()
    {
        while (true)
        {
            if (DataManager.battleProgress.phase == DataManager.BattleProgress.Phases.Play)
            {
                yield return new WaitForSeconds(1);
                if (DataManager.characterBattleParameter.HP > 0)
                {
                    generateHPBase = Mathf.FloorToInt(DataManager.characterBattleParameter.HPMax * DataManager.characterBattleParameter.HPRegenerationRate);
                    if (DataManager.characterBattleParameter.HP + generateHPBase > DataManager.characterBattleParameter.HPMax)
                    {
                        DataManager.characterBattleParameter.HP = DataManager.characterBattleParameter.HPMax;
                    }
                    else { DataManager.characterBattleParameter.HP += generateHPBase; }
                }
            }
            else { break; }
        }
    }

    /// <summary>
    /// Applies a per-second heal item. Absolute values heal that many points; otherwise the value
    /// is a percentage of HPMax, so 5 on HPMax 1000 heals 50. Healing is capped at HPMax. Effects
    /// that are not per-second heals do nothing, and the loop stops early if the phase leaves Play.
    /// </summary>
    public IEnumerator threadItem_HPRegeneration(DataBaseItemUsable.Effect itemEfx)
    {
        int efxTime = 0;
        if (itemEfx.effectType == DataBaseItemUsable.Effect.Types.Heal)
        {
            if (itemEfx.timeDefine == DataBaseItemUsable.Effect.Times.PerSecond)
            {
                while (true)
                {
                    if (DataManager.battleProgress.phase == DataManager.BattleProgress.Phases.Play)
                    {
                        if (itemEfx.valueDefine == DataBaseItemUsable.Effect.ValueDefine.Absolute)
                        {
                            generateHPItem = Mathf.FloorToInt(itemEfx.value);
                        }
                        else
                        {
                            generateHPItem = Mathf.FloorToInt(DataManager.characterBattleParameter.HPMax * (itemEfx.value * 0.01f));
                        }
                        if (DataManager.characterBattleParameter.HP + generateHPItem > DataManager.characterBattleParameter.HPMax)
                        {
                            DataManager.characterBattleParameter.HP = DataManager.characterBattleParameter.HPMax;
                        }
                        else { DataManager.characterBattleParameter.HP += generateHPItem; }
                        // The first tick is immediate and ticks stop at the rounded time count:
                        // time 3 heals three times, one second apart, about 2 seconds in all.
                        efxTime++;
                        if (efxTime < Mathf.RoundToInt(itemEfx.time))
                        {
                            yield return new WaitForSeconds(1);
                        }
                        else
                        {
                            break;
                        }
                    }
                    else { break; }
                }
            }
        }
    }

    /// <summary>
    /// Resets the hit combo once 1.2 seconds pass without a hit, then updates its level every Play
    /// frame.
    /// </summary>
    void threadCharacter_Update()
    {
        if (Time.time - DataManager.characterBattleParameter.hitLastTime > 1.2f)
        {
            DataManager.characterBattleParameter.hitCount = 0;
        }
        DataManager.characterBattleParameter.updateHitCountLevel();
    }

    /// <summary>
    /// Spawns the on-damage effects listed for an attack and decides who plays the hit sound. With
    /// the override flag, or an element other than 0 with the element override, the effects are
    /// spawned with sound on; otherwise they are silent and one of the attacker's own hit sounds
    /// plays instead, if it has any. When the effect flag is off nothing happens.
    /// </summary>
    void displayUnitOnDamageEfx(Component damagerComponent, UnitDirector attackerDirector, bool attackerEfxOnDmgFlag, int[] attackerEfxOnDmgList, bool overrideDamageSFX, bool overrideDamageSFXOnElement, bool criticalFlag, Element.types element, Vector3 damagePos, Vector3 damageWorldDirection)
    {
        if (attackerEfxOnDmgFlag)
        {
            bool efxHitSFXEnabled = false;

            if (overrideDamageSFX) { efxHitSFXEnabled = true; }
            else if (((int)element != 0) && (overrideDamageSFXOnElement)) { efxHitSFXEnabled = true; }
            else
            {
                efxHitSFXEnabled = false;
                
                if (attackerDirector != null && attackerDirector.sfxAttackHits.Length > 0)
                {
                    playSFXUnitDamage(attackerDirector);
                }
            }

            for (int i = 0; i < attackerEfxOnDmgList.Length; i++)
            {
                // Entries of -1 are empty slots and are skipped.
                if (attackerEfxOnDmgList[i] > -1)
                {
                    GameObject efxDamageObj = EffectDamagePool.Load(attackerEfxOnDmgList[i], damagePos, Quaternion.LookRotation(damageWorldDirection, Vector3.up), efxHitSFXEnabled, criticalFlag, element);
                    
                    // An effect carrying EffectAuraTint passes its colour, speed and delay to the
                    // damaged object by message; DontRequireReceiver lets objects without an
                    // efxAuraTint handler ignore it.
                    if (efxDamageObj != null && efxDamageObj.GetComponent<EffectAuraTint>())
                    {
                        EffectAuraTint efxAuraTint = efxDamageObj.GetComponent<EffectAuraTint>();
                        damagerComponent.gameObject.SendMessage("efxAuraTint", new EffectAuraTint.Data(efxAuraTint.tintColor, efxAuraTint.tintSpeed, efxAuraTint.delay), SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }

    void playSFXUnitDamage(UnitDirector unitDirector)
    {
        // Random.Range with ints excludes the upper bound, so three clips give indexes 0 to 2.
        AudioSFXLaunch.launchSFX(unitDirector.transform.position, unitDirector.sfxAttackHits[UnityEngine.Random.Range(0, unitDirector.sfxAttackHits.Length)], 1f, true);
    }

    void unitRecDamage_CameraShake(UnitDirector attackerDirector)
    {
        // Placed at the attacker's position offset by its controller centre, and parented under
        // EffectRoot.
        GameObject efxObj = Instantiate(Resources.Load("Efx/Damage/" + "objEfxDamage_CameraShake"), attackerDirector.transform.position + attackerDirector.unitControl.center, Quaternion.identity) as GameObject;
        efxObj.transform.parent = EffectRoot;
    }

    /// <summary>
    /// Character effect pools shared through static fields; ObjectPoolInitialize replaces them.
    /// </summary>
    public static ObjectPool chaEfxPools_MoveDust;
    public static ObjectPool chaEfxPools_LandingDust;
    static Transform efxR;
    /// <summary>
    /// Parent for effect objects, created anew in stageEnterProcess.
    /// </summary>
    public static Transform EffectRoot;
    public static ObjectPool chaEfxPools_Block;
    public static ObjectPool chaEfxPools_GatheringCrystal;
    public static ObjectPool chaEfxPools_Continue;
    public static ObjectPool chaEfxPools_OverdriveStart;
    public static ObjectPool chaEfxPools_XceedStart;

    /// <summary>
    /// Instantiate effect object in pool..
    /// </summary>
    public IEnumerator ObjectPoolInitialize(bool isLobby)
    {
        // Battle pools are rebuilt from scratch each time: character effect pools, an empty skill
        // effect pool table, 12 damage number renderers, damage effect pools listed for the
        // current class, and 36 monster defeat effects, each ended right after creation. Lobby
        // entry builds only the move dust pool below.
        if (!isLobby)
        {
            chaEfxPools_LandingDust = new ObjectPool("Efx/Move/Pool/objEfxMove_LandingDust", 2, true, true, true, EffectRoot);
            chaEfxPools_Block = new ObjectPool("Efx/Damage/objEfxDamage_Block", 8, true, true, true, EffectRoot);
            chaEfxPools_GatheringCrystal = new ObjectPool("Efx/Mobile/objEfxCrystal_Gather", 36, true, true, true, EffectRoot);
            chaEfxPools_Continue = new ObjectPool("Efx/Mobile/objEfxContinue", 2, true, true, true, EffectRoot);
            chaEfxPools_OverdriveStart = new ObjectPool("Efx/Mobile/objEfxOverdriveStart", 2, true, true, true, EffectRoot);
            chaEfxPools_XceedStart = new ObjectPool("Efx/Mobile/objEfxXceedStart", 2, true, true, true, EffectRoot);

            SkillSystem.ObjPool = null;
            SkillSystem.ObjPool = new Dictionary<GameObject, ObjectPool>();
            dmgPool_Clear();
            dmgPool_Create();

            EffectDamagePool.Clear();
            int[] dmgList = DataBaseCharacter.getDamagePoolList(DataManager.dataAccount.getCurrentCharacter().classType);
            for (int i = 0; i < dmgList.Length; i++)
            {
                EffectDamagePool.Create(dmgList[i]);
            }

            efxMonsterDefeat.Clear();
            efxMonsterDefeat = new Queue<GameObject>();
            GameObject efxMonsterDefeatSource = Resources.Load<GameObject>("Efx/Defeat/objEfx_MonsterDefeatGold");
            int monsterDefeatPoolBase = 36;
            for (int i = 0; i < monsterDefeatPoolBase; i++)
            {
                GameObject efxMonsterDefeatObj = (GameObject)UnityEngine.Object.Instantiate(efxMonsterDefeatSource);
                efxMonsterDefeatObj.GetComponent<EffectMonsterDefeat>().EndEffect();
            }
            yield return new WaitForSeconds(0.25f);
        }
        chaEfxPools_MoveDust = new ObjectPool("Efx/Move/Pool/objEfxMove_RunDust", 4, true, true, true, EffectRoot);
    }

    /// <summary>
    /// Starts a fresh queue of 12 damage number renderers instantiated from the GUI prefab.
    /// </summary>
    public static void dmgPool_Create()
    {
        dmgPool = new Queue<DamageRenderer>();
        GameObject dmgIndicator = Resources.Load("GUI/Efx/Prefabs/objGUIEfx_Damage") as GameObject;
        for (int i = 0; i < 12; i++)
        {
            dmgPool.Enqueue(Instantiate(dmgIndicator).GetComponent<DamageRenderer>());
        }
    }

    /// <summary>
    /// Draw damage number 3D model..
    /// </summary>
    public static void dmgShow(int dmgNumber, damagePointTypes dmgType, Vector3 worldPosition, Vector3 worldDirection)
    {
        // An empty pool grows by one instance instead of failing, so every call shows a number.
        if(dmgPool.Count == 0)
        {
            dmgPool.Enqueue(Instantiate(Resources.Load("GUI/Efx/Prefabs/objGUIEfx_Damage") as GameObject).GetComponent<DamageRenderer>());
        }

        DamageRenderer dmgObj = dmgPool.Dequeue();
        dmgObj.Show(dmgNumber, dmgType, worldPosition, worldDirection);
    }

    /// <summary>
    /// Takes back a renderer for reuse by dmgShow.
    /// </summary>
    public static void dmgPoolReturn(DamageRenderer dmgObj)
    {
        dmgPool.Enqueue(dmgObj);
    }

    /// <summary>
    /// Empties the queue before dmgPool_Create refills it.
    /// </summary>
    static void dmgPool_Clear()
    {
        dmgPool.Clear();
        dmgPool = new Queue<DamageRenderer>();
    }

    /// <summary>
    /// Get LocalizeManager instance ..
    /// </summary>
    public static LocalizeManager loadLocalize(string groupName)
    {
        // The key is the group name and the current language joined by @, and the asset name is
        // localize followed by that key. Each key is loaded once; a missing asset gives null from
        // Resources.Load and that null is cached too.
        string localizeDataKey = string.Format("{0}@{1}", groupName, GameManager.language.ToString());
        if (!localizeData.ContainsKey(localizeDataKey))
        {
            localizeData.Add(localizeDataKey, Resources.Load<LocalizeManager>("DataBase/Localize/" + "localize" + localizeDataKey));
        }
        return localizeData[localizeDataKey];
    }

    // raw item icons
    public static Sprite getItemIcon(int baseID)
    {
        // Every icon lookup loads the same iconData asset from the icon bundle and asks it for the
        // sprite.
        return (DataManager.assetLoad<DataIcon>("asb_icon.unity3d", "iconData", "Assets/Bundles/Icon/iconData.asset")).getItemIcon(baseID);
    }

    public static Sprite getSkillIcon(int baseID)
    {
        return (DataManager.assetLoad<DataIcon>("asb_icon.unity3d", "iconData", "Assets/Bundles/Icon/iconData.asset")).getSkillIcon(baseID);
    }

    /// <summary>
    /// Loads the icon data asset and discards the result.
    /// </summary>
    public static void preloadIconData()
    {
        DataManager.assetLoad<DataIcon>("asb_icon.unity3d", "iconData", "Assets/Bundles/Icon/iconData.asset");
    }

    public static AudioClip getBGM(BGMControl.Tracks track)
    {
        // Track number padded to two digits: track 6 gives asb_bgm06.unity3d, bgmTrack06 and
        // Assets/Bundles/BGM/BGM06/bgmTrack06.ogg.
        return DataManager.assetLoad<AudioClip>(string.Format("asb_bgm{0:00}.unity3d", (int)track), 
            string.Format("bgmTrack{0:00}", (int)track), 
            string.Format("Assets/Bundles/BGM/BGM{0:00}/bgmTrack{0:00}.ogg", (int)track));
    }

    /// <summary>
    /// Pushes user audio settings to Unity every frame. The global listener volume is 0 when sound
    /// is off. UI sources are muted by the sfx switch and set to the sfx volume. BGM sources keep
    /// their own base level scaled by the user's volume, so base 0.8 at user volume 0.5 plays at
    /// 0.4.
    /// </summary>
    void updateSound()
    {
        AudioListener.volume = (Config.userConfig.soundEnabled) ? (Config.userConfig.soundVolume) : (0f);
        for (int i = 0; i < UISound.audioSources.Length; i++)
        {
            UISound.audioSources[i].mute = !Config.userConfig.sfxEnabled;
            UISound.audioSources[i].volume = Config.userConfig.sfxVolume;
        }
        for (int i = 0; i < BGMControl.sourceControl.Length; i++)
        {
            BGMControl.sourceControl[i].mute = !Config.userConfig.bgmEnabled;
            BGMControl.sourceControl[i].volume = BGMControl.sourceControlVolume[i] * Config.userConfig.bgmVolume;
        }
    }

    /// <summary>
    /// Counts frames and, once more than a second of real time has passed, sets fpsRate to frames
    /// over elapsed time: 58 frames in 1.02 s gives about 56.9.
    /// </summary>
    void debugFPSCalculate()
    {
        fpsFrames++;
        var timeNow = Time.realtimeSinceStartup;
        if (timeNow > fpsLastInterval + fpsUpdateInterval)
        {
            fpsRate = fpsFrames / (timeNow - fpsLastInterval);
            fpsFrames = 0;
            fpsLastInterval = timeNow;
        }
    }

    /// <summary>
    /// Formats a byte count with a binary unit. Each branch shifts the value down to the unit below
    /// the chosen one, and the final divide by 1024 leaves up to three decimals, so 1536 gives 1.5
    /// KB and 3145728 gives 3 MB. Below 1024 it returns the whole number with a B suffix, as 512 B.
    /// The sign of negative input is kept.
    /// </summary>
    public string GetBytesReadable(long i)
    {
        // Get absolute value
        long absolute_i = (i < 0 ? -i : i);
        // Determine the suffix and readable value
        string suffix;
        double readable;
        if (absolute_i >= 0x1000000000000000) // Exabyte
        {
            suffix = "EB";
            readable = (i >> 50);
        }
        else if (absolute_i >= 0x4000000000000) // Petabyte
        {
            suffix = "PB";
            readable = (i >> 40);
        }
        else if (absolute_i >= 0x10000000000) // Terabyte
        {
            suffix = "TB";
            readable = (i >> 30);
        }
        else if (absolute_i >= 0x40000000) // Gigabyte
        {
            suffix = "GB";
            readable = (i >> 20);
        }
        else if (absolute_i >= 0x100000) // Megabyte
        {
            suffix = "MB";
            readable = (i >> 10);
        }
        else if (absolute_i >= 0x400) // Kilobyte
        {
            suffix = "KB";
            readable = i;
        }
        else
        {
            return i.ToString("0 B"); // Byte
        }
        readable = (readable / 1024);
        // Return formatted number with suffix
        return readable.ToString("0.### ") + suffix;
    }

    /// <summary>
    /// Point = Damage point.
    /// </summary>
    public enum damagePointTypes
    {
        /// <summary>
        /// The two critical values set the critical flag in the damage handlers; the value itself
        /// is also passed to dmgShow.
        /// </summary>
        playerDamage = 0,
        playerCriticalDamage = 1,
        monsterDamage = 2,
        monsterCriticalDamage = 3,
        Heal = 4,
        Block = 5
    }

    /// <summary>
    /// Debug FPS..
    /// </summary>
    public float fpsRate;
    /// <summary>
    /// Frame count and start time of the current one-second FPS sample.
    /// </summary>
    private int fpsFrames;
    private float fpsLastInterval;
    static readonly float fpsUpdateInterval = 1f;
}
