/*
 * Holds one character slot built from a flat argument list: state, name, level, class, look,
 * equipment ids and a pending timer. The class name text and an avatar material with its texture
 * are looked up during construction, the material and texture only for slots in the normal, banned
 * or deletePending state.
 */
using System.Collections;
using UnityEngine;

public class CharacterSlot {
	public enum states {
		empty = 0,
		normal,
		locked,
		banned,
		deletePending
	}
	//取得したキャラクター情報とキャラ作製後のキャラクター情報を更新する際のデータを共通させる為に、引数の作りは下記に統一する
	public CharacterSlot(int newNo, int newState, string newName, int newLevel, int newType,
	                     int newEyeColor, int newHairStyle, int newHairColor,int newWeaponAvatar, int newArmorAvatar,int newWeapon,
	                     int newHead,int newUpperBody,int newLowerBody,int newHands,int newFoots,
	                     int newBangle,int newEarring,int newRing,int newNecklace,int newEtc,
	                     Element.types newWeaponElement,int newPendingTime,bool newReconnectFlag) {
		no = newNo;
		state = (states)newState;
		pendingTime = newPendingTime;
		// Times are whole seconds of real time since startup, so pendingTimeStart 120 with
		// pendingTime 3600 gives pendingTimeEnd 3720.
		pendingTimeStart = Mathf.FloorToInt(Time.realtimeSinceStartup);
		pendingTimeEnd = pendingTimeStart + pendingTime;
		name = newName;
		level = newLevel;
		type = (DataBaseCharacter.types)newType;
		// A class of zero or below gets an empty typeName; otherwise the key uses the class as
		// four digits, so class 12 reads "class0012_name".
		if (newType > 0){
			Hashtable cData = Client.getCharacterLocalizeData(DataBaseCharacter.getPersonByType(type));
			typeName = cData["class" + string.Format("{0:0000}",newType) + "_name"].ToString();
		} else {
			typeName = string.Empty;
		}
		person = DataBaseCharacter.getPersonByType(type);
		eyeColor = newEyeColor;
		hairStyle = newHairStyle;
		hairColor = newHairColor;
		// Sixteen entries: the thirteen equipment arguments in parameter order, then three fixed
		// at -1.
		equipId = new int[]{
			newWeaponAvatar,newArmorAvatar,newWeapon,newHead,newUpperBody,
			newLowerBody,newHands,newFoots,newBangle,newEarring,
			newRing,newNecklace,newEtc,-1,-1,
			-1
		};
		weaponElement = newWeaponElement;
		reconnectFlag = newReconnectFlag;
		// Empty and locked slots skip this, leaving avaMaterial and avaTexture null.
		if (state == states.normal || state == states.banned || state == states.deletePending) {
			avaMaterial = Client.getChaClassMaterial(type, hairColor, new Vector4(1f, 0.4427f, 0f, 0.5f));
			avaTexture = avaMaterial.GetTexture(Client.shaPropId_MainTex) as Texture2D;
		}
	}
	public int no;
	public states state;
	public int pendingTime;
	public int pendingTimeStart;
	public int pendingTimeEnd;
	public string name;
	public int level;
	public DataBaseCharacter.persons person;
	public DataBaseCharacter.types type;
	public string typeName;
	public int eyeColor;
	public int hairStyle;
	public int hairColor;
	public int[] equipId;
	public Element.types weaponElement;
	public bool reconnectFlag;
	public Material avaMaterial;
	public Texture2D avaTexture;
}
