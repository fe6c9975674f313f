/*
 * Spawns wind effects at random intervals in front of the camera, within a height band that tracks
 * the character. Start disables the object when no prefabs are set. Otherwise a coroutine waits,
 * spawns one random prefab and starts a new copy of itself.
 */
using UnityEngine;
using System.Collections;

public class Wind : MonoBehaviour
{	
	void Start ()
	{
		windOffsetHeight = windHeight;

		if( windSplineObjs.Length < 1 )
		{
			gameObject.SetActive( false );
		}
		else
		{
			StartCoroutine( createWind() );
		}
	}
	
	void FixedUpdate()
	{
		if( ChaDirector.main )
		{
			// The band is relative to the character's height: windHeight (1, 4) with the character
			// at y = 2 gives y between 3 and 6.
			windOffsetHeight = new Vector2( ChaDirector.main.transform.position.y + windHeight.x, ChaDirector.main.transform.position.y + windHeight.y );
		}
	}

	IEnumerator createWind()
	{
		yield return new WaitForSeconds( Random.Range( windFrequencyTime.x, windFrequencyTime.y ) );
		
		GameObject windObj = Instantiate( windSplineObjs[ Random.Range( 0, windSplineObjs.Length ) ] );
		windObj.transform.parent = ClientManager.EffectRoot;
		windObj.transform.rotation = Quaternion.LookRotation( -Camera.main.transform.right, Vector3.up );
		
		Vector3 windOrigin = Vector3.zero;
		// Screen x falls in the right half of the screen, y is mid-screen and z is the depth from
		// the camera; the world y is then replaced by a value from the band.
		windOrigin = Camera.main.ScreenToWorldPoint( new Vector3( Random.Range( Screen.width * 0.5f, Screen.width ), Screen.height * 0.5f, Random.Range( windDepth.x, windDepth.y ) ) );
		
		windOrigin.x += Random.Range( 0f, 3f );
		
		windOrigin.y = Random.Range( windOffsetHeight.x, windOffsetHeight.y ); //不要讓風在角色後面
		
		windObj.transform.position = windOrigin;
		
		StartCoroutine( createWind() );
	}

	public GameObject[] windSplineObjs;

	public Vector2 windHeight = new Vector2( 1.0f, 4.0f );
	Vector2 windOffsetHeight = Vector2.zero;
	public Vector2 windDepth = new Vector2( 15.0f, 30.0f );
	public Vector2 windFrequencyTime = new Vector2( 1f, 10f );
}
