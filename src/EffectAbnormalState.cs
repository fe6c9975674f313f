/*
 * Shows a status effect that fades in and follows a reference transform in one of four placement
 * styles. Apply stores the node, places the effect on it and raises the fade target. From then on
 * FixedUpdate advances the fade, writes the alpha to each renderer's material and eases the
 * position toward the node. setEfxActive switches the ready flag, the fade pair and the GameObject
 * together.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Effect/Abnormal State")]
public class EffectAbnormalState : MonoBehaviour
{
    public AbnormalState.effectStyles effectStyle;
    public AbnormalState.states state;
    public Transform followNode;

    private bool isReady;
    private Transform referenceNode;
    private Vector3 referenceVelocity;
    public Renderer[] renderers;
   /// <summary>
   /// x is the alpha written to the materials and y is the target that Apply sets to 1 and Clear to
   /// 0; each fixed step passes the pair through MathX.Fade01 with a rate of 6.
   /// </summary>
   private Vector2 renderersAlpha = Vector2.zero;

    private void Start()
    {
        // Materials start at alpha 0, so nothing shows before Apply.
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material.SetFloat(GameManager.shaPropId_Alpha, 0f);
        }
    }
	
    private void FixedUpdate()
    {
        if (isReady)
        {
            renderersAlpha = MathX.Fade01(renderersAlpha, 6f);
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material.SetFloat(GameManager.shaPropId_Alpha, renderersAlpha.x);
            }
            // A smooth time of 0.01 s keeps the effect close behind a moving node.
            calPos(0.01f);
        }
    }

    public void Apply(Transform newReferenceNode)
    {
        referenceNode = newReferenceNode;
        // A smooth time of 0 makes SmoothDamp land almost on the node, so the effect appears in
        // place instead of sliding in.
        calPos(0f);
        renderersAlpha.y = 1f;
        isReady = true;
    }

    private void Clear()
    {
        renderersAlpha.y = 0f;
        Destroy(this.gameObject, 2f);
    }

    public void setEfxActive(bool state)
    {
        if (state)
        {
            isReady = true;
            renderersAlpha = new Vector2(0f, 1f);
            this.gameObject.SetActive(true);
        }
        else
        {
            isReady = false;
            renderersAlpha = Vector2.zero;
            this.gameObject.SetActive(false);
        }
    }

    private void calPos(float followSpeed)
    {
        if (effectStyle == AbnormalState.effectStyles.Emoticon)
        {
            // The emoticon sits 0.225 units to the camera's left and 0.125 up from the node.
            Vector3 pos = referenceNode.position + (-Camera.main.transform.right * 0.225f) + Camera.main.transform.up * 0.125f;

            transform.position = Vector3.SmoothDamp(transform.position, pos, ref referenceVelocity, followSpeed, float.PositiveInfinity, Time.deltaTime);
        }
        else if (effectStyle == AbnormalState.effectStyles.Overhead)
        {
            Vector3 pos = referenceNode.position;

            transform.position = Vector3.SmoothDamp(transform.position, pos, ref referenceVelocity, followSpeed, float.PositiveInfinity, Time.deltaTime);
            // The overhead style also turns to face the main camera, with world up kept.
            transform.rotation = Quaternion.LookRotation(Camera.main.transform.position - transform.position, Vector3.up);
        }
        else if (effectStyle == AbnormalState.effectStyles.Aura)
        {
            Vector3 pos = referenceNode.position;

            transform.position = Vector3.SmoothDamp(transform.position, pos, ref referenceVelocity, followSpeed, float.PositiveInfinity, Time.deltaTime);

        }
        else if (effectStyle == AbnormalState.effectStyles.Onground)
        {
            Vector3 pos = referenceNode.position;

            transform.position = Vector3.SmoothDamp(transform.position, pos, ref referenceVelocity, followSpeed, float.PositiveInfinity, Time.deltaTime);
        }
    }
}
