/*
 * Builds a monster's body at runtime. CreateMonster loads the prefab for monDirector.MonId from an
 * asset bundle and parents it under this object. It then copies the settings on the prefab's
 * PreSetupMonster into MonDirector, MonAnimation, MonDamageControl, MonEffect and the
 * CharacterController. It also creates the motion, damage, obstruct and core nodes, the bone
 * lookup, cloned materials, and animation events; the events are added once per MonId through a
 * static list that all instances share. Awake must run first to cache the components, and
 * CreateMonster ends by setting isReady and calling preSetup.Clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/Unit/Monster/Custom")]
public class MonCustom : MonoBehaviour {
    /// <summary>
    /// Cached in Awake. CreateMonster resizes it from the prefab's Height and Radius before
    /// createObstructTrigger reads those sizes, so that order must hold.
    /// </summary>
    CharacterController monControl;
    public MonDirector monDirector;
    //--view
    [HideInInspector]
    public GameObject monObj;   //怪物外型物件
    [HideInInspector]
    public SkinnedMeshRenderer monRenderer;//怪物外型之skinMeshRenerer(因為有些怪物的本體是空物件)
    [HideInInspector]
    public MonEffect monEffect; //怪物效果管理物件
    public Material monMaterial;//外型材質
    [HideInInspector]
    public int monMaterialStyle;
    public Material monCoreMaterial;//核心材質
    public bool haveCore;
    /// <summary>
    /// Filled at the end of CreateMonster from every non-skinned renderer under this object that
    /// has no ParticleSystem. The material at index i belongs to the renderer at index i in the
    /// matching list.
    /// </summary>
    public List<Material> monOverAllMaterial_noPr;
    public List<Renderer> monOverAllRenderer_noPr;
    /// <summary>
    /// Same pairing as the no-particle lists, but for renderers that also carry a ParticleSystem.
    /// </summary>
    public List<Material> monOverAllMaterial_Pr;
    public List<Renderer> monOverAllRenderer_Pr;
    /// <summary>
    /// Shared by every instance. The first Awake that finds it null loads it from Resources, and
    /// CreateMonster puts it on each spawned core collider.
    /// </summary>
    public static PhysicMaterial defaultPhyMat;
    /// <summary>
    /// MonIds whose clips have already received the custom and fall-loop events. It is static and
    /// nothing here removes entries, so each MonId gets its events only once per run.
    /// </summary>
    static List<int> CsAnimEventList = new List<int>();
    /// <summary>
    /// True only while PlayStartAnim is waiting on its opening clip.
    /// </summary>
    public bool isPlayStartAnim;
    /// <summary>
    /// Every prefab is instantiated at this point far below the scene. It only moves to the
    /// parent's origin when CreateMonster zeroes its local position near the end.
    /// </summary>
    static Vector3 tempCreateMonPos = new Vector3(0,-2000,0);
    #region(通用)
    void Awake() {
        monControl = transform.GetComponent(typeof(CharacterController)) as CharacterController;
        monDirector = transform.GetComponent(typeof(MonDirector)) as MonDirector;
        monEffect = transform.GetComponent<MonEffect>();
        if (defaultPhyMat == null) {
            defaultPhyMat = Resources.Load("Units/Monsters/CoreMaterial") as PhysicMaterial;
        }
    }
    void Start() {

    }
    void Update() {

    }
    #endregion

    #region(生成)
    /// <summary>
    /// Requires Awake to have run and monDirector.MonId to be set. The step order matters: the
    /// prefab must be parented before reading its components, the controller must be sized before
    /// createObstructTrigger, bones must be listed before the B_Label lookup, and the obstruct
    /// nodes must exist before the Runaway state disables them.
    /// </summary>
    public void CreateMonster() {
        // 讀取怪物(包含五個檔案的怪物面板)
        GameObject objMonster = DataManager.assetLoad<GameObject>(string.Format("asb_mon{0:000000}.unity3d", monDirector.MonId), string.Format("objMon{0:000000}", monDirector.MonId), string.Format("Assets/Bundles/Monsters/Mon{0:000000}/objMon{0:000000}.prefab", monDirector.MonId));
        // Instantiate returns Object, so the "as GameObject" cast gives the usable instance.
        monObj = Instantiate(objMonster, tempCreateMonPos, Quaternion.identity) as GameObject;
        
        monObj.transform.parent = this.transform;
        //將怪物掛上monAnimation控制，並抓取父物件的monDirector配置給monAnimation↓
        MonAnimation monA = monObj.transform.GetComponent(typeof(MonAnimation)) as MonAnimation;
        // monA needs the director and AI before the getMonAnimation message is sent to receivers
        // on this object.
        monA.monDirector = monDirector;
        monA.monAI = this.transform.GetComponent(typeof(MonAI)) as MonAI;
        this.transform.SendMessage("getMonAnimation", monA, SendMessageOptions.DontRequireReceiver);
        //將掛在怪物外型底下的preParameter讀取到monDirector裡面
        PreSetupMonster preSetup = monObj.transform.GetComponent(typeof(PreSetupMonster)) as PreSetupMonster;
        DataBaseMonster db = DataBase.AccessData<DataBaseMonster>(monDirector.MonId);
        // Motion curves are stored on the shared database entry for the MonId, so only the first
        // creation fills them and later instances reuse them. A repeated name in AnimationName
        // would make Dictionary.Add throw.
        if (db.MonMontionCurve.Count == 0) {
            for (int i = 0; i < preSetup.AnimationName.Length; i++) {
                db.MonMontionCurve.Add(preSetup.AnimationName[i], preSetup.AnimationMontionCurve[i]);
            }
        }
        monDirector.nodeHead = preSetup.headNode;//怪物頭部
        monDirector.nodeCenter = preSetup.centerNode;//怪物中心
        monDirector.DisplayDamagePoint = preSetup.DisplayDamagePoint;
        monDirector.haveDeadAnim = preSetup.haveDeadAnim;
        monDirector.DeadType = preSetup.DeadType;
        monDirector.haveFallLoop = preSetup.haveFallLoop;
        monDirector.haveTurnAnim = preSetup.haveTurnAnim;
        monDirector.monAnimation.fadeInAtk = preSetup.fadeInAtk;
        if (monDirector.haveTurnAnim) { monDirector.moveTurnSpeedCustom = preSetup.turnSpeed; }
        preSetup.SendMessage("MoveScriptToParent", monDirector, SendMessageOptions.DontRequireReceiver);
        //將CharacterController按照怪物外型設定
        monControl.height = preSetup.Height;
        monControl.radius = preSetup.Radius;
        // Keeps the capsule bottom at the origin. With Height 3 and Radius 0.5, 3 > 1, so the
        // center is (0,1.5,0). With Height 1 and Radius 0.8, 1 < 1.6, so the capsule acts as a
        // sphere and the center is (0,0.8,0).
        monControl.center = preSetup.Height > preSetup.Radius * 2 ? Vector3.up * preSetup.Height * 0.5f : Vector3.up * preSetup.Radius;
        //跳躍高度設定
        if (preSetup.haveOverrideJumpFactor) {monDirector.jumpFactor = preSetup.OverrideJumpFactor;} 
        else if (monDirector.monStats.FlyAble) {monDirector.jumpFactor = 0.35f;}
        else {monDirector.jumpFactor = 1f; }


        // The aura is built only after nodeHead and nodeCenter are copied from the prefab above.
        monEffect.efxAura = new Effect.Aura(monDirector.transform, monDirector.nodeHead, monDirector.nodeCenter);

        //註冊傷害控制點
        monDirector.damageControlList.Add(monDirector.gameObject.GetInstanceID());
        for (int i = 0; i < preSetup.ExtendNode.Length; i++) { monDirector.damageControlList.Add(preSetup.ExtendNode[i].gameObject.GetInstanceID()); }
        //註冊武器掛點
        for (int i = 0; i < preSetup.AtkNode.Length; i++) { preSetup.AtkNode[i].monDirector = monDirector; }
        //-----------------------------------------------------------------------------
        monDirector.monStats.haveJumpStart = preSetup.haveJumpStart;
        //-----------------------------------------------------------------------------Mon_動作相關
        monDirector.nodeMotion = new GameObject("MontionNode_").transform;
        monDirector.nodeMotion.parent = monDirector.transform;
        monDirector.nodeMotion.transform.localPosition = Vector3.zero;
        monDirector.nodeMotion.transform.localRotation = Quaternion.identity;
        //-----------------------------------------------------------------------------Mon_傷害相關
        monDirector.nodeDamage = new GameObject("DamageNode_").transform;
        monDirector.nodeDamage.parent = monDirector.transform;
        monDirector.nodeDamage.transform.localPosition = Vector3.zero;
        monDirector.nodeDamage.transform.localRotation = Quaternion.identity;

        monDirector.monDamageControl.useBaseCollider = preSetup.useBaseCollider;
        // Each index i gets a hit type and an empty list of attacker pairs.
        // MonDamageControl.TrEnter indexes both dictionaries directly, so an index added nowhere
        // here would throw KeyNotFoundException.
        for (int i = 0; i < preSetup.ExtendType.Count; i++) {
            monDirector.monDamageControl.IndexHpType.Add(i, preSetup.ExtendType[i]);
            monDirector.monDamageControl.IndexHpTrStay.Add(i, new List<string>());
        }
        monDirector.monDamageControl.ExtendNode = preSetup.ExtendNode;
        for (int i = 0; i < monDirector.monDamageControl.ExtendNode.Length; i++) { monDirector.monDamageControl.ExtendNode[i].monDirector = monDirector; }
        //-----------------------------------------------------------------------------Mon_武器編號相關

        for (int i = 0; i < preSetup.atkAnimationName.Length; i++) {
            monDirector.monAnimation.atkAnimationChainTriggerTime.Add(preSetup.atkAnimationName[i], preSetup.atkAnimationChainTriggerTime[i]);
            monDirector.monAnimation.actEfxTriggerTime.Add(preSetup.atkAnimationName[i], preSetup.atkAnimationBulletTriggerTime[i]);
            monDirector.monAnimation.atkAnimationPreAtkTriggerTime.Add(preSetup.atkAnimationName[i], preSetup.atkAnimationPreAtkTriggerTime[i]);
        }

        // Maps names to IDs offset by 1000 and back. The third name (i = 2) becomes 1002, and the
        // reverse table turns 1002 back into that name.
        for (int i = 0; i < preSetup.AnimationName.Length; i++) {
            monDirector.monAnimation.atkAnimationString2Int.Add(preSetup.AnimationName[i], i + 1000);
            monDirector.monAnimation.atkAnimationInt2String.Add(i + 1000, preSetup.AnimationName[i]);
        }
        // Uses the prefab's bone array directly, so a bone's hash value is its array position.
        createBoneList(preSetup.allBone);
        monDirector.monEffect.VanishType = preSetup.VanishType;
        monDirector.monEffect.Element = preSetup.element;
        monDirector.monEffect.size = preSetup.Size;
        // The effect prefab paths end in the prefab's Size value, so each size loads its own crush
        // and raise effects.
        monDirector.monEffect.CrushEffectSys = Resources.Load<SkillSystem>("Efx/Move/Prefabs/sysEfx_MoveGroundImpactEfx_" + preSetup.Size);
        monDirector.monEffect.RaiseEffectSys = Resources.Load<SkillSystem>("Efx/Move/Prefabs/sysEfx_MoveRaise_" + preSetup.Size);
        monDirector.SoundHitType = preSetup.SoundHitType;
        GameObject objCore = null;
        // A core is built only when both the attach node and the core prefab are set. haveCore
        // records this for the core material step further down.
        if (preSetup.AttachCoreNode != null && preSetup.objCore != null) {
            haveCore = true;
            objCore = Instantiate(preSetup.objCore, preSetup.AttachCoreNode.position, Quaternion.identity) as GameObject;
            // The core starts inert: no gravity, collider off, parented to the node with zero
            // local position and rotation.
            objCore.GetComponent<Rigidbody>().useGravity = false;
            objCore.GetComponent<Collider>().enabled = false;
            objCore.GetComponent<Collider>().material = defaultPhyMat;
            objCore.transform.parent = preSetup.AttachCoreNode;
            objCore.transform.localRotation = Quaternion.identity;
            monDirector._coreParent = preSetup.AttachCoreNode;
            objCore.transform.localPosition = Vector3.zero;
            monDirector.AttachCoreNode = objCore;
        }
        if (preSetup.itemDropNode != null) {
            monDirector.DropItemNode = preSetup.itemDropNode;
        }

        monEffect.efxCoreBreake = preSetup.efxCoreBreake;

        monDirector.sfxAttackHits = preSetup.sfxAtkHit;

        createObstructTrigger();
        monDirector.monDamageControl.useBaseColliderCastDamage = preSetup.useBaseColliderCastDamage;
        if (preSetup.Renderer != null) { monRenderer = preSetup.Renderer; }
        else { monRenderer = new SkinnedMeshRenderer();}
        // The director's uniqueId is taken modulo 10 and multiplied by pi for _OffsetTime. For
        // example, uniqueId 23 gives 3 and an offset of about 9.42.
        Material monMat = ClientManager.getMonMaterial(monDirector.MonId);
        if (monMat != null) {
            // Cloned so changes to this monster's material do not touch the shared source
            // material.
            monMaterial = new Material(monMat);
            monMaterialStyle = monMaterial.HasProperty("_LiqAlpha") ? 1 : 0;
            monMaterial.SetFloat("_OffsetTime", ((monDirector.uniqueId % 10) * Mathf.PI));
            monMaterial.shader = monDirector.monCustom.monMaterialStyle == 0 ? GameManager.shaMonster_AlphaTest : GameManager.shaMonster_Soliqua_AlphaTest;
            if (monRenderer != null) { monRenderer.material = monMaterial; }
        }
        else {
            DebugX.LogWarning("no material");
        }
        // The core material is cloned only when a core object exists, and it starts with _Alpha at
        // 0.
        if (preSetup.coreMaterial) {
            if (haveCore) {
                monCoreMaterial = new Material(preSetup.coreMaterial);
                monDirector.AttachCoreNode.GetComponent<Renderer>().material = monCoreMaterial;
                monCoreMaterial.SetFloat("_Alpha", 0);
            }else { DebugX.LogWarning("have core material but no CoreObj"); }
        }else{ DebugX.LogWarning("no core material"); }
        //********************************************
        //額外傷害管理物件
        //********************************************
        Dictionary<int, List<MonDamageExtendControl>> dicMon = new Dictionary<int, List<MonDamageExtendControl>>();
        for (int i = 0; i < monDirector.monDamageControl.ExtendNode.Length; i++) {
            // Extend nodes take the director's tag and layer. Each then gets an obstruct trigger,
            // but only if its HaveObst is set.
            monDirector.monDamageControl.ExtendNode[i].gameObject.tag = monDirector.gameObject.tag;
            monDirector.monDamageControl.ExtendNode[i].gameObject.layer = monDirector.gameObject.layer;
            createObstructTriggerExtend(monDirector.monDamageControl.ExtendNode[i].GetComponent(typeof(CapsuleCollider)) as CapsuleCollider, monDirector.monDamageControl.ExtendNode[i]);

            if (dicMon.ContainsKey(monDirector.monDamageControl.ExtendNode[i].HpIndex)) {
                dicMon[monDirector.monDamageControl.ExtendNode[i].HpIndex].Add(monDirector.monDamageControl.ExtendNode[i]);
            }
            else {
                dicMon.Add(monDirector.monDamageControl.ExtendNode[i].HpIndex, new List<MonDamageExtendControl>());
                dicMon[monDirector.monDamageControl.ExtendNode[i].HpIndex].Add(monDirector.monDamageControl.ExtendNode[i]);
            }
        }
        foreach (KeyValuePair<int, List<MonDamageExtendControl>> kvp in dicMon) { monDirector.monDamageControl.IndexHp2MonExtend.Add(kvp.Key, kvp.Value); }
        monDirector.monDamageControl.ArmorBreakForce = preSetup.ArmorBreakForce;

        // Each weapon's MeshRenderer is found on its WeaponItem and starts disabled when
        // defultHide is set.
        monDirector.monsterWeapon = new PreSetupMonster.MonWeapon[preSetup.WeaponNode.Length];
        for (int i = 0; i < preSetup.WeaponNode.Length; i++) {
            monDirector.monsterWeapon[i] = preSetup.WeaponNode[i];
            monDirector.monsterWeapon[i].MeshRender = monDirector.monsterWeapon[i].WeaponItem.GetComponent<MeshRenderer>();
            monDirector.monsterWeapon[i].MeshRender.enabled = !monDirector.monsterWeapon[i].defultHide;
        }

        // Computed before the MonId is added to the list, so both event blocks below see the same
        // answer.
        bool firstOfMonId = !CsAnimEventList.Contains(monDirector.MonId);
        if (firstOfMonId) {
            foreach (PreSetupMonster.AnimetionEventCustom wto in preSetup.customEvent) {
                AnimationEvent animEv = new AnimationEvent();
                animEv.functionName = wto.function;
                animEv.time = wto.time;
                animEv.messageOptions = SendMessageOptions.DontRequireReceiver;
                animEv.floatParameter = wto.param;
                // For static monsters, Atk, ActSkill and ActHurtGround clips come as _L and _R
                // variants, and both get the same event. Other names are added only if the state
                // exists.
                if (monDirector.monStats.StaticMonster) {
                    if (wto.animetion.StartsWith("Atk") || wto.animetion.StartsWith("ActSkill") || wto.animetion.StartsWith("ActHurtGround")) {
                        monA.myAnimation[wto.animetion + "_L"].clip.AddEvent(animEv);
                        monA.myAnimation[wto.animetion + "_R"].clip.AddEvent(animEv);
                    }
                    else if (monA.myAnimation[wto.animetion] != null) {
                        monA.myAnimation[wto.animetion].clip.AddEvent(animEv);
                    }
                }
                else {
                    if (monA.myAnimation[wto.animetion] != null) { monA.myAnimation[wto.animetion].clip.AddEvent(animEv); }
                }
                               
            }
            CsAnimEventList.Add(monDirector.MonId);            
        }
        // Fires actFallLoop at the last frame of each fall clip. Like the custom events, this
        // runs only for the first instance of a MonId, since the clips are shared.
        if (monDirector.haveFallLoop && firstOfMonId) {
            // One AnimationEvent object is reused. Its time is set to each clip's length just
            // before AddEvent, so each clip fires at its own end.
            AnimationEvent animEv = new AnimationEvent();
            animEv.functionName = "actFallLoop";
            animEv.messageOptions = SendMessageOptions.DontRequireReceiver;
            if (monA.myAnimation["ActFallForward"] != null) {
                animEv.time = monA.myAnimation["ActFallForward"].length;
                monA.myAnimation["ActFallForward"].clip.AddEvent(animEv);
            }
            if (monA.myAnimation["ActFallBack"] != null) {
                animEv.time = monA.myAnimation["ActFallBack"].length;
                monA.myAnimation["ActFallBack"].clip.AddEvent(animEv);
            }
        }

        // Static monsters that face the center turn the animation object -90 degrees around Y.
        // Every other monster keeps an identity rotation on the model.
        if (monDirector.monStats.StaticMonster && monDirector.monStats.StaticMonsterFaceToCenter) {
            monDirector.monAnimation.transform.localRotation = Quaternion.Euler(Vector3.up * -90);
        }
        else {
            monObj.transform.localRotation = Quaternion.identity;
        }
        // Moves the model from the temporary spawn point to this object's origin.
        monObj.transform.localPosition = Vector3.zero;
        // With a start clip, the coroutine idles the monster when the clip ends. Otherwise the
        // monster idles at once and its AI waits 0.5 seconds.
        if (preSetup.haveStartAnim) {
            StartCoroutine(PlayStartAnim("ActStartAnim"));
        }
        else {
            monDirector.monAnimation.actIdle();
            monDirector.setAIWaitTime(0.5f, 5);
        }

        // Depends on the bone hash built by createBoneList above.
        if (preSetup.haveLabelNode) {
            monDirector.LabelNode = monDirector.getUnitBone("B_Label");

        }


        // Reading renderer.material gives each renderer its own material instance. Skinned
        // renderers are left out of both lists.
        foreach (Renderer renderer in base.gameObject.GetComponentsInChildren<Renderer>()) {
            if (!renderer.GetComponent<SkinnedMeshRenderer>()) {
                if (renderer.GetComponent<ParticleSystem>()) {
                    monOverAllMaterial_Pr.Add(renderer.material);
                    monOverAllRenderer_Pr.Add(renderer);
                }
                else {
                    monOverAllMaterial_noPr.Add(renderer.material);
                    monOverAllRenderer_noPr.Add(renderer);
                }
            }
        }
        monDirector.setOverAllMonsterLayer();



        monEffect.StartCoroutine(monEffect.efxSkipFadeIn());

        monEffect.DeadReplaceObj = preSetup.deadReplace;
        monEffect.overrideDeadEfx = preSetup.overrideDeadEfx;
        monDirector.raiseSetup();

        // Patrol keeps the defaults. Runaway turns off every obstruct trigger created above.
        // Ambush plays the ambush pose and picks its attack data.
        switch (DataBase.AccessData<DataBaseMonster>(monDirector.MonId).Behav_Base.aiStates) {
            case Monster.AIStartStates.Patrol:
                break;
            case Monster.AIStartStates.Runaway:
                monDirector.monAI.State = MonAI.States.Runaway;
                monDirector.monAI.StatePrev = MonAI.States.Runaway;
                monDirector.obstructNode.ForEach(node => {
                    node.GetComponent<UnitObstruct>().enable = false;
                    node.GetComponent<Rigidbody>().detectCollisions = false;
                });
                break;
            case Monster.AIStartStates.Ambush:
                monDirector.monAI.State = MonAI.States.Ambush;
                monDirector.monAI.StatePrev = MonAI.States.Ambush;
                monDirector.monAnimation.actAmbush();
                // The first attack entry visited becomes the fallback. Any entry whose animation
                // is "AmbushAtk" replaces it, and if there are several, the last one visited wins.
                ExMethode.ForEach_(monDirector.monStats.MonAtk, data => {
                    if (monDirector.monAI.AmbushAtkData == null) { monDirector.monAI.AmbushAtkData = data.Value; }
                    if(data.Value.animation == "AmbushAtk") { monDirector.monAI.AmbushAtkData = data.Value; }
                });
                break;
            default:
                break;
        }
        // Animation keeps running when the monster is off screen. isReady is set only after every
        // step above is done, and then the prefab's setup data is cleared.
        monDirector.monAnimation.myAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
        monDirector.isReady = true;
        preSetup.Clear();
    }
    /// <summary>
    /// Plays the clip alone and holds the AI for the clip's length. After that time it clears
    /// isPlayStartAnim and returns to idle; a 2.5 s clip keeps the flag true for 2.5 s.
    /// </summary>
    public IEnumerator PlayStartAnim(string anim) {
        isPlayStartAnim = true;
        monDirector.monAnimation.myAnimation.Play(anim, PlayMode.StopAll);
        monDirector.monAnimation.currentClip= anim;

        monDirector.setAIWaitTime(monDirector.monAnimation.myAnimation[anim].length, 10);
        yield return new WaitForSeconds(monDirector.monAnimation.myAnimation[anim].length);
        isPlayStartAnim = false;

        monDirector.monAnimation.actIdle();
    }

    /// <summary>
    /// Runs only when useBaseCollider is set. It builds a kinematic trigger capsule slightly taller
    /// and thinner than the controller: height 2 and radius 0.5 give a trigger of height 2.5,
    /// radius 0.49 and center y 1.
    /// </summary>
    void createObstructTrigger() {
        if (monDirector.monDamageControl.useBaseCollider) {
            GameObject objObstruct = new GameObject("Obstruct");
            objObstruct.tag = "Obstruct";
            objObstruct.layer = LayerMask.NameToLayer("ObstructMonster");
            CapsuleCollider capObstruct = objObstruct.AddComponent(typeof(CapsuleCollider)) as CapsuleCollider;
            capObstruct.isTrigger = true;
            capObstruct.height = monControl.height + 0.5f;
            capObstruct.radius = monControl.radius - 0.01f;
            capObstruct.center = new Vector3(0, monControl.height * 0.5f, 0);
            Rigidbody rigObstruct = objObstruct.AddComponent(typeof(Rigidbody)) as Rigidbody;
            rigObstruct.useGravity = false;
            rigObstruct.isKinematic = true;
            UnitObstruct obstruct = objObstruct.AddComponent(typeof(UnitObstruct)) as UnitObstruct;
            obstruct.unitType = UnitDirector.types.Monster;
            obstruct.monster = monDirector;
            objObstruct.transform.parent = this.transform;
            objObstruct.transform.localPosition = Vector3.zero;
            objObstruct.transform.localRotation = Quaternion.identity;
            monDirector.obstructNode.Add(objObstruct);
            // Static monsters that face the center obstruct only during attacks, other monsters
            // also obstruct while moving, and neither obstructs on jump.
            if (monDirector.monStats.StaticMonster && monDirector.monStats.StaticMonsterFaceToCenter) {
                obstruct.obstOnMove = false;
                obstruct.obstOnAtk = true;
                obstruct.obstOnJump = false;
            }
            else {
                obstruct.obstOnMove = true;
                obstruct.obstOnAtk = true;
                obstruct.obstOnJump = false;
            }
        }
    }
    /// <summary>
    /// Static, so it works from ExtendData's own director. ExtendCollider must be non-null whenever
    /// HaveObst is set. The trigger copies the collider's shape minus 0.01 in height and radius,
    /// follows it as a child, and is stored in ExtendData.ObstNode.
    /// </summary>
    public static void createObstructTriggerExtend(CapsuleCollider ExtendCollider, MonDamageExtendControl ExtendData) {
        if (ExtendData.HaveObst) {
            GameObject objObstruct = new GameObject("Obstruct_Ext");
            objObstruct.tag = "Obstruct";
            objObstruct.layer = LayerMask.NameToLayer("ObstructMonster");
            CapsuleCollider capObstruct = objObstruct.AddComponent(typeof(CapsuleCollider)) as CapsuleCollider;
            capObstruct.isTrigger = true;
            capObstruct.center = ExtendCollider.center;
            capObstruct.height = ExtendCollider.height - 0.01f;
            capObstruct.radius = ExtendCollider.radius - 0.01f;
            capObstruct.direction = ExtendCollider.direction;
            Rigidbody rigObstruct = objObstruct.AddComponent(typeof(Rigidbody)) as Rigidbody;
            rigObstruct.useGravity = false;
            rigObstruct.isKinematic = true;
            UnitObstruct obstruct = objObstruct.AddComponent(typeof(UnitObstruct)) as UnitObstruct;
            obstruct.unitType = UnitDirector.types.Monster;
            obstruct.monster = ExtendData.monDirector;
            obstruct.obstOnAtk = ExtendData.HaveObstOnAtk;
            obstruct.obstOnMove = ExtendData.HaveObstOnMove;
            obstruct.obstOnJump = ExtendData.HaveObstOnJump;
            objObstruct.transform.parent = ExtendCollider.transform;
            objObstruct.transform.localPosition = Vector3.zero;
            objObstruct.transform.localRotation = Quaternion.identity;
            ExtendData.monDirector.obstructNode.Add(objObstruct);
            ExtendData.ObstNode = obstruct;
        }
    }
    /// <summary>
    /// Collects child transforms named with the "B_" prefix or tagged ExtraBone, in
    /// GetComponentsInChildren order, and numbers them from 0. A repeated bone name makes
    /// Dictionary.Add throw.
    /// </summary>
    void createBoneList() {
        Transform[] unitTrans = transform.GetComponentsInChildren<Transform>();
        List<Transform> listBones = new List<Transform>();
        Dictionary<string, int> listBonesKeys = new Dictionary<string, int>();
        int index = 0;
        for (int i = 0; i < unitTrans.Length; i++) {
            if (unitTrans[i].name.StartsWith("B_")) {
                listBones.Add(unitTrans[i]);
                listBonesKeys.Add(unitTrans[i].name, index);
                index++;
            }else if(unitTrans[i].CompareTag("ExtraBone")){
                listBones.Add(unitTrans[i]);
                listBonesKeys.Add(unitTrans[i].name, index);
                index++;
            }
        }
        monDirector.unitBones = listBones.ToArray();
        monDirector.unitBonesHash = listBonesKeys;
    }
    /// <summary>
    /// Takes the array as given. A bone's hash value is its index, and repeated names throw.
    /// </summary>
    void createBoneList(Transform[] allBone) {
        monDirector.unitBones = allBone;
        Dictionary<string, int> listBonesKeys = new Dictionary<string, int>();
        for (int i = 0; i < allBone.Length; i++) {
            listBonesKeys.Add(allBone[i].name, i);
        }
        monDirector.unitBonesHash = listBonesKeys;
    }
    #endregion



}
