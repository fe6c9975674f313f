using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 怪兽元件，通过属性提供显示伤害的位置。
/// </summary>
[AddComponentMenu("BlastBreaker/Unit/Monster/DamageExtend")]
public class MonDamageExtendControl : MonoBehaviour
{

    public MonDirector monDirector;

    /// <summary>
    /// The type of the extend.
    /// </summary>
    public enum ExtendType
    {
        /// <summary>
        ///  Hit once，So can Strip.
        /// </summary>
        SingleHit, // Hit once
        /// <summary>
        /// Hit more than once ,So can't Strip.
        /// </summary>
        MultiHit,
        Lasser
    }

    /// <summary>
    /// 显示伤害的Transform
    /// </summary>
    [System.Serializable]
    public class DisplayDamage
    {
        /// <summary>
        /// 显示伤害的Transform
        /// </summary>
        public Transform ShowPoint;
        /// <summary>
        /// 显示伤害的区域范围
        /// </summary>
        public float Radius = -0.1f;
        private Vector3 ran;

        /// <summary>
        /// Gets the damage point.
        /// </summary>
        /// <returns>The damage point.</returns>
        public Vector3 getDamagePoint(MonDirector mondir)
        {
            ran = Random.insideUnitSphere;

            // When ShowPoint is the animation root, the spot is drawn inside the monster's own
            // collision sphere instead of around ShowPoint.
            if (mondir.monAnimation.transform == ShowPoint)
                return mondir.transform.TransformPoint(mondir.unitControl.center) + ran * mondir.unitControl.radius;
            else
                return ShowPoint.position + ran * Radius;
        }


        /// <summary>
        /// Gets the damage point.
        /// </summary>
        /// <returns>The damage point.</returns>
        public Vector3 getDamagePoint(MonDamageExtendControl monExt)
        {
            ran = Random.insideUnitSphere;

            // When ShowPoint is this node, localCenter and CollinderRadius are used, so
            // setCenterRadius must have run after the collider changed.
            if (monExt.transform == ShowPoint)
                return monExt.transform.TransformPoint(monExt.localCenter) + ran * monExt.CollinderRadius;
            else
                return ShowPoint.position + ran * Radius;
        }

    }

    /// <summary>
    /// 值等于本元件MonDamageExtend.HpIndex_
    /// </summary>
    public int HpIndex_;
  
    /// <summary>
    /// The index.
    /// </summary>
    [HideInInspector]
    public int Index = -1;

    /// <summary>
    /// 是否在破坏后关闭其他笵围的受击启用
    /// </summary>
    public bool EnableOtherColliderAfterBreak;

    /// <summary>
    /// 是否在破坏后启用主体范围的受击
    /// </summary>
    public bool EnableMainColliderAfterBreak;

    /// <summary>
    /// 是否在破坏后启用的其他元件
    /// </summary>
    public MonDamageExtendControl[] EnableOther;

    /// <summary>
    /// 破坏后的HpIndex。
    /// </summary>
    public int hpIndexAfter = -1;

    /// <summary>
    /// 是否启用受击。
    /// </summary>
    public bool CanRecDamage;

    /// <summary>
    /// Gets or sets the index of the hp.
    /// </summary>
    /// <value>The index of the hp.</value>
    public int HpIndex
    {
        get
        {
            return HpIndex_;
        }
        set
        {
            // Setting the same value does nothing. Going negative stops hit reception and clears
            // the stay list of the group being left, before HpIndex_ is overwritten.
            if (value != HpIndex_)
            {
                if (value < 0)
                {
                    CurrentRecDamage = false;
                    monDirector.monDamageControl.IndexHpTrStay[HpIndex_] = new List<string>();
                }

                HpIndex_ = value;
            }

        }
    }

    /// <summary>
    /// 是否处于受击状态
    /// </summary>
    public bool CurrentRecDamage;

    /// <summary>
    /// The show point.
    /// </summary>
    public DisplayDamage DisplayDamagePoint = new DisplayDamage();

    /// <summary>
    /// 阻挡结点。
    /// </summary>
    public UnitObstruct ObstNode;
    /// <summary>
    /// 是否存在阻挡结点。
    /// </summary>
    public bool HaveObst;

    /// <summary>
    /// 是否存在跳跃阻挡结点。
    /// </summary>
    public bool HaveObstOnJump;

    /// <summary>
    /// 是否存在移动阻挡结点。
    /// </summary>
    public bool HaveObstOnMove = true;

    /// <summary>
    /// 是否存在攻击阻挡结点。
    /// </summary>
    public bool HaveObstOnAtk = true;

    /// <summary>
    /// The is break.
    /// </summary>
    private bool isBreak = false;

