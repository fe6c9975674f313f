/*
 * Replace waits time seconds, spawns a copy of ReplaceObj at this object's position and rotation,
 * and then deactivates this object. The copy can optionally be placed under the same parent.
 */
using UnityEngine;
using System.Collections;


public class MonDeadReplaceObj : MonoBehaviour
{
    public GameObject ReplaceObj = null;
    public float time = 0f;
    public bool followParent;

    GameObject obj;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Replace()
    {
        StartCoroutine(StartReplace());
    }

    IEnumerator StartReplace()
    {
        yield return new WaitForSeconds(time);

        if (ReplaceObj != null)
        {
            obj = (GameObject)Instantiate(ReplaceObj);
            obj.transform.position = transform.position;
            obj.transform.rotation = transform.rotation;
            if (followParent)
            {
                // Setting transform.parent keeps the world pose by default, so the position and
                // rotation set above survive the reparenting.
                obj.transform.parent = transform.parent;
            }
        }

        // This runs even when ReplaceObj is null, so the object still disappears after the delay.
        gameObject.SetActive(false);
    }
}
