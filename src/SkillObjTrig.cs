/*
 * Forwards trigger enter and exit events from this body to a SkillObject, but only while that
 * object's Rigidbody has collision detection on. It records the colliders currently inside, so
 * that disabling this component sends the matching exits. It can also copy the SkillObject's
 * detectCollisions flag onto its own Rigidbody on each physics step.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class SkillObjTrig : MonoBehaviour
{
    private Rigidbody myRigid;
    public SkillObject skillObj;
    public bool syncDetecColision = false;

    public List<Collider> currentCollider = new List<Collider>();

    void Start()
    {
        myRigid = GetComponent<Rigidbody>();
    }

    void OnTriggerEnter(Collider enterCollider)
    {
        if (skillObj != null && skillObj.GetComponent<Rigidbody>().detectCollisions)
        {
            skillObj.recTriggerEnter(enterCollider);
            currentCollider.Add(enterCollider);
        }
    }

    void OnTriggerExit(Collider exitCollider)
    {
        if (skillObj != null && skillObj.GetComponent<Rigidbody>().detectCollisions)
        {
            skillObj.recTriggerExit(exitCollider);
            currentCollider.Remove(exitCollider);
        }
    }

    void OnDisable()
    {
        // Sends an exit for every collider still inside, so the SkillObject is not left treating
        // them as overlapping after this trigger goes away.
        if (skillObj != null && skillObj.GetComponent<Rigidbody>().detectCollisions)
            currentCollider.ForEach(c => skillObj.recTriggerExit(c));
        currentCollider = new List<Collider>();
    }

    void FixedUpdate()
    {
        if (syncDetecColision)
        {
            if (skillObj != null)
            {
                if (myRigid.detectCollisions != skillObj.GetComponent<Rigidbody>().detectCollisions)
                {
                    myRigid.detectCollisions = skillObj.GetComponent<Rigidbody>().detectCollisions;
                }
            }
        }
    }
}
