/*
 * Runs one skill instance and its child objects. SetInfo takes a SkillInfo, resolves each child's
 * target and scales lifetime and detect radius by charge. It then gives each child a copied
 * SkillInfo, either at once through SkillPrepare or later through the SkillStart coroutine, and
 * schedules effect spawns through EfxStart. ChildData and SkillInfo.targetInfo are matched by
 * index, so entry j of one feeds entry j of the other. preFindTarget can run before SetInfo and
 * builds the target string whose tokens the string constructor of targetInfo reads. The root is
 * destroyed through DestoryRoot, either when the lifetime runs out or once every child has called
 * reportChildDestory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("BlastBreaker/Skill/Control")]
public class SkillControl : MonoBehaviour
{
    public enum AutoTargetTypes
    {
        None = -1,
        FromSource = 0,
        NearestInFront = 1,
        NearestInSphere = 2,
        RandomInFront = 3,
        RandomInSphere = 4
    }

    public enum AutoMonsterTargetTypes
    {
        None = -1,
        FromAI = 0,
        NearestInFront = 1,
        NearestInSphere = 2,
        RandomInFront = 3,
        RandomInSphere = 4
    }

    public enum AutoPlayerTargetTypes
    {
        None = -1,
        NearestInFront = 1,
        NearestInSphere = 2,
        RandomInFront = 3,
        RandomInSphere = 4
    }

    /// <summary>
    /// Request data for one cast. SetInfo fills in the owner and target types; each child then
    /// receives its own copy, with the sub id, lock target and chain lists filled in per child.
    /// </summary>
    [Serializable]
    public class SkillInfo
    {
        public enum ChainOption
        {
            LastTransformPoint,
            TargetTransformPoint,
            OnGroundPoint
        }

        public UnitDirector.types ownerType;

        public targetInfo[] targetInfo;

        public Skill.targetTypes targetType = Skill.targetTypes.None;

        public bool castDamage;

        public int UniqueRootId;

        public int UniqueSubId;

        public int ownerId = -1;

        public int actionId = -1;

        public bool isStartAtOwner;

        public Transform LockTarget;

        public Transform OwnerNode;

        public UnitDirector OwnerDirector;

        public float DelayTime;

        public float reqTimeStampRoot;

        public float reqTimeStampInSec;

        public float ChargeRate;

        /// <summary>
        /// Chain lists are matched by index, so option i applies to bullet i. SkillStart and
        /// SkillPrepare replace these lists with the child's own lists, so the copy holds a
        /// reference to them, not a clone.
        /// </summary>
        public List<GameObject> ChainBullet = new List<GameObject>();

        public List<ChainOption> ChainBulletOption = new List<ChainOption>();

        public SkillInfo(int newOwnerId, int newActionId, Transform newTarget, Transform nOwnerNode, int newUniqueRootId, float nTimeStampInSec, float nChargeRate)
        {
            UniqueSubId = newUniqueRootId;
            UniqueRootId = newUniqueRootId;
            ownerId = newOwnerId;
            actionId = newActionId;
            LockTarget = newTarget;
            OwnerNode = nOwnerNode;
            reqTimeStampRoot = nTimeStampInSec;
            ChargeRate = nChargeRate;
            OwnerDirector = getOwnerDir(OwnerNode);
        }

        public SkillInfo(int newOwnerId, int newActionId, targetInfo[] ntargetInfo, Transform nOwnerNode, int newUniqueRootId, float nTimeStampInSec, float nChargeRate)
        {
            UniqueSubId = newUniqueRootId;
            UniqueRootId = newUniqueRootId;
            ownerId = newOwnerId;
            actionId = newActionId;
            targetInfo = ntargetInfo;
            OwnerNode = nOwnerNode;
            reqTimeStampRoot = nTimeStampInSec;
            ChargeRate = nChargeRate;
            OwnerDirector = getOwnerDir(OwnerNode);
        }

        /// <summary>
        /// Copies everything except DelayTime, targetInfo, isStartAtOwner and the chain lists,
        /// which keep their defaults. UniqueSubId is reset to the root id, not taken from the
        /// source's sub id.
        /// </summary>
        public SkillInfo(SkillInfo nInfo)
        {
            ownerType = nInfo.ownerType;
            targetType = nInfo.targetType;
            UniqueSubId = nInfo.UniqueRootId;
            UniqueRootId = nInfo.UniqueRootId;
            ownerId = nInfo.ownerId;
            actionId = nInfo.actionId;
            LockTarget = nInfo.LockTarget;
            OwnerNode = nInfo.OwnerNode;
            reqTimeStampInSec = nInfo.reqTimeStampInSec;
            reqTimeStampRoot = nInfo.reqTimeStampRoot;
            ChargeRate = nInfo.ChargeRate;
            OwnerDirector = getOwnerDir(OwnerNode);
        }

        /// <summary>
        /// Returns null when source is null or has no UnitDirector, so OwnerDirector can be null
        /// for a SkillInfo without an owner node.
        /// </summary>
        public UnitDirector getOwnerDir(Transform source)
        {
            return (source != null && source.GetComponent<UnitDirector>() != null) ? source.GetComponent<UnitDirector>() : null;
        }
    }

    /// <summary>
    /// Per-child settings; ChildData index i pairs with targetInfo index i. Because haveStartTime
    /// defaults to true, a new child starts through the SkillStart coroutine unless it is switched
    /// to the immediate SkillPrepare path.
    /// </summary>
    [Serializable]
    public class SkillChildData
    {
        public bool DestroyOnInterrupt;

        public Type objType;

        public GameObject Obj;

        public bool haveStartTime;

        public float StartTime;

        public AutoTargetTypes AutoTargetType;

        public bool InterruptAble = true;

        public bool isStartAtOwnerNode;

        /// <summary>
        /// Filled by setTempTarget during SetInfo and then copied into the child's LockTarget.
        /// </summary>
        public Transform target;

        public List<GameObject> ChainBullet = new List<GameObject>();

        public List<SkillInfo.ChainOption> ChainBulletOption = new List<SkillInfo.ChainOption>();

        public SkillChildData()
        {
            Obj = null;
            StartTime = 0f;
            AutoTargetType = AutoTargetTypes.None;
            haveStartTime = true;
        }
    }

    /// <summary>
    /// One timed visual effect. The prefab in Obj is spawned by EfxStart, and ObjInScene keeps the
    /// spawned instance so InterruptSkill can destroy it.
    /// </summary>
    [Serializable]
    public class SkillEfxData
    {
        public enum Snap
        {
            StartPoint,
            OwnerPoint,
            SnapBone,
            SnapTransfrom
        }

        public bool isStart;

        public float StartTime;

        public GameObject Obj;

        public Snap SnapType;

        public string SnapBone = string.Empty;

        public bool Follow;

        public bool SnapGround;

        /// <summary>
        /// Together with SnapBone or SnapTransfrom, refRoot makes the offsets apply relative to the
        /// skill root before the effect is moved under FollowTransform.
        /// </summary>
        public bool refRoot = true;

        public Transform FollowTransform;

        public GameObject ObjInScene;

        public bool DestroyOnInterrupt;

        public Vector3 position = Vector3.zero;

        public Vector3 rotation = Vector3.zero;

        public Vector3 scale = Vector3.one;

        public GameObject preLoadEfx()
        {
            return Obj;
        }

        public SkillEfxData()
        {
        }
    }

    public class targetInfo
    {
        public bool haveTarget;

        public int TargetID;

        public int SerialNumber;

        public UnitDirector.types UnitType;

        public targetInfo(bool nHaveTarget, int nTargetID, int nSerialNumber, UnitDirector.types UnitType)
        {
            haveTarget = nHaveTarget;
            TargetID = nTargetID;
            SerialNumber = nSerialNumber;
            this.UnitType = UnitType;
        }

        /// <summary>
        /// Parses one token of the form preFindTarget writes. The first character picks the unit
        /// type and the rest goes through ToInt32_ to give the id; for example "M12" becomes a
        /// Monster with the id read from "12". Any other prefix gives type -1, which setTempTarget
        /// turns into a null target.
        /// </summary>
        public targetInfo(bool nHaveTarget, string nTargetID, int nSerialNumber)
        {
            haveTarget = nHaveTarget;
            TargetID = nTargetID.Substring(1).ToInt32_();
            SerialNumber = nSerialNumber;
            if (nTargetID[0] == 'M')
            {
                UnitType = UnitDirector.types.Monster;
            }
            else if (nTargetID[0] == 'P')
            {
                UnitType = UnitDirector.types.Character;
            }
            else
            {
                UnitType = (UnitDirector.types)(-1);
            }
        }
    }

    public bool NoDamage;

    public bool haveLifeTime;

    /// <summary>
    /// For both Vector3 fields, x and y are the two endpoints passed to MathX.Lerp together with a
    /// charge rate, and z stores the result the runtime code uses.
    /// </summary>
    public Vector3 MaxDetectRadius = Vector3.zero;

    public Vector3 LifeTime = Vector3.zero;

    public UnitDirector.types UserType;

    public List<SkillChildData> ChildData = new List<SkillChildData>();

    public List<SkillEfxData> EfxData = new List<SkillEfxData>();

    [HideInInspector]
    public bool SkillReady;

    public bool BoneSnap;

    public string BoneName = string.Empty;

    public bool FollowBone;

    public bool Interrupt_;

    private bool DebugNoDelay = true;

    public SkillInfo tempInfo;

    public SkillInfo SendData;

    public Skill.targetTypes TargetType = Skill.targetTypes.None;

    public List<Collider> UnitInRange = new List<Collider>();

    public Transform sourceTarget;

    private int ChildDestoryCount;

    /// <summary>
    /// InterruptSkill sets this flag. After it is set, pending SkillStart coroutines clear their
    /// interruptable children instead of starting them, and pending EfxStart coroutines spawn
    /// nothing.
    /// </summary>
    public bool Interrupt
    {
        get
        {
            return Interrupt_;
        }
        set
        {
            Interrupt_ = value;
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Once SetInfo has finished, keeps the skill root on the owner's bone named BoneName each
    /// physics step. The name is turned into an index into unitBones through unitBonesHash.
    /// </summary>
    private void FixedUpdate()
    {
        if (FollowBone && tempInfo != null && SkillReady)
        {
            base.transform.position = tempInfo.OwnerDirector.unitBones[tempInfo.OwnerDirector.unitBonesHash[BoneName]].position;
        }
    }

    private void LateUpdate()
    {
    }

    /// <summary>
    /// Entry point for a cast, and it must run before the children do anything. The order inside
    /// matters: targets are resolved first, so each child gets its LockTarget, and DelayTime is set
    /// before the children are scheduled, so their wait times can subtract it.
    /// </summary>
    public void SetInfo(SkillInfo newInfo)
    {
        tempInfo = newInfo;
        sourceTarget = tempInfo.LockTarget;
        tempInfo.ownerType = UserType;
        tempInfo.targetType = TargetType;
        LifeTime.z = MathX.Lerp(LifeTime.x, LifeTime.y, tempInfo.ChargeRate);
        MaxDetectRadius.z = MathX.Lerp(MaxDetectRadius.x, MaxDetectRadius.y, tempInfo.ChargeRate);
        // An empty target list is padded with one "no target" entry per child, so the
        // tempInfo.targetInfo[j] reads in the child loop below have an entry to use.
        if (newInfo.targetInfo.Length == 0)
        {
            newInfo.targetInfo = new targetInfo[ChildData.Count];
            for (int i = 0; i < newInfo.targetInfo.Length; i++)
            {
                newInfo.targetInfo[i] = new targetInfo(nHaveTarget: false, -1, -1, (UnitDirector.types)(-1));
            }
        }
        setTempTarget(newInfo.targetInfo);
        // In the delay branch, the time already passed since the root timestamp is capped at 0.2 s
        // and taken off the lifetime, which is kept at 0.1 s or more. For example, a lifetime of 3
        // with 0.5 s passed gives a delay of 0.2 and a lifetime of 2.8.
        if (!DebugNoDelay)
        {
            tempInfo.DelayTime = Mathf.Max(Time.time - tempInfo.reqTimeStampRoot, 0f);
            if (tempInfo.DelayTime > 0.2f)
            {
                tempInfo.DelayTime = 0.2f;
            }
            else
            {
            }
            LifeTime.z -= tempInfo.DelayTime;
            if (LifeTime.z < 0.1f)
            {
                LifeTime.z = 0.1f;
            }
        }
        else
        {
            tempInfo.DelayTime = 0f;
        }
        if (tempInfo.DelayTime < 0f)
        {
            Debug.LogWarning(tempInfo.DelayTime + " " + Time.time + " " + tempInfo.reqTimeStampRoot);
        }
        else
        {
        }
        // With haveLifeTime set, a positive lifetime schedules DestoryRoot, while zero or less
        // destroys the object at once. Without haveLifeTime, the root waits for
        // reportChildDestory.
        if (haveLifeTime && LifeTime.z > 0f)
        {
            StartCoroutine(DestoryRoot(LifeTime.z));
        }
        else if (haveLifeTime && LifeTime.z <= 0f)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        for (int j = 0; j < ChildData.Count; j++)
        {
            // Each child gets a new copy, so per-child changes to the sub id, lock target and
            // timestamp do not leak between children. The SendData field keeps only the copy made
            // last.
            SendData = new SkillInfo(tempInfo)
            {
                isStartAtOwner = ChildData[j].isStartAtOwnerNode
            };
            ChildData[j].Obj.SendMessage("setSkillInfo", SendData);
            if (ChildData[j].haveStartTime)
            {
                // The child's start time is shortened by the delay already taken, so a late
                // request catches up instead of running the whole schedule late.
                StartCoroutine(SkillStart(ChildData[j].StartTime - tempInfo.DelayTime, SendData, tempInfo.targetInfo[j].SerialNumber, ChildData[j].AutoTargetType, ChildData[j].Obj, j));
            }
            else
            {
                SkillPrepare(SendData, tempInfo.targetInfo[j].SerialNumber, ChildData[j].AutoTargetType, ChildData[j].Obj, j);
            }
        }
        for (int k = 0; k < EfxData.Count; k++)
        {
            StartCoroutine(EfxStart(EfxData[k].StartTime, EfxData[k]));
        }
        // FixedUpdate checks this flag, so bone following starts only after tempInfo and the
        // children are set up.
        SkillReady = true;
    }

    /// <summary>
    /// Fills the child's SkillInfo, waits, then tells the child to start or clear. When WaitTime is
    /// negative the child is already late, and that lateness is passed on as DelayTime; for
    /// example, a StartTime of 0.1 with a delay of 0.2 gives WaitTime -0.1, so the child gets a
    /// DelayTime of 0.1.
    /// </summary>
    private IEnumerator SkillStart(float WaitTime, SkillInfo skillInfo, int nUniqueSub, AutoTargetTypes targetType, GameObject obj, int index)
    {
        if (obj != null)
        {
            skillInfo.LockTarget = ChildData[index].target;
            skillInfo.UniqueSubId = nUniqueSub;
            // The child's timestamp is the root timestamp plus its scheduled wait.
            skillInfo.reqTimeStampInSec = skillInfo.reqTimeStampRoot + WaitTime;
            skillInfo.ChainBullet = ChildData[index].ChainBullet;
            skillInfo.ChainBulletOption = ChildData[index].ChainBulletOption;
            obj.SendMessage("setSkillInfo", SendData);
        }
        if (WaitTime > 0f)
        {
            yield return new WaitForSeconds(WaitTime);
            skillInfo.DelayTime = 0f;
        }
        else
        {
            skillInfo.DelayTime = 0f - WaitTime;
        }
        if (obj != null)
        {
            // A child that cannot be interrupted always starts. An interruptable child receives
            // "Clear" instead if InterruptSkill ran while it was waiting.
            if (!ChildData[index].InterruptAble || !Interrupt)
            {
                obj.SendMessage("StartSkill", skillInfo, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                obj.SendMessage("Clear", -1, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Spawns one effect after its start time. The snap type decides both the spawn point and the
    /// transform the effect may follow.
    /// </summary>
    private IEnumerator EfxStart(float WaitTime, SkillEfxData data)
    {
        yield return new WaitForSeconds(WaitTime);
        if (Interrupt || data == null || !(data.Obj != null))
        {
            yield break;
        }
        Vector3 startPos = base.transform.position;
        switch (data.SnapType)
        {
            case SkillEfxData.Snap.StartPoint:
                startPos = base.transform.position;
                data.FollowTransform = base.transform;
                break;
            case SkillEfxData.Snap.OwnerPoint:
                startPos = tempInfo.OwnerNode.transform.position;
                data.FollowTransform = tempInfo.OwnerNode.transform;
                break;
            case SkillEfxData.Snap.SnapBone:
                startPos = tempInfo.OwnerDirector.unitBones[tempInfo.OwnerDirector.unitBonesHash[data.SnapBone]].position;
                data.FollowTransform = tempInfo.OwnerDirector.unitBones[tempInfo.OwnerDirector.unitBonesHash[data.SnapBone]];
                break;
            // SnapTransfrom gets the same position and follow transform as StartPoint here; the
            // two differ only in the refRoot parenting below.
            case SkillEfxData.Snap.SnapTransfrom:
                startPos = base.transform.position;
                data.FollowTransform = base.transform;
                break;
        }
        // A prefab name ending in "#" is swapped for the variant EffectSurfaceLoader returns for
        // the owner's surface. The swap overwrites data.Obj, so the later uses of this data see
        // the chosen variant.
        if (data.Obj.name.EndsWith("#"))
        {
            data.Obj = data.Obj.GetComponent<EffectSurfaceLoader>().getObject(tempInfo.OwnerDirector.surface);
        }
        if (data.SnapGround)
        {
            // The ray starts 0.01 above the point so that a point lying on the ground still hits
            // it. It casts down 5 units against LayerMaskX.solid(); if nothing is hit, the
            // unsnapped position is kept.
            Vector3 rayOriginPos = startPos + Vector3.up * 0.01f;
            if (UnityEngine.Physics.Raycast(rayOriginPos, Vector3.down, out var hitInfo, 5f, LayerMaskX.solid()))
            {
                startPos = hitInfo.point;
            }
        }
        data.ObjInScene = (GameObject)UnityEngine.Object.Instantiate(data.Obj, startPos, base.transform.rotation);
        data.ObjInScene.SendMessage("GetUnitDer", tempInfo.OwnerDirector, SendMessageOptions.DontRequireReceiver);
        // For refRoot with SnapBone or SnapTransfrom, the instance is first parented to the skill
        // root so the local offset, rotation and scale below are relative to the root. It is then
        // reparented to FollowTransform, and Unity keeps the world pose when the parent changes.
        if (data.refRoot && (data.SnapType == SkillEfxData.Snap.SnapBone || data.SnapType == SkillEfxData.Snap.SnapTransfrom))
        {
            data.ObjInScene.transform.parent = base.transform;
        }
        else if (data.FollowTransform != null)
        {
            data.ObjInScene.transform.parent = data.FollowTransform;
        }
        else
        {
            Debug.LogWarning("no follow");
            data.ObjInScene.transform.parent = base.transform;
        }
        // The offset is added on top of the spawn point, not set in place of it, because the
        // instance was created at startPos.
        data.ObjInScene.transform.localPosition += data.position;
        data.ObjInScene.transform.localEulerAngles = data.rotation;
        data.ObjInScene.transform.localScale = data.scale;
        if (data.refRoot && (data.SnapType == SkillEfxData.Snap.SnapBone || data.SnapType == SkillEfxData.Snap.SnapTransfrom))
        {
            data.ObjInScene.transform.parent = data.FollowTransform;
        }
        // Effects that do not follow are moved under the shared effect root. They keep their world
        // pose but stop moving with the skill or the owner.
        if (!data.Follow)
        {
            data.ObjInScene.transform.parent = ClientManager.EffectRoot;
        }
    }

    /// <summary>
    /// The immediate path for children with haveStartTime off. It fills the same per-child fields
    /// as SkillStart with no wait, and the child receives "SetBulletInfo" instead of "StartSkill".
    /// </summary>
    private void SkillPrepare(SkillInfo skillInfo, int nUniqueSub, AutoTargetTypes targetType, GameObject obj, int index)
    {
        skillInfo.LockTarget = ChildData[index].target;
        skillInfo.UniqueSubId = nUniqueSub;
        skillInfo.ChainBullet = ChildData[index].ChainBullet;
        skillInfo.ChainBulletOption = ChildData[index].ChainBulletOption;
        skillInfo.reqTimeStampInSec = skillInfo.reqTimeStampRoot;
        obj.SendMessage("SetBulletInfo", skillInfo, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Builds one token per child, joined by "&amp;", for example "M12&amp;na&amp;P3". "M" or "P"
    /// followed by a uniqueId names the chosen unit, and "na" means none was found. The detect
    /// radius is taken from cRate here, not from a SkillInfo, so this can run before SetInfo.
    /// </summary>
    public string preFindTarget(float cRate, int team)
    {
        string result = string.Empty;
        MaxDetectRadius.z = MathX.Lerp(MaxDetectRadius.x, MaxDetectRadius.y, cRate);
        UnitInRange = new List<Collider>();
        int ownerTeam = 0;
        int hitTeam = -1;
        ownerTeam = team;
        if (!NoDamage)
        {
            // Only Allie and Enemy fill UnitInRange. For any other TargetType the list stays
            // empty, so FindTarget can return only sourceTarget, and only for FromSource.
            switch (TargetType)
            {
                case Skill.targetTypes.Allie:
                    UnitInRange.AddRange(UnityEngine.Physics.OverlapSphere(base.transform.position, MaxDetectRadius.z, LayerMaskX.units()));
                    // The Allie filter removes what is not a target. A Character user keeps only
                    // characters of its own team, a Monster user keeps only monsters, and any
                    // other user type keeps nothing.
                    UnitInRange.RemoveAll(delegate (Collider u)
                    {
                        UnitDirector.types unitTypeFromLayer = getUnitTypeFromLayer(u.gameObject.layer);
                        if ((bool)u.GetComponent<UnitDirector>())
                        {
                            hitTeam = u.GetComponent<UnitDirector>().team;
                        }
                        if (UserType == UnitDirector.types.Character)
                        {
                            return !(unitTypeFromLayer == UserType) || ((ownerTeam != hitTeam) ? true : false);
                        }
                        return (UserType == UnitDirector.types.Monster) ? (unitTypeFromLayer != UserType) : true;
                    });
                    break;
                case Skill.targetTypes.Enemy:
                    UnitInRange.AddRange(UnityEngine.Physics.OverlapSphere(base.transform.position, MaxDetectRadius.z, LayerMaskX.units()));
                    // The Enemy filter removes same-team characters for a Character user, so
                    // monsters, props and other teams remain. For a Monster user it removes
                    // monsters, and for any other user type it removes everything.
                    UnitInRange.RemoveAll(delegate (Collider u)
                    {
                        UnitDirector.types unitTypeFromLayer = getUnitTypeFromLayer(u.gameObject.layer);
                        if ((bool)u.GetComponent<UnitDirector>())
                        {
                            hitTeam = u.GetComponent<UnitDirector>().team;
                        }
                        if (UserType == UnitDirector.types.Character)
                        {
                            return (unitTypeFromLayer == UserType) && ((ownerTeam == hitTeam) ? true : false);
                        }
                        return (UserType == UnitDirector.types.Monster) ? (unitTypeFromLayer == UserType) : true;
                    });
                    break;
            }
            for (int i = 0; i < ChildData.Count; i++)
            {
                Transform transform = FindTarget(ChildData[i].AutoTargetType, UnitInRange.ToArray());
                if ((bool)transform && (bool)transform.GetComponent<UnitDirector>())
                {
                    // MonDirector is checked before ChaDirector, so an object with both is written
                    // as a monster.
                    if ((bool)transform.GetComponent<MonDirector>())
                    {
                        result = result + "M" + transform.GetComponent<UnitDirector>().uniqueId;
                    }
                    else if ((bool)transform.GetComponent<ChaDirector>())
                    {
                        result = result + "P" + transform.GetComponent<UnitDirector>().uniqueId;
                    }
                    else
                    {
                        result += "na";
                    }
                }
                else
                {
                    result += "na";
                }
                if (i + 1 < ChildData.Count)
                {
                    result += "&";
                }
            }
        }
        else
        {
            for (int j = 0; j < ChildData.Count; j++)
            {
                result += "na";
                if (j + 1 < ChildData.Count)
                {
                    result += "&";
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Turns each child's targetInfo entry into a transform. Characters resolve to their root
    /// transform and monsters to nodeCenter. A missing id, an unknown type or an empty tInfo gives
    /// null.
    /// </summary>
    public void setTempTarget(targetInfo[] tInfo)
    {
        for (int i = 0; i < ChildData.Count; i++)
        {
            if (tInfo.Length != 0 && tInfo[i].haveTarget)
            {
                if (tInfo[i].UnitType == UnitDirector.types.Character)
                {
                    if (Unit.characters.ContainsKey(tInfo[i].TargetID) && Unit.characters[tInfo[i].TargetID] != null)
                    {
                        ChildData[i].target = Unit.characters[tInfo[i].TargetID].transform;
                    }
                    else
                    {
                        ChildData[i].target = null;
                    }
                }
                else if (tInfo[i].UnitType == UnitDirector.types.Monster)
                {
                    if (Unit.monsters.ContainsKey(tInfo[i].TargetID) && Unit.monsters[tInfo[i].TargetID] != null)
                    {
                        ChildData[i].target = Unit.monsters[tInfo[i].TargetID].nodeCenter;
                    }
                    else
                    {
                        ChildData[i].target = null;
                    }
                }
                else
                {
                    ChildData[i].target = null;
                }
            }
            else
            {
                ChildData[i].target = null;
            }
        }
    }

    /// <summary>
    /// Runs only on the first call, because the flag guards it. Only children that are both
    /// interruptable and DestroyOnInterrupt get ClearInterrupt, and only spawned effects marked
    /// DestroyOnInterrupt are destroyed. Pending starts are handled by the Interrupt checks in
    /// SkillStart and EfxStart.
    /// </summary>
    public void InterruptSkill()
    {
        if (!Interrupt)
        {
            Interrupt = true;
            ChildData.ForEach(delegate (SkillChildData s)
            {
                if (s.Obj != null && s.InterruptAble && s.DestroyOnInterrupt)
                {
                    SkillBullet skillBullet;
                    if ((bool)(skillBullet = s.Obj.GetComponent<SkillBullet>()))
                    {
                        skillBullet.ClearInterrupt();
                    }
                }
            });
            EfxData.ForEach(delegate (SkillEfxData efx)
            {
                if (efx.ObjInScene != null && efx.DestroyOnInterrupt)
                {
                    UnityEngine.Object.Destroy(efx.ObjInScene);
                }
            });
        }
    }

    /// <summary>
    /// Picks one collider by the auto-target rule. With an empty array, only FromSource returns
    /// anything, namely sourceTarget; None and unknown types return null.
    /// </summary>
    public Transform FindTarget(AutoTargetTypes type, Collider[] c)
    {
        float num = float.PositiveInfinity;
        float num2 = 0f;
        int num3 = -1;
        List<Collider> list = new List<Collider>();
        if (c.Length > 0)
        {
            switch (type)
            {
                case AutoTargetTypes.NearestInFront:
                    for (int j = 0; j < c.Length; j++)
                    {
                        // A positive dot product with forward means the collider lies in the
                        // half-space ahead of the skill root.
                        if (Vector3.Dot(base.transform.forward, VectorX.Direction(base.transform.position, c[j].transform.position)) > 0f)
                        {
                            // Squared distance is enough here because ordering by it gives the
                            // same nearest collider as ordering by real distance.
                            num2 = Vector3.SqrMagnitude(base.transform.position - c[j].transform.position);
                            if (num2 < num)
                            {
                                num = num2;
                                num3 = j;
                            }
                        }
                    }
                    if (num3 > -1)
                    {
                        return c[num3].transform;
                    }
                    return null;
                case AutoTargetTypes.NearestInSphere:
                    for (int i = 0; i < c.Length; i++)
                    {
                        num2 = Vector3.SqrMagnitude(base.transform.position - c[i].transform.position);
                        if (num2 < num)
                        {
                            num = num2;
                            num3 = i;
                        }
                    }
                    if (num3 > -1)
                    {
                        return c[num3].transform;
                    }
                    return null;
                case AutoTargetTypes.RandomInFront:
                    {
                        for (int k = 0; k < c.Length; k++)
                        {
                            if (Vector3.Dot(base.transform.forward, VectorX.Direction(base.transform.position, c[k].transform.position)) > 0f)
                            {
                                list.Add(c[k]);
                            }
                        }
                        if (list.Count > 0)
                        {
                            // The integer Random.Range excludes the upper bound, so the index
                            // always falls inside the list.
                            num3 = UnityEngine.Random.Range(0, list.Count);
                        }
                        if (num3 > -1)
                        {
                            return list[num3].transform;
                        }
                        return null;
                    }
                case AutoTargetTypes.RandomInSphere:
                    // c is known to be non-empty here, so the index is valid and the check below
                    // always passes.
                    num3 = UnityEngine.Random.Range(0, c.Length);
                    if (num3 > -1)
                    {
                        return c[num3].transform;
                    }
                    return null;
                case AutoTargetTypes.FromSource:
                    return sourceTarget;
                default:
                    return null;
            }
        }
        if (type == AutoTargetTypes.FromSource)
        {
            return sourceTarget;
        }
        return null;
    }

    /// <summary>
    /// Each report counts one child as finished. When the count reaches ChildData.Count, the root
    /// is torn down at once, whatever lifetime remains.
    /// </summary>
    public void reportChildDestory()
    {
        ChildDestoryCount++;
        if (ChildDestoryCount >= ChildData.Count)
        {
            StartCoroutine(DestoryRoot(0f));
        }
    }

    /// <summary>
    /// Maps the built-in layer names to unit types. Layers not in these pairs give type -1, which
    /// neither target filter treats as a character or a monster.
    /// </summary>
    public UnitDirector.types getUnitTypeFromLayer(LayerMask layer)
    {
        if (layer == LayerMask.NameToLayer("Player") || layer == LayerMask.NameToLayer("Character"))
        {
            return UnitDirector.types.Character;
        }
        if (layer == LayerMask.NameToLayer("Monster") || layer == LayerMask.NameToLayer("Creature"))
        {
            return UnitDirector.types.Monster;
        }
        if (layer == LayerMask.NameToLayer("Land") || layer == LayerMask.NameToLayer("Prop"))
        {
            return UnitDirector.types.Prop;
        }
        return (UnitDirector.types)(-1);
    }

    /// <summary>
    /// Waits if a positive time is given, tells each remaining child to "ClearChild", and then
    /// destroys the root 0.1 s later.
    /// </summary>
    private IEnumerator DestoryRoot(float time)
    {
        if (time > 0f)
        {
            yield return new WaitForSeconds(time);
        }
        ChildData.ForEach(delegate (SkillChildData child)
        {
            if ((bool)child.Obj)
            {
                child.Obj.SendMessage("ClearChild", -1f, SendMessageOptions.DontRequireReceiver);
            }
        });
        UnityEngine.Object.Destroy(base.gameObject, 0.1f);
    }

    /// <summary>
    /// Returns 1 when the target lies at 90 degrees or less from moveWorldDirection, and -1
    /// otherwise.
    /// </summary>
    private int getMoveAlternateFromDirection(Transform local, Transform target, Vector3 moveWorldDirection)
    {
        if (Vector3.Dot(Vector3.Normalize(target.position - local.position), moveWorldDirection) >= 0f)
        {
            return 1;
        }
        return -1;
    }

    /// <summary>
    /// Adds each effect prefab first and then asks each child's SkillBullet to add its own, all
    /// into the caller's list.
    /// </summary>
    public void preLoadEfx(ref List<GameObject> resObj)
    {
        foreach (SkillEfxData efxDatum in EfxData)
        {
            resObj.Add(efxDatum.preLoadEfx());
        }
        for (int i = 0; i < ChildData.Count; i++)
        {
            ChildData[i].Obj.GetComponent<SkillBullet>().preLoadEfx(ref resObj);
        }
    }

    /// <summary>
    /// Editor helper that turns EfxData into a SkillSystem process and stores it in
    /// SkillSystem.PrcTempCopy.
    /// </summary>
    [ContextMenu("Copy to efxData to SkillSys Editor")]
    private void copytoPrcDataTemp()
    {
        SkillSystem.skillProcess temp = new SkillSystem.skillProcess();
        EfxData.ForEach(delegate (SkillEfxData efx)
        {
            // Effects with exactly equal StartTime values share one OnTime event; otherwise a new
            // event is added below.
            SkillSystem.skillEvent findEv = temp.Events.Find(delegate (SkillSystem.skillEvent ev)
            {
                return (ev.EventType == SkillSystem.skillEvent.eType.OnTime && ev.startTime == efx.StartTime) ? true : false;
            });
            Debug.Log(efx.StartTime);
            SkillSystem.skillAction skillAction = new SkillSystem.skillAction
            {
                ActionType = SkillSystem.skillAction.aType.callObj,
                callObj = efx.Obj,
                offSetPosition = efx.position,
                offSetRotation = efx.rotation,
                offSetScale = efx.scale,
                snapGround = efx.SnapGround,
                ParentNode = SkillSystem.skillAction.parent.thisProcess
            };
            // Each snap type chooses what the offset is relative to. Follow additionally reparents
            // to the same node, except for SnapTransfrom, which keeps the default thisProcess
            // parent.
            switch (efx.SnapType)
            {
                case SkillEfxData.Snap.StartPoint:
                    skillAction.Relative = SkillSystem.skillAction.offsetType.ProcessRoot;
                    if (efx.Follow)
                    {
                        skillAction.ParentNode = SkillSystem.skillAction.parent.ProcessRoot;
                    }
                    break;
                case SkillEfxData.Snap.OwnerPoint:
                    skillAction.Relative = SkillSystem.skillAction.offsetType.owner;
                    if (efx.Follow)
                    {
                        skillAction.ParentNode = SkillSystem.skillAction.parent.owner;
                    }
                    break;
                case SkillEfxData.Snap.SnapBone:
                    skillAction.Relative = SkillSystem.skillAction.offsetType.ownerBone;
                    skillAction.boneSnapOwner = efx.SnapBone;
                    if (efx.Follow)
                    {
                        skillAction.ParentNode = SkillSystem.skillAction.parent.ownerBone;
                    }
                    break;
                case SkillEfxData.Snap.SnapTransfrom:
                    skillAction.Relative = SkillSystem.skillAction.offsetType.thisProcess;
                    break;
            }
            if (findEv != null)
            {
                Debug.Log("add efxStart Time " + efx.StartTime + " to  findEv " + findEv.time);
                findEv.Actions.Add(skillAction);
            }
            else
            {
                Debug.Log("add new " + efx.StartTime);
                SkillSystem.skillEvent skillEvent = new SkillSystem.skillEvent();
                skillEvent.EventType = SkillSystem.skillEvent.eType.OnTime;
                skillEvent.time = efx.StartTime;
                skillEvent.startTime = efx.StartTime;
                skillEvent.Actions.Add(skillAction);
                temp.Events.Add(skillEvent);
            }
        });
        // Ids are given in list order. Each event's unq starts at its action count and goes up by
        // one per action, so an event with 3 actions ends with unq 6.
        temp.unq = temp.Events.Count;
        for (int j = 0; j < temp.Events.Count; j++)
        {
            temp.Events[j].evtID = j;
            temp.Events[j].unq = temp.Events[j].Actions.Count;
            for (int i = 0; i < temp.Events[j].Actions.Count; i++)
            {
                temp.Events[j].Actions[i].actID = i;
                temp.Events[j].unq++;
            }
        }
        SkillSystem.PrcTempCopy = temp;
    }
}
