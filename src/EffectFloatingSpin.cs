/*
 * Spins the object and bobs it along floatingDirection around the local position it had at Start.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Effect/Floating Spin")]
public class EffectFloatingSpin : MonoBehaviour
{

  Vector3 startLocalPos = Vector3.zero;
	
 	   public float floatingSpeed = 1;
    public float floatingRange = 1;
    public Vector3 floatingDirection = Vector3.forward;
	
    public Vector3 spinDirection = Vector3.forward;
    public float spinSpeed = 1;
	
  void Start(){
   startLocalPos = transform.localPosition;
  }

   void FixedUpdate(){
   // The rotation is added per fixed step, not per second, so the spin rate depends on the fixed
   // timestep.
   transform.localRotation = Quaternion.Euler(new Vector3(transform.localEulerAngles.x + spinDirection.x * spinSpeed, transform.localEulerAngles.y + spinDirection.y * spinSpeed, transform.localEulerAngles.z + spinDirection.z * spinSpeed));
   // The offset is MathX.Sin01 of the scaled time multiplied by floatingRange along
   // floatingDirection.
   transform.localPosition = startLocalPos + floatingDirection * (MathX.Sin01(Time.time * floatingSpeed) * floatingRange);
   }
}
