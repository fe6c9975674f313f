/*
 * Runs a chosen set of actions when it receives one selected skill event, which callers pass to
 * recEvent. Any other event is ignored. The enabled actions run in a fixed order: detach from the
 * parent, the destroy step, then the fade.
 */
using UnityEngine;

public class SkillObjExtFx : MonoBehaviour
{
    public enum Ev
    {
        onStopMove = 0,
        onDestroy = 1,
        onCastDamage = 2,
    }
    public Ev onPrcEv = Ev.onStopMove;
    public bool fxToGlobal = false;
    public bool fxDestroyThis = false;

    public bool fxOverrideFadeOut = false;
    public float fadeStartTime = 0;
    public float fadeLength = 0.5f;

    public void recEvent(Ev recEvent)
    {
        if (onPrcEv == recEvent)
        {
            if (fxToGlobal)
            {
                ToGlobal();
            }

            if (fxDestroyThis)
            {
                DestroyThisObj();
            }

            if (fxOverrideFadeOut)
            {
                FadeOut();
            }
        }
    }

    public void ToGlobal()
    {
        // Unity keeps the world position when the parent is cleared, so the effect stays where it
        // was while its former parent moves on.
        transform.parent = null;
    }

    public void DestroyThisObj()
    {
    }

    public void FadeOut()
    {
        if (this.GetComponent<SkillObjFade>())
        {
            SkillObjFade FadeCom = this.GetComponent<SkillObjFade>();
            // A duration below zero makes StartFade skip the fade-in and snap alpha and volume to
            // 1 before this fade-out starts.
            FadeCom.csFadeIn = new Vector2(-1, -1);
            FadeCom.csFadeOut = new Vector2(fadeStartTime, fadeLength);
            FadeCom.csStartFade();
        }
    }
}
