/*
 * Keeps a single weather effect object following the character. setWeather swaps the effect when
 * the type changes, and LateUpdate places it 8 units above ChaDirector.main every frame. Start
 * registers this instance as main and can apply autoWeatherType.
 */
using UnityEngine;

public class OnScreenWeather : MonoBehaviour {

	public static OnScreenWeather main;
	
	public enum Types
    {
        None,
		Rain,
		Snow
	}
	
	Types weatherType = Types.None;
	
	GameObject weatherObj;
	
	bool weatherAvaialble;
	
	void Start()
	{
		main = this;
		
		if( autoCreate )
		{
			setWeather( autoWeatherType );
		}
	}

	public void setWeather( Types newWeatherType )
	{
		// Requesting the current type again does nothing, so the effect is not respawned.
		if( newWeatherType != weatherType )
		{
			if( weatherObj != null )
			{
				Destroy( weatherObj );
			}
			
			weatherAvaialble = false;
			
			if( newWeatherType != Types.None )
			{
				if( newWeatherType == Types.Snow )
				{
					weatherObj = Instantiate( Resources.Load("Environment/Weather/objEnvWea_Snow") as GameObject, transform.position, Quaternion.identity ) as GameObject;
				}
				
				weatherType = newWeatherType;
				weatherAvaialble = true;
			}
			else
			{
				weatherType = Types.None;
				weatherAvaialble = false;
			}
		}
	}
	
	public bool autoCreate;
	public Types autoWeatherType = Types.None;

	Vector3 weatherPos = Vector3.zero;
	
	void LateUpdate()
	{
		if( weatherAvaialble && weatherObj != null && ChaDirector.main != null )
		{
			weatherPos = ChaDirector.main.thisTransform.position;
			// Matches the character horizontally and sits 8 units above it.
			weatherPos.y = weatherPos.y + 8;
			weatherObj.transform.position = weatherPos;
		}
	}
}
