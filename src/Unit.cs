/*
 * Holds the scene's shared registries of characters, monsters, NPCs, timeline actors and skill
 * effects, and turns incoming unit events into effects on those units. The registries are static
 * dictionaries keyed by unique id, each paired with a list of the same ids. Receiver methods look
 * up a unit by id and hand the event to its director; an unknown id is silently ignored. The
 * damage display helpers spawn hit effects and hit sounds and pass tint data back to the damaged
 * object. Unity calls OnLevelWasLoaded after each scene load, which rebuilds the scene's root
 * grouping objects. clearUnitData resets every registry and the related Client flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu ("BlastBreaker/System/Unit")]
public class Unit : MonoBehaviour {
	public static Unit main;
	public GameObject characterObj;
	public GameObject monsterObj;
	public GameObject npcObj;
	public static bool initialized = false;

	#region UnitList
	/// <summary>
	/// Characters by unique id, paired with charactersList; clearUnit_Character and clearUnitData
	/// remove from both together so they stay in step.
	/// </summary>
	public static Dictionary<int, ChaDirector> characters = new Dictionary<int, ChaDirector>(12);
	public static List<int> charactersList = new List<int>();
	/// <summary>
	/// Two rows of twelve slots each; every slot starts at -1, and clearUnitData restores that
	/// state.
	/// </summary>
	public static int[][] charactersPVPTeam = new int[2][] {
		new int[12]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
		new int[12]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}};

	/// <summary>
	/// Monsters by unique id; every monster receiver below guards its lookup with ContainsKey, so
	/// events for ids not in this dictionary do nothing.
	/// </summary>
	public static Dictionary<int, MonDirector> monsters = new Dictionary<int, MonDirector>(32);
	public static List<int> monstersList = new List<int>();

	public static Dictionary<int, NpcDirector> npcs = new Dictionary<int, NpcDirector>(24);
	public static List<int> npcsList = new List<int>();

	public static Dictionary<int, NpcCommon> npcCommons = new Dictionary<int, NpcCommon>(8);
	public static List<int> npcCommonsList = new List<int>();
	#endregion

	#region MonsterBossUniqueFlag
	public static int monsterBossUniqueId = -1;	// include timeline monster control.
	#endregion

	#region TimelineActorControl List
	public static Dictionary<string, TimelineActorControl> timelineActors = new Dictionary<string, TimelineActorControl>(12);	// 타임라인으로 생성한 몬스터들...여기에만 관리함.
	#endregion

	#region Mouse Select Character Unique Id Room
	/// <summary>
	/// Unique ids kept in a plain list, with no paired dictionary in this class.
	/// </summary>
	public static List<int> characterRoomsList = new List<int>();
	#endregion
	
	#region Character Effect Variables
	public static ObjectPool damagePartBreak;
	public static ObjectPool damageMiss;
	/// <summary>
	/// Each array is indexed by terrain type, so the three arrays are expected to have the same
	/// length; clearUnitData sets all three to null.
	/// </summary>
	public static ObjectPool[] chaEfxPools_MoveMinDust;	// use DataBaseCharacter.terrainTypes
	public static ObjectPool[] chaEfxPools_MoveMaxDust;
	public static ObjectPool[] chaEfxPools_LandingDust;
	#endregion

	#region unitLebel Texture
	public static Texture2D unitLabelChaIsGMIcon;
	#endregion

	#region endComboEfx Variables
	static int playCharacterComboEndEfx_PlayTotal = 0;
	static int playCharacterComboEndEfx_MissTotal = 0;
	#endregion

	#region Pointer
	/// <summary>
	/// Bounds are inclusive: a point at (Screen.width, 0) counts as inside, while (-0.5, 10) is
	/// outside. Only x and y are checked, so z has no effect.
	/// </summary>
	private static bool pointInScreen (Vector3 point)
	{
		return !(point.x < 0.0f || point.x > Screen.width || point.y < 0.0f || point.y > Screen.height);
	}
	#endregion

	#region Receiver
	public ChaDirector recLobbyCharacter(int nSlot,
	                            string nName,
	                            int nType,
	                            int nEyeCol,
	                            int nHairStyle,
	                            int nHairCol,
	                            int nWeaponAvatar,
	                            int nArmorAvatar,
	                            int nWeapon,
	                            int nHead,
	                            int nUpperBody, 
	                            int nLowerBody,
	                            int nHands, 
	                            int nFoots,
	                            int nBangle,
	                            int nEarring,
	                            int nRing,
	                            int nNecklace,
	                            int nEtc,
	                            int nFairy,
	                            int nFaceUpper,
	                            int nFaceLower,
	                            int nBackpack,
	                            Element.types nWeaponElement,
	                            int nFlags
	)
	{
		return null;
	}

	public ChaDirector loadCustomizeCharacter (
		DataBaseCharacter.persons nPerson,
		DataBaseCharacter.types nType,
		int nEyeCol,
		int nHairStyle,
		int nHairCol,
		int nUpperBody, 
		int nLowerBody,
		int nHands, 
		int nFoots,
		int nFairy,
		int nFaceUpper,
		int nFaceLower,
		int nBackpack,
		int nFlags
		)
	{
		return null;
	}



	public void recNewCharacter(DataBaseCharacter.locateTypes nLocateType,
	                            int nPosX,
	                            int nPosY,
	                            int nPosZ,
	                            int nId,
	                            string nName,
	                            int nType,
	                            int nEyeCol,
	                            int nHairStyle,
	                            int nHairCol,
	                            int nWeaponAvatar,
	                            int nArmorAvatar,
	                            int nWeapon,
	                            int nHead,
	                            int nUpperBody, 
	                            int nLowerBody,
	                            int nHands, 
	                            int nFoots,
	                            int nBangle,
	                            int nEarring,
	                            int nRing,
	                            int nNecklace,
	                            int nEtc,
	                            int nFairy,
	                            int nFaceUpper,
	                            int nFaceLower,
	                            int nBackpack,
	                            Element.types nWeaponElement
		)
	{
	}

	public void recNewCharacter(DataBaseCharacter.locateTypes nLocateType,
	                            int nPosX,
	                            int nPosY,
	                            int nPosZ,
	                            int nId,
	                            string nName,
	                            int nTitleId,
	                            int nGuildId,
	                            string nGuildName,
	                            string nAlias,
	                            bool nIsGM,
	                            int nType,
	                            int nEyeCol,
	                            int nHairStyle,
	                            int nHairCol,
	                            int nWeaponAvatar,
	                            int nArmorAvatar,
	                            int nWeapon,
	                            int nHead,
	                            int nUpperBody, 
	                            int nLowerBody,
	                            int nHands, 
	                            int nFoots,
	                            int nBangle,
	                            int nEarring,
	                            int nRing,
	                            int nNecklace,
	                            int nEtc,
	                            int nFairy,
	                            int nFaceUpper,
	                            int nFaceLower,
	                            int nBackpack,
	                            Element.types nWeaponElement,
	                            int nFlags,
	                            int nTeam
	        )
	{
	}

	public void recCharacterRemove(int characterId, DataBaseCharacter.exitTypes exitType)
	{
	}
	
	public void recCharacterAction(int characterId, int newActionId, int chargeTime, int serialNumber, int timeStamp, string targetData)
	{
	}
	
	public void recCharacterActionClearChain(int characterId)
	{
	}
	
	public void recCharacterActionCharge(int characterId, int newActionId, int serialNumber, int timeStamp)
	{
	}
	
	public void recCharacterDamage(int characterId, UnitDirector.types attackerType, int attackerUniqueId, int actionId, float damageScrollDirection, Element.types element, int damagePoint, ClientManager.damagePointTypes damagePointType, bool hurt, int timeStamp, int attackerHitCount, CollisionFlags collisionFlags, int raiseStyle)
	{
	}
	public void recCharacterDamage(int characterId, float damageScrollDirection, int damagePoint, ClientManager.damagePointTypes damagePointType)
	{
	}
	public void recCharacterDamageFromAbnormal(int characterId, AbnormalState.states abnormal, int damagePoint, ClientManager.damagePointTypes damagePointType, bool hurt)
	{
	}
	public void recCharacterKnock(int characterId, float bounceDirection, bool applyFall, bool applyDead)
	{
		recCharacterKnock(characterId, bounceDirection, applyFall, applyDead, 1);
	}
	public void recCharacterKnock(int characterId, float bounceDirection, bool applyFall, bool applyDead, int bounceStyle)
	{
	}
	public void recCharacterAwake(int characterId)
	{
	}
	public void recCharacterAwakeToSavePoint(int characterId, int gateId)
	{
	}



	/// <summary>
	/// Short form that forwards with refToGlobalFlag false and monster level 1.
	/// </summary>
	public void recNewMonster(bool isAI, Monster.locateTypes nLocateType, int nPosX, int nPosY, int nPosZ, int monsterUniqueId, int monsterBaseId, string monsterTag, Hashtable customStatusData)
	{
		recNewMonster(isAI, false, nLocateType, nPosX, nPosY, nPosZ, monsterUniqueId, monsterBaseId, monsterTag, customStatusData, 1);
	}
	/// <summary>
	/// Bundles the same arguments that the long recNewMonster overload takes, one field for each
	/// parameter, so a monster spawn can be stored and passed around as a single object.
	/// </summary>
	public class createUnitData_Monster
	{
		public bool isAI;
		public bool refAIToGlobalFlag;
		public Monster.locateTypes locateType;
		public int posX;
		public int posY;
		public int posZ;
		public int uniqueId;
		public int baseId;
		public string tag;
		public Hashtable customData;	// monster custom status
		public int level;

		public createUnitData_Monster(bool newIsAI, bool newRefAIToGlobalFlag, Monster.locateTypes nLocateType, int nPosX, int nPosY, int nPosZ, int nUniqueId, int nBaseId, string nTag, Hashtable nCustomData, int newLevel)
		{
			isAI = newIsAI;
			refAIToGlobalFlag = newRefAIToGlobalFlag;
			locateType = nLocateType;
			posX = nPosX;
			posY = nPosY;
			posZ = nPosZ;
			uniqueId = nUniqueId;
			baseId = nBaseId;
			tag = nTag;
			customData = nCustomData;
			level = newLevel;
		}
	}
	public void recNewMonster(bool isAI, bool refToGlobalFlag, Monster.locateTypes nLocateType, int nPosX, int nPosY, int nPosZ, int monsterUniqueId, int monsterBaseId, string monsterTag, Hashtable customStatusData, int monsterLevel)
	{
	}
	
	/// <summary>
	/// Forwards the attack straight to the monster's director, which receives the serial number,
	/// time stamp and target data unchanged.
	/// </summary>
	public void recMonsterAttack(int monsterUniqueId, int attackId, int serialNumber, int timeStamp, string targetData, bool comboFlag)
	{
		if (monsters.ContainsKey(monsterUniqueId)) {
			monsters[monsterUniqueId].recAttack(attackId, serialNumber, timeStamp, targetData, comboFlag);
		}
	}
	/// <summary>
	/// Builds the hit direction by scaling the monster's move direction with damageScrollDirection;
	/// a value of -1 flips it to face the other way. The damage number is spawned only if that
	/// position passes the main camera visibility check. Either critical damage type, player or
	/// monster, sets the critical flag.
	/// </summary>
	public void recMonsterDamage(int monsterUniqueId, float damageScrollDirection, int damagePoint, ClientManager.damagePointTypes damagePointType)
	{
		if (monsters.ContainsKey(monsterUniqueId)) {
			MonDirector monster = monsters[monsterUniqueId];
			Vector3 damageWorldDirection = damageScrollDirection * monster.moveWorldDirection;
			Vector3 damagePos = Effect.getEfxMonsterDamagePos(monster, 0, damageWorldDirection);
			bool criticalFlag = (damagePointType == ClientManager.damagePointTypes.playerCriticalDamage || damagePointType == ClientManager.damagePointTypes.monsterCriticalDamage);

			if (CameraControl.visibleOnCamera (Camera.main, 0.25f, 32f, damagePos)) {
				Effect.loadEfxDamagePoint(monster.transform, damagePos, damageWorldDirection, damagePoint, damagePointType, criticalFlag);
			}
		}
	}

	/// <summary>
	/// Uses the monster's move direction unscaled, because an abnormal-state hit has no scroll
	/// direction. The visibility check and the critical rule are the same as in recMonsterDamage.
	/// </summary>
	public void recMonsterDamageFromAbnormal(int monsterUniqueId, AbnormalState.states abnormal, int damagePoint, ClientManager.damagePointTypes damagePointType, bool hurt)
	{
		if (monsters.ContainsKey(monsterUniqueId)) {
			MonDirector monster = monsters[monsterUniqueId];
			Vector3 damageWorldDirection = monster.moveWorldDirection;
			Vector3 damagePos = Effect.getEfxMonsterDamagePos(monster, 0, damageWorldDirection);
			bool criticalFlag = (damagePointType == ClientManager.damagePointTypes.playerCriticalDamage || damagePointType == ClientManager.damagePointTypes.monsterCriticalDamage);

			if (CameraControl.visibleOnCamera (Camera.main, 0.25f, 32f, damagePos)) {
				Effect.loadEfxDamagePoint(monster.transform, damagePos, damageWorldDirection, damagePoint, damagePointType, criticalFlag);
			}
		
		}
	}
	/// <summary>
	/// Forwards with bounce style 1, the same default that recCharacterKnock uses.
	/// </summary>
	public void recMonsterKnock(int monsterUniqueId, float bounceDirection, bool applyFall, bool applyDead)
	{
		if (monsters.ContainsKey(monsterUniqueId)) {
			recMonsterKnock(monsterUniqueId, bounceDirection, applyFall, applyDead, 1);
		}
	}
	/// <summary>
	/// The bounce is applied first. The death slow effect is triggered only when applyDead is set,
	/// after the director has received the bounce.
	/// </summary>
	public void recMonsterKnock(int monsterUniqueId, float bounceDirection, bool applyFall, bool applyDead, int bounceStyle)
	{
		if (monsters.ContainsKey(monsterUniqueId)) {
			monsters[monsterUniqueId].recBounce(bounceDirection, applyFall, applyDead, bounceStyle);
			if (applyDead) {
				monsterDeadSlowEfx(monsterUniqueId);
			}
		}
	}
	public void recMonsterAwake(int monsterUniqueId)
	{
		if (monsters.ContainsKey(monsterUniqueId)) {
			monsters[monsterUniqueId].recAwake();
		}
	}
	/// <summary>
	/// Calls DeadExt(false) on the monster. The dictionary entry is not removed here;
	/// clearUnit_Monster is the method that removes entries.
	/// </summary>
	public void recMonsterDestroy(int monsterUniqueId)
	{
		if (monsters.ContainsKey(monsterUniqueId)) {
			monsters[monsterUniqueId].DeadExt(false);
		}
	}
	public void monsterDeadSlowEfx(int monsterUniqueId)
	{
	}

	public void recMonsterTrapDamage(int monsterUniqueId, int trapBaseId, int trapUniqueId, float damageScrollDirection, Element.types element, int damagePoint, ClientManager.damagePointTypes damagePointType, int timeStamp, CollisionFlags collisionFlags)
	{
	}
	#endregion

	#region Check And update

	private void unitRecDamage_UpdateHitInfo(int attackerHitCount, int timeStamp, int damagePoint)
	{
	}

	/// <summary>
	/// Loads the shake prefab from Resources on every call, places it at the attacker's position
	/// plus its control center, and parents it under ClientManager.EffectRoot. The attacker must
	/// not be null.
	/// </summary>
	private void unitRecDamage_CameraShake(UnitDirector attackerDirector)
	{
		GameObject shake = Instantiate(Resources.Load("Efx/Damage/objEfxDamage_CameraShake"), attackerDirector.transform.position + attackerDirector.unitControl.center, Quaternion.identity) as GameObject;
		shake.transform.parent = ClientManager.EffectRoot;
	}

	/// <summary>
	/// The message name starts as startNormal, or startCritical when the hit is critical. It gets
	/// an SFX suffix when overrideDamageSFX is set, or when the element is not None and
	/// overrideDamageSFXOnElement is set. For example, a critical Fire hit with only the element
	/// override set sends startCriticalSFX. When neither override applies, the attacker's own
	/// random hit sound is played here instead.
	/// </summary>
	private void displayUnitDamageEfx(Component damagerComponent, UnitDirector attackerDirector, bool attackerEfxDmgFlag, string[] attackerEfxDmgList, bool overrideDamageSFX, bool overrideDamageSFXOnElement, bool criticalFlag, Element.types element, Vector3 damagePos, Vector3 damageWorldDirection)
	{
		if (attackerEfxDmgFlag) {
			
			string attackerEfxDmgMessageName = "startNormal";
			if (!criticalFlag)
				attackerEfxDmgMessageName = "startNormal";
			else
				attackerEfxDmgMessageName = "startCritical";

			if (overrideDamageSFX) {
				attackerEfxDmgMessageName = attackerEfxDmgMessageName + "SFX";
			}
			else{
				if (element != Element.types.None && overrideDamageSFXOnElement) {
					attackerEfxDmgMessageName = attackerEfxDmgMessageName + "SFX";
				}
				else{
					if (attackerDirector != null && attackerDirector.sfxAttackHits.Length > 0) {
						playSFXUnitDamage(attackerDirector);
					}
				}
			}

			// Each listed prefab path is instantiated fresh, facing along the hit direction. A
			// prefab carrying EffectAuraTint also makes the damaged object receive an efxAuraTint
			// message with that prefab's color, speed and delay.
			for (int i=0; i<attackerEfxDmgList.Length; i++) {

				GameObject efx = Instantiate(Resources.Load(attackerEfxDmgList[i]) as GameObject, damagePos, Quaternion.LookRotation(damageWorldDirection, Vector3.up) ) as GameObject;
				if (efx.GetComponent<EffectAuraTint>()) {
					EffectAuraTint efxData = (EffectAuraTint)efx.GetComponent(typeof(EffectAuraTint));
					damagerComponent.gameObject.SendMessage("efxAuraTint", new EffectAuraTint.Data(efxData.tintColor, efxData.tintSpeed, efxData.delay), SendMessageOptions.DontRequireReceiver);
				}
				
				efx.transform.SendMessage(attackerEfxDmgMessageName, element, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Same sound rules as displayUnitDamageEfx, but the result is passed to the pool as a no-SFX
	/// flag instead of being encoded in a message name. Effects come from EffectDamagePool by
	/// integer id rather than by prefab path.
	/// </summary>
	private void displayUnitOnDamageEfx(Component damagerComponent, UnitDirector attackerDirector, bool attackerEfxOnDmgFlag, int[] attackerEfxOnDmgList, bool overrideDamageSFX, bool overrideDamageSFXOnElement, bool criticalFlag, Element.types element, Vector3 damagePos, Vector3 damageWorldDirection)
	{
		if (attackerEfxOnDmgFlag) {

			bool attackerNoSFX;
			if (overrideDamageSFX) {
				attackerNoSFX = true;
			}
			else{
				if (element != Element.types.None && overrideDamageSFXOnElement) {
					attackerNoSFX = true;
				}
				else{
					attackerNoSFX = false;
					if (attackerDirector != null && attackerDirector.sfxAttackHits.Length > 0) {
						playSFXUnitDamage(attackerDirector);
					}
				}
			}

			for (int i=0; i<attackerEfxOnDmgList.Length; i++) {

				GameObject efx = EffectDamagePool.Load(attackerEfxOnDmgList[i], damagePos, Quaternion.LookRotation(damageWorldDirection, Vector3.up), attackerNoSFX, criticalFlag, element);
				// The pool can return null, so the tint lookup is skipped for a missing effect.
				if (efx != null && efx.GetComponent<EffectAuraTint>()) {
					EffectAuraTint efxData = (EffectAuraTint)efx.GetComponent(typeof(EffectAuraTint));
					damagerComponent.gameObject.SendMessage("efxAuraTint", new EffectAuraTint.Data(efxData.tintColor, efxData.tintSpeed, efxData.delay), SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	/// <summary>
	/// Random.Range with int arguments excludes the maximum, so the index always falls inside the
	/// array. Callers check that the array is non-empty before calling.
	/// </summary>
	private void playSFXUnitDamage(UnitDirector unitDirector)
	{
		AudioSFXLaunch.launchSFX(unitDirector.transform.position, unitDirector.sfxAttackHits[Random.Range(0, unitDirector.sfxAttackHits.Length)], 1, true);
	}

	private void playCharacterOnDamageCameraView(DataBaseCharacter.ActionData actData, Vector3 damageWorldPosition, float Range)
	{
	}

	#region SkillEffects
	/// <summary>
	/// Registers the skill node under its serial number in ClientManager.skillEffects. If that
	/// serial number is already present, the old node is first told to clear, with time stamp -1.
	/// </summary>
	public static void addSkillEffect(int nSerialNumber, Transform nSkillNode)
	{
		if (ClientManager.skillEffects.ContainsKey(nSerialNumber)) {
			clearSkillEffect(nSerialNumber, -1);
		}
		ClientManager.skillEffects.Add(nSerialNumber, nSkillNode);
	}
	public static void removeSkillEffect(int nSerialNumber)
	{
		if (ClientManager.skillEffects.ContainsKey(nSerialNumber)) {
			ClientManager.skillEffects.Remove(nSerialNumber);
		}
	}
	/// <summary>
	/// Only sends ClearImmediately to the stored node; the dictionary entry stays until
	/// removeSkillEffect or clearUnitData removes it.
	/// </summary>
	public static void clearSkillEffect(int nSerialNumber, int timeStamp)
	{
		if (ClientManager.skillEffects.ContainsKey(nSerialNumber)) {
			ClientManager.skillEffects[nSerialNumber].SendMessage("ClearImmediately", timeStamp, SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion

	#region Receive Npcs
	public void recNewNPC(int npcUniqueId, int npcBaseId, int locationIndex, bool activatable)
	{
	}

	public void recNPCNoticeState(int npcUniqueId)
	{
	}
	
	/// <summary>
	/// The director is told how to disappear, with the int cast to NpcDirector.DisappearMethods,
	/// and the id is dropped from npcsList even when the NPC is unknown. The npcs entry stays;
	/// unitChecking removes it once the director compares equal to null.
	/// </summary>
	public void recNPCRemove(int npcUniqueId, int disappearMethod)
	{
		if (npcs.ContainsKey(npcUniqueId)) {
			npcs[npcUniqueId].recDisappear((NpcDirector.DisappearMethods)disappearMethod);
		}
		npcsList.RemoveAll(i => i == npcUniqueId);
	}
	#endregion

	/// <summary>
	/// Coroutine that runs forever. Each pass waits one second and then the end of the frame, and
	/// then removes at most one NPC whose director has been destroyed; a destroyed Unity object
	/// compares equal to null. The break matters because removing from npcs inside the foreach
	/// would otherwise advance the enumerator over a changed dictionary.
	/// </summary>
	IEnumerator unitChecking()
	{
		while (true) {
			yield return new WaitForSeconds(1);
			yield return new WaitForEndOfFrame();
			foreach (KeyValuePair<int, NpcDirector> npc in npcs) {
				if (npc.Value == null) {
					npcsList.RemoveAll(i => i == npc.Key);
					npcs.Remove(npc.Key);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Finds the character whose game object has this Unity instance id and removes it from both
	/// the dictionary and the list. The loop stops right after the removal so the enumerator never
	/// moves on over the changed dictionary. Entries whose director is already destroyed are
	/// skipped, and an instance id that is not found changes nothing.
	/// </summary>
	public static void clearUnit_Character(int instanceID)
	{
		foreach (KeyValuePair<int, ChaDirector> cha in characters) {
			if (cha.Value != null && cha.Value.gameObject.GetInstanceID() == instanceID) {
				charactersList.RemoveAll(i => i == cha.Key);
				characters.Remove(cha.Key);
				break;
			}
		}
	}

	/// <summary>
	/// Same lookup and removal as clearUnit_Character, applied to the monster dictionary and its
	/// list.
	/// </summary>
	public static void clearUnit_Monster(int instanceID)
	{
		foreach (KeyValuePair<int, MonDirector> mon in monsters) {
			if (mon.Value != null && mon.Value.gameObject.GetInstanceID() == instanceID) {
				monstersList.RemoveAll(i => i == mon.Key);
				monsters.Remove(mon.Key);
				break;
			}
		}
	}

	/// <summary>
	/// Unity sends this after a scene loads; the new root objects replace the ones that went away
	/// with the previous scene.
	/// </summary>
	void OnLevelWasLoaded()
	{	// makes root nodes
		initializeGlobalRootNode();
	}

	/// <summary>
	/// Creates a fresh set of empty root GameObjects and stores their transforms in the static
	/// Level fields, so spawned units, drops, sounds, labels and minimap objects can be parented
	/// under them. Calling it twice in one scene creates duplicate roots.
	/// </summary>
	public void initializeGlobalRootNode()
	{
		Level.parentGroup_Character = new GameObject("_03_Character").transform;
		Level.parentGroup_Monster = new GameObject("_04_Monster").transform;
		Level.parentGroup_NPC = new GameObject("_05_NPC").transform;
		
		Level.parentGroup_DropItem = new GameObject("_07_DropItem").transform;
		
		Transform _08_Particle = new GameObject("_08_Particle").transform;
		
		Level.parentGroup_Sfx = new GameObject("_09_Sfx").transform;
		Level.parentGroup_Label = new GameObject("_10_Label").transform;
		
		Level.parentGroup_Minimap = new GameObject("_11_Minimap").transform;
	}

	public void initializeUnitData()
	{
	}

	/// <summary>
	/// Kills only the first monster that is neither MonId 200001 nor already dead, and then stops,
	/// so clearing the whole field takes one call per monster.
	/// </summary>
	public void clearAllMonster()
	{
		DebugX.LogWarning ("Auto clear all monster");
		foreach(KeyValuePair<int, MonDirector> mon in monsters) {
			if(mon.Value != null) {
				if(mon.Value.MonId != 200001 && !mon.Value.DeadFlag) {	// practice target stays.
					mon.Value.DeadExt (false);
					break;	// one time clear.
				}
			}
		}
	}

	/// <summary>
	/// Each collection is cleared and then replaced by a new instance. Code still holding a
	/// reference to an old collection therefore sees it empty and no longer shared. The team slots
	/// go back to -1, the boss id to -1, the terrain dust pools are released, and the story,
	/// mission and PvP start flags on Client are reset.
	/// </summary>
	public void clearUnitData()
	{
        characters.Clear();
        characters = new Dictionary<int, ChaDirector>(12);
        charactersList.Clear();
        charactersList = new List<int>();
		charactersPVPTeam = new int[2][]{
			new int[12]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
			new int[12]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}
		};
		
		npcs.Clear();
		npcs = new Dictionary<int, NpcDirector>(24);
		npcsList.Clear();
		npcsList = new List<int>();
		
		npcCommons.Clear();
		npcCommons = new Dictionary<int, NpcCommon>(24);
		npcCommonsList.Clear();
		npcCommonsList = new List<int>();

		monsters.Clear();
		monsters = new Dictionary<int, MonDirector>(32);
		monstersList.Clear();
		monstersList = new List<int>();

		monsterBossUniqueId = -1;	// exit when boss monster dead.
		
		timelineActors.Clear();
		timelineActors = new Dictionary<string, TimelineActorControl>(12);

		ClientManager.skillEffects.Clear();
		ClientManager.skillEffects = new Dictionary<int, Transform>(120);

		chaEfxPools_MoveMinDust = null;
		chaEfxPools_MoveMaxDust = null;
		chaEfxPools_LandingDust = null;

		Client.loadingScreenFlag_StoryStarted = false;
		Client.missionStarted = false;
		Client.pvpStarted = false;
	}


	private Vector3 getCharacterStartPosition (Vector3 rawPosition)
	{
		return Vector3.zero;
	}
	
	private Vector3 getMonsterSpawnPosition (Vector3 rawPosition)
	{
		return Vector3.zero;
	}
	#endregion
}
