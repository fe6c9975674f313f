/*
 * Copies a target's world position, world rotation and local scale onto this object in LateUpdate.
 * A separate flag turns each part on or off, and nothing is copied while cloneTargetNode is null.
 */
using UnityEngine;

public class EffectCloneTransform : MonoBehaviour
{
    public Transform cloneTargetNode;
    private Transform thisTransform;

    public bool clonePosition = true;
    public bool cloneRotation = true;
    public bool cloneScale = true;

	void Start() {
		thisTransform = this.transform;
	}
	
	void LateUpdate() {
		if (cloneTargetNode != null) {
			if (clonePosition) {
				thisTransform.position = cloneTargetNode.position;
			}
			if (cloneRotation) {
				thisTransform.rotation = cloneTargetNode.rotation;
			}
			if (cloneScale) {
				// Only the local scale is copied, so the result matches the target only when both
				// parents have the same scale.
				thisTransform.localScale = cloneTargetNode.localScale;
			}
		}
	}
}
