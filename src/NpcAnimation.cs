/*
 * Plays NPC talk, relax and idle clips on the legacy Animation component and returns to idle when
 * a clip ends. actTalk and actRelax pick a numbered clip at random and cross-fade into it. They
 * then start a coroutine that waits the clip's length and sends actIdle, but only if the state has
 * not changed in the meantime.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using System.Collections.Generic;

//---------------------------------------------------------------------

public class NpcAnimation : MonoBehaviour {
	public NpcDirector npcDirector;
	public enum states{Idle=0,Relax=5,Talk=10,Event=100}
	public static class State{ public const states Idel = states.Idle; }
	public states state;
	public int currentCallbackId;
	public int RelaxAmount=0;public int TalkAmount=0;
	string randomActTalk,randomActRelax;
	public string currentAnim;
	public Animation myAnimation;
	float timeBlendAnim=0.2f;
	
	void Awake(){
		myAnimation=GetComponent<Animation>();
	}
	//-----------------------------------------
	public void actTalk(){
		// Talk starts only from Idle, and a missing clip leaves the state unchanged.
		if(state!=states.Idle)return;
		// Numbers run from 1 to TalkAmount with two digits; TalkAmount 3 yields ActTalk01,
		// ActTalk02 or ActTalk03.
		randomActTalk="ActTalk"+string.Format("{0:00}",Random.Range(1,TalkAmount+1));
		if(myAnimation[randomActTalk]!=null){
			state=states.Talk;
			currentAnim=randomActTalk;
			if(myAnimation.IsPlaying(randomActTalk)){
				// A clip that is already playing is queued to restart after the current one
				// completes, instead of being cross-faded.
				myAnimation.CrossFadeQueued(randomActTalk,0.0f,QueueMode.CompleteOthers);
			}else{
				myAnimation.CrossFade(randomActTalk,timeBlendAnim,PlayMode.StopAll);
			}
			StartCoroutine(animationCallback(myAnimation[currentAnim].length,"actIdle",states.Talk));
		}
	}
	//-----------------------------------------
	public void actIdle(){
		state=states.Idle;
		currentAnim="ActIdle";
		myAnimation.CrossFade(currentAnim,timeBlendAnim,PlayMode.StopAll);
	}
	//-----------------------------------------
	public void actRelax(){
		// Relax starts from any state.
		state=states.Relax;
		randomActRelax="ActRelax"+string.Format("{0:00}",Random.Range(1,RelaxAmount+1));
		currentAnim=randomActRelax;
		if(myAnimation.IsPlaying(randomActRelax)){
			myAnimation.CrossFadeQueued(randomActRelax,0.0f,QueueMode.CompleteOthers);
		}else{
			myAnimation.CrossFade(randomActRelax,timeBlendAnim,PlayMode.StopAll);
		}
		StartCoroutine(animationCallback(myAnimation[currentAnim].length,"actIdle",states.Relax));
	}
	//-----------------------------------------
	IEnumerator animationCallback(float delayTime,string callbackFunction,states requireState){
		yield return new WaitForSeconds(delayTime);
		// A stale callback is dropped if another action has changed the state first.
		if(state==requireState){
			SendMessage(callbackFunction);
		}
	}
}
