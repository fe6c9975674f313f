/*
 * Character data asset loaded through DataBase from DataBase/Character/dbCharacter followed by a
 * four-digit id, holding base stats, growth values, weapon trigger settings and per-action data.
 * The nested ActionData flattens one dbActionElement into plain fields and precomputed flags, so
 * runtime code reads bools instead of testing strings and lists. Static helpers map a class type
 * to fixed lists of combo, skill and damage ids, to an icon path, to a key string or to a person.
 * The list helpers build a new array on each call and return an empty array, not null, for types
 * they do not handle.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[DataBase.Setting("DataBase/Character/", "dbCharacter{0:0000}", false, 1)]
public class DataBaseCharacter : DataBase
{
    /// <summary>
    /// Hurt sits at 100, apart from the consecutive values 0 to 3, so it is not the next index
    /// after CloseEye.
    /// </summary>
    public enum emotions
    {
        Normal = 0,
        Blink1 = 1,
        Blink2 = 2,
        CloseEye = 3,
        Hurt = 100
    }
    public enum abilityMoves
    {
        None,
        Sprint,
        DoubleJump,
        Float,
        HighJump,
        Warp,
        Slide,
        AirDash
    }
    public enum locateTypes
    {
        Position,
        StartPoint
    }
    public enum exitTypes
    {
        Disappear,
        Warp
    }
    /// <summary>
    /// Base classes use multiples of 100, and each All…Class member sits at the top of its hundred
    /// (199, 299, 399). getPersonByType and getTypeIcon both work from these integer values.
    /// </summary>
    public enum types
    {
        None = 0,

        Swordsman = 100,
        AllSwordsmanClass = 199,

        Archer = 200,
        AllArcherClass = 299,

        Magician = 300,
        AllMagicianClass = 399,

        AllClass = 9900
    }
    public enum persons
    {
        None = 0,

        Alan = 1,
        Elona = 2,
        Stella = 3,
        Nene = 4,
        Luke = 5,
        Karl = 6,
        Syne = 7,

        All = 99
    }
    /// <summary>
    /// 實驗性圖層，不代表角色身體結構部位，只是為了實驗底圖挖空
    /// </summary>
    public enum parts
    {
        Head = 0, 
        Body = 1        
    }


    public types statusType;
    /// <summary>
    /// Eight entries in the same order as persons None through value 7, so a persons value cast to
    /// int indexes it; All (99) has no entry and would fall outside the array.
    /// </summary>
    public static readonly string[] shortNames = new string[] { "None", "Ala", "Elo", "Ste", "Nen", "Luk", "Kar", "Syn" };
    /// <summary>
    /// 角色髮色
    /// </summary>
    public static readonly Color[] hairColors = new Color[]{
                    (new Color(255F / 255F, 255F / 255F, 255F / 255F, 1.0F)),
                    (new Color(0.1F, 0.1F, 0.1F, 1.0F)),
                    (new Color(0.5F, 0.5F, 0.5F, 1.0F)),
                    (new Color(255F / 255F, 200F / 255F, 80F / 255F, 1.0F)),
                    (new Color(255F / 255F, 230F / 255F, 175F / 255F, 1.0F)),
                    (new Color(255F / 255F, 100F / 255F, 30F / 255F, 1.0F)),
                    (new Color(255F / 255F, 180F / 255F, 100F / 255F, 1.0F)),
                    (new Color(212F / 255F, 0F / 255F, 0F / 255F, 1.0F)),
                    (new Color(255F / 255F, 69F / 255F, 69F / 255F, 1.0F)),
                    (new Color(227F / 255F, 72F / 255F, 122F / 255F, 1.0F)),
                    (new Color(255F / 255F, 114F / 255F, 164F / 255F, 1.0F)),
                    (new Color(180F / 255F, 0F / 255F, 255F / 255F, 1.0F)),
                    (new Color(216F / 255F, 124F / 255F, 255F / 255F, 1.0F)),
                    (new Color(0F / 255F, 102F / 255F, 255F / 255F, 1.0F)),
                    (new Color(120F / 255F, 174F / 255F, 255F / 255F, 1.0F)),
                    (new Color(0F / 255F, 203F / 255F, 169F / 255F, 1.0F)),
                    (new Color(33F / 255F, 236F / 255F, 202F / 255F, 1.0F)),
                    (new Color(100F / 255F, 66F / 255F, 45F / 255F, 1.0F)),
                    (new Color(145F / 255F, 116F / 255F, 98F / 255F, 1.0F)),
                    (new Color(55F / 255F, 200F / 255F, 10F / 255F, 1.0F)),
                    (new Color(123F / 255F, 249F / 255F, 84F / 255F, 1.0F))
                };

    #region <<Static Default Data>>

    // 預設顯示武器ID 
    public static int[] defaultWeapon = new int[] { 300000, 301000, 302000 };
    // 預設顯示防具ID 
    public static int[] defaultEquipment = new int[] { 350000, 351000, 352000 };

    // 預設顯示武器ID
    public static int[] defaultWeaponAvatar = new int[] { 300009, 301009, 302009 };
    // 預設顯示防具ID
    public static int[] defaultEquipmentAvatar = new int[] { 350009, 351009, 352009 };
    #endregion

    #region <<Function>>
    /// <summary>
    /// Built once per action from a dbActionElement. Each optional part comes with a bool flag or
    /// Available field that callers test first, because the matching value fields keep their
    /// defaults (null arrays, zero values) when the part is absent.
    /// </summary>
    [System.Serializable]
    public class ActionData
    {
        public ActionData(int chaType, dbActionElement act)
        {
            name = act.paramName;
            anim = act.paramAnimation;

            animEnd = act.paramAnimation_End;
            // Only the exact empty string counts as absent here, so a null animation name gives a
            // true flag; the sound and voice flags below follow the same rule.
            animEndFlag = animEnd != string.Empty;

            animLanding = act.paramAnimation_Landing;
            animLandingFlag = animLanding != string.Empty;

            sfx = act.paramSFX;
            sfxFlag = sfx != string.Empty;

            sfxDelayTime = act.paramSFX_DelayTime;


            voice = act.paramVoice;
            voiceFlag = voice != string.Empty;

            voiceDelayTime = act.paramVoice_DelayTime;

            overrideDamageSFX = act.paramSFX_OverrideDamageSFX;
            overrideDamageSFXOnElement = act.paramSFX_OverrideDamageSFXOnElement;

            bool check = act.paramEfx_Start.Count > 0;
            if (check)
            {
                // ToArray copies the list, so later edits to the element's list do not reach this
                // ActionData. When the list is empty, efxOnce stays null, and the same pattern
                // holds for every effect array below.
                efxOnce = act.paramEfx_Start.ToArray();
                efxOnceFlag = true;
            }
            else
            {
                efxOnceFlag = false;
            }

            check = act.paramEfx_Trigger.Count > 0;
            if (check)
            {
                efxTrigger = act.paramEfx_Trigger.ToArray();
                efxTriggerFlag = true;
            }
            else
            {
                efxTriggerFlag = false;
            }

            check = act.paramEfx_Landing.Count > 0;
            if (check)
            {
                efxLanding = act.paramEfx_Landing.ToArray();
                efxLandingFlag = true;
            }
            else
            {
                efxLandingFlag = false;
            }

            check = act.paramEfx_OnDamage.Count > 0;
            if (check)
            {
                efxOnDmg = act.paramEfx_OnDamage.ToArray();
                efxOnDmgFlag = true;
            }
            else
            {
                efxOnDmgFlag = false;
            }

            // The trail material is tested as a string, like the sound fields, not by a count, and
            // efxTrail stays null when the flag is false.
            check = act.paramEfx_TrailCustomMaterial != string.Empty;
            if (check)
            {
                efxTrail = act.paramEfx_TrailCustomMaterial;
                efxTrailFlag = true;
            }
            else
            {
                efxTrailFlag = false;
            }

            efxScreenSplashHard = act.paramEfx_ScreenSplashHard;
            efxScreenSplashSoft = act.paramEfx_ScreenSplashSoft;
            efxCameraShake = act.paramEfx_CameraShake;

            multiHitPerTarget = act.paramState_MulHitPerTarget;
            // The flag is set only for more than one hit per target: 0 and 1 both give false.
            multiHitPerTarget_Flag = multiHitPerTarget > 1;

            splitCalculateSubHit = act.paramState_SplitCalculateSubHit;

            comboType = act.paramState_ComboType;
            consumeOverdriveGauge = act.paramState_ConsumeOverdriveGauge;

            speed = act.paramState_Speed;
            delay = act.paramState_Delay;
            mercenaryOffsetX = act.paramState_MercenaryOffsetX;

            obstruct = act.paramOption_Obstruct;
            landing = act.paramOption_StopToLanding;
            trail = act.paramEfx_TrailEnabled;

            // Reaction fields are copied only when an event is set. With None they keep their
            // default values, and only reactionAvailable carries meaning.
            if (act.paramReaction_Event != Action.reactionEvent.None)
            {
                reactionAvailable = true;

                reactionEvent = act.paramReaction_Event;
                reactionSide = act.paramReaction_Side;
                reactionType = act.paramReaction_Type;
                reactionOnHit = act.paramReaction_OnHit;
                reactionAnimation = act.paramReaction_Animation;
                reactionSpeed = act.paramReaction_Speed;

                check = act.paramReaction_Efx.Count > 0;
                if (check)
                {
                    reactionEfx = act.paramReaction_Efx.ToArray();
                    reactionEfxFlag = true;
                }
                else
                {
                    reactionEfxFlag = false;
                }

                // Keeps only the target key of the reaction combo, not the combo object itself.
                reactionCombo = act.paramReaction_Combo.targetKey;
            }
            else
            {
                reactionAvailable = false;
            }

            //charge
            if (act.paramCharge_Type != Action.chargeType.None)
            {
                // Charge data is copied only for a real charge type. Charging and launching, on
                // the ground and in the air, each get their own animation name plus an effect
                // array guarded by its own flag.
                chargeAvailable = true;

                chargeType = act.paramCharge_Type;
                chargeMaxTime = act.paramCharge_MaxTime;

                chargeAnimChargingGround = act.paramCharge_Animation_ChargingGround;
                chargeAnimChargingAir = act.paramCharge_Animation_ChargingAir;
                chargeAnimLaunchingGround = act.paramCharge_Animation_LaunchingGround;
                chargeAnimLaunchingAir = act.paramCharge_Animation_LaunchingAir;

                check = act.paramCharge_Efx_ChargingGround.Count > 0;
                if (check)
                {
                    chargeEfxChargingGround = act.paramCharge_Efx_ChargingGround.ToArray();
                    chargeEfxChargingGroundFlag = true;
                }
                else
                {
                    chargeEfxChargingGroundFlag = false;
                }

                check = act.paramCharge_Efx_ChargingAir.Count > 0;
                if (check)
                {
                    chargeEfxChargingAir = act.paramCharge_Efx_ChargingAir.ToArray();
                    chargeEfxChargingAirFlag = true;
                }
                else
                {
                    chargeEfxChargingAirFlag = false;
                }

                check = act.paramCharge_Efx_LaunchingGround.Count > 0;
                if (check)
                {
                    chargeEfxLaunchingGround = act.paramCharge_Efx_LaunchingGround.ToArray();
                    chargeEfxLaunchingGroundFlag = true;
                }
                else
                {
                    chargeEfxLaunchingGroundFlag = false;
                }

                check = act.paramCharge_Efx_LaunchingAir.Count > 0;
                if (check)
                {
                    chargeEfxLaunchingAir = act.paramCharge_Efx_LaunchingAir.ToArray();
                    chargeEfxLaunchingAirFlag = true;
                }
                else
                {
                    chargeEfxLaunchingAirFlag = false;
                }
            }
            else
            {
                // chargeType is written back to None explicitly, so it matches the source even if
                // None is not the enum's zero value; the other charge fields keep their defaults.
                chargeType = Action.chargeType.None;
                chargeAvailable = false;
            }

            onDamageCameraView = act.paramEfx_OnDamageCameraView;
            onDamageCameraViewDuration = act.paramEfx_OnDamageCameraViewDuration;
            applyCameraViewByTime = act.paramEfx_ApplyCameraViewByTime;
            applyCameraViewAtTime = act.paramEfx_ApplyCameraViewAtTime;

            comboOverrideCombineTypeToJump = act.paramCombo_OverrideCombineTypeToJump;

            // Builds a lookup keyed by combo target name. With no combos the dictionary stays
            // null, so combo may be read only when comboAvailable is true.
            if (act.combos.Count > 0)
            {
                comboAvailable = true;
                combo = new Dictionary<string, comboData>();
                for (int i = 0; i < act.combos.Count; i++)
                {
                    comboData c = new comboData();
                    c.key = act.combos[i].targetName;
                    c.style = act.combos[i].styleType;
                    // A repeated target name is logged together with the action name and dropped,
                    // so the first entry for that key wins.
                    if (combo.ContainsKey(c.key))
                    {
                        DebugX.LogError(name + " " + c.key);
                    }
                    else
                    {
                        combo.Add(c.key, c);
                    }
                }
            }
            else
            {
                comboAvailable = false;
            }
        }

        /// <summary>
        /// Splits on commas without trimming, so "a, b" yields "a" and " b", and an empty string
        /// yields a single empty entry.
        /// </summary>
        string[] getEfxArray(string classKey, string data)
        {
            string[] subs = data.Split(',');
            List<string> efxs = new List<string>();
            for (int i = 0; i < subs.Length; i++)
            {
                efxs.Add(subs[i]);
            }
            return efxs.ToArray();
        }

        /// <summary>
        /// Gives the same result as getEfxArray for the same input.
        /// </summary>
        string[] getDamageEfxArray(string classKey, string data)
        {
            string[] subs = data.Split(',');
            List<string> efxs = new List<string>();
            for (int i = 0; i < subs.Length; i++)
            {
                efxs.Add(subs[i]);
            }
            return efxs.ToArray();
        }

        public string name;
        public string anim;
        public string animEnd;
        public bool animEndFlag;
        public string animLanding;
        public bool animLandingFlag;

        public string sfx;
        public bool sfxFlag;
        public float sfxDelayTime;

        public string voice;
        public bool voiceFlag;
        public float voiceDelayTime;

        public bool overrideDamageSFX;
        public bool overrideDamageSFXOnElement;

        public string[] efxOnce;
        public bool efxOnceFlag;
        public string[] efxTrigger;
        public bool efxTriggerFlag;
        public string[] efxLanding;
        public bool efxLandingFlag;
        /// <summary>
        /// Holds integer ids, unlike the string effect names in the neighbouring arrays.
        /// </summary>
        public int[] efxOnDmg;
        public bool efxOnDmgFlag;
        public string efxTrail;
        public bool efxTrailFlag;
        public bool efxScreenSplashHard;
        public bool efxScreenSplashSoft;
        public bool efxCameraShake;


        public int multiHitPerTarget;
        public bool multiHitPerTarget_Flag;
        public int multiDamagePerHit;
        public bool multiDamagePerHit_Flag;

        public bool splitCalculateSubHit;

        public dbActionParametric.ComboTypes comboType;
        public bool consumeOverdriveGauge;

        public float speed;

        public float delay;
        public float mercenaryOffsetX;
        public bool obstruct;
        public bool landing;
        public bool trail;

        public bool reactionAvailable;
        public Action.reactionEvent reactionEvent;
        public Action.reactionSide reactionSide;
        public Action.reactionType reactionType;
        public int reactionOnHit;
        public string reactionAnimation;
        public float reactionSpeed;
        public string[] reactionEfx;
        public bool reactionEfxFlag;
        public string reactionCombo;

        public bool chargeAvailable;
        public Action.chargeType chargeType;
        public int chargeMaxTime;

        public string chargeAnimChargingGround;
        public string chargeAnimChargingAir;
        public string chargeAnimLaunchingGround;
        public string chargeAnimLaunchingAir;

        public string[] chargeEfxChargingGround;
        public bool chargeEfxChargingGroundFlag;
        public string[] chargeEfxChargingAir;
        public bool chargeEfxChargingAirFlag;
        public string[] chargeEfxLaunchingGround;
        public bool chargeEfxLaunchingGroundFlag;
        public string[] chargeEfxLaunchingAir;
        public bool chargeEfxLaunchingAirFlag;

        public CameraControl.OnDamageCameraViews onDamageCameraView;
        public float onDamageCameraViewDuration;
        public bool applyCameraViewByTime;
        public float applyCameraViewAtTime;

        /// <summary>
        /// Starts false and is not set by the constructor, unlike comboOverrideCombineTypeToJump,
        /// which is copied from the element.
        /// </summary>
        public bool comboJumpEnabled = false;
        public bool comboOverrideCombineTypeToJump;
        public bool comboAvailable;
        public Dictionary<string, comboData> combo;
        /// <summary>
        /// A struct, so reading a value out of combo gives a copy; changing that copy's fields does
        /// not change the stored entry.
        /// </summary>
        public struct comboData
        {
            public string key;
            public dbActionParametric.ComboStyleTypes style;
        }
    }

    /// <summary>
    /// Unity's serializer does not save Dictionary fields, so on a loaded asset these start empty
    /// until runtime code fills them.
    /// </summary>
    public Dictionary<string, ActionData> actions = new Dictionary<string, ActionData>();
    public Dictionary<string, UnitMotionCurve> motionCurves = new Dictionary<string, UnitMotionCurve>();

    /// <summary>
    /// Returns a zero-padded four-digit key for the three base classes only; None and every
    /// All…Class value fall through to "0000".
    /// </summary>
    public static string getTypeKey(types type)
    {
        switch (type)
        {
            case types.Swordsman:
                return "0100";
            case types.Archer:
                return "0200";
            case types.Magician:
                return "0300";

        }
        return "0000";
    }

    public static Texture2D getTypeIcon(types chaType)
    {
        // Pads the enum's integer value to four digits: Archer (200) loads
        // GUI/Icons/Class/texClassIcon_0200, and AllClass (9900) loads texClassIcon_9900. The as
        // cast gives null when the asset is missing or is not a Texture2D.
        string strKey = string.Format("{0:0000}", (int)chaType);
        string path = "GUI/Icons/Class/texClassIcon_" + strKey;
        return Resources.Load(path) as Texture2D;
    }
    #endregion

    /// <summary>
    /// Base values and growth pairs are plain data; this class does not combine them into per-level
    /// stats.
    /// </summary>
    public int statusBaseHP = 1;
    public float statusBaseHPRegeneration = 1.0f;
    public int statusBaseAttack = 1;
    public int statusBaseDefense = 1;
    public int statusBaseCriticalRate = 10;

    public int statusGrowthHPConstant = 1;
    public float statusGrowthHPPercentage = 1.0f;
    public int statusGrowthAttackConstant = 1;
    public float statusGrowthAttackPercentage = 1.0f;
    public int statusGrowthDefenseConstant = 1;
    public float statusGrowthDefensePercentage = 1.0f;


    /// <summary>
    /// Each side has an enable flag plus a center, radius and height, all zero by default.
    /// </summary>
    public bool configCombatRWpn = false;
    public Vector3 configCombatRWpn_TriggerCenter = Vector3.zero;
    public float configCombatRWpn_TriggerRadius = 0f;
    public float configCombatRWpn_TriggerHeight = 0f;
    public bool configCombatLWpn = false;
    public Vector3 configCombatLWpn_TriggerCenter = Vector3.zero;
    public float configCombatLWpn_TriggerRadius = 0f;
    public float configCombatLWpn_TriggerHeight = 0f;

    /// <summary>
    /// Each call returns a new array, so callers may change it freely. Any type other than the
    /// three base classes, including the All…Class members and None, gives an empty array.
    /// </summary>
    public static int[] getAttackCombos(types classType)
    {
        if (classType == types.Swordsman)
        {
            return new int[] { 100000000, 100010000 };
        }
        if (classType == types.Archer)
        {
            return new int[] { 200000000, 200010000 };
        }
        if (classType == types.Magician)
        {
            return new int[] { 300000000, 300010000 };
        }
        return new int[0];
    }
    public static int[] getOverdriveCombos(types classType)
    {
        if (classType == types.Swordsman)
        {
            return new int[] { 100050000, 100050010 };
        }
        if (classType == types.Archer)
        {
            return new int[] { 200050000, 200050010 };
        }
        if (classType == types.Magician)
        {
            return new int[] { 300050000, 300050010 };
        }
        return new int[0];
    }
    /// <summary>
    /// Returns two entries per base class, the same count that getAttackCombos returns for that
    /// class.
    /// </summary>
    public static float[] getAttackCombosRange(types classType)
    {
        if (classType == types.Swordsman)
        {
            return new float[] { 2, 2 };
        }
        if (classType == types.Archer)
        {
            return new float[] { 1.5f, 1.5f };
        }
        if (classType == types.Magician)
        {
            return new float[] { 1.25f, 1.25f };
        }
        return new float[0];
    }

    /// <summary>
    /// The lists differ in length by class (4, 9 and 5 ids), and other types get an empty array.
    /// </summary>
    public static int[] getDamagePoolList(types newChaType)
    {
        if (newChaType == types.Swordsman)
        {
            return new int[] {
               10000,
               10001,
               10002,
               10003
            };
        }
        else if (newChaType == types.Archer)
        {
            return new int[] {
               1020000,
               1020020,
               1020025,
               1020026,
               20000,
               20020,
               20025,
                20026,
                20090
            };
        }
        else if (newChaType == types.Magician)
        {
            return new int[] {
               1030000,
               1030020,
               30000,
               30020,
               30090             
            };
        }
        return new int[0];
    }

    /// <summary>
    /// Returns seven ids for each base class and an empty array for any other type.
    /// </summary>
    public static int[] getSkillPassiveList(types classType)
    {
        if (classType == types.Swordsman)
        {
            return new int[] { 100100000, 
                                    100110000,  100120000, 100130000, 100140000, 100150000,
                                    100160000 };
        }
        if (classType == types.Archer)
        {
            return new int[] { 200100000, 
                                    200110000,  200120000, 200130000, 200140000, 200150000,
                                    200160000 };
        }
        if (classType == types.Magician)
        {
            return new int[] { 300100000, 
                                    300110000,  300120000, 300130000, 300140000, 300150000,
                                    300160000 };
        }
        return new int[0];
    }

    /// <summary>
    /// Each base class gets six ids, but the Swordsman list has no entry at the 410000 step while
    /// the other two lists do.
    /// </summary>
    public static int[] getSkillActiveList(types classType)
    {
        if (classType == types.Swordsman)
        {
            return new int[] { 100400000, 
                                    100420000,  100430000, 100440000, 100450000,
                                    100460000 };
        }
        if (classType == types.Archer)
        {
            return new int[] { 200400000,  200410000,
                                    200420000,  200430000, 200440000, 200450000 };
        }
        if (classType == types.Magician)
        {
            return new int[] { 300400000, 300410000,
                                    300420000,  300430000, 300440000, 300450000  };
        }

        return new int[0];
    }

    /// <summary>
    /// The only list here that takes no class argument; it returns the same six ids on every call.
    /// </summary>
    public static int[] getMercenarySkillPassiveList()
    {
        return new int[] { 900100000,  900110000, 900120000, 900130000, 900140000, 900150000 };
    }

    /// <summary>
    /// Compares the enum's integer value against hundred boundaries. None (0), Swordsman (100) and
    /// AllSwordsmanClass (199) map to persons value 1; Archer and AllArcherClass map to value 2;
    /// Magician and AllMagicianClass map to value 3; AllClass (9900) maps to All. The 400–799
    /// branches are reached only by integers cast to types outside its declared members.
    /// </summary>
    public static persons getPersonByType(types type)
    {
        if ((int)type < 200) return persons.Alan;
        if ((int)type < 300) return persons.Elona;
        if ((int)type < 400) return persons.Stella;
        if ((int)type < 500) return persons.Nene;
        if ((int)type < 600) return persons.Luke;
        if ((int)type < 700) return persons.Karl;
        if ((int)type < 800) return persons.Syne;
        return persons.All;
    }
}
