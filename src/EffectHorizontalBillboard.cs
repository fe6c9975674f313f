/*
 * Turns the object about the vertical axis to face the main camera, with the heights flattened.
 * With relativeNode set, it also places itself relativeOffset units from that node toward the
 * camera and keeps its own height.
 */
using UnityEngine;

public class EffectHorizontalBillboard : MonoBehaviour
{

    public Transform relativeNode;
    bool relativeToTransform;
    public float relativeOffset;
    void Start()
    {
        // Checked only once, so a relativeNode assigned after Start is ignored.
        relativeToTransform = relativeNode != null;
    }
	
    void LateUpdate()
    {
        Vector3 tp = Camera.main.transform.position.ClampYtoZero();
        if (relativeToTransform)
        {

            

            Vector3 localPos = relativeNode.position.ClampYtoZero();

            Vector3 dir = (tp - localPos).normalized;

            this.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
            Vector3 pp = relativeNode.position + dir * relativeOffset;

            // Only x and z come from the offset point, so the height stays where it was.
            this.transform.position = new Vector3(pp.x, this.transform.position.y, pp.z);


        }
        else
        {


            Vector3 localPos = this.transform.position.ClampYtoZero();

            Vector3 dir = (tp - localPos).normalized;

            this.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }
}
