using UnityEngine;

public class MonAnimFollowBone : MonoBehaviour {

    public Transform Follow;
    public Vector3 offset;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Runs in LateUpdate so the bone has already been posed by animation this frame.
        transform.position = Follow.transform.position;
        // The offset is added after the world position is set, so it acts in the parent's space.
        transform.localPosition += offset;
    }

}
