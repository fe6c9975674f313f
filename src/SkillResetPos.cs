/*
 * Snapshots the local position, rotation, scale and parent of this object and its descendants when
 * it wakes. It restores them each time it is enabled, so a re-enabled object starts from its
 * original layout even after children were moved or detached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SkillResetPos : MonoBehaviour {

    static Action<ResetTr> sa;

    [Serializable]
    public class ResetTr
    {
        public Transform current;
        public bool isRootTr;
        public Vector3 ResetPos;
        public Quaternion ResetQua;
        public Vector3 ResetScl;
        public Transform ResetParent;
        public bool ResetParentIsWorld;
        public ResetTr(Transform current, bool isRootTr)
        {
            this.current = current;
            this.isRootTr = isRootTr;
            this.ResetPos = current.localPosition;
            this.ResetQua = current.localRotation;
            this.ResetScl = current.localScale;
            this.ResetParent = current.parent;
            this.ResetParentIsWorld = current.parent == null;
        }

        public void Reset()
        {
            if (current != null)
            {
                // The root keeps whatever parent it has now. Only descendants are reattached,
                // which brings back children that were moved to world space.
                if (!isRootTr)
                {
                    if (this.ResetParentIsWorld)
                    {
                        current.parent = null;
                    }
                    else
                    {
                        if(this.ResetParent != null)
                            current.parent = this.ResetParent;
                    }
                }

                // Local values are written after reparenting because setting the parent keeps the
                // world pose, which would otherwise leave the local values shifted.
                current.localPosition = this.ResetPos;
                current.localRotation = this.ResetQua;
                current.localScale = this.ResetScl;
            }
            else
            {
            }
        }
    }

    public List<ResetTr> ResetNode = new List<ResetTr>();

    // Use this for initialization
    void Awake()
    {
        Transform ItisRootTr = transform;
        // This call includes this transform itself and, by default, skips inactive children, so
        // those are never snapshotted or reset.
        this.gameObject.GetComponentsInChildren<Transform>().ForEach_((childTr)=>{
            ResetNode.Add(new ResetTr(childTr, childTr == ItisRootTr ));
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        ResetNode.ForEach(r => r.Reset()); 
    }
}
