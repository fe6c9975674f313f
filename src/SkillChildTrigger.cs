/*
 * Relays trigger enter and exit events from a child collider to the bullet object through
 * SendMessage. It also keeps this Rigidbody's detectCollisions matched to the bullet's, so both
 * switch collision detection together.
 */
using UnityEngine;
[AddComponentMenu("BlastBreaker/Skill/Child Trigger")]
[RequireComponent(typeof(Rigidbody))]
public class SkillChildTrigger : MonoBehaviour {

    public Transform SkillBulletTran;
    Rigidbody myRigid;
    void Start()
    {
        myRigid = GetComponent<Rigidbody>();
    }
    void OnTriggerEnter(Collider enterCollider)
    {
        // Events are forwarded only while the bullet's Rigidbody detects collisions, and a missing
        // receiver is ignored.
        if (SkillBulletTran.GetComponent<Rigidbody>().detectCollisions)
        { SkillBulletTran.SendMessage("recTriggerEnter", enterCollider, SendMessageOptions.DontRequireReceiver); }
    }
    void OnTriggerExit(Collider exitCollider)
    {
        if (SkillBulletTran.GetComponent<Rigidbody>().detectCollisions)
        { SkillBulletTran.SendMessage("recTriggerExit", exitCollider, SendMessageOptions.DontRequireReceiver); }
    }
    void FixedUpdate()
    {
        if (myRigid.detectCollisions != SkillBulletTran.GetComponent<Rigidbody>().detectCollisions) {
            myRigid.detectCollisions = SkillBulletTran.GetComponent<Rigidbody>().detectCollisions;
        }
    }
}
