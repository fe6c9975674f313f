/*
 * Holds two-way lookup tables that link blasters with zones, zone fields, missions and world
 * instances, each stored as a serialized array of key and int-array pairs. Every getter scans its
 * table in order and returns the value array of the first entry whose key matches, or a new empty
 * array when no key matches. The returned array is the stored one, so changing it changes the
 * asset. The zone field and world instance lookups can limit their results to ids that belong to
 * one zone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class dbBlasterLocation : ScriptableObject
{
	/// <summary>
	/// Read by the getBlaster_From_* methods, keyed by the location id, with the blaster ids as the
	/// value.
	/// </summary>
	public dbBlasterLocationElement[] zoneContainBlaster = new dbBlasterLocationElement[]{};
	public dbBlasterLocationElement[] zoneFieldContainBlaster = new dbBlasterLocationElement[]{};
	public dbBlasterLocationElement[] missionContainBlaster = new dbBlasterLocationElement[]{};
	public dbBlasterLocationElement[] worldInstanceContainBlaster = new dbBlasterLocationElement[]{};

	/// <summary>
	/// Reverse tables read by the *_From_Blaster methods, keyed by blaster id.
	/// </summary>
	public dbBlasterLocationElement[] blasterLocateZone = new dbBlasterLocationElement[]{};
	public dbBlasterLocationElement[] blasterLocateZoneField = new dbBlasterLocationElement[]{};
	public dbBlasterLocationElement[] blasterLocateMission = new dbBlasterLocationElement[]{};
	public dbBlasterLocationElement[] blasterLocateWorldInstance = new dbBlasterLocationElement[]{};

	public int[] getBlaster_From_Zone(int zoneId){
		for(int i = 0; i < this.zoneContainBlaster.Length; i++){
			if(this.zoneContainBlaster[i].key == zoneId){
				return this.zoneContainBlaster[i].value;
			}
		}
		return new int[]{};
	}

	public int[] getBlaster_From_ZoneField(int zoneFieldId){
		for(int i = 0; i < this.zoneFieldContainBlaster.Length; i++){
			if(this.zoneFieldContainBlaster[i].key == zoneFieldId){
				return this.zoneFieldContainBlaster[i].value;
			}
		}
		return new int[]{};
	}

	public int[] getBlaster_From_Mission(int missionId){
		for(int i = 0; i < this.missionContainBlaster.Length; i++){
			if(this.missionContainBlaster[i].key == missionId){
				return this.missionContainBlaster[i].value;
			}
		}
		return new int[]{};
	}

	public int[] getBlaster_From_WorldInstance(int worldInstanceId){
		for(int i = 0; i < this.worldInstanceContainBlaster.Length; i++){
			if(this.worldInstanceContainBlaster[i].key == worldInstanceId){
				return this.worldInstanceContainBlaster[i].value;
			}
		}
		return new int[]{};
	}
	
	public int[] getZone_From_Blaster(int blasterId){
		for(int i = 0; i < this.blasterLocateZone.Length; i++){
			if(this.blasterLocateZone[i].key == blasterId){
				return this.blasterLocateZone[i].value;
			}
		}
		return new int[]{};
	}

	/// <summary>
	/// Passes specZone 0, which turns off zone filtering.
	/// </summary>
	public int[] getZoneField_From_Blaster(int blasterId){
		return this.getZoneField_From_Blaster(blasterId, 0);
	}

	/// <summary>
	/// When specZone is above zero, each stored id is rounded down to its thousand: zone field
	/// 12034 maps to 12000 and is kept only when specZone is 12000. A zero or negative specZone
	/// returns the whole stored array.
	/// </summary>
	public int[] getZoneField_From_Blaster(int blasterId, int specZone){
		for(int i = 0; i < this.blasterLocateZoneField.Length; i++){
			if(this.blasterLocateZoneField[i].key == blasterId){
				if(specZone > 0){
					List<int> zf = new List<int>();
					for(int j = 0; j < this.blasterLocateZoneField[i].value.Length; j++){
						int zoneId = this.blasterLocateZoneField[i].value[j] - (this.blasterLocateZoneField[i].value[j] % 1000);
						if(zoneId == specZone){
							zf.Add(this.blasterLocateZoneField[i].value[j]);
						}
					}
					return zf.ToArray();
				}else{
					return this.blasterLocateZoneField[i].value;
				}
			}
		}
		return new int[]{};
	}

	public int[] getMission_From_Blaster(int blasterId){
		for(int i = 0; i < this.blasterLocateMission.Length; i++){
			if(this.blasterLocateMission[i].key == blasterId){
				return this.blasterLocateMission[i].value;
			}
		}
		return new int[]{};
	}

	public int[] getWorldInstance_From_Blaster(int blasterId){
		return this.getWorldInstance_From_Blaster(blasterId, 0);
	}

	/// <summary>
	/// Filters the same way as the zone field overload, by each id's thousands part.
	/// </summary>
	public int[] getWorldInstance_From_Blaster(int blasterId, int specZone){
		for(int i = 0; i < this.blasterLocateWorldInstance.Length; i++){
			if(this.blasterLocateWorldInstance[i].key == blasterId){
				if(specZone > 0){
					List<int> wi = new List<int>();
					for(int j = 0; j < this.blasterLocateWorldInstance[i].value.Length; j++){
						int zoneId = this.blasterLocateWorldInstance[i].value[j] - (this.blasterLocateWorldInstance[i].value[j] % 1000);
						if(zoneId == specZone){
							wi.Add(this.blasterLocateWorldInstance[i].value[j]);
						}
					}
					return wi.ToArray();
				}else{
					return this.blasterLocateWorldInstance[i].value;
				}
			}
		}
		return new int[]{};
	}
}

[System.Serializable]
public class dbBlasterLocationElement{
	public int key;
	/// <summary>
	/// Starts as an empty array rather than null.
	/// </summary>
	public int[] value = new int[]{};
}
