using UnityEngine;

/// <summary>
/// On an object spawned by a skill action: the object lasts only as long as its unit's action and
/// is removed when the action ends (SkillSystem EndAction).
/// </summary>
public class skillOnEndAction : MonoBehaviour
{
	/// <summary>
	/// Returns a pooled object to its pool and destroys any other, as an interrupt does.
	/// </summary>
	public void EndUnitAction()
	{
		if (base.GetComponent<ObjectPoolMember>())
		{
			base.GetComponent<ObjectPoolMember>().setInactive();
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
