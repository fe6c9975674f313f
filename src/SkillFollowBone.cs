/*
 * Each physics step, copies the position and rotation of a named owner bone onto this object,
 * resolving that bone once the Root skill's SkillInfo provides an owner director.
 */
using UnityEngine;

public class SkillFollowBone : MonoBehaviour
{
    public SkillControl Root;

    public string BoneName;

    private Transform Bone;

    private int boneID = -1;

    private void FixedUpdate()
    {
        if (boneID == -1 && Root.tempInfo != null && Root.tempInfo.OwnerDirector != null)
        {
            boneID = Root.tempInfo.OwnerDirector.unitBonesHash[BoneName];
            Bone = Root.tempInfo.OwnerDirector.unitBones[boneID].transform;
        }
        if (Bone != null)
        {
            base.transform.position = Bone.transform.position;
            base.transform.rotation = Bone.transform.rotation;
        }
    }
}
