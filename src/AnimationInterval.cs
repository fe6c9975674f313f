/*
 * Loops an Animation between an idle clip and an interval clip: Start plays idle, then two
 * coroutines start each other in turn, crossfading to the interval clip after a random wait and
 * back to idle near its end.
 */
using UnityEngine;
using System.Collections;

public class AnimationInterval : MonoBehaviour
{
	Animation anim;

	public Vector2 intervalTimeRandom = new Vector2( 1f , 2f );	// 間隔秒數
	public float crossfadeTime = 0.2f;							// loop點淡入淡出時間

	public AnimationClip clipIdle;
	public AnimationClip clipInterval;
	public PlayMode playMode = PlayMode.StopAll;
	
	void Start()
	{
		anim = GetComponent<Animation>();

		if( anim == null )
		{
			Destroy( this );
			return;
		}

		anim.Play( clipIdle.name );
		StartCoroutine(waitForPlay());
	}

	IEnumerator waitForPlay()
	{
		yield return new WaitForSeconds( Random.Range( intervalTimeRandom.x , intervalTimeRandom.y ) );
		anim.CrossFade(clipInterval.name , crossfadeTime , playMode);
		StartCoroutine(waitForIdle());
	}

	IEnumerator waitForIdle()
	{
		// Waiting the clip length minus crossfadeTime (e.g. 1.5 - 0.2 = 1.3 s) lets the fade back
		// to idle finish as the interval clip ends.
		yield return new WaitForSeconds(clipInterval.length - crossfadeTime);
		anim.CrossFade(clipIdle.name , crossfadeTime, playMode);
		StartCoroutine(waitForPlay());
	}
	
}