    /// <summary>
    /// 防火板的类型是否可破坏。
    /// </summary>
    public bool canBeBreake = true;

    /// <summary>
    /// The armor node.
    /// </summary>
    public GameObject[] ArmorNode;

    /// <summary>
    /// The armor remain.
    /// </summary>
    public GameObject[] ArmorRemain;

    /// <summary>
    /// The armor remain mesh.
    /// </summary>
    public Mesh[] ArmorRemainMesh;

    /// <summary>
    /// The armor break.
    /// </summary>
    public GameObject[] ArmorBreak;

    /// <summary>
    /// The center of the collider.
    /// </summary>
    public Vector3 localCenter;

    /// <summary>
    /// The radius of the collider.
    /// </summary>
    public float CollinderRadius;

    /// <summary>
    /// The phys mat.防火板破坏的物理材质。
    /// </summary>
    public PhysicMaterial physMat;

    /// <summary>
    /// The current armor.
    /// </summary>
    public GameObject[] currentArmor;

    /// <summary>
    /// The last atk node.
    /// </summary>
    private Transform lastAtkNode;

    /// <summary>
    /// The esf.
    /// </summary>
    private EffectShaderFloat esf;

    /// <summary>
    /// The ess.
    /// </summary>
    EffectSwapShader ess;

