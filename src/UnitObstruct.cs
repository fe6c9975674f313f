/*
 * Forwards trigger contacts to the unit that owns this collider. Start walks up the parents to the
 * nearest ChaDirector or MonDirector matching unitType, keeping a Monster reference that was set
 * beforehand. While enabled, every trigger enter or stay passes the other collider's UnitObstruct
 * to that director's recMessageObstruct, and Prop does nothing.
 */
using UnityEngine;

public class UnitObstruct : MonoBehaviour
{
	public UnitDirector.types unitType;
	public MonDirector monster;
	public ChaDirector character;
	public bool enable = true;
	public bool obstOnAtk = true;
	public bool obstOnMove = true;
	public bool obstOnJump;
	public Rigidbody rigid;
	
	private void Start ()
	{
		rigid = gameObject.GetComponent<Rigidbody>();
		Transform parentCheck = transform;
		// The search begins at the parent, so a director on this object itself is never picked up.
		while (parentCheck.parent != null)
		{
			parentCheck = parentCheck.parent;
			if (unitType == UnitDirector.types.Character)
			{
				if (parentCheck.GetComponent<ChaDirector>()) 
				{
					character = parentCheck.GetComponent<ChaDirector>();
					break;
				}
			}
			else if (unitType == UnitDirector.types.Monster)
			{
				if (parentCheck.GetComponent<MonDirector>()) 
				{
					if (monster == null)
					{
						monster = parentCheck.GetComponent<MonDirector>();
					}
					break;
				}
			}
		}
	}
	
	
	void OnTriggerEnter ( Collider otherCollider )
	{
		OnTriggerApply(otherCollider);
	}
	
	void OnTriggerStay ( Collider otherCollider )
	{
		OnTriggerApply(otherCollider);
	}
	
	void OnTriggerApply ( Collider otherCollider ) {
		if (enable) {
			switch (unitType) {
				case (UnitDirector.types.Character): {
					// GetComponent returns null when the other collider has no UnitObstruct, and
					// that null is passed on as it is.
					character.recMessageObstruct(otherCollider.GetComponent<UnitObstruct>());
				}
				break;
				case (UnitDirector.types.Monster): {
					monster.recMessageObstruct(otherCollider.GetComponent<UnitObstruct>());
				}
				break;
				case (UnitDirector.types.Prop): {
				}
				break;
			}
		}
	}
}
