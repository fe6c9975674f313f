/*
 * Holds a cutscene actor's state for Cutscene. Setting isActive or currentAnimation stores the
 * value and sends a message: TimelineActorChange goes to the actor's own object and
 * actorPlayAnimation goes to the Animation's object. Other components can react to these messages,
 * but no receiver is required. Cutscene sets isActive when preloading and ending, and
 * currentAnimation when an animation track fires.
 */
using UnityEngine;

public class TimelineActorControl : MonoBehaviour
{

    public bool isActive_ = false;
    public bool isActive
    {
        get
        {
            return isActive_;
        }
        set
        {
            isActive_ = value;
            this.gameObject.SendMessage("TimelineActorChange", value, SendMessageOptions.DontRequireReceiver);
        }
    }

    public Animation actorAnimation;

    public string currentAnimation_ = string.Empty;
    public string currentAnimation
    {
        get
        {
            return currentAnimation_;
        }
        set
        {
            currentAnimation_ = value;
            actorAnimation.gameObject.SendMessage("actorPlayAnimation", value, SendMessageOptions.DontRequireReceiver);
        }
    }

    // Camera Effect Controls
    public void setRadialBlurCenter() { setRadialBlurCenter("n/a"); }
    public void setRadialBlurCenter(string data)
    {
        Transform setCenter;

        if (data.StartsWith("Bone"))
        {
            if (transform.GetComponent<UnitDirector>())
            {
                UnitDirector tryUD = transform.GetComponent<UnitDirector>();
                string boneName = data.Split('@')[1];
                setCenter = tryUD.unitBones[tryUD.unitBonesHash[boneName]];
            }
            else
            {
                return;
            }
        }
        else
        {
            setCenter = this.transform;
        }
    }

    // Monster Timeline Controls
    public void setAlignToOrigin()
    {
        // Snaps the animated transform to the stage pose of Cutscene.main, so a cutscene must
        // already have been created. resetAlignToOrigin returns the transform to its parent's
        // origin.
        this.actorAnimation.transform.position = Cutscene.main.transform.position;
        this.actorAnimation.transform.rotation = Cutscene.main.transform.rotation;
    }

    public void resetAlignToOrigin()
    {
        this.actorAnimation.transform.localPosition = Vector3.zero;
        this.actorAnimation.transform.localRotation = Quaternion.identity;
    }

}