    // Use this for initialization
    private void Start()
    {
        // Starts as the same array as ArmorNode, so LateUpdate pins every armour piece until
        // Stript empties it.
        currentArmor = ArmorNode;

        for (int i = 0; i < ArmorNode.Length; i++)
        {
            // Gravity is off so the attached armour does not sag; LateUpdate resets its local pose
            // each frame anyway.
            ArmorNode[i].GetComponent<Rigidbody>().useGravity = false;
            ess = ArmorNode[i].AddComponent<EffectSwapShader>();
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void LateUpdate()
    {
        if (!monDirector.isDead)
        {
            // Runs after animation each frame, snapping armour back onto its parent so physics
            // cannot drift it while the monster lives.
            for (int i = 0; i < currentArmor.Length; i++)
            {
                currentArmor[i].transform.localPosition = Vector3.zero;
                currentArmor[i].transform.localRotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// 设置ObstNode状态
    /// </summary>
    /// <param name="obst"></param>
    public void setObst(bool obst)
    {
        // Only acts on a change; the first enable with no ObstNode builds one from this object's
        // CapsuleCollider.
        if (obst != HaveObst)
        {
            HaveObst = obst;

            if (ObstNode != null)
                ObstNode.GetComponent<CapsuleCollider>().enabled = obst;
            else if (obst)
                MonCustom.createObstructTriggerExtend(GetComponent<CapsuleCollider>(), this);
        }
    }

    /// <summary>
    /// 受击延伸元件。
    /// 
    /// 并影射monDIr元件的recReaction_Unit方法以提供受击返馈
    /// 
    /// </summary>
    /// <param name="reactInfo">React info.</param>
    public void recReaction_Unit(Action.ReactionInfo reactInfo)
    {
        if (CanRecDamage && CurrentRecDamage)
        {
            // The reaction is reported against the monster root, not this extend node, so
            // receivers treat every part as the same unit.
            reactInfo.reactorNode = monDirector.transform; // not extend node
            // Encodes part and hp group in one int: Index 3 with HpIndex 2 gives 2003; a negative
            // HpIndex leaves just Index.
            reactInfo.damageOnPartIndex = Index + (HpIndex >= 0 ? HpIndex * 1000 :0); 

            // HpIndex indexes IndexHpType directly, so this path assumes HpIndex is not negative
            // while CurrentRecDamage is true.
            reactInfo.extType = monDirector.monDamageControl.IndexHpType[HpIndex];
            reactInfo.damageOnPartInstanceID = GetComponent<Collider>().gameObject.GetInstanceID();

            // Multi-hit parts forward a hit only when the weapon is not already recorded as
            // staying on this hp group, so one swing that touches several nodes of the same group
            // counts once.
            if (monDirector.monDamageControl.IndexHpType[HpIndex] == MonDamageExtendControl.ExtendType.MultiHit)
            {
                // Character and monster weapons clear only their entry for this node through
                // TrExit; other attackers, such as bullets, have every entry whose id before '#'
                // matches their instance id removed.
                if (reactInfo.attackerWeaponNode.GetComponent<ChaWeaponControl>() || reactInfo.attackerWeaponNode.GetComponent<MonWeaponControl>())
                {
                    if (monDirector.monDamageControl.TrCheck(HpIndex, reactInfo.attackerWeaponNode, this.transform))
                        monDirector.monDamageControl.TrExit(HpIndex, reactInfo.attackerWeaponNode, this.transform);

                    // Checked without a node, so any other node of the same hp group still holding
                    // this weapon suppresses the forwarded hit.
                    if (monDirector.monDamageControl.TrCheck(HpIndex, reactInfo.attackerWeaponNode) == false)
                        monDirector.SendMessage("recReaction_Unit", reactInfo, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    if (monDirector.monDamageControl.TrCheck(HpIndex, reactInfo.attackerWeaponNode, this.transform))
                        monDirector.monDamageControl.IndexHpTrStay[HpIndex] .RemoveAll ((s) =>
                        {
                            return s.Split('#')[0] == reactInfo.attackerWeaponNode.GetInstanceID().ToString();
                        });

                    if (monDirector.monDamageControl.TrCheck(HpIndex, reactInfo.attackerWeaponNode) == false)
                        monDirector.SendMessage("recReaction_Unit", reactInfo, SendMessageOptions.DontRequireReceiver);
                }

            }
            else // only hit once
            {
                monDirector.SendMessage("recReaction_Unit", reactInfo, SendMessageOptions.DontRequireReceiver);
            }

            lastAtkNode = reactInfo.attackerWeaponNode;
            // Registered after forwarding, so the check above sees only earlier contacts;
            // OnTriggerExit removes the entry again.
            monDirector.monDamageControl.TrEnter(HpIndex, lastAtkNode, this.transform);
        }
    }

    /// <summary>
    /// Strip防火板。
    /// </summary>
    /// <param name="Dir">Dir.</param>
    public void Stript(Vector3 Dir)
    {
        // isBreak makes stripping happen at most once per instance.
        if (!isBreak && canBeBreake)
        {
            // Remain meshes take priority over remain objects; both are read by the same index as
            // ArmorNode, so each needs at least ArmorNode.Length entries.
            if (ArmorRemainMesh.Length > 0)
            {
                for (int i = 0; i < ArmorNode.Length; i++)
                {
                    ArmorNode[i].GetComponent<MeshFilter>().mesh = ArmorRemainMesh[i];
                    ess = ArmorNode[i].AddComponent<EffectSwapShader>();
                }
            }
            else if (ArmorRemain.Length > 0)
            {
                for (int i = 0; i < ArmorNode.Length; i++)
                {
                    ArmorNode[i].GetComponent<MeshFilter>().mesh = ArmorRemain[i].GetComponent<MeshFilter>().mesh;
                    ess = ArmorNode[i].AddComponent<EffectSwapShader>();

                }
            }
            else if (ArmorRemain.Length == 0 && ArmorRemainMesh.Length == 0)
            {
                // With no remain data the armour is destroyed outright and currentArmor emptied so
                // LateUpdate stops touching it.
                foreach (GameObject obj in ArmorNode)
                {
                    Destroy(obj);
                    currentArmor = new GameObject[0];
                }

            }

            // One fresh non-bouncy, high-friction material is shared by all broken pieces so they
            // settle instead of bouncing.
            physMat = new PhysicMaterial();
            physMat.bounciness = 0;
            physMat.bounceCombine = PhysicMaterialCombine.Multiply;
            physMat.dynamicFriction = 10;

            List<GameObject> fadeList = new List<GameObject>();
            for (int i = 0; i < ArmorBreak.Length; i++)
            {
                GameObject armor = (GameObject)GameObject.Instantiate(ArmorBreak[i], transform.position, transform.rotation);
                Collider col = armor.GetComponent<Collider>();
                Rigidbody rig = armor.GetComponent<Rigidbody>();
                rig.useGravity = true;
                col.isTrigger = false;
                // Pushed along Dir plus a random upward lift of 0.1 to 3, normalised, scaled by
                // ArmorBreakForce and a 0.9 to 1.1 jitter; the same vector is used as torque.
                Vector3 force = (Dir.normalized + Vector3.up * Random.Range(0.1f, 3)).normalized * monDirector.monDamageControl.ArmorBreakForce * Random.Range(0.9f, 1.1f);
                col.material = physMat;
                // Zero sleep threshold keeps the pieces simulated while they fly.
                rig.sleepThreshold = 0;
                rig.angularDrag = 1;
                rig.drag = 1;
                rig.AddForce(force, ForceMode.Impulse);
                rig.AddTorque(force);
                fadeList.Add(armor);
            }
            isBreak = true;
            StartCoroutine(FadeArmor(fadeList.ToArray()));
            // The hp group swap waits for end of frame so hit handling still running this frame
            // sees the old HpIndex.
            StartCoroutine(delayChangeIndex());
        }
    }


    /// <summary>
    /// 因脚本执行时间与Strip过程中有冲进,所以延长。
    /// 并叉出这里的触发点实际上是不记录Index的值。
    /// 因为实际的IndexHp2MonExtend中对这个元件的记录
    /// 是直接写在Hp的id下面。所以未为MonStats字段。
    /// </summary>
    /// <returns>The index.</returns>
    System.Collections.IEnumerator delayChangeIndex()
    {
        yield return new WaitForEndOfFrame();

        // Moves this node from its old group list to hpIndexAfter's list; a negative hpIndexAfter
        // leaves it in none and disables reception through the HpIndex setter.
        monDirector.monDamageControl.IndexHp2MonExtend[HpIndex].Remove(this);
        HpIndex = hpIndexAfter;
        if (HpIndex >= 0)
        {
            monDirector.monDamageControl.IndexHp2MonExtend[HpIndex].Add(this);
        }

        if (EnableOtherColliderAfterBreak)
        {
            for(int i=0; i< EnableOther.Length; i++)
            {
                EnableOther[i].CurrentRecDamage = true;
            }
        }
        if (EnableMainColliderAfterBreak)
        {
            monDirector.monDamageControl.useBaseColliderCastDamage = true;
        }
    }

    /// <summary>
    /// Fades the armor.
    /// </summary>
    public void FadeArmor()
    {
    }

    /// <summary>
    /// Recover this instance.
    /// </summary>
    public void Recover()
    {
    }


    /// <summary>
    /// Gets the damage random position.
    /// </summary>
    /// <returns>The damage random position.</returns>
    public Vector3 getDamageRandomPos()
    {
        return DisplayDamagePoint.getDamagePoint(this);
    }


    /// <summary>
    /// Sets the center and radius values from the collider.
    /// 
    /// This method should be called after a change has been
    /// made to the collider.
    /// 
    /// </summary>
    public void setCenterRadius()
    {
        localCenter = transform.GetComponent<CapsuleCollider>().center;
        CollinderRadius = transform.GetComponent<CapsuleCollider>().radius;
    }

    /// <summary>
    /// Fades the armor.
    /// </summary>
    /// <returns>The armor.</returns>
    /// <param name="FadeItem">Fade item.</param>
    public System.Collections.IEnumerator FadeArmor(GameObject[] FadeItem)
    {
        // Pieces stay solid for 3 seconds, then get a shader fade for 10 seconds before being
        // destroyed, 13 seconds in all.
        yield return new WaitForSeconds(3);
        foreach (GameObject fi in FadeItem)
        {
            esf = fi.AddComponent<EffectShaderFloat>();
            esf.blendSpeed = 0.5f;
            ess = fi.AddComponent<EffectSwapShader>();
            ess.shaderOpaque = Client.shaMonster_AlphaTest;
            ess.shaderTransparent = Client.shaMonster_AlphaBlend;
        }
        yield return new WaitForSeconds(10);
        foreach (GameObject fi in FadeItem)
            Destroy(fi);

    }


    /// <summary>
    /// Raises the trigger exit event.
    /// </summary>
    /// <param name="c">C.</param>
    public void OnTriggerExit(Collider c)
    {
        // Only colliders on the Damage layer end a stay; skill children are resolved to their
        // bullet so the key matches the one recorded on entry.
        if (CanRecDamage && c.gameObject.layer == LayerMask.NameToLayer("Damage"))
        {
            Transform nt;
            if (c.GetComponent<SkillChildTrigger>())
                nt = c.GetComponent<SkillChildTrigger>().SkillBulletTran;
            else
                nt = c.transform;

            // HpIndex is checked first because a broken part may have a negative index.
            if (HpIndex >= 0 && monDirector.monDamageControl.TrCheck(HpIndex, nt, this.transform))
                monDirector.monDamageControl.TrExit(HpIndex, nt, this.transform);

        }
    }

    /// <summary>
    /// The extend control view.
    /// </summary>
    [System.Serializable]
    public class ExtendCtrl_View
    {
        /// <summary>
        /// The type of the ex.
        /// </summary>
        public ExtendType exType = ExtendType.MultiHit;
        /// <summary>
        /// The ex node.
        /// </summary>
        public MonDamageExtendControl[] exNode;
        /// <summary>
        /// The index of the hp.
        /// </summary>
        public int HpIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonDamageExtendControl.ExtendCtrl_View"/> class.
        /// </summary>
        /// <param name="nExType">N ex type.</param>
        /// <param name="nExNode">N ex node.</param>
        /// <param name="nHpIndex">N hp index.</param>
        public ExtendCtrl_View(ExtendType nExType, MonDamageExtendControl[] nExNode, int nHpIndex)
        {
            exType = nExType;
            exNode = nExNode;
            HpIndex = nHpIndex;
        }
    }
}
