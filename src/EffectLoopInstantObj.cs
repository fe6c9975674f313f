/*
 * Spawns up to LoopCount copies of obj, the first after StartDelay and the rest LoopDelay apart.
 * Each copy is placed at this transform and is either left as a child or detached into world
 * space. A prefab whose name ends in "#" is first resolved to a variant through
 * EffectSurfaceLoader and the unitDir surface.
 */
using UnityEngine;

public class EffectLoopInstantObj : MonoBehaviour
{
    public int LoopCount = 1;

    public GameObject obj;

    public bool worldSpace = true;

    public float StartDelay;

    public float LoopDelay;
    float StartTime;
    int count = 0;
    GameObject tempObj;
    public UnitDirector unitDir;
    public LandControl.surfaceTypes surface;

    void Start()
    {
        StartTime = Time.time + StartDelay;

    }

    void Update()
    {
        if (Time.time > StartTime && count < LoopCount)
        {
            // obj is replaced with the resolved variant, so later loops spawn that variant
            // directly unless its name also ends in "#".
            if (obj.name.EndsWith("#"))
            {
                // With no unitDir, no new copy is made here.
                if (unitDir != null)
                {
                    obj = obj.GetComponent<EffectSurfaceLoader>().getObject(unitDir.surface);
                    tempObj = (GameObject)Instantiate(obj);
                }

            }
            else
            {
                tempObj = (GameObject)Instantiate(obj);
            }
            if (tempObj != null)
            {
                tempObj.transform.parent = transform;
                tempObj.transform.localRotation = Quaternion.identity;
                tempObj.transform.localPosition = Vector3.zero;
                if (worldSpace == true)
                {
                    // Parenting first places the copy at this transform's position and rotation;
                    // detaching then keeps that world placement.
                    tempObj.transform.parent = null;
                }
                count += 1;
                // The next spawn is timed from this one, not from the start.
                StartTime = Time.time + LoopDelay;
            }
        } 
    }

    public void GetUnitDer(UnitDirector u)
    {
        unitDir = u;
    }
}
