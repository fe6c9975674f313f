/*
 * Runs a character's exceed action. startExceed creates a new GameObject, adds the Exceed subclass
 * named from the zero-padded id, fills in its fields, sets the character animation to always
 * animate, and sends the subclass its action message. Subclasses call actExceed to play the
 * Ex-prefixed clip and endExceed to restore renderer-based culling, clear the director's acting
 * flags and destroy the object.
 */
using UnityEngine;

public class ExceedControl:MonoBehaviour{
	public ChaDirector chaDirector;
	
	public int exceedId = -1;
	public string exceedKey = string.Empty;
	public string exceedAnimationName = string.Empty;
	private int timeStamp;
	private int chargeTime;

	public static ExceedControl startExceed(int newExceedId, ChaDirector newChaDirector, int newChargeTime, float newTimeStamp){
		GameObject go = new GameObject("Exceed Control");
		// Id 10080 formats as "010080", which gives class Exceed010080 and animation Ex010080, so
		// the subclass must carry exactly that name for Type.GetType to find it.
		string className = "Exceed"+string.Format("{0:000000}",newExceedId);
		ExceedControl instance = go.AddComponent(System.Type.GetType(className)) as ExceedControl;
		instance.exceedId = newExceedId;
		instance.exceedKey = string.Format("{0:000000}",newExceedId);
		instance.exceedAnimationName = "Ex"+instance.exceedKey;
		instance.chaDirector = newChaDirector;
		instance.chargeTime = newChargeTime;
		instance.chaDirector.chaAnimation.myAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
		instance.SendMessage("action", null, SendMessageOptions.DontRequireReceiver);
		
		return instance;
	}
	
	protected void endExceed(){
		chaDirector.chaAnimation.myAnimation.cullingType = AnimationCullingType.BasedOnRenderers;
		chaDirector.isActing = false;
		chaDirector.isActingExceed = false;
		Destroy(this.gameObject);
	}

	protected void actExceed(){
		chaDirector.chaAnimation.state = ChaAnimation.states.Action;
		// When the clip is already playing, PlayQueued with PlayNow starts a copy of it at once,
		// so the action restarts instead of carrying on.
		if(chaDirector.chaAnimation.myAnimation.IsPlaying(this.exceedAnimationName)){
			chaDirector.chaAnimation.myAnimation.PlayQueued(this.exceedAnimationName, QueueMode.PlayNow);
		}else{
			chaDirector.chaAnimation.myAnimation.Play(this.exceedAnimationName, PlayMode.StopAll);
		}
	}
}
