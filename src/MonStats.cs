/*
 * Gathers a monster's stats for its other components. Level and HP come from
 * DataManager.monsterState under the director's uniqueId when that entry exists. Most movement,
 * detection and hurt-reaction values are read from the DataBaseMonster record for the director's
 * MonId on every access, so they always reflect the current database. The rest are public fields
 * that other components read and write as combat state, such as hit counters, damage taken and
 * dealt, per-attack data in MonAtk, abnormal states and detected players. monDirector is set in
 * Awake, so the properties need Awake to have run on an object that has a MonDirector.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/Unit/Monster/MonStats")]
public class MonStats : MonoBehaviour
{
	public int Level
	{
		get
		{
			// If the state dictionary or the entry is missing, level falls back to 1, and HpMax
			// then uses that level.
			if(
				DataManager.monsterState != null &&
				DataManager.monsterState.ContainsKey( monDirector.uniqueId )
			){
				return DataManager.monsterState [ monDirector.uniqueId ].Level;
			}

			return 1;
		}
	}

	public int HpMax
	{
		get
		{
			// Looks up the record and recomputes the value from the current Level on every read.
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).getParameterHPMax_ByLevel( Level );
		}
	}

	public int Hp
	{
		get
		{
			if(
				DataManager.monsterState != null &&
				DataManager.monsterState.ContainsKey( monDirector.uniqueId )
			){
				return DataManager.monsterState [ monDirector.uniqueId ].Hp;
			}

			// Without a state entry the monster counts as at full health.
			return HpMax;
		}
	}

	public float HpPercent
	{
		get
		{
			// Negative HP counts as 0 and the ratio is capped at 1. For example, 150 of 200 gives
			// 0.75, -20 gives 0, and 250 gives 1.
			return Mathf.Min( Mathf.Max( Hp , 0 ) / (float) HpMax , 1f );
		}
	}

	public int Hp_;
	public int [] HpExtend;
	public int [] HpExtendMax;
	public bool HaveHpExtend;
	public int StaminaMax;
	public int Stamina;
	public  float TakeOffTime;
	public bool FlyAble;
	public bool havefatal;
	public DataBaseMonster.ActionData [] DebugMonAtk;

	public float MoveSpeed
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.movespeed;
		}
	}

	public float MoveSpeedMax
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.movespeedmax;
		}
	}

	public float FlyHigh
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.flyhigh;
		}
	}

	public bool StaticMonster
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.staticMonster;
		}
	}

	public bool StaticMonsterFaceToCenter
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.staticMonsterFaceCenter;
		}
	}

	public bool MoveAble
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.moveable;
		}
	}

	public bool JumpAble
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.jumpable;
		}
	}

	public bool AtkAble
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.atkable;
		}
	}

	public bool MoveMaxAble
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.movemaxable;
		}
	}

	public float DetectRange
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.detectrange;
		}
	}

	public float DetectHighLimit
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.detecthighlimit;
		}
	}

	public float MaxAtkRange
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.maxatkrange;
		}
	}

	/// <summary>
	/// MoveMin and MoveMax are fixed at 3 and 7 rather than read from the database.
	/// </summary>
	public float MoveMin
	{
		get
		{
			return 3f;
		}
	}

	public float MoveMax
	{
		get
		{
			return 7f;
		}
	}

	public float HurtReactMin
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.HurtReactMin;
		}
	}

	public float HurtReactMax
	{
		get
		{
			return DataBase.AccessData<DataBaseMonster>( monDirector.MonId ).Behav_Base.HurtReactMax;
		}
	}

	public IntervalX fatalInterval = new IntervalX();
	public Dictionary<string, DataBaseMonster.ActionData> MonAtk = new Dictionary<string, DataBaseMonster.ActionData>();
	public float AtkDelay_ = 0.1f;
	/// <summary>
	/// Reads and writes AtkDelay_ directly, so both names hold the same value.
	/// </summary>
	public float AtkDelay
	{
		get
		{
			return AtkDelay_;
		}
		
		set
		{
			AtkDelay_ = value;
		}
	}

	public int targetID = -1;

	public bool stuck = false;
	public bool rudeAtk = false;

	public AICondition monCondition;
	/// <summary>
	/// Keyed by int; what the key stands for is set by whoever fills the dictionary.
	/// </summary>
	public Dictionary<int , AbnormalState> abnormalStates = new Dictionary<int, AbnormalState>();

	public int ReciveHitCount = -1; // 受hit次數
	public float ReciveHitLastTime = -1f; // 上一次收hit時間
	public float ReciveHitStartTime = -1f; // 受hit開始時間
	public int ReciveCriCount = -1; // 受致命傷次數
	public float ReciveCriLastTime = -1f; // 上一次收致命時間

	public int ReciveDamage;
	public int ReciveDamageFrom;
	public Element.types ReciveDamageElement;

	public int DoDamage;
	public bool DoAHit = false;
	public int DoHitCount = 0;
	public float DoHitLastTime = 0f;
	public bool ReciveAHit = false;
	public bool ReciveACri = false;

	public List<ChaDirector> DetectPlayer = new List<ChaDirector>();
	/// <summary>
	/// IgnoreList maps an int to one float, and IgnoreAnly maps an int to a list of floats; both
	/// are filled by other components.
	/// </summary>
	public Dictionary<int , float> IgnoreList = new Dictionary<int, float>();
	public Dictionary<int , List<float>> IgnoreAnly = new Dictionary<int, List<float>>();

	public string UseAtk;

	public bool haveJumpStart = false;
	

	MonAnimation monAnimation;
	MonAI monAI;
	public MonDirector monDirector;

	

	/// <summary>
	/// MonAI and MonDirector are looked up on this same GameObject.
	/// </summary>
	void Awake()
	{
		monAI = gameObject.GetComponent( typeof(MonAI) ) as MonAI;
		monDirector = gameObject.GetComponent( typeof(MonDirector) ) as MonDirector;
	}
	
	
	void Start()
	{
	}
	
	
	void Update()
	{
		
	}

	public float lastTimeHitByPlayer = 0;
}
