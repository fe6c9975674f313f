/*
 * Trigger volume that sends an OffsetData to monsters that enter it while moving in the allowed
 * direction. Start builds the single OffsetData, and checkEnterType sets its OffsetDir before
 * OnTriggerEnter sends it to recOffSetArea.
 */
using UnityEngine;

public class AIOffsetArea : MonoBehaviour {
	
	public enum EnterTypes { FromLeftOnly, FromRightOnly }
	public float OffsetRange;
	public EnterTypes EnterType;
	/// <summary>
	/// Created once in Start and reused, so every accepted monster gets the same instance, with
	/// OffsetDir overwritten by the latest check.
	/// </summary>
	public OffsetData data;

	public class OffsetData {
		
		public Vector3 OffsetPoint;
		public float OffsetRange;
		public EnterTypes EnterType;
		public int OffsetDir;
		
		public OffsetData(Vector3 nOffsetPoint, float nOffsetRange, EnterTypes nEnterType) {
			OffsetPoint = nOffsetPoint;
			OffsetRange = nOffsetRange;
			EnterType = nEnterType;
		}
		
		public void setOffsetDir(int nOffsetDir) {
			OffsetDir = nOffsetDir;
		}
	}
	
	void Start (){
		data = new OffsetData (gameObject.transform.position ,OffsetRange, EnterType);
	}
	
	void OnTriggerEnter (Collider monster) {
		if (checkEnterType(monster.GetComponent(typeof(MonDirector)) as MonDirector)) {
			monster.SendMessage("recOffSetArea", data , SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTriggerExit (Collider monster) {
	}
	
	
	/// <summary>
	/// Returns false when the collider has no MonDirector. Otherwise the sign of the dot product of
	/// moveWorldDirection with the VectorX.DirectionYtoZero result decides: FromLeftOnly needs it
	/// negative and sets OffsetDir 1, FromRightOnly needs it positive and sets -1, and zero fails
	/// both.
	/// </summary>
	bool checkEnterType(MonDirector MonData) {
		
		bool flag=false;
		if (MonData == null) return flag;
		
		switch (EnterType) {
		case EnterTypes.FromLeftOnly:
			if (Vector3.Dot(MonData.moveWorldDirection, VectorX.DirectionYtoZero(transform.position, MonData.transform.position)) < 0) {
				data.setOffsetDir(1);
				flag= true;
			}
			break;
		case EnterTypes.FromRightOnly:
			if (Vector3.Dot(MonData.moveWorldDirection, VectorX.DirectionYtoZero(transform.position, MonData.transform.position)) > 0) {
				data.setOffsetDir(-1);
				flag= true;
			}
			break;
		}
		
		return flag;
	}
		
}
