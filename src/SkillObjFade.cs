/*
 * Fades a set of renderers and an audio source together by driving a shader alpha property and the
 * audio volume. Each fade is a Vector2 of (delay, duration). csStartFade runs the configured pair,
 * either on Start when csFade is set or when another component calls it, as SkillObjExtFx.FadeOut
 * does. Renderers come from the inspector array, from a scan of the hierarchy, or from a caller.
 * The per-renderer material copies made while fading are tracked and destroyed along with this
 * component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillObjFade : MonoBehaviour
{
    [ContextMenuItem("Get All Renderer", "GetRenderer")]
    public Renderer[] FadeRenderer;
    public AudioSource Audio;
    public bool csFade;
    public Vector2 csFadeIn = new Vector2(-1, -1);
    public Vector2 csFadeOut = new Vector2(-1, -1);
    /// <summary>
    /// Renderer.material returns a per-renderer copy, so each copy is recorded here to be destroyed
    /// in OnDestroy. The set keeps repeated calls from listing one copy twice.
    /// </summary>
    private readonly HashSet<Material> instancedMaterials = new HashSet<Material>();

    void Awake()
    {
    }

    void Start()
    {
        if (csFade)
            csStartFade();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnDestroy()
    {
        foreach (Material m in instancedMaterials)
        {
            if (m != null)
                Destroy(m);
        }
        instancedMaterials.Clear();
    }

    [ContextMenu("Get All Renderer")]
    public void GetRendererContext()
    {
        FadeRenderer = this.gameObject.GetComponentsInChildren<Renderer>(true);
    }

    public void GetRenderer()
    {
        // Scans only when nothing was assigned, so an array set by hand or by a caller is kept.
        if (FadeRenderer == null)
        {
            FadeRenderer = this.gameObject.GetComponentsInChildren<Renderer>(true);
        }
    }

    public void GetRenderer(Renderer[] nRenderer)
    {
        FadeRenderer = nRenderer;
    }

    public void GetAudio(AudioSource Audio)
    {
        this.Audio = Audio;
    }

    public void csStartFade()
    {
        StartFade(csFadeIn, csFadeOut);
    }

    public void StartFade(Vector2 FadeIn, Vector2 FadeOut)
    {

        if (FadeIn.y > 0)
        {
            StartCoroutine(Fade(FadeIn, true));
        }
        else
        {
            setAllAlpha(1); setAudioValue(1);
        }

        if (FadeOut.y > 0)
            StartCoroutine(Fade(FadeOut, false));
    }

    public IEnumerator Fade(Vector2 FadeParam, bool isFadeIn)
    {
        float Alpha = isFadeIn ? 0 : 1;
        // Example: (0.2, 0.5) waits 0.2 s and then moves alpha by 2 per second. With a 0.02 s
        // fixed step that is 0.04 per step over 25 steps.
        float FadeSpeed = 1.0f / FadeParam.y;
        if (isFadeIn)
        {
            setAllAlpha(0);
            setAudioValue(0);
        }
        yield return new WaitForSeconds(FadeParam.x);
        setAllAlpha(Alpha);
        setAudioValue(Alpha);
        while (FadeParam.y > 0)
        {
            yield return new WaitForFixedUpdate();
            Alpha += (isFadeIn ? FadeSpeed : -FadeSpeed) * Time.fixedDeltaTime;
            setAllAlpha(Alpha);
            setAudioValue(Alpha);

            FadeParam.y -= Time.fixedDeltaTime;
        }
    }

    void setAllAlpha(float Alpha)
    {
        if (FadeRenderer != null)
        {
            FadeRenderer.ForEach_(r =>
            {
                Material m = r.material;
                instancedMaterials.Add(m);
                m.SetFloat(GameManager.shaPropId_SkillAlpha, Alpha);
            });
        }
    }

    void setAudioValue(float Val)
    {
        if (Audio != null)
            Audio.volume = Val * Config.userConfig.sfxVolume;
    }

    public void debugObj()
    {
        gameObject.GetComponentsInChildren<EffectParentToGlobal>().ForEach_(d =>
        {
            if (gameObject.transform != d.transform)
                Debug.LogWarning(gameObject.name + " " + d.name + " has script move to Global");
        });
    }
}
