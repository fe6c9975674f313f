/*
 * Builds a one-shot burst of animated line-renderer splines on this object, sized by a VanishTypes
 * preset. CreateEffect either starts the burst at once or waits Delay seconds in a coroutine.
 * StartEfx then copies the preset's numbers into Height, RandomRange and Segment, spawns Amount
 * child lines each with its own material copy, and sets StartEffect. From then on Update advances
 * one progress value per line and writes it to that line's material, until the object is destroyed
 * 6.5 seconds after StartEfx ran.
 */
using UnityEngine;
using System.Collections;

public class EffectMonVanish : MonoBehaviour
{
    public Material SplineMaterial;
    Vector3[] SamplerPos;
    bool StartEffect = false;
    public SplineSetting SplineSet;

    GameObject[] SplineObj;
    LineRenderer[] SplineRenderer;
    float[] val;

    float[] Speed;

    /// <summary>
    /// Values line up one to one with SplineSetting.SplineTypes, so StartEfx can cast one to the
    /// other; none (-1) reaches that switch's default branch.
    /// </summary>
    public enum VanishTypes
    {
        none = -1,
        Small,
        Medium,
        Large
    }

    public class SplineSetting
    {
        public enum SplineTypes
        {
            none = -1,
            Small,
            Medium,
            Large
        }

        public float Scale;
        public float LineWidth;
        public float Height;
        public int Segment;
        public int Amount;

        /// <summary>
        /// Each named case fills all five fields; the default branch leaves them at zero, so Amount
        /// is 0 and StartEfx creates no lines.
        /// </summary>
        public SplineSetting(SplineTypes newType)
        {
            switch (newType)
            {
                case SplineTypes.Small:
                    {
                        Scale = 6.8f;
                        LineWidth = 0.04f;
                        Height = 1.5f;
                        Segment = 3;
                        Amount = 3;
                        break;
                    }
                case SplineTypes.Medium:
                    {
                        Scale = 6;
                        LineWidth = 0.06f;
                        Height = 1.8f;
                        Segment = 4;
                        Amount = 5;
                        break;
                    }
                case SplineTypes.Large:
                    {
                        Scale = 4.5f;
                        LineWidth = 0.08f;
                        Height = 2.0f;
                        Segment = 4;
                        Amount = 7;
                        break;
                    }
                default: break;
            }
        }
    }

    [HideInInspector]
    public float Height = 2f;
    [HideInInspector]
    public int Segment = 3;
    [HideInInspector]
    public int Sampler = 24;
    [HideInInspector]
    public float RandomRange = 1.5f;

    void Start()
    {



    }
    void Update()
    {
        if (StartEffect)
        {
            for (int i = 0; i < SplineRenderer.Length; i++)
            {
                // Progress grows by half the line's speed per second and stops at 1; with Speed
                // between 0.85 and 1.3 a line reaches 1 after about 1.54 to 2.35 seconds, well
                // before the 6.5 second destroy.
                val[i] += Time.deltaTime * 0.5f * Speed[i];
                val[i] = Mathf.Clamp01(val[i]);
                SplineRenderer[i].material.SetFloat(Client.shaPropId_Move, val[i]);
            }


        }
    }
    public float Delay = 0f;



    public void CreateEffect(VanishTypes newEffectType)
    {
        // An exact zero skips the coroutine so the lines appear in the same frame as the call.
        if (Delay == 0f)
        {
            StartEfx(newEffectType);
        }
        else
        {
            StartCoroutine(delayEfx(newEffectType));
        }
    }

    public IEnumerator delayEfx(VanishTypes newEffectType)
    {
        yield return new WaitForSeconds(Delay);
        StartEfx(newEffectType);
    }

    public void StartEfx(VanishTypes newEffectType)
    {
        SplineSet = new SplineSetting((SplineSetting.SplineTypes)newEffectType);
        Height = SplineSet.Height;
        // Spread follows the preset height, so Large's 2.0 gives 1.4.
        RandomRange = Height * 0.7f;
        Segment = SplineSet.Segment;

        SplineObj = new GameObject[SplineSet.Amount];
        SplineRenderer = new LineRenderer[SplineSet.Amount];

        Speed = new float[SplineSet.Amount];
        val = new float[SplineSet.Amount];

        // Needs an EffectShaderSetColor on this same object; its setColor tints every line.
        Color tintColor = transform.GetComponent<EffectShaderSetColor>().setColor;

        for (int i = 0; i < SplineSet.Amount; i++)
        {
            SplineObj[i] = new GameObject("Spline " + i);
            val[i] = 0;

            SplineObj[i].transform.parent = this.transform;
            SplineObj[i].transform.localPosition = Vector3.zero;
            SplineObj[i].transform.localRotation = Quaternion.identity;

            SplineRenderer[i] = SplineObj[i].AddComponent(typeof(LineRenderer)) as LineRenderer;


            // Each spline starts at this object's world position with its own height, e.g.
            // Medium's 1.8 gives 1.35 to 1.98.
            SamplerPos = Effect.CreateSpline(transform.position, Height * Random.Range(0.75f, 1.1f), Segment, Sampler, RandomRange);

            SplineRenderer[i].SetVertexCount(SamplerPos.Length);
            for (int p = 0; p < SamplerPos.Length; p++)
            {
                SplineRenderer[i].SetPosition(p, SamplerPos[p]);
            }

            // A separate copy per line lets Update give each line a different progress value.
            SplineRenderer[i].material = new Material(SplineMaterial);
            SplineRenderer[i].SetWidth(SplineSet.LineWidth, SplineSet.LineWidth);

            SplineRenderer[i].material.SetFloat(Client.shaPropId_Scale, SplineSet.Scale);
            SplineRenderer[i].material.SetColor(GameManager.shaPropId_TintColor, tintColor);

            Speed[i] = Random.Range(0.85f, 1.3f);
        }
        // Destroying the root also removes the child lines created above.
        Destroy(gameObject, 6.5f);

        // Set only after every array is filled, since Update indexes all of them.
        StartEffect = true;
    }

    void FixedUpdate()
    {
    }
}
