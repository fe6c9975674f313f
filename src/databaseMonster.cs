/*
 * Holds one monster's data record: its actions, AI conditions, base movement behaviour, four
 * per-difficulty behaviour sets and stat growth. createFromHash fills everything from a hashtable
 * whose numbers arrive as doubles, and many time and distance values are stored in thousandths. It
 * sets monID first, because action keys and asset bundle names are built from it. At runtime,
 * GetMonAtkData and getAICondition read one Behav_Diff slot to produce per-difficulty attack
 * clones and a condition set. The getParameter methods scale stats by level, and getPreload
 * resolves effect assets from the monster's own bundle.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The name pattern pads an id to six digits, so id 42 formats as dbMonster000042.
/// </summary>
[DataBase.Setting("DataBase/Monster/", "dbMonster{0:000000}", true, 10000)]
[System.Serializable]
public class DataBaseMonster : DataBase
{
    /// <summary>
    /// Set from the "monid" entry by createFromHash and mirrored into base.accessId. Action keys
    /// and bundle names are built from it, so it must be set before any action is decoded.
    /// </summary>
    public int monID;

    /// <summary>
    /// After decoding this list is sorted by actionKey. GetMonAtkData, getPreload and the name and
    /// fatal lookups all scan it.
    /// </summary>
    public List<ActionData> allActionData = new List<ActionData>();
    /// <summary>
    /// Stays null until createFromHash runs, so getAICondition needs the record decoded first.
    /// </summary>
    public List<AICondition.Condition_Class> allConditionData;

    public MonBehavier_Base Behav_Base;
    /// <summary>
    /// Four slots indexed in DifficultLevel order: 0 Normal, 1 Hard, 2 Challenge, 3 Extreme. Any
    /// diff argument outside 0..3 throws an index exception in the methods that read this array.
    /// </summary>
    public MonBehavier_Difficult[] Behav_Diff = new MonBehavier_Difficult[] { new MonBehavier_Difficult(), 
                                                                                                new MonBehavier_Difficult(), 
                                                                                                new MonBehavier_Difficult(),
                                                                                                new MonBehavier_Difficult()};

    public StatSetting statSettingData = new StatSetting();

    public Dictionary<string, UnitMotionCurve> MonMontionCurve = new Dictionary<string, UnitMotionCurve>();
    /// <summary>
    /// The member order must match the Behav_Diff indices and the "normal", "hard", "challenge" and
    /// "extreme" keys decoded in getBehavDataFromHash.
    /// </summary>
    public enum DifficultLevel
    {
        Normal,
        Hard,
        Challenge,
        Extreme
    }

    public DataBaseMonster() { }

    //----------------------------------------------------------
    public AICondition getAICondition(int diff)
    {
        // Walks the difficulty's condition names in order and, for each one, adds every loaded
        // condition with that Name. The result follows the difficulty list's order; a name listed
        // twice is added twice, and an unknown name adds nothing.
        List<AICondition.Condition_Class> cur = new List<AICondition.Condition_Class>();
        Behav_Diff[diff].conditionList.ForEach(behav_c =>
        {
            allConditionData.ForEach(all_c =>
            {
                if (all_c.Name == behav_c) cur.Add(all_c);
            });
        });
        return new AICondition(cur);
    }
    //----------------------------------------------------------

    public Dictionary<string, ActionData> monAllAtk = new Dictionary<string, ActionData>();
    public Dictionary<int, ActionData> monAllAtkID = new Dictionary<int, ActionData>();
    /// <summary>
    /// On the first call, fills monAllAtk with the original ActionData objects keyed by actionKey,
    /// resetting their LastTimeUse; later calls skip that step. Each call then returns a new
    /// dictionary of clones carrying this difficulty's chance, cooldown, delay and interval. An
    /// actionKey shared by two actions makes Add throw.
    /// </summary>
    public Dictionary<string, ActionData> GetMonAtkData(int diff)
    {
        var res = new Dictionary<string, ActionData>();

        if (monAllAtk.Count == 0)
        {
            allActionData.ForEach(act =>
            {
                act.LastTimeUse = 0;
                monAllAtk.Add(act.actionKey, act);
            });
        }

        allActionData.ForEach_(atk =>
        {
            // Zeroing these first means an action that the difficulty does not list ends with
            // Chance 0, so HaveChance is false and HaveCoolDown is false for it.
            var clone = atk.GetDataClone();
            clone.Chance = 0;
            clone.CoolDown = 0;
            clone.Delay = 0;
            clone.LastTimeUse = 0;
            // Every matching entry overwrites the clone's values, so if an action is listed twice
            // the last entry wins.
            Behav_Diff[diff].actionList.ForEach(act =>
            {
                if (act.uniqeActionId == clone.actionKey)
                {
                    clone.Chance = act.chance;
                    clone.CoolDown = act.cooldown;
                    clone.Delay = act.delay;
                    // An interval is attached only when it is positive. Otherwise haveInterval and
                    // Interval keep whatever the clone copied from the source action.
                    if (act.interval > 0)
                    {
                        clone.haveInterval = true;
                        clone.Interval = new IntervalX(act.interval);
                    }
                }
            });

            res.Add(atk.actionKey, clone);
        });


        return res;
    }

    //----------------------------------------------------------
    public int getParameterHPMax_ByLevel(int level)
    {
        // Level 1 gives the base stat. For example, Hp 100 with Hp_G_Con 5 and Hp_G_Per 10 at
        // level 3 uses level 2: 100 + floor(5*2) + floor(100*0.10*2) = 100 + 10 + 20 = 130. Each
        // growth term is floored on its own.
        level -= 1;
        return statSettingData.Hp + Mathf.FloorToInt(statSettingData.Hp_G_Con * level) +
                      Mathf.FloorToInt(statSettingData.Hp * (statSettingData.Hp_G_Per * 0.01f) * level);
    }

    public int getParameterAttack_ByLevel(int level)
    {
        // Same shape as the HP formula: base + floor(constant growth × (level-1)) + floor(base ×
        // percent/100 × (level-1)).
        level -= 1;
        return statSettingData.Attack + Mathf.FloorToInt(statSettingData.Attack_G_Con * level) +
                       Mathf.FloorToInt(statSettingData.Attack * (statSettingData.Attack_G_Per * 0.01f) * level);
    }

    public int getParameterDefense_ByLevel(int level)
    {
        // Same shape as the HP formula, applied to the defence fields.
        level -= 1;
        return statSettingData.Defence + Mathf.FloorToInt(statSettingData.Defence_G_Con * level) +
                       Mathf.FloorToInt(statSettingData.Defence * (statSettingData.Defence_G_Per * 0.01f) * level);
    }
    //----------------------------------------------------------
    public void getPreload(ref List<GameObject> preObj, ref List<AudioClip> preSfx)
    {
        // Scans only the Efx_Once slots, four per action; trigger, landing, damage and reaction
        // effects are not preloaded here.
        for (int i = 0; i < allActionData.Count; i++)
        {
            for (int efx = 0; efx < 4; efx++)
                findPreloadObj(allActionData[i].Efx_Once[efx], ref preObj, ref preSfx);
        }
    }

    private void findPreloadObj(string path, ref List<GameObject> preload, ref List<AudioClip> preSfx)
    {
        // Empty slots are skipped. Only the file name is kept, because assetLoad builds the full
        // bundle path itself.
        if (path != string.Empty)
        {
            path = Path.GetFileName(path);

            try
            {
                // A name beginning with "sysEfx" loads as a SkillSystem .asset that preloads
                // itself. Any other name loads as a prefab whose SkillControl component adds its
                // effects.
                if (path.StartsWith("sysEfx"))
                    assetLoad<SkillSystem>(monID, path, ".asset").preload(ref preload, ref preSfx);
                else
                    assetLoad<GameObject>(monID, path, ".prefab").GetComponent<SkillControl>().preLoadEfx(ref preload);
            }
            catch (Exception e)
            {
                // Logs the asset name before rethrowing, so the caller still sees the failure but
                // the log shows which effect caused it.
                Debug.Log("try Preload @" + path);
                Debug.LogException(e);
                throw;
            }
        }
    }

    public string getActionName(string key)
    {
        // Linear search by actionKey. It returns an empty string when no action matches.
        var ac = allActionData.Find(act => act.actionKey == key);
        if (ac != null)
            return ac.name;

        return string.Empty;
    }

    public bool getActionFatal(string key)
    {
        // Same lookup as getActionName; an unknown key returns false.
        var ac = allActionData.Find(act => act.actionKey == key);
        if (ac != null)
            return ac.FatalAtk;

        return false;
    }

    //****************************************************************************
    //                       File Editor  Zone
    //****************************************************************************
    public void createFromHash(Hashtable rawData)
    {
        // The id arrives as a double and is truncated to int.
        monID = (int)((double)rawData["monid"]);
        base.accessId = monID;

        if (rawData != null)
        {
            // The list is replaced rather than appended to, so decoding again does not duplicate
            // actions.
            allActionData = new List<ActionData>();
            // Must run after monID is set, because decodeHash builds each actionKey from it.
            getActionDataFromHash(rawData["action"] as Hashtable);

            Hashtable conditiondata = rawData["conditionlist"] as Hashtable;
            allConditionData = new List<AICondition.Condition_Class>();
            // Each entry's key becomes the condition's name, which getAICondition later matches
            // against the difficulty lists.
            foreach (DictionaryEntry data in conditiondata)
            {
                allConditionData.Add(new AICondition.Condition_Class(data.Key.ToString(), data.Value as Hashtable));
            }
            allConditionData.ForEach(con =>
            {
                // Array.Resize pads shorter parameter arrays with default values and truncates
                // longer ones, so every IF and every result ends with exactly four parameters.
                Array.Resize(ref con.IF.Parameter, 4);
                con.DO.Result.ForEach_(r =>
                {
                    Array.Resize(ref r.Parameter, 4);
                });
            });

            // Behaviour is decoded last. It reads no action or condition data, so this placement
            // is not needed for correctness.
            getBehavDataFromHash(rawData["behave"] as Hashtable);

        }
    }

    public void getActionDataFromHash(Hashtable data)
    {
        foreach (DictionaryEntry subAction in data)
        {
            ActionData ac = new ActionData();
            int actionID = Action.convertMonsterKeyToId(subAction.Key.ToString());
            ac.decodeHash(subAction.Value as Hashtable, monID, actionID);
            allActionData.Add(ac);
        }

        allActionData = allActionData.OrderBy(act => act.actionKey).ToList();
    }

    void getBehavDataFromHash(Hashtable BehaveData)
    {

        // Buckets keys such as "hard#2" by their prefix and stores each value under the text after
        // the first '#'. decodeBehaveDiffMode later converts that text to the mode id.
        Hashtable[] diff = new Hashtable[] { new Hashtable(), new Hashtable(), new Hashtable(), new Hashtable() };
        foreach (DictionaryEntry model in BehaveData)
        {
            if (model.Key.ToString().StartsWith("normal#"))
            {
                diff[0].Add(model.Key.ToString().Split('#')[1], model.Value);
            }
            else if (model.Key.ToString().StartsWith("hard#"))
            {
                diff[1].Add(model.Key.ToString().Split('#')[1], model.Value);
            }
            else if (model.Key.ToString().StartsWith("challenge#"))
            {
                diff[2].Add(model.Key.ToString().Split('#')[1], model.Value);
            }
            else if (model.Key.ToString().StartsWith("extreme#"))
            {
                diff[3].Add(model.Key.ToString().Split('#')[1], model.Value);
            }
        }

        // A missing "base" entry leaves Behav_Base as it was; it is null if it was never set.
        if (BehaveData.ContainsKey("base"))
            decodeBehaveBase(BehaveData["base"] as Hashtable);

        // Order matters here: decodeBehaveDiff replaces the slot with a fresh object, so the modes
        // must be added afterwards or they would be discarded. Mode buckets for a difficulty with
        // no plain key are ignored.
        if (BehaveData.ContainsKey("normal"))
        {
            decodeBehaveDiff(0, BehaveData["normal"] as Hashtable);
            decodeBehaveDiffMode(0, diff[0]);
        }
        if (BehaveData.ContainsKey("hard"))
        {
            decodeBehaveDiff(1, BehaveData["hard"] as Hashtable);
            decodeBehaveDiffMode(1, diff[1]);
        }
        if (BehaveData.ContainsKey("challenge"))
        {
            decodeBehaveDiff(2, BehaveData["challenge"] as Hashtable);
            decodeBehaveDiffMode(2, diff[2]);
        }
        if (BehaveData.ContainsKey("extreme"))
        {
            decodeBehaveDiff(3, BehaveData["extreme"] as Hashtable);
            decodeBehaveDiffMode(3, diff[3]);
        }
    }

    /// <summary>
    /// Starts from the class defaults, so any key that is absent keeps its default. "staticmonster"
    /// is read first because it decides which branch runs; a value of exactly 1 means static.
    /// </summary>
    void decodeBehaveBase(Hashtable BehaveData_Base)
    {
        MonBehavier_Base newEditBehave_Base = new MonBehavier_Base();
        editData(BehaveData_Base, "staticmonster", (data, key) => newEditBehave_Base.staticMonster = ((double)data[key] == 1));

        if (newEditBehave_Base.staticMonster == false)
        {
            newEditBehave_Base.staticMonsterFaceCenter = true;
            newEditBehave_Base.aiStates = Monster.AIStartStates.Patrol;
            // "aistates" is applied after "runawaymonster", so it wins when both exist. Alone,
            // runawaymonster 0 gives Patrol and any other value gives RunFromPlayer.
            BehaveData_Base.ContainKeyDo("runawaymonster", (data, key) => newEditBehave_Base.aiStates = (int)((double)data[key]) == 0 ? Monster.AIStartStates.Patrol : Monster.AIStartStates.RunFromPlayer);
            BehaveData_Base.ContainKeyDo("aistates", (data, key) => newEditBehave_Base.aiStates = (Monster.AIStartStates)(int)((double)data[key]));

            editData(BehaveData_Base, "moveable", (data, key) => newEditBehave_Base.moveable = ((double)data[key] == 1));
            editData(BehaveData_Base, "movemaxable", (data, key) => newEditBehave_Base.movemaxable = ((double)data[key] == 1));
            editData(BehaveData_Base, "jumpable", (data, key) => newEditBehave_Base.jumpable = ((double)data[key] == 1));
            editData(BehaveData_Base, "flyable", (data, key) => newEditBehave_Base.flyable = ((double)data[key] == 1));
            editData(BehaveData_Base, "atkable", (data, key) => newEditBehave_Base.atkable = ((double)data[key] == 1));
            // Speeds and heights are stored in thousandths, so 2500 becomes 2.5.
            editData(BehaveData_Base, "movespeed", (data, key) => newEditBehave_Base.movespeed = (float)((double)data[key]) * 0.001f);
            editData(BehaveData_Base, "movespeedmax", (data, key) => newEditBehave_Base.movespeedmax = (float)((double)data[key]) * 0.001f);
            editData(BehaveData_Base, "flyhigh", (data, key) => newEditBehave_Base.flyhigh = (float)((double)data[key]) * 0.001f);
            editData(BehaveData_Base, "takeoffspeed", (data, key) => newEditBehave_Base.takeoffspeed = (float)((double)data[key]) * 0.001f);
        }
        else
        {
            // A static monster reads only "facecenter" here. Movement, jumping and flying are
            // forced off and attacking is forced on, whatever the data says.
            editData(BehaveData_Base, "facecenter", (data, key) => newEditBehave_Base.staticMonsterFaceCenter = ((double)data[key] == 1));
            newEditBehave_Base.aiStates = Monster.AIStartStates.Patrol;
            newEditBehave_Base.moveable = false;
            newEditBehave_Base.movemaxable = false;
            newEditBehave_Base.jumpable = false;
            newEditBehave_Base.flyable = false;
            newEditBehave_Base.atkable = true;
            newEditBehave_Base.movespeed = 0;
            newEditBehave_Base.movespeedmax = 0;
            newEditBehave_Base.flyhigh = 0;
            newEditBehave_Base.takeoffspeed = 0;
        }
        // Both ranges are read for static and moving monsters alike, and are also stored in
        // thousandths.
        editData(BehaveData_Base, "detectrange", (data, key) => newEditBehave_Base.detectrange = (float)((double)data[key]) * 0.001f);
        editData(BehaveData_Base, "maxatkrange", (data, key) => newEditBehave_Base.maxatkrange = (float)((double)data[key]) * 0.001f);


        // The override is enabled only when both keys are present. If either is missing, the fixed
        // 0.3 and 0.5 defaults are used.
        if (BehaveData_Base.ContainsKey("hurtreactmin") && BehaveData_Base.ContainsKey("hurtreactmax"))
        {
            newEditBehave_Base.overideHurtReaction = true;
            newEditBehave_Base.HurtReactMin = (float)((double)BehaveData_Base["hurtreactmin"]) * 0.001f;
            newEditBehave_Base.HurtReactMax = (float)((double)BehaveData_Base["hurtreactmax"]) * 0.001f;
        }
        else
        {
            newEditBehave_Base.overideHurtReaction = false;
            newEditBehave_Base.HurtReactMin = 0.3f;
            newEditBehave_Base.HurtReactMax = 0.5f;
        }

        this.Behav_Base = newEditBehave_Base;
    }

    /// <summary>
    /// Both "condition" and "action" must be present; a missing one yields null and the loop
    /// throws. Each action value is an array of chance, cooldown and delay, plus interval in the
    /// four-value form. Every time is stored in thousandths and divided by 1000.
    /// </summary>
    void decodeBehaveDiff(int diff, Hashtable BehaveData_Diff)
    {
        MonBehavier_Difficult newEditBehave_Diff = new MonBehavier_Difficult();

        ArrayList subcondition = BehaveData_Diff["condition"] as ArrayList;
        for (int i = 0; i < subcondition.Count; i++)
            newEditBehave_Diff.conditionList.Add(subcondition[i].ToString());

        IDictionaryEnumerator subaction = (BehaveData_Diff["action"] as Hashtable).GetEnumerator();
        while (subaction.MoveNext())
        {
            var vals = subaction.Value as ArrayList;
            // Three values build an entry with interval 0. Arrays of any other length than three
            // or four are skipped without a message.
            if (vals.Count == 3)//old format
            {
                newEditBehave_Diff.actionList.Add(new MonBehavier_Difficult.Behave_Action_List(subaction.Key.ToString(),
                                                                                               (int)((double)vals[0]),
                                                                                               (float)((double)vals[1] / 1000d),
                                                                                               (float)((double)vals[2] / 1000d)));
                Debug.LogWarning("read Old jason format");
            }
            else if (vals.Count == 4)
            {
                MonBehavier_Difficult.Behave_Action_List act = new MonBehavier_Difficult.Behave_Action_List(subaction.Key.ToString(),
                                                                                                (int)((double)vals[0]),
                                                                                                (float)((double)vals[1] / 1000d),
                                                                                                (float)((double)vals[2] / 1000d),
                                                                                                (float)((double)vals[3] / 1000d));

                newEditBehave_Diff.actionList.Add(act);
            }
        }

        // Replaces the whole slot, including any modes added earlier.
        Behav_Diff[diff] = newEditBehave_Diff;
    }

    /// <summary>
    /// Each mode entry needs "condition" and "action", and every action array must have four
    /// values, since vals[3] is read unconditionally. The bucket key must be integer text, or
    /// Convert.ToInt32 throws.
    /// </summary>
    void decodeBehaveDiffMode(int diff, Hashtable BehaveData_mode)
    {
        foreach (DictionaryEntry m in BehaveData_mode)
        {
            Hashtable submode = m.Value as Hashtable;
            MonBehavier_Difficult_Mode newEditBehave_mode = new MonBehavier_Difficult_Mode();

            ArrayList subcondition = submode["condition"] as ArrayList;
            for (int i = 0; i < subcondition.Count; i++)
                newEditBehave_mode.conditionList.Add(subcondition[i].ToString());

            IDictionaryEnumerator subaction = (submode["action"] as Hashtable).GetEnumerator();
            while (subaction.MoveNext())
            {
                var vals = subaction.Value as ArrayList;
                newEditBehave_mode.actionList.Add(new MonBehavier_Difficult.Behave_Action_List(subaction.Key.ToString(),
                                                                                               (int)((double)vals[0]),
                                                                                               (float)((double)vals[1] / 1000d),
                                                                                               (float)((double)vals[2] / 1000d),
                                                                                               (float)((double)vals[3] / 1000d)));
            }

            newEditBehave_mode.id = Convert.ToInt32(m.Key.ToString());
            // Appends to the slot that decodeBehaveDiff just created, so the modes belong to that
            // fresh object.
            Behav_Diff[diff].mode.Add(newEditBehave_mode);
        }

    }

    /// <summary>
    /// Runs the setter only when the key exists. This is why absent keys leave fields at their
    /// defaults throughout decoding. A value of an unexpected type still throws inside the setter's
    /// cast.
    /// </summary>
    static void editData(Hashtable data, string key, Action<Hashtable, string> m)
    {
        if (data.ContainsKey(key))
        {
            m(data, key);
        }
    }

    //****************************************************************************
    //                     Support Funtion
    //****************************************************************************
    static string[] string2rawEfx(string efx)
    {
        // Splits on commas and fits the result into exactly four slots: "a,b" becomes
        // ["a","b","",""], and parts after the fourth are dropped. The input is logged on every
        // call.
        var raw = efx.ToString().Split(',');
        Debug.Log(efx);
        string[] newefx = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
        for (int i = 0; i < 4; i++)
        {
            if (raw.Length > i)
                newefx[i] = raw[i];
        }
        return newefx;
    }

    /// <summary>
    /// An empty or missing part stays true, "0" gives true, and any other text gives false. For
    /// example, "0,1,," becomes [true,false,true,true].
    /// </summary>
    static bool[] string2rawEfx_TrigAt(string efx)
    {
        var raw = efx.ToString().Split(',');
        bool[] newefx = new bool[] { true, true, true, true };
        for (int i = 0; i < 4; i++)
        {
            if (raw.Length > i && raw[i] != string.Empty)
                newefx[i] = raw[i] == "0";
        }
        return newefx;
    }

    /// <summary>
    /// "1" gives true and anything else gives false. Short input is padded with false to four
    /// entries, so "1,0" becomes [true,false,false,false]; input with more than four parts is not
    /// truncated.
    /// </summary>
    static bool[] getEfxArray_bool(string data)
    {
        var sp = data.Split(',');
        List<bool> rs = new List<bool>();
        for (int i = 0; i < sp.Length; i++)
        {
            rs.Add(sp[i] == "1");
        }
        for (int j = sp.Length; j < 4; j++)
        {
            rs.Add(false);
        }
        return rs.ToArray();
    }

    /// <summary>
    /// Typed shortcut for the base class lookup by id.
    /// </summary>
    public static DataBaseMonster AccessData(int id)
    {
        return AccessData<DataBaseMonster>(id);
    }

    public static T assetLoad<T>(int MonId, string assetName, string extension)
    {
        // For MonId 42, asset "sysEfxA" and ".asset", the bundle is "asb_mon000042.unity3d", the
        // path is "Assets/Bundles/Monsters/Mon000042/sysEfxA.asset" and the lookup name is
        // lowercased to "sysefxa".
        var bundleName = string.Format("asb_mon{0:000000}.unity3d", MonId);
        var assetPath = string.Format("Assets/Bundles/Monsters/Mon{0:000000}/{1}{2}", MonId, assetName, extension);

        return DataManager.assetLoad<T>(bundleName, assetName.ToLower(), assetPath);
    }

    //********************************************************************************
    //       SubClass
    //********************************************************************************
    [System.Serializable]
    public class ActionData
    {
        /// <summary>
        /// actionKey is "{monID:000000}_{actionID:00}", so monID 42 with actionID 3 gives
        /// "000042_03". It is the key used by monAllAtk, by the difficulty action lists and by
        /// ComboData.ActionID lookups. The bool attribute constructor sets only hideFlag.
        /// </summary>
        [FieldAttribute(true)]
        public string actionKey;
        [FieldAttribute(true)]
        public int monID;
        [FieldAttribute(FieldAttribute.drawTypes.custom)]
        public int actionID;
        public string name;
        [FieldAttribute(FieldAttribute.drawTypes.findAnimation, customLabel = "Base", customHeader = "Animation")]
        public string animation;
        [FieldAttribute(FieldAttribute.drawTypes.findAnimation, customLabel = "End")]
        public string animation_end;
        [FieldAttribute(FieldAttribute.drawTypes.findAnimation, customLabel = "On Landing")]
        public string animation_land;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "SFX",customHeader = "Sound")]
        public string sfx;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "SFX Delay")]
        public float sfx_delay;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Voice")]
        public string voice;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Voice Delay")]
        public float voice_delay;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Override Damage Sfx")]
        public bool OverrideDmgSfx;

        [FieldAttribute(FieldAttribute.drawTypes.slider, customLabel = "Min Range Use", f_min = 0, f_max = 20)]
        public float State_minrange = 0;
        public float stat_DmgMultiply = 100;
        public bool Option_ForceEndObst = false;
        public bool Option_JumpAtk = false;
        public bool Option_ForcePlayPreAtk = false;
        public bool Option_UnStopAble = false;
        public bool FatalAtk = false;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Recaction Event", customHeader = "Reaction")]
        public Action.reactionEvent Reaction_Event = Action.reactionEvent.None;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Side", dynamicDisable = "Reaction_Event")]
        public Action.reactionSide Reaction_Side = Action.reactionSide.None;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Type", dynamicDisable = "Reaction_Event")]
        public Action.reactionType Reaction_Type = Action.reactionType.None;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "React On Hit", dynamicDisable = "Reaction_Event")]
        public int Reaction_OnHit = 0;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Action Custom Ev Enable", customHeader = "Event")]
        public bool Event_Eneble = false;

        [FieldAttribute(FieldAttribute.drawTypes.custom, customLabel = "ComboData")]
        public ComboData[] combo;

        /// <summary>
        /// On decoded source objects these per-difficulty values stay at zero. GetMonAtkData writes
        /// them onto clones only.
        /// </summary>
        [FieldAttribute(true)]
        public int Chance = 0;
        [FieldAttribute(true)]
        public float Delay = 0;
        [FieldAttribute(true)]
        public float CoolDown = 0;
        [FieldAttribute(true)]
        public float LastTimeUse = 0;

        [FieldAttribute(true)]
        public bool haveInterval = false;
        [FieldAttribute(true)]
        public IntervalX Interval = null;

        [FieldAttribute(true)]
        public int DoHitCount = 0;
        [FieldAttribute(true)]
        public float DoHitLastime = 0;

        /// <summary>
        /// Always four slots when filled by decoding. decodeHash keeps only the file name in each
        /// slot.
        /// </summary>
        [FieldAttribute(FieldAttribute.drawTypes.custom)]
        public string[] Efx_Once = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
        public bool[] Efx_Once_At = new bool[] { true, true, true, true };
        /// <summary>
        /// Builds a new inverted array from the first four flags on every read.
        /// </summary>
        public bool[] Efx_Once_At_Rev { get { return new bool[] { !Efx_Once_At[0], !Efx_Once_At[1], !Efx_Once_At[2], !Efx_Once_At[3] }; } }

        public string[] Efx_Trigger = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
        public string[] Efx_Landing = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
        /// <summary>
        /// A value of -1 marks an empty slot; haveEfx_Dmg looks for any other value.
        /// </summary>
        public int[] Efx_Damage = new int[] { -1, -1, -1, -1 };

        public bool haveEfx_Dmg { get { for (int i = 0; i < Efx_Damage.Length; i++) if (Efx_Damage[i] != -1) return true; return false; } }
        public bool haveEfx_once { get { for (int i = 0; i < Efx_Once.Length; i++) if (Efx_Once[i] != string.Empty) return true; return false; } }
        public bool haveEfx_trig { get { for (int i = 0; i < Efx_Trigger.Length; i++) if (Efx_Trigger[i] != string.Empty) return true; return false; } }

        public bool haveAnim_End { get { return animation_end != string.Empty; } }
        public bool haveEvent { get { return Event_Eneble; } }
        public bool haveAnim_Land { get { return animation_land != string.Empty; } }
        public bool haveSfx { get { return sfx != string.Empty; } }
        public bool haveVoice { get { return voice != string.Empty; } }

        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Hit Cap(PerTarget)", customHeader = "Action Parameter")]
        public int State_MulHitPerTarget = 10;
        /// <summary>
        /// The default of 10 makes an action multi-hit unless the data sets hitcount to 0 or less.
        /// </summary>
        public bool isMultiHit { get { return State_MulHitPerTarget > 0; } }

        [FieldAttribute(FieldAttribute.drawTypes.slider, customLabel = "Action Move Speed", f_min = 0, f_max = 50)]
        public float State_Speed = 1f;
        [FieldAttribute(true)]
        public float State_Delay = 1;

        [FieldAttribute(FieldAttribute.drawTypes.slider, customLabel = "Max Range Use", f_min = 0, f_max = 20)]
        public float State_maxrange = 3;

        [FieldAttribute(customHeader = "Option")]
        public bool Option_Obstruct = true;
        public bool Option_Landing = true;

        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Animation", dynamicDisable = "Reaction_Event")]
        public string Reaction_Animation = string.Empty;
        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Reaction Animation MoveSpeed", dynamicDisable = "Reaction_Event")]
        public float Reaction_Speed = 1f;
        /// <summary>
        /// Depends only on Reaction_Type; CheckReactionEvent applies the same test before matching
        /// the event.
        /// </summary>
        public bool haveReact { get { return Reaction_Type != Action.reactionType.None; } }
        public string[] Reaction_Efx = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };

        [FieldAttribute(FieldAttribute.drawTypes.normal, customLabel = "Ev Name", dynamicDisable = "Event_Eneble")]
        public string Event_EventName = string.Empty;

        /// <summary>
        /// The key is built before any optional field, so it exists even when the hash carries
        /// nothing else. Absent keys keep the field defaults, times and ranges are stored in
        /// thousandths, and "odsfx" must be a boolean rather than a number or its cast throws.
        /// </summary>
        public void decodeHash(Hashtable subActionData, int monID, int actionID)
        {
            this.monID = monID;
            this.actionID = actionID;
            this.actionKey = string.Format("{0:000000}_{1:00}", monID, actionID);

            editData(subActionData, "name", (data, key) => name = data[key].ToString());
            editData(subActionData, "anim", (data, key) => animation = data[key].ToString());

            editData(subActionData, "anim_end", (data, key) => animation_end = data[key].ToString());
            editData(subActionData, "anim_land", (data, key) => animation_land = data[key].ToString());
            editData(subActionData, "sfx", (data, key) => sfx = data[key].ToString());
            editData(subActionData, "voi", (data, key) => voice = data[key].ToString());
            editData(subActionData, "sfxdt", (data, key) => sfx_delay = (float)((double)data[key]) * 0.001f);
            editData(subActionData, "voidt", (data, key) => voice_delay = (float)((double)data[key]) * 0.001f);
            editData(subActionData, "odsfx", (data, key) => OverrideDmgSfx = (bool)(data[key]));

            editData(subActionData, "efx_once", (data, key) => Efx_Once = string2rawEfx(data[key].ToString()));
            editData(subActionData, "efx_once_at", (data, key) => Efx_Once_At = getEfxArray_bool(data[key].ToString()));
            editData(subActionData, "efx_trig", (data, key) => Efx_Trigger = string2rawEfx(data[key].ToString()));
            // Only once and trigger effects are reduced to file names here; landing effects keep
            // whatever path text the data gives.
            for (int efx = 0; efx < 4; efx++)
            {
                Efx_Once[efx] = Path.GetFileName(Efx_Once[efx]);
                Efx_Trigger[efx] = Path.GetFileName(Efx_Trigger[efx]);
            }
            editData(subActionData, "efx_land", (data, key) => Efx_Landing = string2rawEfx(data[key].ToString()));
            editData(subActionData, "efx_dmg", (data, key) => Efx_Damage = DataBaseMonster.string2rawEfx(data[key].ToString()).ToInt32_());


            editData(subActionData, "hitcount", (data, key) => State_MulHitPerTarget = (int)((double)data[key]));
            editData(subActionData, "movespeed", (data, key) => State_Speed = (float)((double)data[key]) * 0.001f);
            editData(subActionData, "minrange", (data, key) => State_minrange = (float)((double)data[key]) * 0.001f);
            editData(subActionData, "maxrange", (data, key) => State_maxrange = (float)((double)data[key]) * 0.001f);
            // Inverted flag: "ispassthrough" 0 means the action is obstructed, and any other value
            // means it passes through.
            editData(subActionData, "ispassthrough", (data, key) => Option_Obstruct = ((double)data[key] == 0));
            editData(subActionData, "stop_at_landing", (data, key) => Option_Landing = ((double)data[key] == 1));
            editData(subActionData, "stop_at_obst", (data, key) => Option_ForceEndObst = ((double)data[key] == 1));
            editData(subActionData, "jumpatk", (data, key) => Option_JumpAtk = ((double)data[key] == 1));
            editData(subActionData, "force_preatk", (data, key) => Option_ForcePlayPreAtk = ((double)data[key] == 1));
            editData(subActionData, "unstopable", (data, key) => Option_UnStopAble = ((double)data[key] == 1));

            if (subActionData.ContainsKey("reaction"))
            {
                Hashtable react = subActionData["reaction"] as Hashtable;
                editData(react, "event", (data, key) => Reaction_Event = (Action.reactionEvent)((int)((double)data[key])));
                editData(react, "side", (data, key) => Reaction_Side = (Action.reactionSide)((int)((double)data[key])));
                editData(react, "type", (data, key) => Reaction_Type = (Action.reactionType)((int)((double)data[key])));
                editData(react, "activeat", (data, key) => Reaction_OnHit = (int)((double)data[key]));

                editData(react, "anim", (data, key) => Reaction_Animation = data[key].ToString());
                editData(react, "speed", (data, key) => Reaction_Speed = (float)((double)data[key]) * 0.001f);
            }


            // The presence of an "event" entry alone turns the event on, whatever its text.
            editData(subActionData, "event", (data, key) => { Event_Eneble = true; Event_EventName = data[key].ToString(); });

            // Each "combo" name is "type#actionKey" or "type#actionKey#force", and its chance from
            // "combochance" at the same index is appended. The joined strings are sorted as text,
            // so entries of type "0" sort ahead of those of type "1". "combochance" must have at
            // least as many entries as "combo".
            List<string> subdata_sort = new List<string>();
            if (subActionData.ContainsKey("combo"))
            {

                ArrayList combo_name = subActionData["combo"] as ArrayList;
                ArrayList combo_chance = subActionData["combochance"] as ArrayList;
                for (int i = 0; i < combo_name.Count; i++)
                {
                    subdata_sort.Add(combo_name[i] + "#" + combo_chance[i]);
                }
                subdata_sort.Sort();
                combo = new ComboData[combo_name.Count];

                for (int i = 0; i < subdata_sort.Count; i++)
                {
                    var tmp = subdata_sort[i].Split('#');
                    combo[i] = new ComboData();
                    // For example, "0#000042_03#1" with chance 40 becomes "0#000042_03#1#40",
                    // which gives a Start combo to 000042_03 with ForceCombo true and chance 40.
                    // Only type text "0" means Start; anything else means End.
                    if (tmp.Length > 3/*new type*/)
                    {
                        combo[i].ActionID = tmp[1];
                        combo[i].chance = Convert.ToInt32(tmp[3]);
                        combo[i].Type = (tmp[0] == "0" ? Action.comboType.Start : Action.comboType.End);
                        combo[i].ForceCombo = Convert.ToInt32(tmp[2]) == 1;
                    }
                    else
                    {
                        combo[i].ActionID = tmp[1];
                        combo[i].chance = Convert.ToInt32(tmp[2]);
                        combo[i].Type = (tmp[0] == "0" ? Action.comboType.Start : Action.comboType.End);
                    }


                }
            }
        }
   
        /// <summary>
        /// MemberwiseClone is shallow: the effect arrays and Interval remain shared with the source
        /// object. Combo entries are rebuilt, so a clone's combo data can change without touching
        /// the source.
        /// </summary>
        public ActionData GetDataClone()
        {
            var cl = MemberwiseClone() as ActionData;

            // Combo entries are copied one by one. A null combo stays null in the copy.
            cl.combo = combo == null ? null : new ComboData[combo.Length];

            for (int i = 0; combo != null && i < combo.Length; i++)
            {
                cl.combo[i] = new ComboData();
                cl.combo[i].ActionID = combo[i].ActionID;
                cl.combo[i].Type = combo[i].Type;
                cl.combo[i].chance = combo[i].chance;
                cl.combo[i].ForceCombo = combo[i].ForceCombo;
            }


            return cl;
        }

        [System.Serializable]
        public class ComboData
        {
            public string ActionID;
            public Action.comboType Type;
            public int chance;
            public bool ForceCombo;
        }


        public bool HaveCoolDown { get { return CoolDown > 0f; } }
        /// <summary>
        /// Writes only when the value differs. The observable result is the same as a plain
        /// assignment.
        /// </summary>
        public float LastTimeUse_ { get { return LastTimeUse; } set { if (value != LastTimeUse) LastTimeUse = value; } }
        public void addDelayCoolDown(float Delay, float CoolDown)
        {
            this.Delay = Delay;
            this.CoolDown = CoolDown;
        }


        public bool HaveChance { get { return Chance > 0; } }

        public bool CheckChain()
        {
            // Both a null combo and an empty combo count as having no chain.
            return combo == null ? false : combo.Length > 0;
        }

        /// <summary>
        /// Compares against the integer value of Action.comboType, so callers pass the enum cast to
        /// int.
        /// </summary>
        public bool CheckChain(int type)
        {
            if (CheckChain())
            {
                for (int i = 0; i < combo.Length; i++)
                {
                    if ((int)combo[i].Type == type)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads combo.Length directly, so it throws when combo is null; CheckChain guards against
        /// that.
        /// </summary>
        public int checkNumberOfCombo()
        {
            return combo.Length;
        }

        /// <summary>
        /// Compares squared values so the caller needs no square root. With min 1 and max 3,
        /// rangeSqr 4 (distance 2) passes because 1 ≤ 4 ≤ 9, while 16 fails. A rangeSqr of zero or
        /// less always passes.
        /// </summary>
        public bool CheckRange(float rangeSqr)
        {
            return rangeSqr > 0f ? rangeSqr >= State_minrange * State_minrange && rangeSqr <= State_maxrange * State_maxrange : true;
        }

        public bool CheckCoolDown(float t)
        {
            // With LastTimeUse 10 and CoolDown 2.5, the action is ready from time 12.5. Without a
            // cooldown it is always ready.
            return HaveCoolDown ? t >= LastTimeUse + CoolDown : true;
        }

        /// <summary>
        /// Picks one follow-up action of the given combo type by weighted chance. Each candidate
        /// must be off cooldown and either in range or forced. monatk must hold every combo
        /// ActionID or the lookup throws, and two eligible combos with the same ActionID make Add
        /// throw.
        /// </summary>
        public string RandomNextAtk(Dictionary<string, ActionData> monatk, int type, float rangeSqr)
        {
            string result = string.Empty;

            if (CheckChain())
            {
                float maxChance = 0;
                Dictionary<string, int> tempCombo = new Dictionary<string, int>();

                combo.ForEach_(c =>
                {
                    if ((int)c.Type == type && monatk[c.ActionID].CheckCoolDown(Time.time))
                    {
                        if (c.ForceCombo || monatk[c.ActionID].CheckRange(rangeSqr))
                        {
                            tempCombo.Add(c.ActionID, c.chance);
                            maxChance += c.chance;
                        }
                    }
                });

                // A float draw from 0 to the summed chance. With candidates A=30 and B=70 and a
                // draw of 50: 50 > 30, so it drops to 20, and 20 ≤ 70 selects B.
                float random = UnityEngine.Random.Range(0, maxChance);

                foreach (var c in tempCombo)
                {
                    if (random <= c.Value)
                    {
                        result = c.Key;
                        break;
                    }
                    else
                    {
                        random -= c.Value;
                    }
                }

                // Reached when no combo passed the filters, which leaves tempCombo empty. The
                // warning lists the draw, the candidates, and every combo's type and cooldown
                // state.
                if (result == string.Empty)
                {
                    string er = actionKey + " debug random [] r =" + random + "\n";

                    foreach (var c in tempCombo)
                        er += "key = " + c.Key + " val = " + c.Value + "\n";

                    er += "\n all key in type \n" + type;
                    combo.ForEach_(c => { er += "\n " + c.ActionID + " " + c.Type + "== " + type + " check cd" + monatk[c.ActionID].CheckCoolDown(Time.time); });

                    Debug.LogWarning(er);
                }
            }

            return result;
        }

        /// <summary>
        /// A reaction fires only when a type is set and the event matches. OnHit and OnCharge also
        /// need hitcount to equal Reaction_OnHit exactly, while OnDamage fires on every match.
        /// </summary>
        public bool CheckReactionEvent(Action.reactionEvent e, int hitcount)
        {
            if (Reaction_Type != Action.reactionType.None)
            {
                if (Reaction_Event == e)
                {
                    switch (e)
                    {
                        case Action.reactionEvent.OnHit: return hitcount == Reaction_OnHit;
                        case Action.reactionEvent.OnDamage: return true;
                        case Action.reactionEvent.OnCharge: return hitcount == Reaction_OnHit;
                        default: return false;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Base movement and AI start settings shared by all difficulties. The copy constructor copies
    /// every field except cameraPos and cameraRot, which start at zero in the copy.
    /// </summary>
    [System.Serializable]
    public class MonBehavier_Base
    {
        public Monster.AIStartStates aiStates = Monster.AIStartStates.Patrol;
        [FieldAttribute(FieldAttribute.drawTypes.slider, f_min = 0, f_max = 10)]
        public float movespeed = 2f, movespeedmax = 4f;
        public bool moveable = true, jumpable = true, atkable = true;
        public bool movemaxable = true;
        public bool flyable = false;
        [FieldAttribute(dynamicDisable = "flyable")]
        public float flyhigh = 0.75f;
        /// <summary>
        /// A fixed 3.5 that no data can change.
        /// </summary>
        public float detecthighlimit { get { return 3.5f; } }
        [FieldAttribute(true)]
        public float takeoffspeed = 1f;

        public bool staticMonster = false;
        [FieldAttribute(dynamicDisable = "staticMonster")]
        public bool staticMonsterFaceCenter = true;

        public float detectrange = 3.0f, maxatkrange = 2.0f;

        public Vector3 cameraPos, cameraRot;

        [FieldAttribute(customHeader = "Reactive Action After Hurt", customLabel = "override Hurt Reaction")]
        public bool overideHurtReaction = false;
        [FieldAttribute(customLabel = "Hurt Reaction time Min", dynamicDisable = "overideHurtReaction")]
        public float HurtReactMin = 0.3f;
        [FieldAttribute(customLabel = "Hurt Reaction time Max", dynamicDisable = "overideHurtReaction")]
        public float HurtReactMax = 0.5f;

        public MonBehavier_Base() { }
        public MonBehavier_Base(MonBehavier_Base old)
        {
            movespeed = old.movespeed;
            movespeedmax = old.movespeedmax;
            moveable = old.moveable;
            jumpable = old.jumpable;
            atkable = old.atkable;
            flyable = old.flyable;

            staticMonster = old.staticMonster;
            staticMonsterFaceCenter = old.staticMonsterFaceCenter;
            aiStates = old.aiStates;
            movemaxable = old.movemaxable;
            flyhigh = old.flyhigh;
            takeoffspeed = old.takeoffspeed;

            detectrange = old.detectrange;
            maxatkrange = old.maxatkrange;

            overideHurtReaction = old.overideHurtReaction;
            HurtReactMin = old.HurtReactMin;
            HurtReactMax = old.HurtReactMax;
        }
    }

    /// <summary>
    /// Per-difficulty chance, cooldown and delay entries, condition names and extra modes. The copy
    /// constructor duplicates the lists and their action entries, but leaves useFatalAtk, tempFloat
    /// and FatalInterval at their defaults.
    /// </summary>
    [System.Serializable]
    public class MonBehavier_Difficult
    {
        public bool useFatalAtk = false;
        public float tempFloat = 0;

        public List<Behave_Action_List> actionList = new List<Behave_Action_List>();

        public List<string> conditionList = new List<string>();

        public List<MonBehavier_Difficult_Mode> mode = new List<MonBehavier_Difficult_Mode>();

        /// <summary>
        /// Reassigns the same empty lists the field initializers create.
        /// </summary>
        public MonBehavier_Difficult()
        {
            actionList = new List<Behave_Action_List>();
            conditionList = new List<string>();
            mode = new List<MonBehavier_Difficult_Mode>();
        }

        public MonBehavier_Difficult(MonBehavier_Difficult old)
        {
            actionList = new List<Behave_Action_List>();
            conditionList = new List<string>();
            mode = new List<MonBehavier_Difficult_Mode>();

            for (int i = 0; i < old.actionList.Count; i++)
            {
                Behave_Action_List t = new Behave_Action_List(old.actionList[i]);
                actionList.Add(t);
            }

            for (int i = 0; i < old.conditionList.Count; i++)
                conditionList.Add(old.conditionList[i]);


            for (int i = 0; i < old.mode.Count; i++)
            {
                MonBehavier_Difficult_Mode m = new MonBehavier_Difficult_Mode(old.mode[i]);
                mode.Add(m);
            }
        }

        /// <summary>
        /// One action's settings for a difficulty or mode. Cooldown, delay and interval hold values
        /// already divided by 1000 during decoding.
        /// </summary>
        [System.Serializable]
        public class Behave_Action_List
        {
            public string uniqeActionId;
            public int chance;
            public float cooldown;
            public float delay;
            public float interval;

            public Behave_Action_List()
            {
                chance = 0;
                cooldown = 0;
                delay = 0;

                interval = 0;
            }

            public Behave_Action_List(string nuniqeActionId, int nchance, float ncooldown, float ndelay, float ninterval)
            {
                uniqeActionId = nuniqeActionId;
                chance = nchance;
                cooldown = ncooldown;
                delay = ndelay;

                interval = ninterval;
            }

            public Behave_Action_List(string nuniqeActionId, int nchance, float ncooldown, float ndelay)
            {
                uniqeActionId = nuniqeActionId;
                chance = nchance;
                cooldown = ncooldown;
                delay = ndelay;
                interval = 0;
            }

            public Behave_Action_List(Behave_Action_List old)
            {
                uniqeActionId = old.uniqeActionId;
                chance = old.chance;
                cooldown = old.cooldown;
                delay = old.delay;
                interval = old.interval;
            }
        }

        public float FatalInterval = 20;

    }

    /// <summary>
    /// An extra set of actions and conditions with an integer id, added to a difficulty by
    /// decodeBehaveDiffMode. The id defaults to 1 when no constructor sets it.
    /// </summary>
    [System.Serializable]
    public class MonBehavier_Difficult_Mode
    {

        public List<MonBehavier_Difficult.Behave_Action_List> actionList = new List<MonBehavier_Difficult.Behave_Action_List>();

        public List<string> conditionList = new List<string>();
        public int id = 1;

        public MonBehavier_Difficult_Mode()
        {
            actionList = new List<MonBehavier_Difficult.Behave_Action_List>();
            conditionList = new List<string>();
        }

        public MonBehavier_Difficult_Mode(int modeid)
        {
            this.id = modeid;
            actionList = new List<MonBehavier_Difficult.Behave_Action_List>();
            conditionList = new List<string>();
        }

        /// <summary>
        /// The lists come from the field initializers, so copying only appends duplicated entries
        /// to them.
        /// </summary>
        public MonBehavier_Difficult_Mode(MonBehavier_Difficult_Mode old)
        {
            id = old.id;
            for (int i = 0; i < old.actionList.Count; i++)
            {
                MonBehavier_Difficult.Behave_Action_List t = new MonBehavier_Difficult.Behave_Action_List(old.actionList[i]);
                actionList.Add(t);
            }

            for (int i = 0; i < old.conditionList.Count; i++)
                conditionList.Add(old.conditionList[i]);
        }
    }

    /// <summary>
    /// Base values plus two growth rates each for HP, attack and defence: a constant per level and
    /// a percent of the base per level, both used by the getParameter methods.
    /// </summary>
    [System.Serializable]
    public class StatSetting
    {
        [FieldAttribute(false, customHeader = "Hp Set")]
        public int Hp = 1;
        [FieldAttribute(false, customLabel = "Hp Grow")]
        public float Hp_G_Con = 0;
        [FieldAttribute(false, customLabel = "Hp Grow %")]
        public float Hp_G_Per = 0;

        [FieldAttribute(false, customHeader = "Attack Set")]
        public int Attack = 1;
        [FieldAttribute(false, customLabel = "Attack Grow")]
        public float Attack_G_Con = 0;
        [FieldAttribute(false, customLabel = "Attack Grow %")]
        public float Attack_G_Per = 0;

        [FieldAttribute(false, customHeader = "Defence Set")]
        public int Defence = 1;
        [FieldAttribute(false, customLabel = "Defence Grow")]
        public float Defence_G_Con = 0;
        [FieldAttribute(false, customLabel = "Defence Grow %")]
        public float Defence_G_Per = 0;

        [FieldAttribute(false, customHeader = "Critical Set")]
        public float CriticalRate = 0;

        [FieldAttribute(false, customHeader = "Resist Set",customLabel = "Hurt Resist")]
        public int HurtResist = 0;
        [FieldAttribute(false, customLabel = "Bounce Resist")]
        public int BounceResist = 0;
        [FieldAttribute(false, customLabel = "Raise Resist")]
        public int RaiseResist = 0;
    }

    /// <summary>
    /// Each constructor sets one member: a draw type, the hide flag, or nothing. The other settings
    /// are given as named arguments, and several instances may be placed on one field.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class FieldAttribute : Attribute
    {
        public enum drawTypes
        {
            normal,
            custom,
            slider,
            findAnimation,
            findCondition,
            findAction,

        }

        public drawTypes drawType;
        public bool hideFlag = false;
        public string dynamicHide = string.Empty;
        public string dynamicDisable = string.Empty;
        public float f_min;
        public float f_max;
        public string customLabel = string.Empty;
        public string customHeader = string.Empty;
        public FieldAttribute(drawTypes draw)
        {
            drawType = draw;
        }
        public FieldAttribute(bool hideFlag)
        {
            this.hideFlag = hideFlag;
        }
        public FieldAttribute() { }
    }


}
