/*
 * Encodes character action ids as integers and as twelve-character keys, converts between the two,
 * splits an id into its parts, and holds the enums and per-hit data that reactions use. An id is
 * read as decimal fields. The millions and above are the class, the next two digits the action,
 * then two digits for the combine type and two for the hit. So 10020304 is class 10, action 2,
 * combine type 3 and hit 4. convertKeyToId and convertIdToKey share two static parallel lists that
 * cache every pair either of them produces, and each checks the cache before computing.
 * GetCompatibleType and GetCombineKey link combine types to their fallbacks and to their key
 * suffixes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Action {

	/// <summary>
	/// Per-hit data handed to a reaction: the attacker and its weapon, the reacting node, and
	/// whether and where damage applies. A field that a constructor doesn't take keeps its
	/// initializer. For example, the first two constructors leave reactorCollisionFlag at Below and
	/// hit at -1.
	/// </summary>
	public class ReactionInfo{

		public int callbackId = -1;

		public Transform attackerNode;
		public Transform attackerWeaponNode;

		public Transform reactorNode;
		public CollisionFlags reactorCollisionFlag = CollisionFlags.Below;

		public bool damageApply;
		public int damageOnPartIndex;
		/// <summary>
		/// Stays -1 unless the ten-argument constructor sets it.
		/// </summary>
		public int damageOnPartInstanceID = -1;

		public bool calDamgeFromOwner;
		public int overideActID;
		public MonDamageExtendControl.ExtendType extType = MonDamageExtendControl.ExtendType.MultiHit;
		public int hit = -1;

		public ReactionInfo(int newCallbackId, Transform newAttackerNode, Transform newAttackerWeaponNode, Transform newReactorNode, bool newDamageApply, bool calDamgeFromOwner){

			callbackId = newCallbackId;

			attackerNode = newAttackerNode;
			attackerWeaponNode = newAttackerWeaponNode;

			reactorNode = newReactorNode;

			damageApply = newDamageApply;

			this.calDamgeFromOwner = calDamgeFromOwner;

		}

		/// <summary>
		/// Same as the constructor above, but also stores overideActID.
		/// </summary>
		public ReactionInfo(int newCallbackId, Transform newAttackerNode, Transform newAttackerWeaponNode, Transform newReactorNode, bool newDamageApply, bool calDamgeFromOwner, int overideActID){
			
			callbackId = newCallbackId;
			
			attackerNode = newAttackerNode;
			attackerWeaponNode = newAttackerWeaponNode;
			
			reactorNode = newReactorNode;
			
			damageApply = newDamageApply;

			this.calDamgeFromOwner = calDamgeFromOwner;

			this.overideActID = overideActID;
			
		}

		/// <summary>
		/// Takes a collision flag instead of the owner flag, so calDamgeFromOwner stays false and
		/// overideActID stays 0.
		/// </summary>
		public ReactionInfo(int newCallbackId, Transform newAttackerNode, Transform newAttackerWeaponNode, Transform newReactorNode, bool newDamageApply, CollisionFlags nCollisionFlags){
			
			callbackId = newCallbackId;
			
			attackerNode = newAttackerNode;
			attackerWeaponNode = newAttackerWeaponNode;
			
			reactorNode = newReactorNode;
			
			reactorCollisionFlag = nCollisionFlags;

			damageApply = newDamageApply;
			
		}

		/// <summary>
		/// The only constructor that sets the damaged part and the hit. calDirFromOwner is stored
		/// in calDamgeFromOwner.
		/// </summary>
		public ReactionInfo(int newCallbackId, Transform newAttackerNode, Transform newAttackerWeaponNode, Transform newReactorNode, bool newDamageApply, int ndamageOnPartIndex, int ndamageOnPartInstanceID, CollisionFlags nCollisionFlags, bool calDirFromOwner, int nHit){
			
			callbackId = newCallbackId;
			
			attackerNode = newAttackerNode;
			attackerWeaponNode = newAttackerWeaponNode;
			
			reactorNode = newReactorNode;
			
			reactorCollisionFlag = nCollisionFlags;

			damageApply = newDamageApply;

			damageOnPartIndex = ndamageOnPartIndex;
			damageOnPartInstanceID = ndamageOnPartInstanceID;

			calDamgeFromOwner = calDirFromOwner;

			hit = nHit;
			
		}

	}


	//combind action monitoring
	private static List<string> chaActList_Key = new List<string>();
	/// <summary>
	/// Parallel to chaActList_Key: entry i of each list forms one cached key/id pair. The lists
	/// only grow. If two keys parse to the same id, convertIdToKey returns whichever key was cached
	/// first.
	/// </summary>
	private static List<int> chaActList_Id = new List<int>();

	/// <summary>
	/// Suffix for each combineTypes value from 0 to 15, indexed by GetCombineKey. It needs one
	/// entry per distinct value.
	/// </summary>
	public static readonly string[] combineKeys = {"_00", "_01", "_02", "_03", "_04", "_05", "_06", "_07", "_08", "_09", "_10", "_11", "_12", "_13", "_14", "_15"};

	/// <summary>
	/// Start and End reuse the values of Normal and Reaction, so they compare equal to them.
	/// </summary>
	public enum comboType{
		Normal			= 0, 
		Reaction		= 1, 
		Start			= 0, 
		End				= 1, 
	};

	public enum chargeType{
		None			= 0, 
		Static			= 1, 
		Movable			= 2, 
	};

	public enum reactionEvent{
		None			= 0, 
		OnHit			= 1, 
		OnDamage		= 2, 
		OnDamageNearOnly= 3, 
		OnDamageFarOnly = 4, 
		OnCharge		= 5, 
		OnLanding		= 6, 
	};

	public enum reactionType{
		None			= 0, 
		Animation		= 1, 
		Combo			= 2, 
		nothing			= None, 
	};

	public enum reactionSide{
		None			= -1, 
		All				= 0, 
		Forward			= 1, 
		Backward		= 2, 
	};

	/// <summary>
	/// Values 0 to 15 are the middle two-digit field of an action id and index combineKeys. The
	/// second group are aliases that share those values, so a value can't tell an alias from its
	/// target.
	/// </summary>
	public enum combineTypes{
		None				= -1, 
		Stand				= 0, 
		Stand_Hold_Down		= 1, 
		Move				= 2, 
		Move_Hold_Down		= 3, 
		Dash				= 4, 
		Dash_Hold_Down		= 5, 
		Jump				= 6, 
		Jump_Hold_Up		= 7, 
		Jump_Hold_Down		= 8, 
		Jump_Move			= 9, 
		Jump_Move_Hold_Up	= 10, 
		Jump_Move_Hold_Down	= 11, 
		Jump_Dash			= 12, 
		Jump_Dash_Hold_Up	= 13, 
		Jump_Dash_Hold_Down	= 14, 
		Special_Move		= 15, 
		Normal_A			= Stand, 
		Normal_Fall			= Stand_Hold_Down, 
		Move_Fall			= Move_Hold_Down, 
		Move_Diagonal		= Dash, 
		Move_Fall_Diagonal	= Dash_Hold_Down, 
		Jump_Normal			= Jump, 
		Jump_Use_Rise		= Jump_Hold_Up, 
		Jump_Use_Fall		= Jump_Hold_Down, 
		Jump_Move_Rise		= Jump_Move_Hold_Up, 
		Jump_Move_Fall		= Jump_Move_Hold_Down, 
		Jump_Move_Diagonal	= Jump_Dash, 
		Jump_Move_Rise_Diagonal	= Jump_Dash_Hold_Up, 
		Jump_Move_Fall_Diagonal	= Jump_Dash_Hold_Down, 
	};//If change data, please notice other compatible data

	/// <summary>
	/// Returns the cached id if the key was seen before; otherwise it parses the key and caches the
	/// result. The key needs at least twelve characters, or indexing throws.
	/// </summary>
	public static int convertKeyToId(string key){

		for(int i=0; i<chaActList_Key.Count; i++){
			
			if(key == chaActList_Key[i]){
				return chaActList_Id[i];
			}
		}

		int newId = 0;
		int digitUnit = 1;

		// Walks key[11] down to key[0], skipping key[9] and key[6] (the underscore positions in
		// keys from convertIdToKey), and gives each remaining character the next power of ten. '0'
		// and any non-digit add nothing but still take a place. For "001002_03_04" this gives 4 +
		// 3*100 + 2*10^4 + 1*10^7 = 10020304.
		for(int i=12; i>0; i--){

			if(i != 10 && i != 7){

				switch(key[i-1]){
				case '1':
					newId += 1*digitUnit;
					break;
				case '2':
					newId += 2*digitUnit;
					break;
				case '3':
					newId += 3*digitUnit;
					break;
				case '4':
					newId += 4*digitUnit;
					break;
				case '5':
					newId += 5*digitUnit;
					break;
				case '6':
					newId += 6*digitUnit;
					break;
				case '7':
					newId += 7*digitUnit;
					break;
				case '8':
					newId += 8*digitUnit;
					break;
				case '9':
					newId += 9*digitUnit;
					break;
				}

				digitUnit *= 10;
			}
		}

		//collect to look know data later.
		chaActList_Key.Add(key);
		chaActList_Id.Add(newId);
		
		return newId;
	}

	/// <summary>
	/// Returns the cached key if there is one. Otherwise it builds the key from three parts:
	/// id/10000 as a padded number, then the two-digit combine type and the two-digit hit, each
	/// after an underscore. The result is cached before it is returned.
	/// </summary>
	public static string convertIdToKey(int id){
		
		for(int i=0; i<chaActList_Id.Count; i++){
			
			if(id == chaActList_Id[i]){
				return chaActList_Key[i];
			}
		}

		System.Text.StringBuilder	newKey = new System.Text.StringBuilder();

		// Left-pads the id/10000 part. For 10020304 the 100000000 branch adds "00" in front of
		// 1002, giving "001002".
		if(id<1000000){
			newKey.Append("0000");
		}else if(id<10000000){
			newKey.Append("000");
		}else if(id<100000000){
			newKey.Append("00");
		}else if(id<1000000000){
			newKey.Append("0");
		}


		// Traced for 10020304: modId is 304 and modId2 is 4, which give "_03" and "_04", so the
		// key is "001002_03_04".
		int	modId = id%10000;
		newKey.Append((id-modId)/10000);

		newKey.Append("_");

		int	modId2 = id%100;
		if(modId<1000){
			newKey.Append("0");
		}
		newKey.Append((modId-modId2)/100);

		newKey.Append("_");

		if(modId2<10){
			newKey.Append("0");
		}
		newKey.Append(modId2);

		//collect to look know data later.
		chaActList_Key.Add(newKey.ToString());
		chaActList_Id.Add(id);


		return newKey.ToString();
	}

	/// <summary>
	/// Takes the millions and above: 10020304 * 0.000001 floors to 10.
	/// </summary>
	public static DataBaseCharacter.types getClass(int actionId){

		return (DataBaseCharacter.types)Mathf.FloorToInt((float)actionId * 0.000001f);
	}

	/// <summary>
	/// Takes the ten-thousands and hundred-thousands digits: (20304 - 304) / 10000 = 2 for
	/// 10020304.
	/// </summary>
	public static int getActionId(int actionId){

		return (actionId%1000000 - actionId%10000)/10000;

	}

	/// <summary>
	/// Takes the thousands and hundreds digits as a combine type: (304 - 4) / 100 = 3,
	/// Move_Hold_Down, for 10020304.
	/// </summary>
	public static combineTypes getCombineType(int actionId){
		
		return (combineTypes)((actionId%10000 - actionId%100)/100);

	}

	/// <summary>
	/// The last two digits: 4 for 10020304.
	/// </summary>
	public static int getHitId(int actionId){
		return actionId%100;
	}



	/// <summary>
	/// Class and action together, with the low four digits dropped: 1002 for 10020304.
	/// </summary>
	public static int getActionBaseId(int actionId){

		return (actionId - actionId%10000)/10000;
	}


	/// <summary>
	/// Reads the characters at indices 7 and 8 (the two digits after the underscore in keys from
	/// convertMonsterIdToKey) as a number from 0 to 99. "000123_05" gives 5 and "000123_12" gives
	/// 12. A non-digit adds 0, and a key shorter than nine characters throws. Unlike the action
	/// converters, nothing is cached.
	/// </summary>
	public static int convertMonsterKeyToId(string key){

		if(key[7] == '0'){

			switch(key[8]){
			case '0':
				return 0;
			case '1':
				return 1;
			case '2':
				return 2;
			case '3':
				return 3;
			case '4':
				return 4;
			case '5':
				return 5;
			case '6':
				return 6;
			case '7':
				return 7;
			case '8':
				return 8;
			case '9':
				return 9;
			default:
				return 0;
			}

		}else{

			int	newId = 0;

			switch(key[7]){
			case '0':
				break;
			case '1':
				newId = 10;
				break;
			case '2':
				newId = 20;
				break;
			case '3':
				newId = 30;
				break;
			case '4':
				newId = 40;
				break;
			case '5':
				newId = 50;
				break;
			case '6':
				newId = 60;
				break;
			case '7':
				newId = 70;
				break;
			case '8':
				newId = 80;
				break;
			case '9':
				newId = 90;
				break;
			}

			switch(key[8]){
			case '0':
				break;
			case '1':
				newId += 1;
				break;
			case '2':
				newId += 2;
				break;
			case '3':
				newId += 3;
				break;
			case '4':
				newId += 4;
				break;
			case '5':
				newId += 5;
				break;
			case '6':
				newId += 6;
				break;
			case '7':
				newId += 7;
				break;
			case '8':
				newId += 8;
				break;
			case '9':
				newId += 9;
				break;
			}

			return newId;
			
		}
	}

	/// <summary>
	/// Zero-pads monsterID to six digits and id to two, then joins them with an underscore: (123,
	/// 5) gives "000123_05".
	/// </summary>
	public static string convertMonsterIdToKey(int monsterID, int id){

		System.Text.StringBuilder	newKey = new System.Text.StringBuilder();

		if(monsterID<10){
			newKey.Append("00000");
		}else if(monsterID<100){
			newKey.Append("0000");
		}else if(monsterID<1000){
			newKey.Append("000");
		}else if(monsterID<10000){
			newKey.Append("00");
		}else if(monsterID<100000){
			newKey.Append("0");
		}
		
		
		newKey.Append(monsterID);

		
		newKey.Append("_");
		
		if(id<10){
			newKey.Append("0");
		}
		newKey.Append(id);

		return newKey.ToString();
	}

	
	/// <summary>
	/// OnDamage always passes. The near and far events split at a distance of 1.2 units (1.44
	/// squared) between attacker and reactor, so a distance of 1 counts as near. Every other event
	/// returns false. The near and far checks read both nodes, so both must be set.
	/// </summary>
	public static bool reactionDamageCheck(ReactionInfo reactInfo, reactionEvent reactionEvent){
		
		if(reactionEvent == reactionEvent.OnDamage){
			return true;
		}else if(reactionEvent == reactionEvent.OnDamageNearOnly){
			return (reactInfo.attackerNode.position-reactInfo.reactorNode.position).sqrMagnitude <= 1.44f;
		}else if(reactionEvent == reactionEvent.OnDamageFarOnly){
			return (reactInfo.attackerNode.position-reactInfo.reactorNode.position).sqrMagnitude > 1.44f;
		}else{
			return false;
		}
		
	}


	/// <summary>
	/// Throws for combineTypes.None, because -1 is outside combineKeys.
	/// </summary>
	public static string GetCombineKey(Action.combineTypes type){
		return combineKeys[ (int)type ];
	}


	/// <summary>
	/// Get the compatible type of the specified type with lower priority
	/// </summary>
	/// <returns>The compatible type.</returns>
	/// <param name="type">Type.</param>
	public static combineTypes[] GetCompatibleType(combineTypes type){

		// Each list runs from the closest type to the most basic. For example, Dash_Hold_Down
		// falls back to Dash, Move_Hold_Down, Move, Stand_Hold_Down and finally Stand. Ground
		// types fall back only to ground types and jump types only to jump types. Stand, Jump,
		// Special_Move and None get an empty array, and every call builds a new array.
		switch(type){
		case combineTypes.Stand_Hold_Down:
			return new combineTypes[]{ 
				combineTypes.Stand 
			};
		case combineTypes.Move:
			return new combineTypes[]{ 
				combineTypes.Stand 
			};
		case combineTypes.Move_Hold_Down:
			return new combineTypes[]{ 
				combineTypes.Move, 
				combineTypes.Stand_Hold_Down, 
				combineTypes.Stand 
			};
		case combineTypes.Dash:
			return new combineTypes[]{ 
				combineTypes.Move, 
				combineTypes.Stand 
			};
		case combineTypes.Dash_Hold_Down:
			return new combineTypes[]{ 
				combineTypes.Dash, 
				combineTypes.Move_Hold_Down, 
				combineTypes.Move, 
				combineTypes.Stand_Hold_Down, 
				combineTypes.Stand 
			};
		case combineTypes.Jump_Hold_Up:
			return new combineTypes[]{ 
				combineTypes.Jump 
			};
		case combineTypes.Jump_Hold_Down:
			return new combineTypes[]{ 
				combineTypes.Jump 
			};
		case combineTypes.Jump_Move:
			return new combineTypes[]{ 
				combineTypes.Jump 
			};
		case combineTypes.Jump_Move_Hold_Up:
			return new combineTypes[]{ 
				combineTypes.Jump_Move, 
				combineTypes.Jump_Hold_Up, 
				combineTypes.Jump 
			};
		case combineTypes.Jump_Move_Hold_Down:
			return new combineTypes[]{ 
				combineTypes.Jump_Move, 
				combineTypes.Jump_Hold_Down, 
				combineTypes.Jump 
			};
		case combineTypes.Jump_Dash:
			return new combineTypes[]{ 
				combineTypes.Jump_Move, 
				combineTypes.Jump 
			};
		case combineTypes.Jump_Dash_Hold_Up:
			return new combineTypes[]{ 
				combineTypes.Jump_Dash, 
				combineTypes.Jump_Move_Hold_Up, 
				combineTypes.Jump_Move, 
				combineTypes.Jump_Hold_Up, 
				combineTypes.Jump 
			};
		case combineTypes.Jump_Dash_Hold_Down:
			return new combineTypes[]{ 
				combineTypes.Jump_Dash, 
				combineTypes.Jump_Move_Hold_Down, 
				combineTypes.Jump_Move, 
				combineTypes.Jump_Hold_Down, 
				combineTypes.Jump 
			};
		default:
			return (new combineTypes[0]);
		}
	}
}
