/*
 * Forwards this object's trigger enter and exit events to a chosen component's GameObject. It
 * calls the named methods there through SendMessage and passes along the other collider.
 */
using UnityEngine;

public class MessageSender : MonoBehaviour
{
	public Component targetComponent;
	public string methodNameOnEnter;
	public string methodNameOnExit;
	
	void OnTriggerEnter( Collider enterCollider )
	{
		if( targetComponent != null )
		{
			targetComponent.SendMessage( methodNameOnEnter, enterCollider, SendMessageOptions.DontRequireReceiver );
        }
	}
	
	void OnTriggerExit( Collider exitCollider )
	{
		if( targetComponent != null )
		{
			targetComponent.SendMessage( methodNameOnExit, exitCollider, SendMessageOptions.DontRequireReceiver );
		}
	}
}
