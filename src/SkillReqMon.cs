/*
 * Once per component, records a spawn point and the owner director's unique id, then spawns the
 * effect after a delay. The id comes from an assigned SkillControl, or from a SkillObject that is
 * either assigned or found among up to five ancestors. The request runs when reqMon is called, or
 * on enable when reqOnEnable is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillReqMon : MonoBehaviour
{
    public int BossUnique = 0;

    public int monBaseID;
    public string monsterTag;

    public float delay = 0;

    public SkillControl skilCtrl;
    public SkillObject skilObj;
    public GameObject efx;
    public float efxDelay = 0;

    public bool reqOnEnable = false;

    [HideInInspector]
    public bool req = false;
    private Vector3 SnapPoint;

    public void reqMon()
    {
        if (req == false)
        {
            // The z is zeroed so the effect spawns on the z = 0 plane.
            SnapPoint = new Vector3(transform.position.x, transform.position.y, 0);
            if (skilCtrl != null)
            {
                BossUnique = skilCtrl.tempInfo.OwnerDirector.uniqueId;
            }

            Transform Parent = gameObject.transform.parent;
            int index = 5;

            // Stops after five ancestor levels, at the hierarchy root, or once a SkillObject is
            // found.
            while (skilCtrl == null && skilObj == null && Parent != null && index>0)
            {
                skilObj = Parent.GetComponent<SkillObject>();
                Parent = Parent.parent;
                index--;
            }

            if (skilObj != null)
            {
                BossUnique = skilObj.skillRoot.skillData.info.OwnerDirector.uniqueId;
            }

            StartCoroutine(startSpawnMinion());
            StartCoroutine(startEfx());
            req = true;
        }

    }

    public IEnumerator startSpawnMinion()
    {
        yield return new WaitForSeconds(delay);
    }

    public IEnumerator startEfx()
    {
        yield return new WaitForSeconds(delay);
        Instantiate(efx, SnapPoint, Quaternion.identity);
    }

    void OnEnable()
    {
        if (reqOnEnable)
        {
            reqMon();
        }
    }
}
