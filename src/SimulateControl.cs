/*
 * Prepares a scene for testing one character's skills: Awake sets up the game, guest data, slot 0
 * and the object pool, and the waitUseAction coroutines replay the skill at actionIndex in
 * skillList through tempC.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class SimulateControl : MonoBehaviour {
	public ChaDirector tempC;
	public DataBaseCharacter.persons charPerson;
	public int[] skillList;
	public string[] skillListName = new string[]{};
	public int actionIndex;
	public Transform MonStartPoint;
	public Transform PlayerStartPoint;
	private AudioSource music;
	public MonAI CurrentMonster;
	public GameObject SyncMon;
	public int CutscenesID;
	public Transform CutScenesPoint;
	public Transform t1;
	public Transform t2;
	
	public SkillSystem sklSys;
	[HideInInspector]
	public List<string> currentMonAction;

	void Awake(){
		GameManager.Initialize();
		DataManager.LoadGuestData();
		DataManager.dataAccount.chaPlayingSlot = 0;
		
		ClientManager.stayInLobby = false;
		// StartCoroutine lets the pool setup go on over later frames, so it may be unfinished when
		// Awake returns.
		ClientManager.main.StartCoroutine(ClientManager.main.ObjectPoolInitialize(ClientManager.stayInLobby));
	}

	// Use this for initialization
	void Start () {
		SkillSystem.debugSkillSystem = true;
	}

	void OnDestroy(){
	}


	void Update(){
				if (Input.GetKeyDown (KeyCode.Space)) {
				}
		
	}

	public void massHurt(){
		StartCoroutine (xMassHurt ());
	}
	public IEnumerator xMassHurt(){
		int count = 500;
		while (count>0) {
			yield return new WaitForSeconds(Random.Range(0.05f,1));
			count--;
		}
	}
//use action
	public IEnumerator waitUseAction(){
		yield return new WaitForFixedUpdate();
		// Character data is keyed by charPerson times 100, so value 3 reads entry 300; actionIndex
		// must be a valid index into skillList.
		tempC.recAction(skillList[actionIndex],0f,0,Time.time,tempC.actGetSkillTargetData(DataBase.AccessData<DataBaseCharacter>((int)charPerson*100).actions[Action.convertIdToKey(skillList[actionIndex])],0));
	}

	/// <summary>
	/// Same as above, but waits the given number of seconds instead of one fixed update.
	/// </summary>
	public IEnumerator waitUseAction(float time){
		yield return new WaitForSeconds(time);
		tempC.recAction(skillList[actionIndex],0f,0,Time.time,tempC.actGetSkillTargetData(DataBase.AccessData<DataBaseCharacter>((int)charPerson*100).actions[Action.convertIdToKey(skillList[actionIndex])],0));
	}
}
