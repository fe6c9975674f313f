/*
 * Tracks which attacker is currently inside each extension hit area of a monster. IndexHpTrStay
 * holds, per hit index, strings made of the attacker's instance ID, '#', and the receiving
 * transform's ID. TrEnter adds a pair, TrExit removes one, and TrCheck looks one up. For
 * Lasser-type indices, a coroutine also drops the pair once the attacker's Rigidbody stops
 * detecting collisions or is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/Unit/Monster/DamageControl")]
public class MonDamageControl : MonoBehaviour {
    //碰撞體控制
    public MonDamageExtendControl[] ExtendNode;
    public MonDirector mondirector;
    public float ArmorBreakForce;
    public bool useBaseCollider = true;
    public bool useBaseColliderCastDamage = true;

    public Dictionary<int, List<MonDamageExtendControl>> IndexHp2MonExtend = new Dictionary<int,List<MonDamageExtendControl>>();
    public Dictionary<int, MonDamageExtendControl.ExtendType> IndexHpType = new Dictionary<int, MonDamageExtendControl.ExtendType>();
    public Dictionary<int, List<string>> IndexHpTrStay= new Dictionary<int, List<string>>();
    
    void Awake() {
        mondirector = transform.GetComponent<MonDirector>();
    }
    void Update() {
    }
    public void ChangeLayer() {
        foreach (MonDamageExtendControl node in ExtendNode) {
            node.gameObject.layer = mondirector.gameObject.layer;
            node.gameObject.tag = mondirector.gameObject.tag;
        }
    }
    public void TrEnter(int index,Transform AtkTr, Transform recAtkTr) {
        // Nothing prevents duplicates, so a repeated enter stores a second copy, and each exit
        // removes only one.
        IndexHpTrStay[index].Add(AtkTr.GetInstanceID() + "#" + recAtkTr.GetInstanceID());
        if (IndexHpType[index] == MonDamageExtendControl.ExtendType.Lasser) {
            StartCoroutine(checkTrExitByDisable(index, AtkTr, recAtkTr));
        }
    }
    public IEnumerator checkTrExitByDisable(int index, Transform AtkTr, Transform recAtkTr) {
        Rigidbody rigid = AtkTr.GetComponent<Rigidbody>();
        if (rigid != null) {
            // Polls once per physics step while the pair is still present.
            while (TrCheck(index, AtkTr, recAtkTr) && rigid != null && rigid.detectCollisions) { yield return new WaitForFixedUpdate(); }
            if (TrCheck(index, AtkTr, recAtkTr)){
                IndexHpTrStay[index].Remove(AtkTr.GetInstanceID() + "#" + recAtkTr.GetInstanceID());
            }
        }
    }
    public void TrExit(int index, Transform AtkTr, Transform recAtkTr) {
        IndexHpTrStay[index].Remove(AtkTr.GetInstanceID() + "#" + recAtkTr.GetInstanceID());
    }
    public bool TrCheck(int index, Transform AtkTr, Transform recAtkTr) {
        return IndexHpTrStay[index].Contains(AtkTr.GetInstanceID() + "#" + recAtkTr.GetInstanceID());
    }
    /// <summary>
    /// Compares only the attacker half of each key. An attacker with ID 1234 matches "1234#-5678"
    /// whatever the receiver is.
    /// </summary>
    public bool TrCheck(int index, Transform AtkTr) {
        bool flag = false;
        IndexHpTrStay[index].ForEach(s => 
        { 
            if (s.Split('#')[0] == AtkTr.GetInstanceID().ToString()) { flag = true; } 
        });
        return flag;
    }
}
