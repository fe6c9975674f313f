/*
 * Gives the attached particle system a random start rotation each time it starts or is re-enabled.
 * A flag can choose the angle range by which way the object faces relative to the camera.
 */
using UnityEngine;

public class ParticleSystemRandomRotate : MonoBehaviour {

	public float minAngle;
	public float maxAngle = 1.0f;
	public bool rotateBySideScrollDirection;
	public float scrollRightMinAngle;
	public float scrollRightMaxAngle = 1.0f;
	public float scrollLeftMinAngle;
	public float scrollLeftMaxAngle = 1.0f;
	
	ParticleSystem myParticle;
	
	void Start ()
	{
		setRotation();
	}
	
	void OnEnable()
	{
		setRotation();
	}
	
	void setRotation()
	{
		myParticle = GetComponent<ParticleSystem>();
		
		if( rotateBySideScrollDirection )
		{
			// A non-negative dot product means forward points toward the camera's right, including
			// exactly perpendicular. Angles are in degrees and converted to radians.
			float dirCheck = Vector3.Dot( transform.forward, Camera.main.transform.right );
			
			if( dirCheck >= 0 )
			{
				myParticle.startRotation = Random.Range( scrollRightMinAngle, scrollRightMaxAngle ) * Mathf.Deg2Rad;
			}
			else
			{
				myParticle.startRotation = Random.Range( scrollLeftMinAngle, scrollLeftMaxAngle ) * Mathf.Deg2Rad;
			}
		}
		else
		{
			myParticle.startRotation = Random.Range( minAngle, maxAngle ) * Mathf.Deg2Rad;
		}
	}
}
