/*
 * Hosts one running skill. StartSkill copies the template SkillSystem, sets it up and spawns the
 * first SkillObject from StartProcess. SkillObjects register in AllSkillObject and deregister when
 * destroyed. Network sync goes through CreateSkillProcess, which finds the source object by
 * process id and serial and spawns the called process at the sent pose. Interrupt and EndAction
 * pass the call to all registered objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillRootObject : MonoBehaviour
{

    /// <summary>
    /// Shared asset. StartSkill works on an Instantiate copy kept in skillData, so setup writes to
    /// the copy and not to the asset.
    /// </summary>
    public SkillSystem templateData;
    public SkillSystem skillData;
    /// <summary>
    /// Per-root counter for each "prcID_evtID_actID" caller, read and increased by fxCallProcess so
    /// spawned serials differ.
    /// </summary>
    public Dictionary<string, int> skillUnqAction = new Dictionary<string, int>();
    /// <summary>
    /// Live objects of this skill; CreateSkillProcess searches it, and Interrupt and EndAction walk
    /// it.
    /// </summary>
    public List<SkillObject> AllSkillObject = new List<SkillObject>();

    public void StartSkill(SkillSystem.SkillInfo info)
    {
        skillData = Instantiate(templateData);
        skillData.setupSkillSystem(info);
        // The start object sits at the root's pose as its child.
        GameObject startEv = new GameObject("ProcessStart");
        startEv.transform.position = transform.position;
        startEv.transform.rotation = transform.rotation;
        startEv.transform.parent = gameObject.transform;
        SkillObject skillObject = startEv.AddComponent<SkillObject>();
        // The component's Start runs on a later frame, so ProcessData, Serial, info and skillRoot
        // set here are in place when recEnable reads them.
        skillObject.ProcessData = skillData.StartProcess.Clone();
        skillObject.ProcessData.Serial = "-3_0_0_0_-2";
        skillObject.ProcessData.info = info;
        skillObject.skillRoot = this;
        // Because this Rigidbody already exists, AddCollider keeps it and does not add its frozen
        // one.
        startEv.AddComponent<Rigidbody>().useGravity = false;

        // For TimeOut skills the end message is sent after SkillTimeOut with the fixed start
        // serial, which a monster owner's animation also records.
        if (skillData.ActEndType == SkillSystem.actEndType.TimeOut) {
            if (info.OwnerType == UnitDirector.types.Monster) {
                info.OwnerDirector.extendMon.monAnimation.skillSystemSrl = "-3_0_0_0_-2";
            }
            StartCoroutine(waitCallAnimEnd(skillData.SkillTimeOut, info.ActSerieal));
        }
        // An ActSerieal of -1 registers no effect; a serial already registered only logs a
        // warning. OnDestroy removes the registration.
        if (info.ActSerieal != -1) {
            if (ClientManager.skillEffects.ContainsKey(info.ActSerieal))
                DebugX.LogWarning("Unit.skillEffects containt " + info.ActSerieal);
            else
                Unit.addSkillEffect(info.ActSerieal, transform);
        }
    }

    public void AddSkillObject(SkillObject sObj)
    {
        AllSkillObject.Add(sObj);
    }

    /// <summary>
    /// Pooled members below the departing object move under the effect root, so they are not
    /// destroyed with it.
    /// </summary>
    public void RemoveSkillObject(SkillObject sObj)
    {
        AllSkillObject.Remove(sObj);
        sObj.GetComponentsInChildren<ObjectPoolMember>().ForEach_(o => {
            if (ClientManager.EffectRoot != null) {
                o.transform.SetParent(ClientManager.EffectRoot);
            }
        });
    }

    public void ClearImmediately(int timeStamp)
    {
        clearRoot(-1);
    }

    /// <summary>
    /// Parses a "#"-separated message: timestamp, an "_"-separated serial whose first three numbers
    /// (process, event, action) are used, position "x,y,z", Euler rotation, target code and source
    /// serial. Example: "12#3_1_0#1,0,2#0,90,0#M7#2_0_1_0_3". Missing fields or bad numbers are
    /// logged, not thrown.
    /// </summary>
    public void CreateSkillProcess(string data)
    {
        string[] info = data.Split('#'); //0timeStamp //1serie //2pos //3rot 
        try {
            int timeStamp = info[0].ToInt32_();
            int[] serie = info[1].Split('_').ToInt32_();
            float[] posA = info[2].Split(',').ToFloat_();
            float[] rotA = info[3].Split(',').ToFloat_();
            string newInfo = info[4];
            string srcSerial = info[5];
            Vector3 pos = new Vector3(posA[0], posA[1], posA[2]);
            Vector3 rot = new Vector3(rotA[0], rotA[1], rotA[2]);
            CreateSkillProcess(timeStamp, serie[0], serie[1], serie[2], pos, rot, newInfo, srcSerial);
        } catch (System.Exception e) {
            Debug.LogWarning("skill process sync CreateProcess fail ");
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Prefers the object of that process whose Serial equals srcSerial, falls back to the first
    /// object of that process, and skips with a warning when none exists.
    /// </summary>
    public void CreateSkillProcess(int timeStamp, int fProcess, int fEvent, int fAction, Vector3 pos, Vector3 rot, string newInfo, string srcSerial)
    {
        List<SkillObject> sprcFromPID = AllSkillObject.FindAll(sObj => sObj.ProcessData.prcID == fProcess);
        SkillObject r = sprcFromPID.Find(sObj => sObj.ProcessData.Serial == srcSerial);
        bool sflag = true;
        if (r == null) {
            if (sprcFromPID.Count <= 0) {
                DebugX.LogWarning("not found prc  from process " + fProcess + " src " + srcSerial);
                sflag = false;
            } else {
                r = sprcFromPID[0];
            }
        }
        if (sflag) {
            int callPrcID = r.ProcessData.EventDict[fEvent].ActionDict[fAction].callProcessID;
            SkillSystem.SkillInfo tempInfo = r.ProcessData.info.Clone();
            tempInfo.timestamp = timeStamp;
            // "M" or "P" followed by a unique id picks a monster or character as target, as in
            // "M7"; any other code keeps the cloned target.
            if (newInfo.StartsWith("M")) {
                tempInfo.Target = Unit.monsters[newInfo.Remove(0, 1).ToInt32_()].transform;
            } else if (newInfo.StartsWith("P")) {
                tempInfo.Target = Unit.characters[newInfo.Remove(0, 1).ToInt32_()].transform;
            }
            r.ProcessData.EventDict[fEvent].ActionDict[fAction].fxCallProcessSync(
                callPrcID, tempInfo, skillData, this, r, pos, rot);
        }
    }

    public void clearRoot(float time)
    {
        
    }

    public void OnDestroy()
    {
        if (skillData != null && skillData.info != null && skillData.info.ActSerieal != -1) {
            Unit.removeSkillEffect(skillData.info.ActSerieal);
        }
    }

    public void Interrupt()
    {
        AllSkillObject.ForEach(obj => {
            obj.Interrupt();
        });
    }

    public void EndAction()
    {
        AllSkillObject.ForEach_(prc => prc.ProcessData.EndAction());
    }

    /// <summary>
    /// A negative time sends nothing.
    /// </summary>
    public IEnumerator waitCallAnimEnd(float time, int Serieal)
    {
        if (time >= 0f) {
            yield return new WaitForSeconds(time);
            skillData.info.OwnerNode.SendMessage("recSkillSysAtkEnd", Serieal + "#-3_0_0_0_-2");
        }
    }
}
